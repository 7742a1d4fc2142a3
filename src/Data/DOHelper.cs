/*
 * Reads and writes the two entity types through NHibernate, opening a new session from one shared
 * session factory for every call. Each query applies a single criterion to one entity type and
 * returns a list that outlives the session. Each write runs one action inside its own transaction.
 * The Load methods are equality shortcuts over the criterion queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Leap.Timesheet.Client.Data.Base;
using Leap.Timesheet.Client.Data.BusinessObjects;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Criterion;

namespace Leap.Timesheet.Client.Data
{
    public static class DOHelper
    {
        // Built once from hibernate.cfg.xml beside the program and the mappings embedded here.
        private static readonly ISessionFactory factory = new Configuration().Configure()
            .AddAssembly(typeof(DOHelper).Assembly).BuildSessionFactory();

        public static List<TimeEntryEntity> LoadTimeEntryEntity(string property, object value)
        {
            return GetTimeEntry(Restrictions.Eq(property, value));
        }

        public static List<CostRecoveryEntity> LoadCostRecoveryEntity(string property, object value)
        {
            return GetCostRecovery(Restrictions.Eq(property, value));
        }

        public static List<TimeEntryEntity> GetTimeEntry(ICriterion criterion)
        {
            return Query<TimeEntryEntity>(criterion);
        }

        public static List<CostRecoveryEntity> GetCostRecovery(ICriterion criterion)
        {
            return Query<CostRecoveryEntity>(criterion);
        }

        public static void Save(BaseEntity entity)
        {
            Write(session => session.Save(entity));
        }

        public static void Update(CostRecoveryEntity entity)
        {
            Write(session => session.Update(entity));
        }

        /// <summary>
        /// The id is set first because NHibernate's Update picks the row by the entity's
        /// identifier.
        /// </summary>
        public static void Update(int id, TimeEntryEntity entity)
        {
            entity.Id = id;
            Write(session => session.Update(entity));
        }

        private static List<T> Query<T>(ICriterion criterion) where T : class
        {
            using (ISession session = factory.OpenSession())
            {
                // ToList builds the result before the using block closes the session.
                return session.CreateCriteria<T>().Add(criterion).List<T>().ToList();
            }
        }

        private static void Write(Action<ISession> action)
        {
            using (ISession session = factory.OpenSession())
            using (ITransaction transaction = session.BeginTransaction())
            {
                action(session);
                // If the action throws, Commit is skipped and nothing is committed.
                transaction.Commit();
            }
        }
    }
}
