/*
 * A cost recovery; the tests count one with IsFirmCost set as complete without a matter.
 */
using Leap.Timesheet.Client.Data.Base;

namespace Leap.Timesheet.Client.Data.BusinessObjects
{
    public class CostRecoveryEntity : BaseEntity
    {
        public virtual bool IsFirmCost { get; set; }
    }
}
