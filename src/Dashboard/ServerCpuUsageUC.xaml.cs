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
    /// <summary>
    /// Shows the processor usage of the execution or the management server, in percent. The
    /// scale is fixed at 0 to 100, so the widget has no gauge maximum to choose.
    /// </summary>
    public partial class ServerCpuUsageUC : DashboardUCBase
    {
        /// <summary>
        /// Width of the shown timeline window in seconds: 60, 300 or 1800, picked from
        /// IntervalSeconds by the interval combo.
        /// </summary>
        private int m_SampleCount;
        private int[] IntervalSeconds = null;
        private ObservableDataSource<Point> m_ShownTimeLineSource = null;
        /// <summary>
        /// Always holds exactly the longest interval's count of points (1800). SetTimelineChart
        /// fills it, and BindData removes one point for each one it adds.
        /// </summary>
        private ObservableCollection<Point> m_AllPoints = null;
        private DateTime m_StartTime;
        /// <summary>
        /// Origin of the X axis. X counts seconds from this instant, so m_StartTime sits at X =
        /// 1800.
        /// </summary>
        private DateTime m_StartMinusTime;
        private MayorDateTimeLabelProvider m_HorizontalAxisLabelProvider;
        private LineGraph m_LineGraph;

        public ServerCpuUsageUC()
        {
            InitializeComponent();
            m_DashboardItemType = DashboardItemType.Server_CPU_Usage;
            SetTitle();
            IntervalSeconds = new int[] { 60, 300, 1800 };
            // Items are added in IntervalSeconds order so each combo index matches its array
            // index.
            for (int i = 0; i < IntervalSeconds.Length; i++)
            {
                ComboBoxItem intervalItem = new ComboBoxItem();
                // Only 60 takes the singular unit. 300 / 60 gives "5" and 1800 / 60 gives "30",
                // each with the plural.
                if (IntervalSeconds[i] == 60)
                    intervalItem.Content = (IntervalSeconds[i] / 60).ToString() + " " + BelveNex.Resources.SMC.GUI.R.CommonMinute;
                else
                    intervalItem.Content = (IntervalSeconds[i] / 60).ToString() + " " + BelveNex.Resources.SMC.GUI.R.CommonMinutes;

                cboInterval.Items.Add(intervalItem);
            }
            // Combo indexes are cast straight to these enums, whose values run 0, 1, 2 in order.
            foreach (DashboardThemesColor colors in Enum.GetValues(typeof(DashboardThemesColor)))
            {
                cboColor.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(colors));
            }
            foreach (DashboardThemesType styles in Enum.GetValues(typeof(DashboardThemesType)))
            {
                cboTheme.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(styles));
            }
            foreach (ServerType serverType in Enum.GetValues(typeof(ServerType)))
            {
                cboServerType.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(serverType));
            }
            cboInterval.SelectedIndex = 0;
            cboColor.SelectedIndex = 0;
            cboTheme.SelectedIndex = 0;
            // Selects the documented default, Execution.
            cboServerType.SelectedIndex = (int)ServerType.Execution;

            base.ExpandingControlHeight = 195;
            base.ExpandingControlWidth = 195;

            CircularGauge.DataContext = this.DashboardTheme;
            DigitalGauge.DataContext = this.DashboardTheme;
            LinearGauge.DataContext = this.DashboardTheme;
            // Settings must exist before ApplyNewSettings, which writes every control's value into
            // it.
            this.Settings = new DashboardItemSettings();
            // The timeline is built before ApplyNewSettings, which restyles its line.
            this.SetTimelineChart();
            this.ApplyNewSettings();
        }

        #region InternalMethods

        /// <summary>
        /// Takes the processor usage in percent.
        /// </summary>
        public override void BindData(object ReportMetric)
        {
            // A null reading leaves the gauges and the timeline as they were.
            if (ReportMetric == null) return;

            double MetricValue = Math.Max(0, Math.Min(100, Convert.ToDouble(ReportMetric)));
            CircularGaugeNeedle.Value = MetricValue;
            // Convert.ToInt32 rounds half to even, so 42.5 shows as 42 and 43.5 shows as 44.
            DigitalGauge.Value = Convert.ToInt32(MetricValue);
            LinearGaugeBar.Value = MetricValue;

            // The buffer keeps 1800 points: the oldest goes as each new one comes.
            m_AllPoints.RemoveAt(0);
            // Ten seconds after construction X is 1810, because the origin lies 1800 seconds
            // before m_StartTime.
            double elapsed = (DateTime.Now - m_StartMinusTime).TotalSeconds;
            m_AllPoints.Add(new Point(elapsed, MetricValue));

            // The shown series is rebuilt from the buffer on every reading. With the 60-second
            // interval and elapsed at 1810, points with X above 1750 are shown, and filler points
            // 1751 to 1799 are among them.
            m_ShownTimeLineSource.Collection.Clear();
            // Only points from the last m_SampleCount seconds are shown.
            m_ShownTimeLineSource.AppendMany(from p in m_AllPoints where p.X > elapsed - m_SampleCount select p);
        }

        /// <summary>
        /// Fields equal to the current Settings are left alone. When all of them are equal, nothing
        /// is applied and Settings keeps its own object.
        /// </summary>
        public override void ApplySettings(DashboardItemSettings settings)
        {
            bool IsUpdated = false;
            if (settings != null)
            {
                // Each setting is pushed into its control only when it differs from the current
                // one. ApplyNewSettings then reads every control back into Settings.
                if (Settings.DashboardItemServerType != settings.DashboardItemServerType)
                {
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
                if (Settings.LinearGaugeOrientation != settings.LinearGaugeOrientation)
                {
                    cboOrientation.Text = settings.LinearGaugeOrientation;
                    IsUpdated = true;
                }
                if (Settings.TimelineInterval != settings.TimelineInterval)
                {
                    // TimelineInterval is a combo index (0 to 2), not a number of seconds.
                    cboInterval.SelectedIndex = settings.TimelineInterval;
                    IsUpdated = true;
                }
                if (IsUpdated)
                {
                    // From here the caller's object is this widget's Settings, and
                    // ApplyNewSettings writes the control values into it.
                    Settings = settings;
                }
            }
            else
            {
                // A null input resets the display choices; the server type stays.
                rdoCircularGauge.IsChecked = true;
                cboOrientation.SelectedIndex = 0;
                cboTheme.SelectedIndex = 0;
                cboColor.SelectedIndex = 0;
                cboInterval.SelectedIndex = 0;
                IsUpdated = true;
            }
            // ApplyNewSettings runs only after the controls have been set, since it reads them.
            if (IsUpdated)
            {
                this.ApplyNewSettings();
            }
        }

        protected override void SetTitle()
        {
            widgetTitle.Text = DashboardCollectionConstruct.GetLocalizedFieldName(base.ServerType) + " " + DashboardCollectionConstruct.GetLocalizedFieldName(base.DashboardItemType);
        }

        /// <summary>
        /// Reads the controls into Settings, the theme and the timeline. Exactly one of the four
        /// views is left visible. If none of the linear, digital or timeline buttons is checked,
        /// the circular gauge shows, as circular or semicircular.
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
            }
            else
            {
                if (this.rdoSemiCircularGauge.IsChecked == true)
                    Settings.CounterControlType = CounterControlType.SemiCircularGauge;
                else
                    Settings.CounterControlType = CounterControlType.CircularGauge;

                LinearGauge.Visibility = Visibility.Collapsed;
                TimelinePanel.Visibility = Visibility.Collapsed;
                DigitalGauge.Visibility = Visibility.Collapsed;
                CircularGauge.Visibility = Visibility.Visible;
            }
            // The interval combo's index lines up with IntervalSeconds (0 = 60, 1 = 300, 2 = 1800).
            m_SampleCount = IntervalSeconds[Math.Max(0, cboInterval.SelectedIndex)];

            // The control type is set first so SetThemeType receives the gauge kind just chosen.
            Settings.DashboardThemesType = (DashboardThemesType)Enum.ToObject(typeof(DashboardThemesType), cboTheme.SelectedIndex);
            m_DashboardTheme.SetThemeType(Settings.DashboardThemesType, Settings.CounterControlType);
            Settings.DashboardThemesColor = (DashboardThemesColor)Enum.ToObject(typeof(DashboardThemesColor), cboColor.SelectedIndex);
            m_DashboardTheme.SetThemeColor(Settings.DashboardThemesColor);
            Settings.LinearGaugeOrientation = cboOrientation.Text;
            m_DashboardTheme.SetLinearGaugeOrientation(cboOrientation.Text);
            // Stores the combo index itself, which ApplySettings and btnCancel_Click select back
            // by index.
            Settings.TimelineInterval = cboInterval.SelectedIndex;

            // White gets black strokes; every other colour draws with the theme's background brush.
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
            Settings.DashboardItemServerType = (ServerType)cboServerType.SelectedIndex;
            this.ServerType = Settings.DashboardItemServerType;
        }

        /// <summary>
        /// Builds the timeline once, from the constructor. It also fills m_AllPoints, which
        /// BindData needs to be full from the first reading.
        /// </summary>
        private void SetTimelineChart()
        {
            m_StartTime = DateTime.Now;
            // X values count seconds from one longest interval before construction, so the
            // 30-minute window starts out covered by zero-valued filler points.
            int longest = IntervalSeconds[IntervalSeconds.Length - 1];
            m_StartMinusTime = m_StartTime.AddSeconds(-longest);
            m_AllPoints = new ObservableCollection<Point>();
            m_ShownTimeLineSource = new ObservableDataSource<Point>();
            // Filler points sit at X 0 to 1799 with the value 0. The buffer therefore starts full,
            // and BindData's RemoveAt(0) always has a point to drop.
            for (int i = 0; i < longest; i++)
            {
                m_AllPoints.Add(new Point(i, 0));
            }
            // The chart's horizontal axis must be a HorizontalDateTimeAxis whose content is a
            // DateTimeAxisControl, or the next line throws a NullReferenceException.
            var horizontal = TimelineChart.HorizontalAxis as HorizontalDateTimeAxis;
            var content = horizontal.Content as DateTimeAxisControl;
            m_HorizontalAxisLabelProvider = content.MayorLabelProvider as MayorDateTimeLabelProvider;
            m_ShownTimeLineSource.SetXYMapping(p => p);
            // Maps X 0 to m_StartMinusTime and X 1800 to m_StartTime, so the axis shows clock
            // times: X 1810 reads as ten seconds after construction.
            TimelineChart.SetHorizontalAxisMapping(0, m_StartMinusTime, longest, m_StartTime);
            TimelineChart.AddLineGraph(m_ShownTimeLineSource, Colors.CornflowerBlue, 2);
            // The graph just added is taken as the chart's last child; ApplyNewSettings restyles
            // its stroke.
            m_LineGraph = TimelineChart.Children[TimelineChart.Children.Count - 1] as LineGraph;
            TimelineChart.LegendVisible = false;
        }

        #endregion

        /// <summary>
        /// mainPanel lies over the settings panel, so collapsing it reveals the settings.
        /// </summary>
        private void Settings_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mainPanel.Visibility == Visibility.Visible)
                mainPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The widget closes only when its parent is a DragCanvas. Under any other parent the click
        /// does nothing.
        /// </summary>
        private void Close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DragCanvas canvas = this.Parent as DragCanvas;
            if (canvas != null)
                canvas.Children.Remove(this);
        }

        /// <summary>
        /// Nothing is copied into Settings here; the controls are set back from Settings.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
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
            cboOrientation.Text = Settings.LinearGaugeOrientation;
            cboInterval.SelectedIndex = Settings.TimelineInterval;
            mainPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The settings take effect at once, and mainPanel is shown again over the settings panel.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            ApplyNewSettings();
            mainPanel.Visibility = Visibility.Visible;
        }
    }
}
