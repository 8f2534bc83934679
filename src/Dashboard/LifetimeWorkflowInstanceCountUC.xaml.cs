/*
 * Shows one live count as a circular, semicircular, linear or digital gauge, or as a timeline
 * chart, chosen through radio buttons and combo boxes in a settings panel. The constructor fills
 * the interval, color and theme lists, builds the timeline data, and then runs ApplyNewSettings.
 * ApplyNewSettings reads the controls back into Settings, shows one display and restyles the
 * theme. ApplySettings pushes an incoming DashboardItemSettings into those same controls before
 * that read-back, so the controls hold the current choice between calls. BindData pushes each new
 * value into the needle, digital and bar gauges and slides a fixed-size buffer of timeline points,
 * drawing only the latest chosen span.
 */
using BelveNex.Resources.SMC.GUI;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.SMC.GUI.Utilities;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
namespace BelveNex.SMC.GUI.Dashboard
{
    public partial class LifetimeWorkflowInstanceCountUC : DashboardUCBase
    {
        /// <summary>
        /// Width in seconds of the timeline's visible window. It is taken from IntervalSeconds only
        /// when the timeline display is applied and stays 0 until then.
        /// </summary>
        private int m_SampleCount;
        /// <summary>
        /// True while gauge ticks follow the incoming value in BindData. SetGaugeScaling clears it
        /// when a fixed maximum is chosen in cboGaugeMax.
        /// </summary>
        private bool m_IsAutoScale = true;

        /// <summary>
        /// Timeline spans in seconds, in the same order as the cboInterval items. The last entry
        /// also sets the length of the point buffer and the axis range.
        /// </summary>
        private int[] IntervalSeconds;

        /// <summary>
        /// Points actually drawn, rebuilt from m_AllPoints on every BindData.
        /// </summary>
        private ObservableDataSource<Point> m_ShownTimeLineSource;
        /// <summary>
        /// Rolling buffer of samples. BindData removes the oldest point before adding each new one,
        /// so its count stays at the 1800 points SetTimelineChart puts in.
        /// </summary>
        private ObservableCollection<Point> m_AllPoints;
        private DateTime m_StartTime;
        /// <summary>
        /// Reference moment for X values, set 1800 seconds before construction, so X is the number
        /// of seconds elapsed since then.
        /// </summary>
        private DateTime m_StartMinusTime;
        /// <summary>
        /// Kept from SetTimelineChart so ApplyNewSettings can recolor the axis border. This field
        /// and m_LineGraph must be set before ApplyNewSettings runs.
        /// </summary>
        private MayorDateTimeLabelProvider m_HorizontalAxisLabelProvider;
        private LineGraph m_LineGraph;

        #region Constructor
        public LifetimeWorkflowInstanceCountUC()
        {
            InitializeComponent();
            // WPF groups radios by name across the whole window, so each widget names its own group.
            rdoCircularGauge.GroupName = rdoSemiCircularGauge.GroupName = rdoLinear.GroupName = rdoDigital.GroupName = rdoTimeline.GroupName = Guid.NewGuid().ToString();

            m_DashboardItemType = DashboardItemType.Lifetime_Workflows;
            this.SetTitle();

            #region Add interval to drop-down list

            IntervalSeconds = new int[3];
            IntervalSeconds[0] = 60;
            IntervalSeconds[1] = 300;
            IntervalSeconds[2] = 1800;

            for (int i = 0; i < IntervalSeconds.Length; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                // Only the 60-second entry uses the singular word, giving labels 1 minute, 5
                // minutes and 30 minutes.
                if (IntervalSeconds[i] == 60)
                {
                    cbi.Content = (IntervalSeconds[i] / 60).ToString() + " " + R.CommonMinute;
                }
                else
                {
                    cbi.Content = (IntervalSeconds[i] / 60).ToString() + " " + R.CommonMinutes;
                }

                this.cboInterval.Items.Add(cbi);
            }

            #endregion

            #region Add Color to drop-down list

            // Colors are listed in Enum.GetValues order. ApplyNewSettings and btnCancel_Click cast
            // the selected index directly to the enum's numeric value and back.
            foreach (DashboardThemesColor o in Enum.GetValues(typeof(DashboardThemesColor)))
            {
                this.cboColor.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(o));
            }

            #endregion

            #region Add Theme to drop-down list

            foreach (DashboardThemesType o in Enum.GetValues(typeof(DashboardThemesType)))
            {
                this.cboTheme.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(o));
            }

            #endregion

            this.ExpandingControlHeight = 195;
            this.ExpandingControlWidth = 195;

            this.CircularGauge.DataContext = this.DashboardTheme;
            this.DigitalGauge.DataContext = this.DashboardTheme;
            this.LinearGauge.DataContext = this.DashboardTheme;

            // A fresh Settings object must exist before ApplyNewSettings, which writes into it.
            this.Settings = new DashboardItemSettings();

            // Must come before ApplyNewSettings, which uses the line graph and the axis label
            // provider set up here.
            this.SetTimelineChart();

            this.ApplyNewSettings();
        }
        #endregion

        #region Event Handlers
        private void Settings_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Collapses the main panel. Apply and Cancel are the handlers here that make it
            // visible again.
            if (this.mainPanel.Visibility == Visibility.Visible)
            {
                this.mainPanel.Visibility = Visibility.Collapsed;
            }
        }

        private void Close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Closing removes the widget from its DragCanvas parent rather than hiding it.
            DragCanvas mainCanvas = this.Parent as DragCanvas;

            mainCanvas.Children.Remove(this);
        }

        /// <summary>
        /// Discards edits and shows the main panel again. It does not call ApplyNewSettings, so the
        /// displays and theme stay as they were last applied.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is copied into Settings here; the controls are set back from Settings.
            switch (this.Settings.CounterControlType)
            {
                case CounterControlType.CircularGauge:
                    this.rdoCircularGauge.IsChecked = true;
                    break;
                case CounterControlType.SemiCircularGauge:
                    this.rdoSemiCircularGauge.IsChecked = true;
                    break;
                case CounterControlType.LinearGauge:
                    this.rdoLinear.IsChecked = true;
                    break;
                case CounterControlType.Digital:
                    this.rdoDigital.IsChecked = true;
                    break;
                case CounterControlType.Timeline:
                    this.rdoTimeline.IsChecked = true;
                    break;
                // Unknown control types fall back to the circular gauge, matching the final else
                // branch in ApplyNewSettings.
                default:
                    this.rdoCircularGauge.IsChecked = true;
                    break;
            }

            this.cboColor.SelectedIndex = (int)this.Settings.DashboardThemesColor;
            this.cboTheme.SelectedIndex = (int)this.Settings.DashboardThemesType;
            this.cboGaugeMax.SelectedIndex = this.Settings.DashboardGaugeMax;
            this.cboOrientation.Text = this.Settings.LinearGaugeOrientation;
            this.cboInterval.SelectedIndex = this.Settings.TimelineInterval;
            this.mainPanel.Visibility = Visibility.Visible;
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // Reads the controls into Settings and refreshes the display before the main panel is
            // shown again.
            this.ApplyNewSettings();
            this.mainPanel.Visibility = Visibility.Visible;
        }
        #endregion

        #region Overrides
        public override void BindData(Object ReportMetric)
        {
            if (ReportMetric == null)
                return;

            double value = Convert.ToDouble(ReportMetric);

            // Auto-scaling picks a range from strict comparisons. For a value of 75 the maximum is
            // 100, with ticks every 10 and 1. A value of exactly 100 stays in that same bracket,
            // while 101 moves to 500. Fixed ranges set by SetGaugeScaling are left alone.
            if (this.m_IsAutoScale)
            {
                if (value > 100)
                {
                    this.circularTickSet.Maximum = 500;
                    this.circularTickSet.MajorInterval = 50;
                    this.circularTickSet.MinorInterval = 5;
                    this.linearTickSet.Maximum = 500;
                    this.linearTickSet.MajorInterval = 50;
                    this.linearTickSet.MinorInterval = 5;
                }
                else if (value > 50)
                {
                    this.circularTickSet.Maximum = 100;
                    this.circularTickSet.MajorInterval = 10;
                    this.circularTickSet.MinorInterval = 1;
                    this.linearTickSet.Maximum = 100;
                    this.linearTickSet.MajorInterval = 10;
                    this.linearTickSet.MinorInterval = 1;
                }
                else if (value > 10)
                {
                    this.circularTickSet.Maximum = 50;
                    this.circularTickSet.MajorInterval = 5;
                    this.circularTickSet.MinorInterval = 1;
                    this.linearTickSet.Maximum = 50;
                    this.linearTickSet.MajorInterval = 5;
                    this.linearTickSet.MinorInterval = 1;
                }
                else
                {
                    this.circularTickSet.Maximum = 10;
                    this.circularTickSet.MajorInterval = 1;
                    this.circularTickSet.MinorInterval = 0;
                    this.linearTickSet.Maximum = 10;
                    this.linearTickSet.MajorInterval = 1;
                    this.linearTickSet.MinorInterval = 0;
                }
            }

            this.CircularGaugeNeedle.Value = value;
            // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5 shows as 2
            // and 3.5 as 4.
            this.DigitalGauge.Value = Convert.ToInt32(value);
            this.LinearGaugeBar.Value = value;

            // Dropping the oldest point first keeps the buffer at a constant size however long the
            // widget runs.
            this.m_AllPoints.RemoveAt(0);

            // X counts seconds since m_StartMinusTime, matching the axis mapping from
            // SetTimelineChart. The first sample shortly after construction lands just past 1800.
            var point = new Point
            {
                Y = value,
                X = (DateTime.Now - this.m_StartMinusTime).TotalSeconds
            };
            this.m_AllPoints.Add(point);

            // Rebuilds the drawn series from scratch, keeping only points inside the last
            // m_SampleCount seconds. For example, with a 300-second span and the present at X
            // 2000, only points with X above 1700 are shown.
            this.m_ShownTimeLineSource.Collection.Clear();
            this.m_ShownTimeLineSource.AppendMany(
                from p in this.m_AllPoints
                where p.X > (DateTime.Now - m_StartMinusTime).TotalSeconds - m_SampleCount
                select p);
        }

        /// <summary>
        /// Copies each field that differs in the incoming settings into its control, then
        /// ApplyNewSettings reads every control back into Settings. A null argument resets all
        /// controls to their first items instead.
        /// </summary>
        public override void ApplySettings(DashboardItemSettings settings)
        {
            if (settings != null)
            {
                bool isSettingsChange = false;

                #region CounterControlType
                if (this.Settings.CounterControlType != settings.CounterControlType)
                {
                    switch (settings.CounterControlType)
                    {
                        case CounterControlType.CircularGauge:
                            this.rdoCircularGauge.IsChecked = true;
                            break;
                        case CounterControlType.SemiCircularGauge:
                            this.rdoSemiCircularGauge.IsChecked = true;
                            break;
                        case CounterControlType.LinearGauge:
                            this.rdoLinear.IsChecked = true;
                            break;
                        case CounterControlType.Digital:
                            this.rdoDigital.IsChecked = true;
                            break;
                        case CounterControlType.Timeline:
                            this.rdoTimeline.IsChecked = true;
                            break;
                        default:
                            this.rdoCircularGauge.IsChecked = true;
                            break;
                    }

                    isSettingsChange = true;
                }
                #endregion

                #region DashboardThemesColor
                if (this.Settings.DashboardThemesColor != settings.DashboardThemesColor)
                {
                    this.cboColor.SelectedIndex = (int)settings.DashboardThemesColor;

                    isSettingsChange = true;
                }
                #endregion

                #region DashboardThemesType
                if (this.Settings.DashboardThemesType != settings.DashboardThemesType)
                {
                    this.cboTheme.SelectedIndex = (int)settings.DashboardThemesType;

                    isSettingsChange = true;
                }
                #endregion

                #region DashboardGaugeMax
                if (this.Settings.DashboardGaugeMax != settings.DashboardGaugeMax)
                {
                    this.cboGaugeMax.SelectedIndex = settings.DashboardGaugeMax;

                    isSettingsChange = true;
                }
                #endregion

                #region LinearGaugeOrientation
                if (this.Settings.LinearGaugeOrientation != settings.LinearGaugeOrientation)
                {
                    this.cboOrientation.Text = settings.LinearGaugeOrientation;

                    isSettingsChange = true;
                }
                #endregion

                #region TimelineInterval
                if (this.Settings.TimelineInterval != settings.TimelineInterval)
                {
                    this.cboInterval.SelectedIndex = settings.TimelineInterval;

                    isSettingsChange = true;
                }
                #endregion

                // When any field differed, the incoming object becomes Settings, and
                // ApplyNewSettings then writes the control values into that same object. When none
                // differed, the existing object is kept.
                if (isSettingsChange)
                {
                    this.Settings = settings;
                }
            }
            else
            {
                // Resetting cboGaugeMax to index 0 means SetGaugeScaling will switch auto-scaling
                // back on.
                this.rdoCircularGauge.IsChecked = true;
                this.cboOrientation.SelectedIndex = 0;
                this.cboTheme.SelectedIndex = 0;
                this.cboColor.SelectedIndex = 0;
                this.cboGaugeMax.SelectedIndex = 0;
                this.cboInterval.SelectedIndex = 0;
            }

            this.ApplyNewSettings();
        }

        protected override void SetTitle()
        {
            this.widgetTitle.Text = DashboardCollectionConstruct.GetLocalizedFieldName(this.DashboardItemType);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Reads the radio buttons and combo boxes into Settings, shows one display and pushes
        /// theme, color and orientation to m_DashboardTheme. Radios are tested in the order linear,
        /// digital, timeline, with the circular gauge as the fallback, so the circular gauge is
        /// chosen when none is checked.
        /// </summary>
        private void ApplyNewSettings()
        {
            if (this.rdoLinear.IsChecked.HasValue && this.rdoLinear.IsChecked.Value)
            {
                this.Settings.CounterControlType = CounterControlType.LinearGauge;
                this.CircularGauge.Visibility = Visibility.Collapsed;
                this.TimelinePanel.Visibility = Visibility.Collapsed;
                this.DigitalGauge.Visibility = Visibility.Collapsed;
                this.LinearGauge.Visibility = Visibility.Visible;
                // Only the gauge branches call SetGaugeScaling, so choosing digital or timeline
                // keeps the previous scaling mode and DashboardGaugeMax.
                this.SetGaugeScaling();
            }
            else if (this.rdoDigital.IsChecked.HasValue && this.rdoDigital.IsChecked.Value)
            {
                this.Settings.CounterControlType = CounterControlType.Digital;
                this.CircularGauge.Visibility = Visibility.Collapsed;
                this.LinearGauge.Visibility = Visibility.Collapsed;
                this.TimelinePanel.Visibility = Visibility.Collapsed;
                this.DigitalGauge.Visibility = Visibility.Visible;
            }
            else if (this.rdoTimeline.IsChecked.HasValue && this.rdoTimeline.IsChecked.Value)
            {
                this.Settings.CounterControlType = CounterControlType.Timeline;
                this.CircularGauge.Visibility = Visibility.Collapsed;
                this.LinearGauge.Visibility = Visibility.Collapsed;
                this.DigitalGauge.Visibility = Visibility.Collapsed;
                this.TimelinePanel.Visibility = Visibility.Visible;

                // cboInterval items were added in IntervalSeconds order, so the selected index
                // picks the matching number of seconds. With no selection the first span is used.
                this.m_SampleCount = IntervalSeconds[Math.Max(0, cboInterval.SelectedIndex)];
            }
            else
            {
                // Semicircular and circular share the CircularGauge element. Only the stored
                // control type differs, and SetThemeType below receives it.
                if (this.rdoSemiCircularGauge.IsChecked.HasValue && this.rdoSemiCircularGauge.IsChecked.Value)
                {
                    this.Settings.CounterControlType = CounterControlType.SemiCircularGauge;
                }
                else
                {
                    this.Settings.CounterControlType = CounterControlType.CircularGauge;
                }

                this.LinearGauge.Visibility = Visibility.Collapsed;
                this.TimelinePanel.Visibility = Visibility.Collapsed;
                this.DigitalGauge.Visibility = Visibility.Collapsed;
                this.CircularGauge.Visibility = Visibility.Visible;
                this.SetGaugeScaling();
            }

            // SetThemeType receives the control type chosen above, so the radio branches must run
            // first.
            this.Settings.DashboardThemesType = (DashboardThemesType)Enum.ToObject(typeof(DashboardThemesType), this.cboTheme.SelectedIndex);
            this.m_DashboardTheme.SetThemeType(this.Settings.DashboardThemesType, this.Settings.CounterControlType);

            this.Settings.DashboardThemesColor = (DashboardThemesColor)Enum.ToObject(typeof(DashboardThemesColor), this.cboColor.SelectedIndex);
            this.m_DashboardTheme.SetThemeColor(this.Settings.DashboardThemesColor);

            this.Settings.LinearGaugeOrientation = this.cboOrientation.Text;
            this.m_DashboardTheme.SetLinearGaugeOrientation(this.cboOrientation.Text);

            // Stored even when the timeline is not shown. m_SampleCount itself is recomputed only
            // in the timeline branch.
            this.Settings.TimelineInterval = this.cboInterval.SelectedIndex;

            // A white theme gets a black line and axis border. Any other color uses the theme's
            // background brush.
            if (this.Settings.DashboardThemesColor == DashboardThemesColor.White)
            {
                this.m_HorizontalAxisLabelProvider.TimelineBorder = Brushes.Black;
                this.m_LineGraph.Stroke = Brushes.Black;
            }
            else
            {
                this.m_HorizontalAxisLabelProvider.TimelineBorder = this.m_DashboardTheme.BackgroundBrush;
                this.m_LineGraph.Stroke = this.m_DashboardTheme.BackgroundBrush;
            }
        }

        /// <summary>
        /// Stores the maximum choice and sets fixed tick ranges for both gauges, with indexes 1 to
        /// 4 giving maxima 10, 50, 100 and 500. Index 0, or no selection (-1), turns auto-scaling
        /// back on and leaves the current ticks until the next BindData.
        /// </summary>
        private void SetGaugeScaling()
        {
            this.Settings.DashboardGaugeMax = this.cboGaugeMax.SelectedIndex;

            this.m_IsAutoScale = false;

            switch (this.cboGaugeMax.SelectedIndex)
            {
                case 1:
                    this.circularTickSet.Maximum = 10;
                    this.circularTickSet.MajorInterval = 1;
                    this.circularTickSet.MinorInterval = 0;
                    this.linearTickSet.Maximum = 10;
                    this.linearTickSet.MajorInterval = 1;
                    this.linearTickSet.MinorInterval = 0;
                    break;
                case 2:
                    this.circularTickSet.Maximum = 50;
                    this.circularTickSet.MajorInterval = 5;
                    this.circularTickSet.MinorInterval = 1;
                    this.linearTickSet.Maximum = 50;
                    this.linearTickSet.MajorInterval = 5;
                    this.linearTickSet.MinorInterval = 1;
                    break;
                case 3:
                    this.circularTickSet.Maximum = 100;
                    this.circularTickSet.MajorInterval = 10;
                    this.circularTickSet.MinorInterval = 1;
                    this.linearTickSet.Maximum = 100;
                    this.linearTickSet.MajorInterval = 10;
                    this.linearTickSet.MinorInterval = 1;
                    break;
                case 4:
                    this.circularTickSet.Maximum = 500;
                    this.circularTickSet.MajorInterval = 50;
                    this.circularTickSet.MinorInterval = 5;
                    this.linearTickSet.Maximum = 500;
                    this.linearTickSet.MajorInterval = 50;
                    this.linearTickSet.MinorInterval = 5;
                    break;
                default:
                    this.m_IsAutoScale = true;
                    break;
            }
        }

        /// <summary>
        /// Builds the timeline once, at construction, from three parts: a buffer of zero points
        /// covering the longest span, an identity point mapping, and an axis where X counts
        /// seconds. It also keeps the axis label provider and the line graph for later recoloring.
        /// </summary>
        private void SetTimelineChart()
        {
            this.m_StartTime = DateTime.Now;
            // Puts the time origin one longest span, 1800 seconds, in the past, so the whole
            // starting buffer lies before the present moment.
            this.m_StartMinusTime = DateTime.Now.AddSeconds(-1 * IntervalSeconds[IntervalSeconds.Length - 1]);
            this.m_AllPoints = new ObservableCollection<Point>();
            this.m_ShownTimeLineSource = new ObservableDataSource<Point>();

            // i runs from 1800 down to 1, giving X values 0 through 1799, all with Y 0, so the
            // chart starts flat across the whole span.
            for (int i = IntervalSeconds[IntervalSeconds.Length - 1]; i > 0; i--)
            {
                this.m_AllPoints.Add(new Point((IntervalSeconds[IntervalSeconds.Length - 1] - i), 0));
            }

            // The label provider is reached through the date-time axis's content control.
            var bottomAxis = this.TimelineChart.HorizontalAxis as HorizontalDateTimeAxis;
            var dt_content = bottomAxis.Content as DateTimeAxisControl;
            this.m_HorizontalAxisLabelProvider = dt_content.MayorLabelProvider as MayorDateTimeLabelProvider;
            
            // Points are plotted as they are, with each Point's X and Y used as chart coordinates.
            this.m_ShownTimeLineSource.SetXYMapping(p => p);
            // Maps X = 0 to m_StartMinusTime and X = 1800 to m_StartTime, so one X unit equals one
            // second on the time axis.
            this.TimelineChart.SetHorizontalAxisMapping(0, m_StartMinusTime, IntervalSeconds[IntervalSeconds.Length - 1], m_StartTime);
            this.TimelineChart.AddLineGraph(this.m_ShownTimeLineSource, System.Windows.Media.Colors.CornflowerBlue, 2);
            // The graph just added is taken as the chart's last child.
            this.m_LineGraph = this.TimelineChart.Children[this.TimelineChart.Children.Count - 1] as LineGraph;
            this.TimelineChart.LegendVisible = false;
        }
        #endregion
    }
}
