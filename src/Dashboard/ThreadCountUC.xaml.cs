/*
 * A dashboard widget that shows one server metric as a circular or semicircular gauge, a linear
 * gauge, a digital readout or a scrolling timeline. The constructor fills the option combos,
 * builds the timeline buffer and chart, and then calls ApplyNewSettings. ApplyNewSettings needs
 * m_LineGraph and m_HorizontalAxisLabelProvider, so SetTimelineChart must run first. ApplySettings
 * pushes an incoming settings object onto the controls, and ApplyNewSettings then reads the
 * controls back into Settings and the theme. BindData feeds each new value to every display and
 * rolls a fixed-length point buffer, from which the visible timeline window is rebuilt.
 */
using BelveNex.SMC.GUI.Constructs;
using BelveNex.SMC.GUI.Utilities;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BelveNex.SMC.GUI.Dashboard
{
    public partial class ThreadCountUC : DashboardUCBase
    {
        /// <summary>
        /// Width in seconds of the visible timeline window. ApplyNewSettings sets it from
        /// IntervalSeconds only when the timeline mode is chosen; until then it stays 0.
        /// </summary>
        private int m_SampleCount;
        /// <summary>
        /// When true, BindData picks the gauge scale from each incoming value. SetGaugeScaling
        /// clears it whenever a fixed maximum is selected.
        /// </summary>
        private bool m_IsAutoScale = true;
        /// <summary>
        /// Selectable timeline window lengths in seconds. The last entry is taken as the largest
        /// and sizes both the point buffer and the axis mapping.
        /// </summary>
        private int[] IntervalSeconds = null;
        private ObservableDataSource<Point> m_ShownTimeLineSource = null;
        /// <summary>
        /// Rolling buffer holding one point per sample, kept at a constant count. Each point's X is
        /// the number of seconds since m_StartMinusTime.
        /// </summary>
        private ObservableCollection<Point> m_AllPoints = null;
        private DateTime m_StartTime;
        /// <summary>
        /// Set to the construction time minus the largest interval. It is the time origin (X = 0)
        /// for every point.
        /// </summary>
        private DateTime m_StartMinusTime;
        private MayorDateTimeLabelProvider m_HorizontalAxisLabelProvider;
        private LineGraph m_LineGraph;

        public ThreadCountUC()
        {
            InitializeComponent();
            m_DashboardItemType = DashboardItemType.Server_Threads;
            SetTitle();
            // The order here fixes the meaning of cboInterval's indices: 0 is 60 s, 1 is 300 s and
            // 2 is 1800 s.
            IntervalSeconds = new int[3];
            IntervalSeconds[0] = 60;
            IntervalSeconds[1] = 300;
            IntervalSeconds[2] = 1800;
            for (int i = 0; i < IntervalSeconds.Length; i++)
            {
                ComboBoxItem intervalItem = new ComboBoxItem();
                // Only the 60 s entry gets the singular word. For example, 60 shows as "1" plus
                // the minute label and 300 shows as "5" plus the minutes label.
                if (IntervalSeconds[i] == 60)
                    intervalItem.Content = (IntervalSeconds[i] / 60).ToString() + " " + BelveNex.Resources.SMC.GUI.R.CommonMinute;
                else
                    intervalItem.Content = (IntervalSeconds[i] / 60).ToString() + " " + BelveNex.Resources.SMC.GUI.R.CommonMinutes;

                cboInterval.Items.Add(intervalItem);
            }
            // Items are added in Enum.GetValues order. The casts between SelectedIndex and these
            // enums in ApplySettings, ApplyNewSettings and btnCancel_Click rely on each index
            // matching the underlying enum value.
            foreach (DashboardThemesColor colors in Enum.GetValues(typeof(DashboardThemesColor)))
            {
                cboColor.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(colors));
            }
            foreach (DashboardThemesType styles in Enum.GetValues(typeof(DashboardThemesType)))
            {
                cboTheme.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(styles));
            }
            foreach (ServerType styles in Enum.GetValues(typeof(ServerType)))
            {
                cboServerType.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(styles));
            }

            base.ExpandingControlHeight = 195;
            base.ExpandingControlWidth = 195;

            CircularGauge.DataContext = this.DashboardTheme;
            DigitalGauge.DataContext = this.DashboardTheme;
            LinearGauge.DataContext = this.DashboardTheme;
            // Settings must exist before ApplyNewSettings writes into it, and SetTimelineChart
            // must create the line graph and axis label provider that ApplyNewSettings recolours.
            this.Settings = new DashboardItemSettings();
            this.SetTimelineChart();
            this.ApplyNewSettings();
        }
        #region InternalMethods
        public override void BindData(object ReportMetric)
        {
            if (ReportMetric == null) return;

            double MetricValue = Convert.ToDouble(ReportMetric);
            // The autoscale bands are checked top-down and use strict comparisons. For example, 73
            // gives a maximum of 100 with ticks of 10/1, while exactly 100 also stays in the 100
            // band. Any value above 100, even above 500, gets a maximum of 500.
            if (m_IsAutoScale)
            {
                if (MetricValue > 100)
                {
                    circularTickSet.Maximum = 500;
                    circularTickSet.MajorInterval = 50;
                    circularTickSet.MinorInterval = 5;
                    linearTickSet.Maximum = 500;
                    linearTickSet.MajorInterval = 50;
                    linearTickSet.MinorInterval = 5;
                }
                else if (MetricValue > 50)
                {
                    circularTickSet.Maximum = 100;
                    circularTickSet.MajorInterval = 10;
                    circularTickSet.MinorInterval = 1;
                    linearTickSet.Maximum = 100;
                    linearTickSet.MajorInterval = 10;
                    linearTickSet.MinorInterval = 1;
                }
                else if (MetricValue > 10)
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
            CircularGaugeNeedle.Value = MetricValue;
            // Convert.ToInt32 rounds to the nearest integer and sends halves to even, so 2.5 shows
            // as 2 and 3.5 shows as 4.
            DigitalGauge.Value = Convert.ToInt32(MetricValue);
            LinearGaugeBar.Value = MetricValue;
            // Dropping the oldest point before adding the new one keeps the buffer at its
            // constructed length. One point leaves per call, however much time has passed between
            // calls.
            m_AllPoints.RemoveAt(0);
            // X is the number of seconds since m_StartMinusTime. The prefilled points occupy 0 to
            // 1799, so the first live sample lands just above 1800 and later ones keep increasing.
            Point newPoint = new Point
            {
                Y = MetricValue,
                X = ((DateTime.Now - m_StartMinusTime).TotalSeconds)
            };
            m_AllPoints.Add(newPoint);

            // The shown series is rebuilt from scratch on every sample rather than updated
            // incrementally.
            m_ShownTimeLineSource.Collection.Clear();
            // Keeps only points newer than the selected window. For example, with a 300 s window
            // and the current X at 2100, only points with X > 1800 are shown. Early on, prefilled
            // zero points inside the window still appear.
            m_ShownTimeLineSource.AppendMany(from p in m_AllPoints where p.X > ((DateTime.Now - m_StartMinusTime).TotalSeconds) - m_SampleCount select p);

        }
        /// <summary>
        /// Each field of the incoming settings is compared with the current Settings, and only the
        /// fields that differ are pushed onto their controls. If anything changed, the incoming
        /// object becomes Settings, and ApplyNewSettings then rewrites its fields from the
        /// controls. A null argument resets most controls to their first choice instead.
        /// </summary>
        public override void ApplySettings(DashboardItemSettings settings)
        {
            bool IsUpdated = false;
            if (settings != null)
            {
                if (Settings.DashboardItemServerType != settings.DashboardItemServerType)
                {
                    // Like the other combo assignments here, this treats the enum value directly
                    // as the combo index.
                    cboServerType.SelectedIndex = (int)settings.DashboardItemServerType;
                    IsUpdated = true;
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
                    IsUpdated = true;
                }
                if (Settings.DashboardThemesColor != settings.DashboardThemesColor)
                {
                    cboColor.SelectedIndex = (int)settings.DashboardThemesColor;
                    IsUpdated = true;
                }
                if (Settings.DashboardThemesType != settings.DashboardThemesType)
                {
                    cboTheme.SelectedIndex = (int)settings.DashboardThemesType;
                    IsUpdated = true;
                }
                if (Settings.DashboardGaugeMax != settings.DashboardGaugeMax)
                {
                    // The gauge maximum is stored as a combo index, which SetGaugeScaling maps to
                    // a concrete scale.
                    cboGaugeMax.SelectedIndex = settings.DashboardGaugeMax;
                    IsUpdated = true;
                }
                if (Settings.LinearGaugeOrientation != settings.LinearGaugeOrientation)
                {
                    // Orientation is stored as the combo's display text, not as an index.
                    cboOrientation.Text = settings.LinearGaugeOrientation;
                    IsUpdated = true;
                }
                if (Settings.TimelineInterval != settings.TimelineInterval)
                {
                    cboInterval.SelectedIndex = settings.TimelineInterval;
                    IsUpdated = true;
                }
                if (IsUpdated)
                {
                    Settings = settings;
                }
            }
            else
            {
                // Null settings select the circular gauge and the first entry of each combo. The
                // server type combo is left unchanged.
                rdoCircularGauge.IsChecked = true;
                cboOrientation.SelectedIndex = 0;
                cboTheme.SelectedIndex = 0;
                cboColor.SelectedIndex = 0;
                cboGaugeMax.SelectedIndex = 0;
                cboInterval.SelectedIndex = 0;
                IsUpdated = true;
            }
            if (IsUpdated)
            {
                this.ApplyNewSettings();
            }
        }

        /// <summary>
        /// The title is the localized server type name followed by the localized item type name.
        /// </summary>
        protected override void SetTitle()
        {
            widgetTitle.Text = DashboardCollectionConstruct.GetLocalizedFieldName(base.ServerType) + " " + DashboardCollectionConstruct.GetLocalizedFieldName(base.DashboardItemType);
        }

        /// <summary>
        /// Reads the current control state into Settings and the theme, and makes exactly one
        /// display visible. The radio buttons are tested in this order: linear, digital, timeline,
        /// then circular or semicircular as the fallback.
        /// </summary>
        private void ApplyNewSettings()
        {
            if (this.rdoLinear.IsChecked == true)
            {
                Settings.CounterControlType = CounterControlType.LinearGauge;
                CircularGauge.Visibility = Visibility.Collapsed;
                TimelinePanel.Visibility = Visibility.Collapsed;
                DigitalGauge.Visibility = Visibility.Collapsed;
                LinearGauge.Visibility = Visibility.Visible;
                // Gauge scaling is applied only in the gauge modes. The digital and timeline modes
                // keep whatever m_IsAutoScale was before.
                SetGaugeScaling();
            }
            else if (this.rdoDigital.IsChecked == true)
            {
                Settings.CounterControlType = CounterControlType.Digital;
                CircularGauge.Visibility = Visibility.Collapsed;
                LinearGauge.Visibility = Visibility.Collapsed;
                TimelinePanel.Visibility = Visibility.Collapsed;
                DigitalGauge.Visibility = Visibility.Visible;
            }
            else if (this.rdoTimeline.IsChecked == true)
            {
                Settings.CounterControlType = CounterControlType.Timeline;
                CircularGauge.Visibility = Visibility.Collapsed;
                LinearGauge.Visibility = Visibility.Collapsed;
                DigitalGauge.Visibility = Visibility.Collapsed;
                TimelinePanel.Visibility = Visibility.Visible;
                // The interval combo's index lines up with IntervalSeconds (0 = 60, 1 = 300, 2 =
                // 1800). With no interval selected, the first one is selected and used.
                if (cboInterval.SelectedIndex < 0)
                    cboInterval.SelectedIndex = 0;
                // For example, index 1 gives a 300 s window, so BindData shows roughly the last
                // five minutes of points.
                m_SampleCount = IntervalSeconds[cboInterval.SelectedIndex];
            }
            else
            {
                // Semicircular and circular share the same visible control and differ only in the
                // stored type, which SetThemeType receives below.
                if (this.rdoSemiCircularGauge.IsChecked == true)
                    Settings.CounterControlType = CounterControlType.SemiCircularGauge;
                else
                    Settings.CounterControlType = CounterControlType.CircularGauge;

                LinearGauge.Visibility = Visibility.Collapsed;
                TimelinePanel.Visibility = Visibility.Collapsed;
                DigitalGauge.Visibility = Visibility.Collapsed;
                CircularGauge.Visibility = Visibility.Visible;

                SetGaugeScaling();
            }
            // Each combo index is converted straight to its enum value, so it relies on the item
            // order set up in the constructor.
            Settings.DashboardThemesType = (DashboardThemesType)Enum.ToObject(typeof(DashboardThemesType), cboTheme.SelectedIndex);
            m_DashboardTheme.SetThemeType(Settings.DashboardThemesType, Settings.CounterControlType);
            Settings.DashboardThemesColor = (DashboardThemesColor)Enum.ToObject(typeof(DashboardThemesColor), cboColor.SelectedIndex);
            m_DashboardTheme.SetThemeColor(Settings.DashboardThemesColor);
            Settings.LinearGaugeOrientation = cboOrientation.Text;
            m_DashboardTheme.SetLinearGaugeOrientation(cboOrientation.Text);
            Settings.TimelineInterval = cboInterval.SelectedIndex;

            // A white colour theme gets black timeline strokes; every other colour reuses the
            // theme's background brush for the axis border and the line.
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
            // Writing ServerType to the base class is what connects the chosen server type to the
            // widget beyond Settings.
            Settings.DashboardItemServerType = (ServerType)cboServerType.SelectedIndex;
            this.ServerType = Settings.DashboardItemServerType;
        }
        /// <summary>
        /// Index 0, and any index outside 1 to 4, turns autoscaling back on. Indices 1 to 4 fix the
        /// maximum at 10, 50, 100 and 500, using the same tick spacing as the matching autoscale
        /// bands in BindData.
        /// </summary>
        private void SetGaugeScaling()
        {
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
                default:
                    m_IsAutoScale = true;
                    break;
            }
        }
        private void SetTimelineChart()
        {
            // Both timestamps are taken once at construction. All later X values are measured
            // against m_StartMinusTime, so the axis stays anchored to that moment.
            m_StartTime = DateTime.Now;
            m_StartMinusTime = DateTime.Now.AddSeconds(-1 * IntervalSeconds[IntervalSeconds.Length - 1]);
            m_AllPoints = new ObservableCollection<Point>();
            m_ShownTimeLineSource = new ObservableDataSource<Point>();
            // Prefills the buffer with zero-valued points. With the largest interval of 1800, i
            // runs from 1800 down to 1, which gives X values 0 to 1799 in ascending order.
            for (int i = IntervalSeconds[IntervalSeconds.Length - 1]; i > 0; i--)
            {
                m_AllPoints.Add(new Point((IntervalSeconds[IntervalSeconds.Length - 1] - i), 0));
            }
            // These casts assume the chart's horizontal axis is a date-time axis whose content
            // exposes this label provider. Otherwise the next lines fail with a null reference.
            var horizontal = TimelineChart.HorizontalAxis as HorizontalDateTimeAxis;
            var content = horizontal.Content as DateTimeAxisControl;
            m_HorizontalAxisLabelProvider = content.MayorLabelProvider as MayorDateTimeLabelProvider;
            // Each point is plotted as-is, with X as seconds and Y as the metric value.
            m_ShownTimeLineSource.SetXYMapping(p => p);
            // X = 0 maps to m_StartMinusTime and X = 1800 maps to m_StartTime. This lets the
            // date-time axis label the X values as seconds since m_StartMinusTime.
            TimelineChart.SetHorizontalAxisMapping(0, m_StartMinusTime, IntervalSeconds[IntervalSeconds.Length - 1], m_StartTime);
            TimelineChart.AddLineGraph(m_ShownTimeLineSource, Colors.CornflowerBlue, 2);
            // The graph added above is taken as the chart's last child, so it can be recoloured
            // later in ApplyNewSettings.
            m_LineGraph = TimelineChart.Children[TimelineChart.Children.Count - 1] as LineGraph;
            TimelineChart.LegendVisible = false;
        }

        #endregion
        private void Settings_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Hides the main panel only when it is showing. The Apply and Cancel handlers make it
            // visible again.
            if (mainPanel.Visibility == System.Windows.Visibility.Visible)
                mainPanel.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void Close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Assumes the widget sits directly in a DragCanvas. Removing it from that canvas's
            // children takes it off the dashboard.
            DragCanvas cnvDashBoard = this.Parent as DragCanvas;
            cnvDashBoard.Children.Remove(this);
        }

        /// <summary>
        /// Nothing is copied into Settings here; the controls are set back from Settings.
        /// </summary>
        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Each control is restored from the stored Settings, using the same index and enum
            // mapping as ApplySettings.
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
            // ApplyNewSettings is not called here, so the displays keep the state from the last
            // apply.
            mainPanel.Visibility = System.Windows.Visibility.Visible;
        }
        private void btnApply_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Commits the current control state into Settings and the theme before returning to
            // the main panel.
            ApplyNewSettings();
            mainPanel.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
