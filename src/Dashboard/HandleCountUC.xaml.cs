/*
 * Hosts a dashboard widget that shows one numeric server reading as a circular gauge, linear
 * gauge, digital readout or scrolling timeline. The constructor fills the option combos and builds
 * the timeline before calling ApplyNewSettings, which reads the controls, writes them into
 * Settings and picks the visible view. BindData takes each new reading, rescales the gauges when
 * auto-scale is on and appends the value to a fixed-length point buffer from which the timeline's
 * visible window is rebuilt. ApplySettings and btnCancel_Click copy a settings object into the
 * controls, and ApplyNewSettings copies the controls back.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BelveNex.Resources.SMC.GUI;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.SMC.GUI.Utilities;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace BelveNex.SMC.GUI.Dashboard
{
    public partial class HandleCountUC : DashboardUCBase
    {
        /// <summary>
        /// Width of the visible timeline window in seconds, taken from IntervalSeconds by the
        /// selected interval index; BindData uses it to filter points.
        /// </summary>
        private int m_SampleCount;
        /// <summary>
        /// Choices for the timeline window in seconds; the last entry is also the length of the
        /// point buffer and of the axis span, so it must stay the largest.
        /// </summary>
        private int[] IntervalSeconds;
        private ObservableDataSource<Point> m_ShownTimeLineSource;
        /// <summary>
        /// Holds one point per BindData call, kept at a constant length of the longest interval
        /// because every add is paired with a RemoveAt(0).
        /// </summary>
        private ObservableCollection<Point> m_AllPoints;
        private DateTime m_StartTime;
        /// <summary>
        /// Time that X = 0 stands for: the longest interval before construction. Each point's X is
        /// seconds elapsed since this moment.
        /// </summary>
        private DateTime m_StartMinusTime;
        private MayorDateTimeLabelProvider m_HorizontalAxisLabelProvider;
        private LineGraph m_LineGraph;
        /// <summary>
        /// True while the gauge-max combo is on its auto entry; BindData then picks the scale from
        /// each reading.
        /// </summary>
        private bool m_IsAutoScale = true;

        public HandleCountUC()
        {
            InitializeComponent();
            // WPF groups radios by name across the whole window, so each widget names its own group.
            rdoCircularGauge.GroupName = rdoSemiCircularGauge.GroupName = rdoLinear.GroupName = rdoDigital.GroupName = rdoTimeline.GroupName = Guid.NewGuid().ToString();
            m_DashboardItemType = global::BelveNex.SMC.GUI.DashboardItemType.Server_Handles;
            SetTitle();

            // With these values the combo shows "1", "5" and "30" followed by the localized minute
            // word; only 60 takes the singular form.
            IntervalSeconds = new int[] { 60, 300, 1800 };
            foreach (int seconds in IntervalSeconds)
            {
                ComboBoxItem item = new ComboBoxItem();
                string unit = seconds == 60 ? R.CommonMinute : R.CommonMinutes;
                item.Content = (seconds / 60).ToString() + " " + unit;
                cboInterval.Items.Add(item);
            }

            // The combos list enum names in Enum.GetValues order, and ApplySettings and
            // btnCancel_Click cast enum values straight to SelectedIndex, so an item's position
            // must equal its enum value.
            foreach (DashboardThemesColor color in Enum.GetValues(typeof(DashboardThemesColor)))
                cboColor.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(color));

            foreach (DashboardThemesType theme in Enum.GetValues(typeof(DashboardThemesType)))
                cboTheme.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(theme));

            foreach (ServerType serverType in Enum.GetValues(typeof(ServerType)))
                cboServerType.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(serverType));

            // Size in device-independent units that the base class is given for the expanded
            // widget.
            ExpandingControlHeight = 195d;
            ExpandingControlWidth = 195d;

            // All three gauges bind to the same theme object, so the SetTheme calls in
            // ApplyNewSettings restyle them together.
            CircularGauge.DataContext = this.DashboardTheme;
            DigitalGauge.DataContext = this.DashboardTheme;
            LinearGauge.DataContext = this.DashboardTheme;

            // Order matters: ApplyNewSettings writes into Settings and restyles
            // m_HorizontalAxisLabelProvider and m_LineGraph, so Settings and SetTimelineChart must
            // come first.
            Settings = new DashboardItemSettings();
            SetTimelineChart();
            ApplyNewSettings();
        }

        public override void BindData(object ReportMetric)
        {
            if (ReportMetric == null)
                return;

            double value = Convert.ToDouble(ReportMetric);

            if (m_IsAutoScale)
            {
                txtThousandCircular.Visibility = Visibility.Collapsed;
                txtThousandLinear.Visibility = Visibility.Collapsed;

                // Thresholds are exclusive: 1000 stays on the 0–1000 scale and 10 on the 0–10
                // scale. For 2500, the value becomes 2.5 on a 0–5 scale and the "thousand" labels
                // appear.
                if (value > 1000d)
                {
                    SetScale(5d, 1d, 0.1, 0.5, 0d);
                    value /= 1000d;
                    txtThousandCircular.Visibility = Visibility.Visible;
                    txtThousandLinear.Visibility = Visibility.Visible;
                }
                else if (value > 500d)
                {
                    SetScale(1000d, 100d, 10d, 100d, 10d);
                }
                else if (value > 100d)
                {
                    SetScale(500d, 50d, 5d, 50d, 5d);
                }
                else if (value > 50d)
                {
                    SetScale(100d, 10d, 1d, 10d, 1d);
                }
                else if (value > 10d)
                {
                    SetScale(50d, 5d, 1d, 5d, 1d);
                }
                else
                {
                    SetScale(10d, 1d, 0d, 1d, 0d);
                }
            }
            else if (cboGaugeMax.SelectedIndex == 4)
            {
                value /= 1000d;
            }

            CircularGaugeNeedle.Value = value;
            // The digital readout gets the undivided value, rounded to an integer
            // by Convert.ToInt32.
            DigitalGauge.Value = Convert.ToInt32(Convert.ToDouble(ReportMetric));
            LinearGaugeBar.Value = value;

            // Dropping the oldest point before adding keeps the buffer length fixed; the new
            // point's Y is the possibly divided value, so timeline values above 1000 under
            // auto-scale are drawn in thousands.
            m_AllPoints.RemoveAt(0);
            Point point = new Point { Y = value, X = (DateTime.Now - m_StartMinusTime).TotalSeconds };
            m_AllPoints.Add(point);

            // The visible series is rebuilt on each reading from the points within the last
            // m_SampleCount seconds. With a 300-second window and the new point at X = 2100, only
            // points with X above 1800 are drawn.
            m_ShownTimeLineSource.Collection.Clear();
            m_ShownTimeLineSource.AppendMany(m_AllPoints.Where(p => p.X > (DateTime.Now - m_StartMinusTime).TotalSeconds - m_SampleCount));
        }

        public override void ApplySettings(DashboardItemSettings settings)
        {
            // Each field is compared with the current Settings and only differing ones are pushed
            // into the controls; the controls are what ApplyNewSettings later reads.
            bool changed = false;

            if (settings != null)
            {
                if (Settings.DashboardItemServerType != settings.DashboardItemServerType)
                {
                    cboServerType.SelectedIndex = (int)settings.DashboardItemServerType;
                    changed = true;
                }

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
                        default:
                            rdoCircularGauge.IsChecked = true;
                            break;
                    }
                    changed = true;
                }

                if (Settings.DashboardThemesColor != settings.DashboardThemesColor)
                {
                    cboColor.SelectedIndex = (int)settings.DashboardThemesColor;
                    changed = true;
                }

                if (Settings.DashboardThemesType != settings.DashboardThemesType)
                {
                    cboTheme.SelectedIndex = (int)settings.DashboardThemesType;
                    changed = true;
                }

                if (Settings.DashboardGaugeMax != settings.DashboardGaugeMax)
                {
                    cboGaugeMax.SelectedIndex = settings.DashboardGaugeMax;
                    changed = true;
                }

                if (Settings.LinearGaugeOrientation != settings.LinearGaugeOrientation)
                {
                    cboOrientation.Text = settings.LinearGaugeOrientation;
                    changed = true;
                }

                if (Settings.TimelineInterval != settings.TimelineInterval)
                {
                    cboInterval.SelectedIndex = settings.TimelineInterval;
                    changed = true;
                }

                // Settings is swapped for the passed object only when something differed, and
                // ApplyNewSettings then writes the control values into that same object.
                if (changed)
                    Settings = settings;
            }
            else
            {
                // With no settings, every control is reset to its first entry and the circular
                // gauge, then applied as a change.
                cboServerType.SelectedIndex = 0;
                rdoCircularGauge.IsChecked = true;
                cboOrientation.SelectedIndex = 0;
                cboTheme.SelectedIndex = 0;
                cboColor.SelectedIndex = 0;
                cboGaugeMax.SelectedIndex = 0;
                cboInterval.SelectedIndex = 0;
                changed = true;
            }

            if (changed)
                ApplyNewSettings();
        }

        protected override void SetTitle()
        {
            widgetTitle.Text = DashboardCollectionConstruct.GetLocalizedFieldName(this.ServerType) + " " +
                               DashboardCollectionConstruct.GetLocalizedFieldName(this.DashboardItemType);
        }

        private static bool IsChecked(RadioButton button)
        {
            // A radio's IsChecked is nullable; null counts as unchecked here.
            return button.IsChecked.HasValue && button.IsChecked.Value;
        }

        private void ApplyNewSettings()
        {
            // The checked radio picks which one view stays visible; a circular or semicircular
            // choice falls to the last branch.
            if (IsChecked(rdoLinear))
            {
                Settings.CounterControlType = CounterControlType.LinearGauge;
                CircularGauge.Visibility = Visibility.Collapsed;
                TimelinePanel.Visibility = Visibility.Collapsed;
                DigitalGauge.Visibility = Visibility.Collapsed;
                LinearGauge.Visibility = Visibility.Visible;
                // Only the gauge views call SetGaugeScaling, so the digital and timeline paths
                // leave m_IsAutoScale and Settings.DashboardGaugeMax as they were.
                SetGaugeScaling();
            }
            else if (IsChecked(rdoDigital))
            {
                Settings.CounterControlType = CounterControlType.Digital;
                CircularGauge.Visibility = Visibility.Collapsed;
                LinearGauge.Visibility = Visibility.Collapsed;
                TimelinePanel.Visibility = Visibility.Collapsed;
                DigitalGauge.Visibility = Visibility.Visible;
            }
            else if (IsChecked(rdoTimeline))
            {
                Settings.CounterControlType = CounterControlType.Timeline;
                CircularGauge.Visibility = Visibility.Collapsed;
                LinearGauge.Visibility = Visibility.Collapsed;
                DigitalGauge.Visibility = Visibility.Collapsed;
                TimelinePanel.Visibility = Visibility.Visible;
                // SelectedIndex is -1 when nothing is selected; index 0, the 60-second window, is
                // used then.
                int intervalIndex = cboInterval.SelectedIndex >= 0 ? cboInterval.SelectedIndex : 0;
                m_SampleCount = IntervalSeconds[intervalIndex];
            }
            else
            {
                Settings.CounterControlType = IsChecked(rdoSemiCircularGauge)
                    ? CounterControlType.SemiCircularGauge
                    : CounterControlType.CircularGauge;
                LinearGauge.Visibility = Visibility.Collapsed;
                TimelinePanel.Visibility = Visibility.Collapsed;
                DigitalGauge.Visibility = Visibility.Collapsed;
                CircularGauge.Visibility = Visibility.Visible;
                SetGaugeScaling();
            }

            // The theme type is applied after the view is chosen because SetThemeType also takes
            // the counter type just stored.
            Settings.DashboardThemesType = (DashboardThemesType)cboTheme.SelectedIndex;
            m_DashboardTheme.SetThemeType(Settings.DashboardThemesType, Settings.CounterControlType);

            Settings.DashboardThemesColor = (DashboardThemesColor)cboColor.SelectedIndex;
            m_DashboardTheme.SetThemeColor(Settings.DashboardThemesColor);

            Settings.LinearGaugeOrientation = cboOrientation.Text;
            m_DashboardTheme.SetLinearGaugeOrientation(cboOrientation.Text);

            Settings.TimelineInterval = cboInterval.SelectedIndex;

            // With the White colour the axis border and line use black; any other colour uses the
            // theme's background brush for both.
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

            // Storing ServerType last sets the widget's server type from the combo each time
            // settings are applied.
            Settings.DashboardItemServerType = (ServerType)cboServerType.SelectedIndex;
            this.ServerType = Settings.DashboardItemServerType;
        }

        /// <summary>
        /// Both gauges share one maximum; major and minor tick steps are set separately for each.
        /// </summary>
        private void SetScale(double maximum, double circularMajor, double circularMinor, double linearMajor, double linearMinor)
        {
            circularTickSet.Maximum = maximum;
            circularTickSet.MajorInterval = circularMajor;
            circularTickSet.MinorInterval = circularMinor;
            linearTickSet.Maximum = maximum;
            linearTickSet.MajorInterval = linearMajor;
            linearTickSet.MinorInterval = linearMinor;
        }

        private void SetGaugeScaling()
        {
            // Index mapping: 1 → 0–100, 2 → 0–500, 3 → 0–1000, 4 → 0–5 in thousands; 0 or any
            // other index turns auto-scale back on.
            Settings.DashboardGaugeMax = cboGaugeMax.SelectedIndex;
            m_IsAutoScale = false;
            // The thousand labels are hidden first so that only case 4 shows them.
            txtThousandCircular.Visibility = Visibility.Collapsed;
            txtThousandLinear.Visibility = Visibility.Collapsed;

            switch (cboGaugeMax.SelectedIndex)
            {
                case 1:
                    SetScale(100d, 10d, 1d, 10d, 1d);
                    break;
                case 2:
                    SetScale(500d, 50d, 5d, 50d, 5d);
                    break;
                case 3:
                    SetScale(1000d, 100d, 10d, 100d, 10d);
                    break;
                case 4:
                    SetScale(5d, 1d, 0.1, 0.5, 0d);
                    txtThousandCircular.Visibility = Visibility.Visible;
                    txtThousandLinear.Visibility = Visibility.Visible;
                    break;
                default:
                    m_IsAutoScale = true;
                    break;
            }
        }

        private void SetTimelineChart()
        {
            // The buffer and axis are sized once for the longest interval; shorter windows only
            // filter the same points.
            int longestInterval = IntervalSeconds[IntervalSeconds.Length - 1];

            m_StartTime = DateTime.Now;
            m_StartMinusTime = DateTime.Now.AddSeconds(-1 * longestInterval);
            m_AllPoints = new ObservableCollection<Point>();
            m_ShownTimeLineSource = new ObservableDataSource<Point>();

            // Seeds the buffer with zero readings at X = 0 through longestInterval − 1 (0 to 1799
            // for 1800), so the first RemoveAt(0) in BindData always has a point to drop.
            for (int i = longestInterval; i > 0; i--)
                m_AllPoints.Add(new Point(longestInterval - i, 0d));

            // These casts expect the chart's horizontal axis to be a date-time axis whose content
            // carries a MayorDateTimeLabelProvider; the provider is kept for restyling in
            // ApplyNewSettings.
            HorizontalDateTimeAxis axis = TimelineChart.HorizontalAxis as HorizontalDateTimeAxis;
            DateTimeAxisControl axisControl = axis.Content as DateTimeAxisControl;
            m_HorizontalAxisLabelProvider = axisControl.MayorLabelProvider as MayorDateTimeLabelProvider;

            m_ShownTimeLineSource.SetXYMapping(p => p);
            // Pairs the X range 0 to longestInterval with the times from m_StartMinusTime to
            // m_StartTime, matching how BindData computes X in seconds since m_StartMinusTime.
            TimelineChart.SetHorizontalAxisMapping(0d, m_StartMinusTime, longestInterval, m_StartTime);

            TimelineChart.AddLineGraph(m_ShownTimeLineSource, Colors.CornflowerBlue, 2d);
            // The graph just added is taken as the chart's last child so its stroke can be changed
            // later.
            m_LineGraph = TimelineChart.Children[TimelineChart.Children.Count - 1] as LineGraph;
            TimelineChart.LegendVisible = false;
        }

        private void Settings_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Collapses mainPanel only when it is visible; btnCancel_Click and btnApply_Click make
            // it visible again.
            if (mainPanel.Visibility == Visibility.Visible)
                mainPanel.Visibility = Visibility.Collapsed;
        }

        private void Close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Expects the widget's parent to be a DragCanvas and removes the widget from its
            // children.
            DragCanvas canvas = this.Parent as DragCanvas;
            canvas.Children.Remove(this);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is copied into Settings here; the controls are set back from Settings.
            cboServerType.SelectedIndex = (int)Settings.DashboardItemServerType;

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
                default:
                    rdoCircularGauge.IsChecked = true;
                    break;
            }

            cboColor.SelectedIndex = (int)Settings.DashboardThemesColor;
            cboTheme.SelectedIndex = (int)Settings.DashboardThemesType;
            cboGaugeMax.SelectedIndex = Settings.DashboardGaugeMax;
            cboOrientation.Text = Settings.LinearGaugeOrientation;
            cboInterval.SelectedIndex = Settings.TimelineInterval;
            mainPanel.Visibility = Visibility.Visible;
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // Reads the current control values into Settings and refreshes the view before
            // mainPanel is shown again.
            ApplyNewSettings();
            mainPanel.Visibility = Visibility.Visible;
        }
    }
}
