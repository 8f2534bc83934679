/*
 * Base WPF user control for execution report charts, together with the aggregation that feeds
 * them. BindData passes ordered execution rows to ChartExecutions.Add. That method folds the rows
 * into the control's two dictionaries, one holding result counts and min/max/average seconds per
 * construct and one holding time spans per instance, and returns the totals sorted by name. The
 * subclass's LoadChart then draws those totals. Subclasses also supply the tree view, the date
 * range and a help topic, which F1 or the More Info button opens. Chart options are dependency
 * properties that XAML can bind, and three events let the host reload the chart or the tree, or
 * stop loading.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Input;
using System.Collections.ObjectModel;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.Constructs.v11;
using System.Linq;
using System.Windows.Controls;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.Reports
{
    public abstract class ChartBase : System.Windows.Controls.UserControl
    {
        #region Private Vars

        protected readonly TimeSpan m_Daylength = new TimeSpan(23, 59, 59);
        /// <summary>
        /// Totals keyed by ConstructID, passed by reference to ChartExecutions.Add; entries persist
        /// between BindData calls, so a second batch adds to the first batch's counts.
        /// </summary>
        protected readonly Dictionary<string, ChartViewExecutionsConstruct> m_ExecutionDictionary = new Dictionary<string,ChartViewExecutionsConstruct>();

        /// <summary>
        /// Spans keyed by InstanceID, filled only when InfoManagerConstants.MASTER_SWITCH is set;
        /// because they persist, rows of one instance arriving in separate batches extend the same
        /// span.
        /// </summary>
        protected readonly Dictionary<string, ExecutionDuration> m_DurationDictionary = new Dictionary<string, ExecutionDuration>();

        #endregion

        #region Constructor

        public ChartBase()
        {
            // PreviewKeyDown tunnels down from the window, so this handler sees F1 before any
            // child control inside the chart does.
            this.PreviewKeyDown += ChartBase_PreviewKeyDown;
        }

        #endregion

        #region More Info

        private void ChartBase_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                btnMoreInfo_Clicked(this, e);
                // Marking the key handled stops the routed event here, so the focused child never
                // receives F1 and one press opens help once.
                e.Handled = true;
            }
        }

        protected void btnMoreInfo_Clicked(object sender, RoutedEventArgs e)
        {
            // Any failure while opening the help topic is reported through ExceptionManager
            // instead of escaping into the WPF input handling.
            try
            {
                LaunchHelp();
            }
            catch (System.Exception ex)
            {
                BelveNex.Utilities.v11.ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        public void LaunchHelp()
        {
            BelveNex.Utilities.v11.HelpManager.OpenTopic(m_HelpTopic);
        }

        #endregion

        #region Delegates

        /// <summary>
        /// The three events below carry no arguments; each Raise method invokes handlers only when
        /// at least one is attached, so raising with no subscribers does nothing.
        /// </summary>
        public delegate void ReloadChartViewDelegate();
        public event ReloadChartViewDelegate ReloadChartView;

        protected void RaiseReloadChartView()
        {
            if (ReloadChartView != null) ReloadChartView();
        }

        public delegate void ReloadRepositoryTreeViewDelegate();
        public event ReloadRepositoryTreeViewDelegate ReloadRepositoryTreeView;

        protected void RaiseReloadRepositoryTreeView()
        {
            if (ReloadRepositoryTreeView != null) ReloadRepositoryTreeView();
        }
        
        public delegate void StopChartViewLoadingDelegate();
        public event StopChartViewLoadingDelegate StopChartViewLoading;

        protected void RaiseStopChartViewLoading()
        {
            if (StopChartViewLoading != null) StopChartViewLoading();
        }

        #endregion

        #region Properties

        public ObservableCollection<BelveNex.SMC.GUI.Constructs.ChartViewExecutionsConstruct> ChartData
        {
            get
            {
                return (ObservableCollection<BelveNex.SMC.GUI.Constructs.ChartViewExecutionsConstruct>)GetValue(ChartDataProperty);
            }
            set
            {
                SetValue(ChartDataProperty, value);
            }
        }

        public int LabelPosition
        {
            get
            {
                return (int)GetValue(LabelPositionProperty);
            }
            set
            {
                SetValue(LabelPositionProperty, value);
            }
        }

        public int ChartModel
        {
            get
            {
                return (int)GetValue(ChartModelProperty);
            }
            set
            {
                SetValue(ChartModelProperty, value);
            }
        }

        public bool ShowMirror
        {
            get
            {
                return (bool)GetValue(ShowMirrorProperty);
            }
            set
            {
                SetValue(ShowMirrorProperty, value);
            }
        }

        public bool ShowLabels
        {
            get
            {
                return (bool)GetValue(ShowLabelsProperty);
            }
            set
            {
                SetValue(ShowLabelsProperty, value);
            }
        }

        public bool AlternateView
        {
            get
            {
                return (bool)GetValue(AlternateViewProperty);
            }
            set
            {
                SetValue(AlternateViewProperty, value);
            }
        }

        protected bool m_ControlIsInitializing = false;


        /// <summary>
        /// Assigned from outside the control, but only this class and its subclasses can read it
        /// back.
        /// </summary>
        public IOperationManager OperationManager
        {
            protected get;
            set;
        }

        /// <summary>
        /// Each chart subclass exposes its own tree view and reporting range; the base only
        /// declares them.
        /// </summary>
        public abstract TreeView RepositoryTreeView
        {
            get;
        }

        public abstract DateTime StartDateTime
        {
            get;
        }

        public abstract DateTime EndDateTime
        {
            get;
        }

#endregion


        #region Pseudo Events

        /// <summary>
        /// Topic that LaunchHelp opens; subclasses assign it, and until they do it holds the enum's
        /// default value.
        /// </summary>
        protected HelpTopics m_HelpTopic = default(HelpTopics);

        #endregion

        #region DependencyProperties

        /// <summary>
        /// WPF bindings, styles and animations call GetValue and SetValue directly, so logic added
        /// to the CLR wrappers above would not run for them.
        /// </summary>
        public static readonly DependencyProperty ChartDataProperty = DependencyProperty.Register("ChartData", typeof(ObservableCollection<BelveNex.SMC.GUI.Constructs.ChartViewExecutionsConstruct>), typeof(ChartBase), new PropertyMetadata());
        /// <summary>
        /// LabelPosition and AlternateView register no default, so they start at 0 and false;
        /// ChartData starts null.
        /// </summary>
        public static readonly DependencyProperty LabelPositionProperty = DependencyProperty.Register("LabelPosition", typeof(int), typeof(ChartBase), new PropertyMetadata());
        /// <summary>
        /// ChartModel reads 4 until something sets it; ShowMirror starts false and ShowLabels
        /// starts true.
        /// </summary>
        public static readonly DependencyProperty ChartModelProperty = DependencyProperty.Register("ChartModel", typeof(int), typeof(ChartBase), new PropertyMetadata(4));
        public static readonly DependencyProperty ShowMirrorProperty = DependencyProperty.Register("ShowMirror", typeof(bool), typeof(ChartBase), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowLabelsProperty = DependencyProperty.Register("ShowLabels", typeof(bool), typeof(ChartBase), new PropertyMetadata(true));
        public static readonly DependencyProperty AlternateViewProperty = DependencyProperty.Register("AlternateView", typeof(bool), typeof(ChartBase), new PropertyMetadata());

        #endregion

        #region v12.0 - Modifications

        /// <summary>
        /// Aggregation runs on the calling thread before LoadChart receives the sorted totals; the
        /// dictionaries are not cleared here, so the totals include every earlier batch.
        /// </summary>
        internal void BindData(IOrderedEnumerable<TabularExecutionEventsConstruct> itemsList)
        {
            LoadChart(ChartExecutions.Add(itemsList, m_ExecutionDictionary, m_DurationDictionary));
        }
        /// <summary>
        /// BindData calls LoadChart with the aggregated totals; subclasses implement both LoadChart
        /// and LoadingChanged.
        /// </summary>
        internal abstract void LoadingChanged(bool IsStarting);
        internal abstract void LoadChart(IEnumerable<ChartViewExecutionsConstruct> chartItems);

        /// <summary>
        /// A name as one field of an exported CSV row: quoted, with its quotes doubled, when it
        /// holds a comma, a quote or a line break.
        /// </summary>
        protected static string EscapeCsvField(string value)
        {
            // Null, empty input and text containing none of the four special characters come back
            // unchanged.
            if (string.IsNullOrEmpty(value) || value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return value;
            // Example: say "hi" becomes "say ""hi""", and a,b becomes "a,b".
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        #endregion
    }

    /// <summary>
    /// Span of one run instance, keyed by InstanceID in ChartBase's m_DurationDictionary.
    /// </summary>
    public class ExecutionDuration
    {
        /// <summary>
        /// Start begins at DateTime.MaxValue and end at DateTime.MinValue, so the first row's time
        /// replaces both in ChartExecutions.Add.
        /// </summary>
        public ExecutionDuration(string instanceID, string constructID)
        {
            StartTime = DateTime.MaxValue;
            EndTime = DateTime.MinValue;

            InstanceID = instanceID;
            ConstructID = constructID;
        }
        public string InstanceID { get; private set; }
        public string ConstructID { get; private set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        /// <summary>
        /// Seconds from StartTime to EndTime; spans set from rows starting at 10:00:00 and 10:00:05
        /// give 5.
        /// </summary>
        public double Duration { get { return (EndTime - StartTime).TotalSeconds; } }
    }

    /// <summary>
    /// ChartBase's aggregation, kept apart from the control so it runs without one: adds the
    /// execution rows to ChartBase's totals per construct (m_ExecutionDictionary) and run spans
    /// per instance (m_DurationDictionary), and returns the totals sorted by Name.
    /// </summary>
    internal static class ChartExecutions
    {
        /// <summary>
        /// Mutates both dictionaries it is given and returns a deferred OrderBy over
        /// executionDictionary.Values, so the sorting happens only when the caller enumerates the
        /// result.
        /// </summary>
        internal static IEnumerable<ChartViewExecutionsConstruct> Add(IEnumerable<TabularExecutionEventsConstruct> itemsList, Dictionary<string, ChartViewExecutionsConstruct> executionDictionary, Dictionary<string, ExecutionDuration> durationDictionary)
        {
            // With MASTER_SWITCH set, each construct's durations come from instance spans built
            // from the rows' Start times; otherwise each row's own Duration is used and
            // durationDictionary is left untouched.
            if (InfoManagerConstants.MASTER_SWITCH)
            {
                foreach (TabularExecutionEventsConstruct tabularExecution in itemsList)
                {
                    // An instance's first row creates its span entry, recording that row's
                    // ConstructID.
                    if (!durationDictionary.ContainsKey(tabularExecution.InstanceID))
                    {
                        ExecutionDuration duration = new ExecutionDuration(tabularExecution.InstanceID, tabularExecution.ConstructID);
                        durationDictionary.Add(tabularExecution.InstanceID, duration);
                    }

                    // The span widens back to the earliest Start seen for the instance.
                    if (durationDictionary[tabularExecution.InstanceID].StartTime > tabularExecution.Start)
                    {
                        durationDictionary[tabularExecution.InstanceID].StartTime = tabularExecution.Start;
                    }

                    // EndTime is also taken from Start values, so it becomes the latest Start
                    // seen; an instance with a single row has a span of 0 seconds.
                    if (durationDictionary[tabularExecution.InstanceID].EndTime < tabularExecution.Start)
                    {
                        durationDictionary[tabularExecution.InstanceID].EndTime = tabularExecution.Start;
                    }

                    // A construct's display name is fixed by its first row as Path directly
                    // followed by Name, with nothing inserted between them.
                    if (!executionDictionary.ContainsKey(tabularExecution.ConstructID))
                    {
                        ChartViewExecutionsConstruct newEntry = new ChartViewExecutionsConstruct();
                        newEntry.Name = tabularExecution.Path + tabularExecution.Name;
                        executionDictionary.Add(tabularExecution.ConstructID, newEntry);
                    }

                    // Exception and Failure both increment the Failure counter.
                    switch (tabularExecution.ResultCode)
                    {
                        case BelveNex.Constructs.v11.ConstructRunResultType.Aborted:
                            executionDictionary[tabularExecution.ConstructID].Aborted++;
                            break;
                        case BelveNex.Constructs.v11.ConstructRunResultType.Exception:
                        case BelveNex.Constructs.v11.ConstructRunResultType.Failure:
                            executionDictionary[tabularExecution.ConstructID].Failure++;
                            break;
                        case BelveNex.Constructs.v11.ConstructRunResultType.Stopped:
                            executionDictionary[tabularExecution.ConstructID].Stopped++;
                            break;
                        case BelveNex.Constructs.v11.ConstructRunResultType.Success:
                            executionDictionary[tabularExecution.ConstructID].Success++;
                            break;
                        case BelveNex.Constructs.v11.ConstructRunResultType.TimedOut:
                            executionDictionary[tabularExecution.ConstructID].TimedOut++;
                            break;
                        default:
                            // Rows with any other result code have still shaped the instance span
                            // above, but they add nothing to the construct's counters, min, max or
                            // average.
                            continue;
                    }

                    // The duration used is the instance's span as it stands after this row, so an
                    // instance with several counted rows contributes once per row.
                    if (durationDictionary[tabularExecution.InstanceID].Duration < executionDictionary[tabularExecution.ConstructID].Minimum)
                    {
                        executionDictionary[tabularExecution.ConstructID].Minimum = durationDictionary[tabularExecution.InstanceID].Duration;
                    }

                    if (durationDictionary[tabularExecution.InstanceID].Duration > executionDictionary[tabularExecution.ConstructID].Maximum)
                    {
                        executionDictionary[tabularExecution.ConstructID].Maximum = durationDictionary[tabularExecution.InstanceID].Duration;
                    }

                    // Running average without a stored sum: the total is rebuilt as Average times
                    // Count, the new value is added, and the result is divided by the new Count
                    // and rounded to 3 places; e.g. Average 2.0 over 3 rows plus a 6 gives 12/4 =
                    // 3.0.
                    double totalDuration = executionDictionary[tabularExecution.ConstructID].Average * executionDictionary[tabularExecution.ConstructID].Count;
                    totalDuration += durationDictionary[tabularExecution.InstanceID].Duration;
                    executionDictionary[tabularExecution.ConstructID].Count++;
                    executionDictionary[tabularExecution.ConstructID].Average = Math.Round(totalDuration / executionDictionary[tabularExecution.ConstructID].Count,3);
                }
            }
            else
            {
                foreach (TabularExecutionEventsConstruct tabularExecution in itemsList)
                {
                    // Rows whose Start or End, converted to UTC, is not after
                    // InfoManager.GetMinDateTime() are skipped entirely and counted nowhere.
                    if (tabularExecution.Start.ToUniversalTime() > InfoManager.GetMinDateTime() && tabularExecution.End.ToUniversalTime() > InfoManager.GetMinDateTime())
                    {
                        if (!executionDictionary.ContainsKey(tabularExecution.ConstructID))
                        {
                            ChartViewExecutionsConstruct newEntry = new ChartViewExecutionsConstruct();
                            newEntry.Name = tabularExecution.Path + tabularExecution.Name;
                            executionDictionary.Add(tabularExecution.ConstructID, newEntry);
                        }

                        // Min and max use the duration rounded to 3 places, while the average
                        // below adds the unrounded seconds.
                        double temp = Math.Round(tabularExecution.Duration.TotalSeconds, 3);

                        if (temp < executionDictionary[tabularExecution.ConstructID].Minimum)
                        {
                            executionDictionary[tabularExecution.ConstructID].Minimum = temp;
                        }

                        if (temp > executionDictionary[tabularExecution.ConstructID].Maximum)
                        {
                            executionDictionary[tabularExecution.ConstructID].Maximum = temp;
                        }

                        double totalDuration = executionDictionary[tabularExecution.ConstructID].Average * executionDictionary[tabularExecution.ConstructID].Count;
                        totalDuration += tabularExecution.Duration.TotalSeconds;
                        executionDictionary[tabularExecution.ConstructID].Count++;
                        executionDictionary[tabularExecution.ConstructID].Average = Math.Round(totalDuration / executionDictionary[tabularExecution.ConstructID].Count, 3);

                        // In this branch the counters update after the duration statistics, and a
                        // row with an unlisted result code still counts toward Count and the
                        // average.
                        switch (tabularExecution.ResultCode)
                        {
                            case BelveNex.Constructs.v11.ConstructRunResultType.Aborted:
                                executionDictionary[tabularExecution.ConstructID].Aborted++;
                                break;
                            case BelveNex.Constructs.v11.ConstructRunResultType.Exception:
                            case BelveNex.Constructs.v11.ConstructRunResultType.Failure:
                                executionDictionary[tabularExecution.ConstructID].Failure++;
                                break;
                            case BelveNex.Constructs.v11.ConstructRunResultType.Stopped:
                                executionDictionary[tabularExecution.ConstructID].Stopped++;
                                break;
                            case BelveNex.Constructs.v11.ConstructRunResultType.Success:
                                executionDictionary[tabularExecution.ConstructID].Success++;
                                break;
                            case BelveNex.Constructs.v11.ConstructRunResultType.TimedOut:
                                executionDictionary[tabularExecution.ConstructID].TimedOut++;
                                break;
                        }
                    }
                }
            }

            foreach (ChartViewExecutionsConstruct construct in executionDictionary.Values)
            {
                // A Minimum still at double.MaxValue, or a Maximum still at double.MinValue, is
                // the extreme the comparisons start from; it is reported as 0 instead.
                if (construct.Minimum == double.MaxValue)
                {
                    construct.Minimum = 0.0;
                }

                if (construct.Maximum == double.MinValue)
                {
                    construct.Maximum = 0.0;
                }
            }

            // OrderBy is stable, so constructs sharing a display name keep their dictionary order
            // relative to each other.
            return executionDictionary.Values.OrderBy(cec => cec.Name);
        }
    }
}
