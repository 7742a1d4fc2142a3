/*
 * Holds the fields shared by time entries and cost recoveries. The save tests match stored rows by
 * Uuid and expect a save to be refused when its LacSeqNumber is lower or its ExternalId belongs to
 * another row.
 */
using System;

namespace Leap.Timesheet.Client.Data.Base
{
    public abstract class BaseEntity
    {
        public virtual int Id { get; set; }
        public virtual Guid Uuid { get; set; }
        public virtual int? ExternalId { get; set; }
        public virtual int? LacSeqNumber { get; set; }
        public virtual DateTime DateStart { get; set; }
        public virtual int StaffId { get; set; }
        public virtual int MatterId { get; set; }
        public virtual int InvoiceId { get; set; }
        public virtual bool IsDeleted { get; set; }
        public virtual decimal? Total { get; set; }
    }
}
