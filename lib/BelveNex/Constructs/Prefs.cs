/*
 * Holds the console user's desktop and report preferences as plain settable properties, with no
 * logic of their own; the report preferences carry a list of per-chart settings.
 */
using System;
using System.Collections.Generic;

namespace BelveNex.Constructs.v11
{
    /// <summary>
    /// The console user's own preferences.
    /// </summary>
    public class AMADesktopUserPrefsConstruct : ObjectConstruct
    {
        /// <summary>
        /// Chooses among the DoubleClickAction values: Properties, Edit or Run.
        /// </summary>
        public DoubleClickAction DoubleClick { get; set; }
        public bool ConfirmDelete { get; set; }
        public bool AlwaysAskToAuthenticate { get; set; }
        public bool FastPanels { get; set; }
        public bool UseWizard { get; set; }
        public bool AllowOnlyOneInstance { get; set; }
        public bool ShowAlternatingRows { get; set; }
        public bool HeaderPanelExpanded { get; set; }
        public int DockWindowsOpenState { get; set; }

        /// <summary>
        /// Each of the three event kinds (general, execution, audit) has its own subscription
        /// level: None, UserGeneratedOnly or All.
        /// </summary>
        public EventSubscriptionTypes GeneralEventSubscriptionType { get; set; }
        public EventSubscriptionTypes ExecutionEventSubscriptionType { get; set; }
        public EventSubscriptionTypes AuditEventSubscriptionType { get; set; }
        public bool ShowDisabledWorkflowTriggered { get; set; }

        public bool AutomaticallyCheckProductVersion { get; set; }
        /// <summary>
        /// The frequency reuses ScheduleType, so any of its values, Secondly through Holidays, can
        /// be stored here.
        /// </summary>
        public ScheduleType ProductCheckFrequency { get; set; }

        /// <summary>
        /// When the console last asked the server for a newer version (UTC).
        /// </summary>
        public DateTime LastProductCheck { get; set; }
    }

    /// <summary>
    /// The console user's report preferences: saved grid layouts and chart settings.
    /// </summary>
    public class SMCReportingPrefsConstruct : ObjectConstruct
    {
        public bool ReportFitToPage { get; set; }
        /// <summary>
        /// Each layout is an opaque byte array kept per report; it stays null until a layout is
        /// saved. The agents and users reports each keep two, one for the main grid and one for the
        /// detail grid.
        /// </summary>
        public byte[] AuditEventsReportLayout { get; set; }
        public byte[] ExecutionEventsReportLayout { get; set; }
        public byte[] WorkFlowTriggersReportLayout { get; set; }
        public byte[] RepositoryContentReportLayout { get; set; }
        public byte[] AgentsReportMainLayout { get; set; }
        public byte[] AgentsReportDetailLayout { get; set; }
        public byte[] UsersReportMainLayout { get; set; }
        public byte[] UsersReportDetailLayout { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null, so entries can be added at once; each entry's
        /// ChartType tells which report's chart it describes.
        /// </summary>
        public List<SMCChartPrefsConstruct> ChartPreferences { get; set; } = new List<SMCChartPrefsConstruct>();
    }

    /// <summary>
    /// Settings of one chart; ChartType is the report type's number.
    /// </summary>
    public class SMCChartPrefsConstruct
    {
        public int ChartType { get; set; }
        public int ChartModel { get; set; }
        public bool ShowMirror { get; set; }
        public bool AlternateView { get; set; }
        public int LabelPosition { get; set; }
    }
}
