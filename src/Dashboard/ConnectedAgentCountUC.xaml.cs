/*
 * Shows a numeric reading passed to BindData (the widget's item type is Connected_Agents) as a
 * circular, semi-circular, linear or digital gauge, or as a timeline chart. The constructor fills
 * the settings combo boxes, builds the chart with 1800 zero points, and then reads the controls
 * into Settings. BindData pushes each reading into the gauges and into a fixed-length point
 * buffer, and only the last selected window of seconds from that buffer is shown on the chart.
 * ApplySettings copies a saved DashboardItemSettings into the controls, while ApplyNewSettings,
 * also run from Apply, reads the controls back into Settings, shows the chosen control and
 * restyles it; Cancel resets the controls from Settings without applying them.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Gauge;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Resources.SMC.GUI;

namespace BelveNex.SMC.GUI.Dashboard
{
    /// <summary>
    /// Interaction logic for ConnectedAgentCountUC.xaml
    /// </summary>
    public partial class ConnectedAgentCountUC : DashboardUCBase
    {
        #region Declarations

        /// <summary>
        /// When true, BindData picks the tick scale from each incoming value; SetGaugeScaling
        /// clears it for a fixed maximum and sets it again for Automatic or an index without a
        /// case.
        /// </summary>
        private bool m_IsAutoScale = true;

        //Around which time window to bound the chart to
        private int m_SampleCount;

        //Possible times that timeline plosts can represent.  Need to populate Combobox cboInterval with this information 
        private int[] IntervalSeconds;

        //Chart Limitation: Collection designed to only display 60 points; since more have to be added for time window bound min/max, keeping an entire elapsed data collection in memory for display at user request
        private ObservableDataSource<System.Windows.Point> m_ShownTimeLineSource;

        //All points of connected agent counts kept for display.
        private ObservableCollection<System.Windows.Point> m_AllPoints;

        //When chart opens up start counting time 
        private DateTime m_StartTime;

        //Calculate the Minimum/Start time for what is being displayed to user; fluxuates based on user request on time window to be displayed to user
        private DateTime m_StartMinusTime;
        /// <summary>
        /// Label provider of the chart's date-time axis, fetched in SetTimelineChart;
        /// ApplyNewSettings sets its TimelineBorder to the same brush as the line.
        /// </summary>
        private MayorDateTimeLabelProvider m_HorizontalAxisLabelProvider;

        //Line graph of the timeline; its stroke follows the selected color
        private LineGraph m_LineGraph;

        #endregion

        public ConnectedAgentCountUC()
        {
            InitializeComponent();
            // WPF groups radios by name across the whole window, so each widget names its own group.
            rdoCircularGauge.GroupName = rdoSemiCircularGauge.GroupName = rdoLinear.GroupName = rdoDigital.GroupName = rdoTimeline.GroupName = Guid.NewGuid().ToString();

            m_DashboardItemType = DashboardItemType.Connected_Agents;
            SetTitle();

            // A cboInterval index picks an entry here, and the last entry also sizes the point
            // buffer and the chart's axis span in SetTimelineChart.
            IntervalSeconds = new int[] { 60, 300, 1800 };
            for (int i = 0; i < IntervalSeconds.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                // Only 60 gets the singular unit; 300 and 1800 show as 5 and 30 with the plural.
                if (IntervalSeconds[i] == 60)
                {
                    item.Content = (IntervalSeconds[i] / 60).ToString() + " " + R.CommonMinute;
                }
                else
                {
                    item.Content = (IntervalSeconds[i] / 60).ToString() + " " + R.CommonMinutes;
                }
                cboInterval.Items.Add(item);
            }

            // Items go in Enum.GetValues order and ApplyNewSettings casts SelectedIndex straight
            // back to the enum, so each item's index must equal its enum value, which holds only
            // for values numbered from zero without gaps.
            foreach (DashboardThemesColor color in Enum.GetValues(typeof(DashboardThemesColor)))
            {
                cboColor.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(color));
            }

            foreach (DashboardThemesType type in Enum.GetValues(typeof(DashboardThemesType)))
            {
                cboTheme.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(type));
            }

            ExpandingControlHeight = 195;
            ExpandingControlWidth = 195;

            //assign datacontext and then styles in xaml will allow this control to react to value changes
            CircularGauge.DataContext = DashboardTheme;
            DigitalGauge.DataContext = DashboardTheme;
            LinearGauge.DataContext = DashboardTheme;

            // Order matters: Settings must exist before ApplyNewSettings writes into it, and
            // SetTimelineChart must run first because ApplyNewSettings sets
            // m_HorizontalAxisLabelProvider and m_LineGraph properties.
            Settings = new DashboardItemSettings();
            SetTimelineChart();
            ApplyNewSettings();
        }

        public override void BindData(object ReportMetric)
        {
            if (ReportMetric == null) return;
            double val = Convert.ToDouble(ReportMetric);

            // Auto-scale uses strict greater-than tiers: 75 lands in the 100 tier (major 10, minor
            // 1), exactly 50 stays in the 50 tier, and anything above 100, even above 500, gets a
            // 500 maximum.
            if (m_IsAutoScale)
            {
                if (val > 100)
                {
                    circularTickSet.Maximum = 500;
                    circularTickSet.MajorInterval = 50;
                    circularTickSet.MinorInterval = 5;
                    linearTickSet.Maximum = 500;
                    linearTickSet.MajorInterval = 50;
                    linearTickSet.MinorInterval = 5;
                }
                else if (val > 50)
                {
                    circularTickSet.Maximum = 100;
                    circularTickSet.MajorInterval = 10;
                    circularTickSet.MinorInterval = 1;
                    linearTickSet.Maximum = 100;
                    linearTickSet.MajorInterval = 10;
                    linearTickSet.MinorInterval = 1;
                }
                else if (val > 10)
                {
                    circularTickSet.Maximum = 50;
                    circularTickSet.MajorInterval = 5;
                    circularTickSet.MinorInterval = 1;
                    linearTickSet.Maximum = 50;
                    linearTickSet.MajorInterval = 5;
                    linearTickSet.MinorInterval = 1;
                }
                else
                {
                    circularTickSet.Maximum = 10;
                    circularTickSet.MajorInterval = 1;
                    circularTickSet.MinorInterval = 0;
                    linearTickSet.Maximum = 10;
                    linearTickSet.MajorInterval = 1;
                    linearTickSet.MinorInterval = 0;
                }
            }

            CircularGaugeNeedle.Value = val;
            // The digital gauge shows an integer; Convert.ToInt32 rounds halves to even, so 2.5
            // shows 2 and 3.5 shows 4.
            DigitalGauge.Value = (Convert.ToInt32(val));
            LinearGaugeBar.Value = val;

            //Take out the very first point
            m_AllPoints.RemoveAt(0);
            //Add a new point to the very end of the collection.
            System.Windows.Point point = new System.Windows.Point
            {
                Y = val,
                X = (DateTime.Now - m_StartMinusTime).TotalSeconds
            };
            // Removing one point and adding one keeps m_AllPoints at the 1800 points
            // SetTimelineChart preloaded, so it holds the last 1800 readings however often
            // BindData runs.
            m_AllPoints.Add(point);

            //Here clears the display data source collection and then put available times in only the last portion of the collection.
            m_ShownTimeLineSource.Collection.Clear();
            // X counts seconds since m_StartMinusTime, so this keeps readings younger than
            // m_SampleCount seconds: with a 300-second window, 2000 seconds after m_StartMinusTime
            // only points with X above 1700 are shown. While m_SampleCount is still 0 because the
            // timeline was never applied, nothing passes the filter.
            m_ShownTimeLineSource.AppendMany(m_AllPoints.Where(p => p.X > (DateTime.Now - m_StartMinusTime).TotalSeconds - m_SampleCount));
        }

        /// <summary>
        /// Pushes a saved settings object into the controls and then lets ApplyNewSettings read
        /// them back; a null argument resets every control to its first item and checks the
        /// circular gauge.
        /// </summary>
        public override void ApplySettings(DashboardItemSettings settings)
        {
            if (settings != null)
            {
                // Set when any field differs from the current Settings. This local exists only
                // inside the if block, so the call after the block still reaches the method of the
                // same name.
                bool ApplyNewSettings = false;
                if (Settings.CounterControlType != settings.CounterControlType)
                {
                    // Any control type without its own case, including CircularGauge, checks the
                    // circular radio.
                    switch (settings.CounterControlType)
                    {
                        case CounterControlType.SemiCircularGauge:
                            rdoSemiCircularGauge.IsChecked = true;
                            break;
                        case CounterControlType.LinearGauge:
                            rdoLinear.IsChecked = true;
                            break;
                        case CounterControlType.Digital:
                            rdoDigital.IsChecked = true;
                            break;
                        case CounterControlType.Timeline:
                            rdoTimeline.IsChecked = true;
                            break;
                        case CounterControlType.CircularGauge:
                        default:
                            rdoCircularGauge.IsChecked = true;
                            break;
                    }
                    ApplyNewSettings = true;
                }
                if (Settings.DashboardThemesColor != settings.DashboardThemesColor)
                {
                    cboColor.SelectedIndex = (int)settings.DashboardThemesColor;
                    ApplyNewSettings = true;
                }
                if (Settings.DashboardThemesType != settings.DashboardThemesType)
                {
                    cboTheme.SelectedIndex = (int)settings.DashboardThemesType;
                    ApplyNewSettings = true;
                }
                if (Settings.DashboardGaugeMax != settings.DashboardGaugeMax)
                {
                    // Gauge maximum and interval are stored as combo indexes, while orientation is
                    // matched by its text.
                    cboGaugeMax.SelectedIndex = settings.DashboardGaugeMax;
                    ApplyNewSettings = true;
                }
                if (Settings.LinearGaugeOrientation != settings.LinearGaugeOrientation)
                {
                    cboOrientation.Text = settings.LinearGaugeOrientation;
                    ApplyNewSettings = true;
                }
                if (Settings.TimelineInterval != settings.TimelineInterval)
                {
                    cboInterval.SelectedIndex = settings.TimelineInterval;
                    ApplyNewSettings = true;
                }

                // When something differed, the caller's object becomes Settings and
                // ApplyNewSettings below overwrites its fields with what the controls hold; with
                // no difference the current object is kept and refreshed the same way.
                if (ApplyNewSettings)
                {
                    Settings = settings;
                }
            }
            else
            {
                rdoCircularGauge.IsChecked = true;
                cboOrientation.SelectedIndex = 0;
                cboTheme.SelectedIndex = 0;
                cboColor.SelectedIndex = 0;
                cboGaugeMax.SelectedIndex = 0;
                cboInterval.SelectedIndex = 0;
            }

            ApplyNewSettings();
        }

        protected override void SetTitle()
        {
            widgetTitle.Text = DashboardCollectionConstruct.GetLocalizedFieldName(DashboardItemType);
        }

        /// <summary>
        /// The first checked radio among linear, digital and timeline decides what is shown;
        /// anything else shows the circular gauge, recorded as semi-circular or circular.
        /// SetGaugeScaling runs only in the linear and circular branches, so with digital or
        /// timeline shown the auto-scale flag keeps its last value.
        /// </summary>
        private void ApplyNewSettings()
        {
            if (rdoLinear.IsChecked.HasValue && rdoLinear.IsChecked.Value)
            {
                Settings.CounterControlType = CounterControlType.LinearGauge;
                CircularGauge.Visibility = Visibility.Collapsed;
                TimelinePanel.Visibility = Visibility.Collapsed;
                DigitalGauge.Visibility = Visibility.Collapsed;
                LinearGauge.Visibility = Visibility.Visible;
                SetGaugeScaling();
            }
            else if (rdoDigital.IsChecked.HasValue && rdoDigital.IsChecked.Value)
            {
                Settings.CounterControlType = CounterControlType.Digital;
                CircularGauge.Visibility = Visibility.Collapsed;
                LinearGauge.Visibility = Visibility.Collapsed;
                TimelinePanel.Visibility = Visibility.Collapsed;
                DigitalGauge.Visibility = Visibility.Visible;
            }
            else if (rdoTimeline.IsChecked.HasValue && rdoTimeline.IsChecked.Value)
            {
                Settings.CounterControlType = CounterControlType.Timeline;
                CircularGauge.Visibility = Visibility.Collapsed;
                LinearGauge.Visibility = Visibility.Collapsed;
                DigitalGauge.Visibility = Visibility.Collapsed;
                TimelinePanel.Visibility = Visibility.Visible;
                // With no interval selected (SelectedIndex -1), the first span is used.
                m_SampleCount = IntervalSeconds[Math.Max(0, cboInterval.SelectedIndex)];
            }
            else
            {
                // Both circular kinds use the same CircularGauge element; the only difference
                // recorded here is the CounterControlType later passed to SetThemeType.
                if (rdoSemiCircularGauge.IsChecked.HasValue && rdoSemiCircularGauge.IsChecked.Value)
                {
                    Settings.CounterControlType = CounterControlType.SemiCircularGauge;
                }
                else
                {
                    Settings.CounterControlType = CounterControlType.CircularGauge;
                }
                LinearGauge.Visibility = Visibility.Collapsed;
                TimelinePanel.Visibility = Visibility.Collapsed;
                DigitalGauge.Visibility = Visibility.Collapsed;
                CircularGauge.Visibility = Visibility.Visible;
                SetGaugeScaling();
            }

            // Theme type is set after the branches above because SetThemeType also takes the
            // control type they just stored.
            Settings.DashboardThemesType = (DashboardThemesType)Enum.ToObject(typeof(DashboardThemesType), cboTheme.SelectedIndex);
            m_DashboardTheme.SetThemeType(Settings.DashboardThemesType, Settings.CounterControlType);

            Settings.DashboardThemesColor = (DashboardThemesColor)Enum.ToObject(typeof(DashboardThemesColor), cboColor.SelectedIndex);
            m_DashboardTheme.SetThemeColor(Settings.DashboardThemesColor);

            Settings.LinearGaugeOrientation = cboOrientation.Text;
            m_DashboardTheme.SetLinearGaugeOrientation(cboOrientation.Text);

            // Kept as an index, the same one ApplySettings and btnCancel_Click write back into
            // cboInterval.
            Settings.TimelineInterval = cboInterval.SelectedIndex;

            // White is the one color that gives the line and the axis border a fixed black; every
            // other color reuses the theme's background brush for both.
            if (Settings.DashboardThemesColor == DashboardThemesColor.White)
            {
                m_HorizontalAxisLabelProvider.TimelineBorder = Brushes.Black;
                m_LineGraph.Stroke = Brushes.Black;
            }
            else
            {
                m_HorizontalAxisLabelProvider.TimelineBorder = m_DashboardTheme.BackgroundBrush;
                m_LineGraph.Stroke = m_DashboardTheme.BackgroundBrush;
            }
        }

        /// <summary>
        /// Records the selected maximum and sets both tick sets to it; the four fixed tiers match
        /// the ones BindData picks automatically. Automatic, or an index with no case such as -1,
        /// turns auto-scale back on and leaves the tick sets unchanged until the next BindData
        /// call.
        /// </summary>
        private void SetGaugeScaling()
        {
            Settings.DashboardGaugeMax = cboGaugeMax.SelectedIndex;
            m_IsAutoScale = false;

            //cboGaugeMax items should align with case statements below
            switch (cboGaugeMax.SelectedIndex)
            {
                case (int)DashboardGaugeMax.TenMax:
                    circularTickSet.Maximum = 10;
                    circularTickSet.MajorInterval = 1;
                    circularTickSet.MinorInterval = 0;
                    linearTickSet.Maximum = 10;
                    linearTickSet.MajorInterval = 1;
                    linearTickSet.MinorInterval = 0;
                    break;
                case (int)DashboardGaugeMax.FiftyMax:
                    circularTickSet.Maximum = 50;
                    circularTickSet.MajorInterval = 5;
                    circularTickSet.MinorInterval = 1;
                    linearTickSet.Maximum = 50;
                    linearTickSet.MajorInterval = 5;
                    linearTickSet.MinorInterval = 1;
                    break;
                case (int)DashboardGaugeMax.HundredMax:
                    circularTickSet.Maximum = 100;
                    circularTickSet.MajorInterval = 10;
                    circularTickSet.MinorInterval = 1;
                    linearTickSet.Maximum = 100;
                    linearTickSet.MajorInterval = 10;
                    linearTickSet.MinorInterval = 1;
                    break;
                case (int)DashboardGaugeMax.FiveHundredMax:
                    circularTickSet.Maximum = 500;
                    circularTickSet.MajorInterval = 50;
                    circularTickSet.MinorInterval = 5;
                    linearTickSet.Maximum = 500;
                    linearTickSet.MajorInterval = 50;
                    linearTickSet.MinorInterval = 5;
                    break;
                case (int)DashboardGaugeMax.Automatic:
                default:
                    m_IsAutoScale = true;
                    break;
            }
        }

        /// <summary>
        /// Runs once, from the constructor: the time origin, the 1800 zero points and the axis span
        /// all come from the last IntervalSeconds entry.
        /// </summary>
        private void SetTimelineChart()
        {
            m_StartTime = DateTime.Now;

            //The first instance of IntervalSeconds references the time window that you want displayed in the data source panel so that the time appears blank.  
            //The second instance of IntervalSeconds references a count that you want for data source (just enough to keep graph display appearance in the center)
            m_StartMinusTime = DateTime.Now.AddSeconds(-1 * IntervalSeconds[IntervalSeconds.Length - 1]);
            m_AllPoints = new ObservableCollection<System.Windows.Point>();
            m_ShownTimeLineSource = new ObservableDataSource<System.Windows.Point>();
            // i runs from 1800 down to 1, so X goes 0, 1, ..., 1799 with Y 0: one blank point per
            // second before the chart started, filling the buffer that BindData later shifts.
            for (int i = IntervalSeconds[IntervalSeconds.Length - 1]; i > 0; i--)
            {
                m_AllPoints.Add(new System.Windows.Point((IntervalSeconds[IntervalSeconds.Length - 1] - i), 0));
            }

            //Format Data Source above to ensure time appears in the correct location
            HorizontalDateTimeAxis horizontalDateTimeAxis = TimelineChart.HorizontalAxis as HorizontalDateTimeAxis;
            // These as-casts are followed by member access, so an axis that is not a
            // HorizontalDateTimeAxis throws here; a label provider of another type leaves the
            // field null and ApplyNewSettings then throws on it.
            DateTimeAxisControl dateTimeAxisControl = horizontalDateTimeAxis.Content as DateTimeAxisControl;
            m_HorizontalAxisLabelProvider = dateTimeAxisControl.MayorLabelProvider as MayorDateTimeLabelProvider;

            // Identity mapping: each Point's X and Y are plotted unchanged.
            m_ShownTimeLineSource.SetXYMapping(p => p);
            // Maps X to time: X = 0 is m_StartMinusTime and X = 1800 is m_StartTime. X therefore
            // counts seconds since m_StartMinusTime, and BindData computes its X values the same
            // way.
            TimelineChart.SetHorizontalAxisMapping(0, m_StartMinusTime, IntervalSeconds[IntervalSeconds.Length - 1], m_StartTime);

            // The CornflowerBlue stroke is replaced as soon as the constructor calls
            // ApplyNewSettings; the graph is then looked up as the chart's last child, so that
            // lookup must stay directly after this call.
            TimelineChart.AddLineGraph(m_ShownTimeLineSource, Colors.CornflowerBlue, 2);
            //Obtain LineGraph object so that its color can be changed when the color control setting is changed
            m_LineGraph = TimelineChart.Children[TimelineChart.Children.Count - 1] as LineGraph;

            TimelineChart.LegendVisible = false;
        }

        #region private events

        /// <summary>
        /// Collapses mainPanel; btnApply_Click and btnCancel_Click make it visible again.
        /// </summary>
        private void Settings_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mainPanel.Visibility == Visibility.Visible) mainPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Assumes the parent is a DragCanvas; under any other parent the as-cast yields null and
        /// the Remove call throws.
        /// </summary>
        private void Close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DragCanvas canvas = Parent as DragCanvas;
            canvas.Children.Remove(this);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is copied into Settings here; the controls are set back from Settings.
            switch (Settings.CounterControlType)
            {
                case CounterControlType.SemiCircularGauge:
                    rdoSemiCircularGauge.IsChecked = true;
                    break;
                case CounterControlType.LinearGauge:
                    rdoLinear.IsChecked = true;
                    break;
                case CounterControlType.Digital:
                    rdoDigital.IsChecked = true;
                    break;
                case CounterControlType.Timeline:
                    rdoTimeline.IsChecked = true;
                    break;
                case CounterControlType.CircularGauge:
                default:
                    rdoCircularGauge.IsChecked = true;
                    break;
            }
            // Values go back as indexes and text, the reverse of what ApplyNewSettings reads;
            // ApplyNewSettings is not called, so the shown widget stays as last applied.
            cboColor.SelectedIndex = (int)Settings.DashboardThemesColor;
            cboTheme.SelectedIndex = (int)Settings.DashboardThemesType;
            cboGaugeMax.SelectedIndex = Settings.DashboardGaugeMax;
            cboOrientation.Text = Settings.LinearGaugeOrientation;
            cboInterval.SelectedIndex = Settings.TimelineInterval;
            mainPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Commits the current control state through ApplyNewSettings, which also switches the
        /// visible gauge, before showing mainPanel again.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            ApplyNewSettings();
            mainPanel.Visibility = Visibility.Visible;
        }

        #endregion   
    }
}
