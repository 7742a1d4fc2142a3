/*
 * A time entry with task, elapsed and entering-staff fields; the tests count one with IsFirmTime
 * set as complete without a matter.
 */
using Leap.Timesheet.Client.Data.Base;

namespace Leap.Timesheet.Client.Data.BusinessObjects
{
    public class TimeEntryEntity : BaseEntity
    {
        public virtual bool IsFirmTime { get; set; }
        public virtual int TaskId { get; set; }
        public virtual int? Elapsed { get; set; }
        public virtual int StaffEnteredById { get; set; }
    }
}
