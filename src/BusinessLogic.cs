/*
 * Reads and writes time entries and cost recoveries through DOHelper, building NHibernate
 * criterion filters for date-range and "incomplete" queries. The time entry lookups catch any
 * exception, log it and return null, so callers must handle null as well as an empty list; the
 * cost recovery queries let exceptions propagate. The two save methods look for an existing row by
 * ExternalId and/or Uuid, then skip, update or insert depending on how many rows match and on how
 * the LacSeqNumber values compare. A return of 0 from a save means nothing was written.
 */
using System;
using System.Collections.Generic;
using Leap.Timesheet.Client.Data.BusinessObjects;
using Leap.Timesheet.Common;
using Leap.Timesheet.Client.Data;
using NHibernate.Criterion;
using Leap.Timesheet.Client.Data.Base;

namespace Leap.Timesheet.Client.Core
{
    public class BusinessLogic
    {
        /// <summary>
        /// Returns null for an empty Guid, for no match, or on any exception; if several rows share
        /// the Uuid, only the first one loaded is returned.
        /// </summary>
        public static TimeEntryEntity GetTimeEntry(Guid uuid)
        {
            try
            {
                if (uuid == Guid.Empty)
                {
                    return null;
                }

                List<TimeEntryEntity> list = DOHelper.LoadTimeEntryEntity("Uuid", uuid);
                if (list == null || list.Count == 0)
                {
                    return null;
                }

                return list[0];
            }
            catch (Exception exc)
            {
                LogHelper.LogError("ERROR in DataAccessHelper.GetTimeEntriesByDate: Entity {" + typeof(TimeEntryEntity).Name + "}", exc);
                return null;
            }
        }

        public static List<TimeEntryEntity> GetTimeEntriesByDateRange(DateTime lower, DateTime upper, int staffId)
        {
            try
            {
                // Both bounds are inclusive and test only DateStart: an entry starting exactly at
                // upper matches, and one starting a second later does not.
                AndExpression filters = new AndExpression(Restrictions.Le("DateStart", upper), Restrictions.Ge("DateStart", lower));
                // A staffId of zero or less means no staff filter, so entries for all staff are
                // returned.
                if (staffId > 0)
                {
                    filters = new AndExpression(filters, Restrictions.Eq("StaffId", staffId));
                }
                
                return DOHelper.GetTimeEntry(filters);
            }
            catch (Exception exc)
            {
                LogHelper.LogError("ERROR in DataAccessHelper.GetTimeEntriesByDateRange: Entity {" + typeof(TimeEntryEntity).Name + "}", exc);
                return null;
            }
        }

        /// <summary>
        /// Passes -1 as staffId, which skips the staff filter in the overload below.
        /// </summary>
        public static List<TimeEntryEntity> GetIncompleteTimeEntriesByDateRange(DateTime lower, DateTime upper, bool taskCodeRequired)
        {
            return GetIncompleteTimeEntriesByDateRange(lower, upper, -1, taskCodeRequired);
        }

        /// <summary>
        /// An entry counts as incomplete when it is in range, not deleted and not invoiced
        /// (InvoiceId &lt;= 0), and it either has no matter while not being firm time or, when
        /// taskCodeRequired is set, has TaskId 0.
        /// </summary>
        public static List<TimeEntryEntity> GetIncompleteTimeEntriesByDateRange(DateTime lower, DateTime upper, int staffId, bool taskCodeRequired)
        {
            try
            {
                AndExpression filters = new AndExpression(Restrictions.Le("DateStart", upper), Restrictions.Ge("DateStart", lower));
                filters = new AndExpression(filters, Restrictions.Eq("IsDeleted", false));
                filters = new AndExpression(filters, Restrictions.Le("InvoiceId", 0));

                // Despite its name, orexpr starts as an AND and becomes an OR only when a task
                // code is required. For example, MatterId 5 with TaskId 0 matches only when
                // taskCodeRequired is true, while MatterId 0 with IsFirmTime false matches either
                // way.
                LogicalExpression orexpr = new AndExpression(Restrictions.Le("MatterId", 0), Restrictions.Eq("IsFirmTime", false));
                if (taskCodeRequired)
                {
                    orexpr = new OrExpression(orexpr, Restrictions.Eq("TaskId", 0));
                }

                filters = new AndExpression(filters, orexpr);

                if (staffId > 0)
                {
                    filters = new AndExpression(filters, Restrictions.Eq("StaffId", staffId));
                }
                
                return DOHelper.GetTimeEntry(filters);
            }
            catch (Exception exc)
            {
                LogHelper.LogError("ERROR in DataAccessHelper.GetTimeEntriesByDateRange: Entity {" + typeof(TimeEntryEntity).Name + "}", exc);
                return null;
            }
        }

        /// <summary>
        /// Has no try/catch, unlike the time entry queries, so query failures reach the caller.
        /// </summary>
        public static List<CostRecoveryEntity> GetCostRecoveriesByDateRange(DateTime lower, DateTime upper, int staffId)
        {
            AndExpression filters = new AndExpression(Restrictions.Le("DateStart", upper), Restrictions.Ge("DateStart", lower));
            if (staffId > 0)
            {
                filters = new AndExpression(filters, Restrictions.Eq("StaffId", staffId));
            }
            
            return DOHelper.GetCostRecovery(filters);
        }

        /// <summary>
        /// Has no staff filter. A cost recovery is incomplete when it is uninvoiced and undeleted
        /// and either lacks a matter while not being a firm cost or has a Total of zero or less;
        /// the Total test always applies.
        /// </summary>
        public static List<CostRecoveryEntity> GetIncompleteCostRecoveriesByDateRange(DateTime lower, DateTime upper)
        {
            AndExpression filters = new AndExpression(Restrictions.Le("DateStart", upper), Restrictions.Ge("DateStart", lower));
            filters = new AndExpression(filters, Restrictions.Le("InvoiceId", 0));
            filters = new AndExpression(filters, Restrictions.Eq("IsDeleted", false));
            LogicalExpression orexpr = new AndExpression(Restrictions.Le("MatterId", 0), Restrictions.Eq("IsFirmCost", false));
            orexpr = new OrExpression(orexpr, Restrictions.Le("Total", 0.0M));
            filters = new AndExpression(filters, orexpr);
            return DOHelper.GetCostRecovery(filters);
        }
       
        /// <summary>
        /// Returns 0 when duplicates are found or the stored row is newer, and otherwise returns
        /// entity.Id after an update or insert. Throws when the entity has neither a positive
        /// ExternalId nor a non-empty Uuid.
        /// </summary>
        public static int SaveCostRecovery(CostRecoveryEntity entity)
        {
            List<CostRecoveryEntity> list;
            // A null ExternalId makes the lifted comparison false, so such entities fall through
            // to the Uuid-only lookup.
            if ((entity.ExternalId > 0) && entity.ExternalId.HasValue)
            {
                if (entity.Uuid != Guid.Empty)
                {
                    // Matching on either key means that one row found by ExternalId and a
                    // different row found by Uuid give two results, which blocks the save below.
                    list = DOHelper.GetCostRecovery(new OrExpression(Restrictions.Eq("ExternalId", entity.ExternalId),
                        Restrictions.Eq("Uuid", entity.Uuid)));
                }
                else
                {
                    list = DOHelper.LoadCostRecoveryEntity("ExternalId", entity.ExternalId);
                }
            }
            else if (entity.Uuid != Guid.Empty)
            {
                list = DOHelper.LoadCostRecoveryEntity("Uuid", entity.Uuid);
            }
            else
            {
                throw new InvalidOperationException("SaveCostRecovery failed.  Entity has no ExternalId or Uuid");
            }

            // With more than one match, no row is chosen: a warning is logged and nothing is
            // written.
            if (list.Count > 1)
            {
                LogHelper.LogInfo("WARNING in DataAccessHelper.SaveCostRecovery: (Duplicate record) Entity {" + typeof(CostRecoveryEntity).Name + "} External ID {" + entity.ExternalId + "} } UUID {" + entity.Uuid.ToString() + "} ");

                return 0;
            }
            else if (list.Count == 1)
            {
                CostRecoveryEntity oldRecord = list[0];
                // If either LacSeqNumber is null, the comparison is false and the update goes
                // ahead. Old 7 with new 5 returns 0; old 5 with new 5 overwrites, so equal
                // sequence numbers still replace the stored row.
                if ((oldRecord.LacSeqNumber > entity.LacSeqNumber) && oldRecord.LacSeqNumber.HasValue && entity.LacSeqNumber.HasValue)
                {
                    return 0;
                }
                else
                {
                    // The stored Id is copied onto the incoming entity so that Update targets the
                    // existing row with the new values.
                    entity.Id = oldRecord.Id;
                    DOHelper.Update(entity);
                    return entity.Id;
                }
            }
            else
            {
                // No match, so the entity is inserted and its Id is read back after Save.
                DOHelper.Save(entity);
                return entity.Id;
            }
        }
 
        /// <summary>
        /// Follows the same lookup and skip/update/insert rules as SaveCostRecovery, but duplicates
        /// are logged at error level, and the update passes the stored Id separately instead of
        /// assigning it to the entity.
        /// </summary>
        public static int SaveTimeEntry(TimeEntryEntity entity)
        {
            List<TimeEntryEntity> list;
            if ((entity.ExternalId > 0) && entity.ExternalId.HasValue)
            {
                if (entity.Uuid != Guid.Empty)
                {
                    list = DOHelper.GetTimeEntry(new OrExpression(
                        Restrictions.Eq("ExternalId", entity.ExternalId),
                        Restrictions.Eq("Uuid", entity.Uuid)));
                }
                else
                {
                    list = DOHelper.LoadTimeEntryEntity("ExternalId", entity.ExternalId);
                }
            }
            else if (entity.Uuid != Guid.Empty)
            {
                list = DOHelper.LoadTimeEntryEntity("Uuid", entity.Uuid);
            }
            else
            {
                throw new InvalidOperationException("SaveTimeEntry failed.  Entry has no ExternalId or Uuid");
            }

            if (list.Count > 1)
            {
                string message = "WARNING in DataAccessHelper.SaveTimeEntry: (Duplicate record) Entity {" + typeof(TimeEntryEntity).Name + "} External ID {";
                // The header of this message is built before this check, so it is logged even when
                // the ExternalId and Uuid details are not appended.
                if (entity != null)
                {
                    message += entity.ExternalId + "} } UUID {" + entity.Uuid.ToString() + "} ";
                }
                LogHelper.LogError(message);

                return 0;
            }
            else if (list.Count == 1)
            {
                TimeEntryEntity oldRecord = list[0];
                if ((oldRecord.LacSeqNumber > entity.LacSeqNumber) && oldRecord.LacSeqNumber.HasValue && entity.LacSeqNumber.HasValue)
                {
                    return 0;
                }
                else
                {
                    DOHelper.Update(oldRecord.Id, entity);
                    // A null Total or Elapsed counts as 0, so a missing value also triggers the
                    // zero-time log below.
                    decimal total = entity.Total ?? 0;
                    int elapsed = entity.Elapsed ?? 0;

                    // Log when we update an entry causing the time to be 0
                    if (total == 0 || elapsed == 0)
                    {
                        string StaffEnteredTimerLog = string.Format("Updated Existing Time Slip in Database: Id={0} ExternalId={1} MatterId={2} LacSeqNo={3} Total={4} ElapsedTime={5} StaffId={6} StaffEnteredById={7}",
                            entity.Id, entity.ExternalId, entity.MatterId, entity.LacSeqNumber, entity.Total, entity.Elapsed, entity.StaffId, entity.StaffEnteredById);
                        LogHelper.LogError(StaffEnteredTimerLog);
                        // Logs the current stack so the caller that produced the zero-time update
                        // can be traced.
                        LogHelper.LogError("Updated Existing Time Slip in Database Stack trace: " + Environment.StackTrace);
                    }
                    return entity.Id;
                }
            }
            else    
            {
                // No existing row matched either key, so the entry is inserted as new.
                DOHelper.Save(entity);
                return entity.Id;
            }
        }
    }
}
