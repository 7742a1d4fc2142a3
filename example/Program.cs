/*
 * Saves one time entry and one cost recovery for staff 1 dated today, then reads the time entry
 * back by the Uuid that was set before saving. It then prints how many entries of each kind fall
 * in today's range, and how many of those count as incomplete.
 */
using System;
using Leap.Timesheet.Client.Core;
using Leap.Timesheet.Client.Data.BusinessObjects;

namespace Leap.Timesheet.Client.Example
{
    public class Program
    {
        public static void Main()
        {
            DateTime day = DateTime.Today;
            // The upper bound is 23:59:59 of the same day, because the tests expect both bounds to
            // be inclusive and midnight of the next day belongs to tomorrow.
            DateTime end = day.AddDays(1).AddSeconds(-1);

            TimeEntryEntity entry = new TimeEntryEntity { Uuid = Guid.NewGuid(), DateStart = day.AddHours(9), StaffId = 1, Elapsed = 30, Total = 50M };
            Console.WriteLine("Saved time entry " + BusinessLogic.SaveTimeEntry(entry));
            CostRecoveryEntity cost = new CostRecoveryEntity { Uuid = Guid.NewGuid(), DateStart = day.AddHours(10), StaffId = 1, MatterId = 7, Total = 12.5M };
            Console.WriteLine("Saved cost recovery " + BusinessLogic.SaveCostRecovery(cost));

            TimeEntryEntity read = BusinessLogic.GetTimeEntry(entry.Uuid);
            Console.WriteLine("Read back time entry " + read.Id + " of staff " + read.StaffId + " at " + read.DateStart);

            Console.WriteLine("Time entries today: " + BusinessLogic.GetTimeEntriesByDateRange(day, end, 1).Count);
            Console.WriteLine("Incomplete time entries today: " + BusinessLogic.GetIncompleteTimeEntriesByDateRange(day, end, 1, false).Count);
            Console.WriteLine("Cost recoveries today: " + BusinessLogic.GetCostRecoveriesByDateRange(day, end, 1).Count);
            Console.WriteLine("Incomplete cost recoveries today: " + BusinessLogic.GetIncompleteCostRecoveriesByDateRange(day, end).Count);
        }
    }
}
