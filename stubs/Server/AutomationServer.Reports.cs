// Stand-in for the automation server: what the reports ask for. The repository snapshot the
// reports build their trees from, the execution and audit events a where clause selects (read as
// the console's ReportManager writes it, by System.Data's DataTable.Select: #date# literals,
// AND/OR, quoted strings), and the schedule forecast. Executions recorded by runs are in the same
// ExecutionEvents list, so the reports show them too; so are the audit events recorded for
// log-ins and changes. The seed's events are placed relative to when the server loads.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BelveNex.Constructs.v11;

namespace BelveNex.ServerStandIn
{
    public partial class AutomationServer
    {
        /// <summary>
        /// The repository root and the four type roots under it: ReportManager adds these to every
        /// snapshot itself and refuses an ID twice.
        /// </summary>
        private static readonly string[] ReportRootIDs =
        {
            "{B1114A8C-6429-49ca-85AA-B09711BBCAB6}", "{589D12C2-1282-4466-B7E3-FE547509AF31}", "{E893A7FD-2758-4315-9181-93F8728332E5}",
            "{8E19BEB0-9625-4810-AF6E-5EAD7069E83C}", "{5B00CA35-3EFB-41ea-95C0-D8B50B9BFA9F}"
        };

        /// <summary>
        /// Every repository object but the ReportRootIDs and the workflows' items (the reports
        /// need none: runs are recorded against the task or process), conditions reported as
        /// ConstructType.Condition (the type the reports list them by).
        /// </summary>
        public List<AutomationObjectInfoConstruct> GetReportRepositoryContents()
        {
            lock (m_Lock)
            {
                List<AutomationObjectInfoConstruct> contents = m_Objects.Where(o => !(o is WorkflowItemConstruct) && !ReportRootIDs.Any(id => SameID(id, o.ID))).Select(ToInfo).ToList();
                contents.Where(info => info.Type == ConstructType.Trigger).ToList().ForEach(info => info.Type = ConstructType.Condition);
                return contents;
            }
        }

        /// <summary>
        /// The execution events the where clause selects (over their StartDateTime, ConstructID,
        /// ResultCode as a number, and the rest of their fields), oldest first.
        /// </summary>
        public List<ExecutionEventConstruct> GetExecutionEvents(string whereClause)
        {
            lock (m_Lock)
            {
                return SelectEvents(m_Seed.ExecutionEvents, whereClause, "StartDateTime");
            }
        }

        /// <summary>
        /// The audit events the where clause selects (over their EventDateTime and the rest of
        /// their fields), oldest first.
        /// </summary>
        public List<GeneralEventConstruct> GetGeneralEvents(string whereClause)
        {
            lock (m_Lock)
            {
                return SelectEvents(m_Seed.GeneralEvents, whereClause, "EventDateTime");
            }
        }

        /// <summary>
        /// The runs of these objects that start in the period, oldest first. The stand-in runs no
        /// schedules, so what it can foresee is only what it holds.
        /// </summary>
        public List<ExecutionEventConstruct> GetScheduleForecast(List<string> constructIDs, DateTime begin, DateTime end)
        {
            lock (m_Lock)
            {
                return m_Seed.ExecutionEvents
                    .Where(e => constructIDs.Any(id => SameID(id, e.ConstructID)) && e.StartDateTime >= begin.ToUniversalTime() && e.StartDateTime <= end.ToUniversalTime())
                    .OrderBy(e => e.StartDateTime)
                    .Select(Copy)
                    .ToList();
            }
        }

        /// <summary>
        /// Moves the seed's events to when the server loads, their spacing kept: the latest a few
        /// minutes before, so the reports' recent periods and the dashboard's show them.
        /// </summary>
        private void PlaceSeedEvents()
        {
            List<DateTime> times = m_Seed.ExecutionEvents.SelectMany(e => new[] { e.StartDateTime, e.EndDateTime }).Concat(m_Seed.GeneralEvents.Select(e => e.EventDateTime)).ToList();
            if (times.Count == 0)
            {
                return;
            }

            TimeSpan shift = DateTime.UtcNow.AddMinutes(-5) - times.Max();
            foreach (ExecutionEventConstruct run in m_Seed.ExecutionEvents)
            {
                run.StartDateTime += shift;
                run.EndDateTime += shift;
            }
            m_Seed.GeneralEvents.ForEach(e => e.EventDateTime += shift);
        }

        /// <summary>
        /// Records an audit event of the session's user on the object: "Nightly backup saved.".
        /// </summary>
        private void RecordAuditEvent(ObjectConstruct construct, string action)
        {
            RecordAuditEvent(construct.ID, construct.Type, m_SessionUserID, string.Format("{0} {1}.", construct.Name, action), StatusType.Success);
        }

        /// <summary>
        /// Records an audit event, as the server does for each log-in and each change the console
        /// asks of it; a failure is a warning.
        /// </summary>
        private void RecordAuditEvent(string constructID, ConstructType type, string userID, string text, StatusType status)
        {
            m_Seed.GeneralEvents.Add(new GeneralEventConstruct
            {
                ID = NewID(),
                Type = type,
                PrimaryConstructID = constructID,
                UserID = userID,
                EventDateTime = DateTime.UtcNow,
                EventText = text,
                EventType = status == StatusType.Success ? EventType.Information : EventType.Warning,
                StatusType = status
            });
        }

        /// <summary>
        /// Puts the events in a DataTable, one column per plain field (enums as their numbers),
        /// and returns copies of those the where clause selects, in the sort order.
        /// </summary>
        private static List<T> SelectEvents<T>(List<T> events, string whereClause, string sort) where T : ObjectConstruct
        {
            PropertyInfo[] fields = typeof(T).GetProperties()
                .Where(p => p.PropertyType.IsEnum || p.PropertyType.IsPrimitive || p.PropertyType == typeof(string) || p.PropertyType == typeof(DateTime))
                .ToArray();
            using (DataTable table = new DataTable { Locale = CultureInfo.InvariantCulture })
            {
                foreach (PropertyInfo field in fields)
                {
                    table.Columns.Add(field.Name, field.PropertyType.IsEnum ? typeof(int) : field.PropertyType);
                }
                DataColumn eventColumn = table.Columns.Add(" event", typeof(object));

                foreach (T item in events)
                {
                    DataRow row = table.NewRow();
                    foreach (PropertyInfo field in fields)
                    {
                        object value = field.GetValue(item);
                        row[field.Name] = value == null ? DBNull.Value : field.PropertyType.IsEnum ? Convert.ToInt32(value) : value;
                    }
                    row[eventColumn] = item;
                    table.Rows.Add(row);
                }

                return table.Select(whereClause, sort).Select(row => Copy((T)row[eventColumn])).ToList();
            }
        }
    }
}
