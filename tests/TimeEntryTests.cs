/*
 * Runs the shared tests for time entries, and adds checks for lookup by Uuid and for
 * incompleteness rules that depend on the staff id and on whether a task is required.
 */
using System;
using System.Collections.Generic;
using Leap.Timesheet.Client.Core;
using Leap.Timesheet.Client.Data.BusinessObjects;
using Xunit;

namespace Leap.Timesheet.Client.Tests
{
    public class TimeEntryTests : EntityTests<TimeEntryEntity>
    {
        protected override int Save(TimeEntryEntity entity) => BusinessLogic.SaveTimeEntry(entity);
        protected override List<TimeEntryEntity> GetByDateRange(DateTime lower, DateTime upper, int staffId) =>
            BusinessLogic.GetTimeEntriesByDateRange(lower, upper, staffId);

        [Fact]
        public void GetTimeEntry_FindsTheSavedEntry_AndNullForEmptyOrUnknownUuid()
        {
            TimeEntryEntity entity = New(NewDay(), NewId());
            int id = Save(entity);

            Assert.Equal(id, BusinessLogic.GetTimeEntry(entity.Uuid).Id);
            // Both Guid.Empty and an unknown Uuid are expected to return null.
            Assert.Null(BusinessLogic.GetTimeEntry(Guid.Empty));
            Assert.Null(BusinessLogic.GetTimeEntry(Guid.NewGuid()));
        }

        [Fact]
        public void GetIncompleteTimeEntries_HaveNoMatterAndNoFirmTime_OrNoTaskWhenRequired()
        {
            DateTime day = NewDay();
            int staff = NewId();
            int Add(int matter, int task = 1, bool firm = false, bool deleted = false, int invoice = 0, int staffId = 0) =>
                Save(new TimeEntryEntity { Uuid = Guid.NewGuid(), DateStart = day, StaffId = staffId > 0 ? staffId : staff, MatterId = matter,
                    TaskId = task, IsFirmTime = firm, IsDeleted = deleted, InvoiceId = invoice });
            int noMatter = Add(0);
            Add(5);
            Add(0, firm: true);
            int noTask = Add(5, task: 0);
            Add(0, deleted: true);
            Add(0, invoice: 9);
            int otherStaff = Add(0, staffId: NewId());

            // With no task required, only the row lacking both a matter and firm time counts; the
            // task-0 row has matter 5.
            AssertIds(BusinessLogic.GetIncompleteTimeEntriesByDateRange(day, day, staff, false), noMatter);
            // Requiring a task adds the row whose TaskId is 0.
            AssertIds(BusinessLogic.GetIncompleteTimeEntriesByDateRange(day, day, staff, true), noMatter, noTask);
            // The overload without a staff id spans all staff, so it adds the other staff's row
            // but not noTask, because the flag is false.
            AssertIds(BusinessLogic.GetIncompleteTimeEntriesByDateRange(day, day, false), noMatter, otherStaff);
        }
    }
}
