/*
 * Runs the shared save and date-range tests for cost recoveries and checks which ones count as
 * incomplete.
 */
using System;
using System.Collections.Generic;
using Leap.Timesheet.Client.Core;
using Leap.Timesheet.Client.Data.BusinessObjects;
using Xunit;

namespace Leap.Timesheet.Client.Tests
{
    public class CostRecoveryTests : EntityTests<CostRecoveryEntity>
    {
        protected override int Save(CostRecoveryEntity entity) => BusinessLogic.SaveCostRecovery(entity);
        protected override List<CostRecoveryEntity> GetByDateRange(DateTime lower, DateTime upper, int staffId) =>
            BusinessLogic.GetCostRecoveriesByDateRange(lower, upper, staffId);

        [Fact]
        public void GetIncompleteCostRecoveries_HaveNoMatterAndNoFirmCost_OrNoPositiveTotal()
        {
            DateTime day = NewDay();
            int Add(int matter, decimal total, bool firm = false, bool deleted = false, int invoice = 0) =>
                Save(new CostRecoveryEntity { Uuid = Guid.NewGuid(), DateStart = day, MatterId = matter, Total = total,
                    IsFirmCost = firm, IsDeleted = deleted, InvoiceId = invoice });
            int noMatter = Add(0, 10M);
            Add(7, 10M);
            Add(0, 10M, firm: true);
            int zeroTotal = Add(7, 0M);
            Add(0, 10M, deleted: true);
            Add(0, 10M, invoice: 9);

            // Of the six rows, only two are expected: the one with neither a matter nor a firm
            // flag, and the one with a zero total. The firm cost, the row with a matter and a
            // total, the deleted row and the invoiced row are left out. This query takes no staff
            // id, so only the random day keeps other rows out.
            AssertIds(BusinessLogic.GetIncompleteCostRecoveriesByDateRange(day, day), noMatter, zeroTotal);
        }
    }
}
