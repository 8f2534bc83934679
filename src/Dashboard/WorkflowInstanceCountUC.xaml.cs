/*
 * Shows one numeric metric, passed in through BindData, as a circular, semicircular, linear or
 * digital gauge or as a scrolling timeline. A settings panel chooses the display, theme, color,
 * gauge range, orientation and time span. The constructor fills the option lists, builds the
 * timeline chart and then runs ApplyNewSettings, which reads the current controls into Settings
 * and the theme; ApplySettings first pushes an incoming settings object into those controls.
 * BindData updates every gauge and shifts a fixed-size point buffer for the timeline.
 * m_IsAutoScale and m_SampleCount are written by the settings code and read by BindData, and
 * SetTimelineChart must run before ApplyNewSettings or BindData because both use the objects it
 * creates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Resources.SMC.GUI;

namespace BelveNex.SMC.GUI.Dashboard
{
    /// <summary>
    /// Interaction logic for WorkflowInstanceCountUC.xaml
    /// </summary>
    public partial class WorkflowInstanceCountUC : DashboardUCBase
    {
        // Newest value always displays on right side of timeline
        private int m_SampleCount;
        /// <summary>
        /// Selectable timeline spans in seconds, in the same order as the cboInterval items, so a
        /// combo index picks an entry here. The last entry is taken as the longest span and sizes
        /// both the point buffer and the axis mapping.
        /// </summary>
        private int[] IntervalSeconds;
        /// <summary>
        /// Points actually drawn by the line graph; BindData rebuilds it from m_AllPoints on every
        /// sample.
        /// </summary>
        private ObservableDataSource<Point> m_ShownTimeLineSource;
        /// <summary>
        /// Rolling buffer of samples, seeded in SetTimelineChart with one zero point per second of
        /// the longest span, 1800 points. BindData drops the first and appends one, so its count
        /// stays at 1800 and a sample leaves the buffer after 1800 further calls, however much time
        /// they span.
        /// </summary>
        private ObservableCollection<Point> m_AllPoints;
        private DateTime m_StartTime;
        /// <summary>
        /// Construction time minus the longest span; a point's X is the number of seconds elapsed
        /// since this moment.
        /// </summary>
        private DateTime m_StartMinusTime;
        private MayorDateTimeLabelProvider m_HorizontalAxisLabelProvider;
        private Microsoft.Research.DynamicDataDisplay.LineGraph m_LineGraph;
        /// <summary>
        /// When true, BindData picks the gauge range from each incoming value; SetGaugeScaling
        /// clears it whenever a fixed maximum is chosen.
        /// </summary>
        private bool m_IsAutoScale = true;
        public WorkflowInstanceCountUC()
        {
            InitializeComponent();
            // WPF groups radios by name across the whole window, so each widget names its own group.
            rdoCircularGauge.GroupName = rdoSemiCircularGauge.GroupName = rdoLinear.GroupName = rdoDigital.GroupName = rdoTimeline.GroupName = Guid.NewGuid().ToString();
            m_DashboardItemType = DashboardItemType.Running_Workflows;
            SetTitle();

            // Gives the combo "1 " with the singular minute text, then "5 " and "30 " with the
            // plural text.
            IntervalSeconds = new int[] { 60, 300, 1800 };
            for (int i = 0; i < IntervalSeconds.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                if (IntervalSeconds[i] == 60)
                    item.Content = (IntervalSeconds[i] / 60).ToString() + " " + R.CommonMinute;
                else
                    item.Content = (IntervalSeconds[i] / 60).ToString() + " " + R.CommonMinutes;
                cboInterval.Items.Add(item);
            }
            // Items are added in enum order because ApplyNewSettings turns SelectedIndex back into
            // the enum with Enum.ToObject and ApplySettings casts the enum to an index, so an
            // item's position has to equal the enum's numeric value.
            foreach (DashboardThemesColor colorName in Enum.GetValues(typeof(DashboardThemesColor)))
                cboColor.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(colorName));
            foreach (DashboardThemesType type in Enum.GetValues(typeof(DashboardThemesType)))
                cboTheme.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(type));

            ExpandingControlHeight = 195;
            ExpandingControlWidth = 195;
            // The gauges bind to the theme object, so the SetThemeType, SetThemeColor and
            // SetLinearGaugeOrientation calls in ApplyNewSettings restyle them with no further
            // work.
            CircularGauge.DataContext = this.DashboardTheme;
            DigitalGauge.DataContext = this.DashboardTheme;
            LinearGauge.DataContext = this.DashboardTheme;

            // A fresh settings object; ApplyNewSettings below fills it from the controls' initial
            // state.
            Settings = new DashboardItemSettings();
            // Must precede ApplyNewSettings, which sets the stroke and border on m_LineGraph and
            // m_HorizontalAxisLabelProvider created here.
            SetTimelineChart();
            ApplyNewSettings();
        }

        public override void BindData(object ReportMetric)
        {
            if (ReportMetric == null) return;
            double metric = Convert.ToDouble(ReportMetric);
            #region Scaling of Gauge
            // Auto scaling picks the smallest of the 10, 50, 100 and 500 ranges that holds the
            // value, with the same tick pairs as SetGaugeScaling. For example 75 is above 50 but
            // not above 100, so the maximum becomes 100 with major ticks every 10. Exactly 100
            // also stays on the 100 scale, and anything above 500 still gets the 500 scale. This
            // runs in every display mode, not only the gauge modes.
            if (m_IsAutoScale)
            {
                if (metric > 100)
                {
                    circularTickSet.Maximum = 500;
                    circularTickSet.MajorInterval = 50;
                    circularTickSet.MinorInterval = 5;
                    linearTickSet.Maximum = 500;
                    linearTickSet.MajorInterval = 50;
                    linearTickSet.MinorInterval = 5;
                }
                else if (metric > 50)
                {
                    circularTickSet.Maximum = 100;
                    circularTickSet.MajorInterval = 10;
                    circularTickSet.MinorInterval = 1;
                    linearTickSet.Maximum = 100;
                    linearTickSet.MajorInterval = 10;
                    linearTickSet.MinorInterval = 1;
                }
                else if (metric > 10)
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
            #endregion

            CircularGaugeNeedle.Value = metric;
            // Convert.ToInt32 rounds half to even, so 2.5 shows as 2 and 3.5 as 4.
            DigitalGauge.Value = Convert.ToInt32(metric);
            LinearGaugeBar.Value = metric;
            #region Set Timeline series
            // Removing one point and adding one keeps the buffer at its seeded size of 1800
            // points.
            m_AllPoints.RemoveAt(0);
            Point pointToAdd = new Point()
                {
                    Y = metric,
                    X = (DateTime.Now - m_StartMinusTime).TotalSeconds
                };
            m_AllPoints.Add(pointToAdd);
            m_ShownTimeLineSource.Collection.Clear();
            // Only points from the last m_SampleCount seconds are shown. Example: 100 seconds
            // after construction the new point has X = 1900; with the 5 minute span the filter
            // keeps X above 1600, which still includes the zero-valued seed points 1601 to 1799
            // next to the real samples.
            m_ShownTimeLineSource.AppendMany(m_AllPoints.Where(p => p.X > (DateTime.Now - m_StartMinusTime).TotalSeconds - m_SampleCount));
            #endregion
        }

        /// <summary>
        /// Copies only the fields that differ from the current Settings into the settings controls,
        /// then runs ApplyNewSettings, which reads every control back. If any field differed, the
        /// incoming object becomes Settings, so ApplyNewSettings writes its values into that same
        /// instance; otherwise the current object is kept. A null argument selects the circular
        /// gauge and the first entry of each combo, which for the range means auto scaling and for
        /// the span 1 minute.
        /// </summary>
        public override void ApplySettings(DashboardItemSettings settings)
        {
            if (settings != null)
            {
                bool applyNew = false;
                if (Settings.CounterControlType != settings.CounterControlType)
                {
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
                    applyNew = true;
                }
                if (Settings.DashboardThemesColor != settings.DashboardThemesColor)
                {
                    cboColor.SelectedIndex = (int)settings.DashboardThemesColor;
                    applyNew = true;
                }
                if (Settings.DashboardThemesType != settings.DashboardThemesType)
                {
                    cboTheme.SelectedIndex = (int)settings.DashboardThemesType;
                    applyNew = true;
                }
                if (Settings.DashboardGaugeMax != settings.DashboardGaugeMax)
                {
                    cboGaugeMax.SelectedIndex = settings.DashboardGaugeMax;
                    applyNew = true;
                }
                if (Settings.LinearGaugeOrientation != settings.LinearGaugeOrientation)
                {
                    // Orientation is matched by the combo's text rather than by an index.
                    cboOrientation.Text = settings.LinearGaugeOrientation;
                    applyNew = true;
                }
                if (Settings.TimelineInterval != settings.TimelineInterval)
                {
                    cboInterval.SelectedIndex = settings.TimelineInterval;
                    applyNew = true;
                }
                if (applyNew)
                {
                    this.Settings = settings;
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

        #region Constuct Methods

        protected override void SetTitle()
        {
            widgetTitle.Text = DashboardCollectionConstruct.GetLocalizedFieldName(this.DashboardItemType); 
        }

        private void ApplyNewSettings()
        {
            #region Set Type of Counter to Display
            // The radio buttons are tested in this order and the first checked one wins; if none
            // of linear, digital, timeline or semicircular is checked, the circular gauge is
            // chosen.
            if (rdoLinear.IsChecked.HasValue && rdoLinear.IsChecked.Value)
            {
                Settings.CounterControlType = CounterControlType.LinearGauge;
                CircularGauge.Visibility = Visibility.Collapsed;
                TimelinePanel.Visibility = Visibility.Collapsed;
                DigitalGauge.Visibility = Visibility.Collapsed;
                LinearGauge.Visibility = Visibility.Visible;
                // Only the linear and circular branches call SetGaugeScaling, so in digital or
                // timeline mode m_IsAutoScale keeps whatever value it last had.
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
                // With no cboInterval selection the first span is used. m_SampleCount keeps its last
                // value while another display type is shown.
                m_SampleCount = IntervalSeconds[Math.Max(0, cboInterval.SelectedIndex)];
            }
            else
            {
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
            #endregion

            // Runs after the counter type is settled because SetThemeType receives it.
            Settings.DashboardThemesType = (DashboardThemesType)Enum.ToObject(typeof(DashboardThemesType), cboTheme.SelectedIndex);
            m_DashboardTheme.SetThemeType(Settings.DashboardThemesType, Settings.CounterControlType);

            Settings.DashboardThemesColor = (DashboardThemesColor)Enum.ToObject(typeof(DashboardThemesColor), cboColor.SelectedIndex);
            m_DashboardTheme.SetThemeColor(Settings.DashboardThemesColor);

            Settings.LinearGaugeOrientation = cboOrientation.Text;
            m_DashboardTheme.SetLinearGaugeOrientation(cboOrientation.Text);

            // Stored as the raw index, which is -1 when nothing is selected, unlike m_SampleCount,
            // which falls back to the first span.
            Settings.TimelineInterval = cboInterval.SelectedIndex;
            // m_HorizontalAxisLabelProvider and m_LineGraph are created by SetTimelineChart, which
            // therefore has to run before this method.
            if (Settings.DashboardThemesColor == DashboardThemesColor.White)
            {
                this.m_HorizontalAxisLabelProvider.TimelineBorder = System.Windows.Media.Brushes.Black;
                this.m_LineGraph.Stroke = System.Windows.Media.Brushes.Black;
            }
            else
            {
                this.m_HorizontalAxisLabelProvider.TimelineBorder = m_DashboardTheme.BackgroundBrush;
                this.m_LineGraph.Stroke = m_DashboardTheme.BackgroundBrush;
            }
        }

        /// <summary>
        /// Set the maximum range of the circular and linear gauge, and its tick spacing.
        /// </summary>
        private void SetGaugeScaling()
        {
            // Index 0 means auto scaling; indices 1 to 4 fix the maximum at 10, 50, 100 or 500
            // with the tick spacing BindData's auto scaling uses for that range. Any other index,
            // including -1 for no selection, falls through to auto scaling.
            Settings.DashboardGaugeMax = cboGaugeMax.SelectedIndex;
            m_IsAutoScale = false;
            switch (cboGaugeMax.SelectedIndex)
            {
                case 1:
                    circularTickSet.Maximum = 10;
                    circularTickSet.MajorInterval = 1;
                    circularTickSet.MinorInterval = 0;
                    linearTickSet.Maximum = 10;
                    linearTickSet.MajorInterval = 1;
                    linearTickSet.MinorInterval = 0;
                    break;
                case 2:
                    circularTickSet.Maximum = 50;
                    circularTickSet.MajorInterval = 5;
                    circularTickSet.MinorInterval = 1;
                    linearTickSet.Maximum = 50;
                    linearTickSet.MajorInterval = 5;
                    linearTickSet.MinorInterval = 1;
                    break;
                case 3:
                    circularTickSet.Maximum = 100;
                    circularTickSet.MajorInterval = 10;
                    circularTickSet.MinorInterval = 1;
                    linearTickSet.Maximum = 100;
                    linearTickSet.MajorInterval = 10;
                    linearTickSet.MinorInterval = 1;
                    break;
                case 4:
                    circularTickSet.Maximum = 500;
                    circularTickSet.MajorInterval = 50;
                    circularTickSet.MinorInterval = 5;
                    linearTickSet.Maximum = 500;
                    linearTickSet.MajorInterval = 50;
                    linearTickSet.MinorInterval = 5;
                    break;
                case 0:
                default:
                    m_IsAutoScale = true;
                    break;
            }
        }

        /// <summary>
        /// Initialize the timeline chart
        /// </summary>
        private void SetTimelineChart()
        {
            m_StartTime = System.DateTime.Now;
            // X = 0 on the chart stands for this moment, 1800 seconds before construction, so the
            // seeded buffer covers the 30 minutes leading up to now.
            m_StartMinusTime = System.DateTime.Now.AddSeconds(-1 * IntervalSeconds[IntervalSeconds.Length - 1]);

            m_AllPoints = new ObservableCollection<Point>();
            m_ShownTimeLineSource = new ObservableDataSource<Point>();
            // i runs from 1800 down to 1, giving zero-valued points at X = 0 through 1799 in
            // ascending order, so the buffer starts full and BindData's RemoveAt(0) drops the
            // first, oldest point.
            for (int i = IntervalSeconds[IntervalSeconds.Length - 1]; i > 0; i--)
            {
                m_AllPoints.Add(new Point(IntervalSeconds[IntervalSeconds.Length - 1] - i, 0));
            }
            // These as casts expect the chart's horizontal axis to be a HorizontalDateTimeAxis
            // whose content is a DateTimeAxisControl with a MayorDateTimeLabelProvider;
            // ApplyNewSettings later sets the border of that label provider.
            HorizontalDateTimeAxis horAxis = TimelineChart.HorizontalAxis as HorizontalDateTimeAxis;
            Microsoft.Research.DynamicDataDisplay.Charts.DateTimeAxisControl dateAxisControl = horAxis.Content as Microsoft.Research.DynamicDataDisplay.Charts.DateTimeAxisControl;
            m_HorizontalAxisLabelProvider = dateAxisControl.MayorLabelProvider as MayorDateTimeLabelProvider;
            // Points are passed through unchanged, so X is seconds and Y is the metric.
            m_ShownTimeLineSource.SetXYMapping(p => p);
            // Maps X = 0 to m_StartMinusTime and X = 1800 to construction time, so a point's X in
            // seconds reads as a clock time on the axis.
            TimelineChart.SetHorizontalAxisMapping(0, m_StartMinusTime, IntervalSeconds[IntervalSeconds.Length - 1], m_StartTime);
            this.TimelineChart.AddLineGraph(m_ShownTimeLineSource, System.Windows.Media.Colors.CornflowerBlue, 2);
            // AddLineGraph appends the graph to Children, so the last child is the graph just
            // added; ApplyNewSettings recolours its stroke.
            this.m_LineGraph = TimelineChart.Children[TimelineChart.Children.Count - 1] as Microsoft.Research.DynamicDataDisplay.LineGraph;
            this.TimelineChart.LegendVisible = false;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Hides mainPanel when it is showing; Apply and Cancel make it visible again.
        /// </summary>
        private void Settings_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mainPanel.Visibility == System.Windows.Visibility.Visible)
                mainPanel.Visibility = System.Windows.Visibility.Collapsed;
        }
        private void Close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Expects the widget to sit directly in a DragCanvas; removing it from that canvas is
            // what closes it.
            DragCanvas dragCanvas = this.Parent as DragCanvas;
            dragCanvas.Children.Remove(this);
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
            cboColor.SelectedIndex = (int)Settings.DashboardThemesColor;
            cboTheme.SelectedIndex = (int)Settings.DashboardThemesType;
            cboGaugeMax.SelectedIndex = Settings.DashboardGaugeMax;
            cboOrientation.Text = Settings.LinearGaugeOrientation;
            cboInterval.SelectedIndex = Settings.TimelineInterval;
            mainPanel.Visibility = System.Windows.Visibility.Visible;
        }
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // Reads all controls into Settings and the theme, then shows mainPanel again; unlike
            // ApplySettings it does not compare against the previous values.
            ApplyNewSettings();
            mainPanel.Visibility = System.Windows.Visibility.Visible;
        }

        #endregion
    }
}
