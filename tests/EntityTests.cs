/*
 * Base test class that subclasses bind to one entity type by supplying Save and GetByDateRange.
 * The tests cover inclusive date bounds, staff filtering where 0 means all staff, updates matched
 * by Uuid, and refused saves that return 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Leap.Timesheet.Client.Data.Base;
using Xunit;

namespace Leap.Timesheet.Client.Tests
{
    // The rules that SaveTimeEntry/SaveCostRecovery and the two plain date-range queries share.
    // Every test takes a random day, staff and external ids, so runs against one database don't meet.
    public abstract class EntityTests<T> where T : BaseEntity, new()
    {
        protected abstract int Save(T entity);
        protected abstract List<T> GetByDateRange(DateTime lower, DateTime upper, int staffId);

        /// <summary>
        /// Picks a day from 2100 onward, spread over two million days (about 5,476 years).
        /// </summary>
        protected static DateTime NewDay() => new DateTime(2100, 1, 1).AddDays(Random.Shared.Next(2000000));
        /// <summary>
        /// Starts at 1 so an id is never 0, which GetByDateRange treats as any staff.
        /// </summary>
        protected static int NewId() => Random.Shared.Next(1, int.MaxValue);
        protected static T New(DateTime start, int staff) => new T { Uuid = Guid.NewGuid(), DateStart = start, StaffId = staff };

        protected static void AssertIds(IEnumerable<BaseEntity> list, params int[] ids)
        {
            // Both sides are sorted before comparing, so result order doesn't matter, but a
            // missing or extra id fails.
            Assert.Equal(ids.OrderBy(i => i), list.Select(e => e.Id).OrderBy(i => i));
        }

        [Fact]
        public void GetByDateRange_IncludesBothBounds_AndFiltersByStaff()
        {
            DateTime day = NewDay();
            int staff = NewId();
            int lower = Save(New(day, staff));
            int upper = Save(New(day.AddDays(1), staff));
            // This row is one second past the upper bound, so it must be left out.
            Save(New(day.AddDays(1).AddSeconds(1), staff));
            int other = Save(New(day.AddHours(1), NewId()));

            AssertIds(GetByDateRange(day, day.AddDays(1), staff), lower, upper);
            // Passing staff 0 drops the staff filter and brings in the other staff's row.
            AssertIds(GetByDateRange(day, day.AddDays(1), 0), lower, upper, other);
        }

        [Fact]
        public void Save_InsertsThenUpdatesTheStoredRow()
        {
            T entity = New(NewDay(), NewId());
            entity.ExternalId = NewId();
            int id = Save(entity);
            Assert.True(id > 0);

            // A fresh object with the same Uuid but no Id is expected to update the first row and
            // return its id.
            Assert.Equal(id, Save(new T { Uuid = entity.Uuid, DateStart = entity.DateStart, StaffId = entity.StaffId, Total = 20M }));
            T stored = Assert.Single(GetByDateRange(entity.DateStart, entity.DateStart, entity.StaffId));
            Assert.Equal(id, stored.Id);
            Assert.Equal(20M, stored.Total);
        }

        [Fact]
        public void Save_RefusesStaleDuplicateAndKeylessEntities()
        {
            T entity = New(NewDay(), NewId());
            entity.LacSeqNumber = 5;
            entity.Total = 10M;
            Save(entity);
            // LacSeqNumber 4 is below the stored 5, so this save returns 0 and the stored total
            // stays 10.
            Assert.Equal(0, Save(new T { Uuid = entity.Uuid, LacSeqNumber = 4, Total = 99M }));
            Assert.Equal(10M, Assert.Single(GetByDateRange(entity.DateStart, entity.DateStart, entity.StaffId)).Total);

            int externalId = NewId();
            Assert.True(Save(new T { ExternalId = externalId }) > 0);
            // The Uuid matches the first row, but the ExternalId belongs to the row just saved, so
            // this save is refused.
            Assert.Equal(0, Save(new T { Uuid = entity.Uuid, ExternalId = externalId }));

            // An entity with an empty Uuid and no ExternalId is expected to throw.
            Assert.Throws<InvalidOperationException>(() => Save(new T()));
        }
    }
}
