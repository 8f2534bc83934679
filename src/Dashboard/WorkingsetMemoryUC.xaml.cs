/*
 * Shows a server's working-set memory in megabytes on one of five displays: a circular,
 * semicircular, linear or digital gauge, or a timeline chart. The constructor fills the settings
 * combo boxes, builds the timeline over a fixed buffer of 1800 zero points, and then calls
 * ApplyNewSettings to copy the controls into Settings and show the chosen display. BindData takes
 * each sample, picks a gauge range when auto-scale is on, moves the needles, shifts the buffer and
 * redraws only the points inside the chosen interval. ApplySettings pushes a stored settings
 * object into the controls and reapplies, while the Apply and Cancel handlers either commit the
 * controls or restore them from Settings. The m_IsAutoScale flag links the two paths:
 * SetGaugeScaling writes it and BindData reads it.
 */
using ActiproSoftware.Windows.Controls.Gauge;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace BelveNex.SMC.GUI.Dashboard
{
    public partial class WorkingsetMemoryUC : DashboardUCBase
    {
        /// <summary>
        /// When true, BindData chooses the gauge range from each sample. Only SetGaugeScaling
        /// changes it, and only the linear and circular branches of ApplyNewSettings call that, so
        /// choosing the digital or timeline display keeps the last value.
        /// </summary>
        private bool m_IsAutoScale = true;

        /// <summary>
        /// Width of the visible timeline window in seconds. ApplyNewSettings sets it only when the
        /// timeline is chosen, so it stays 0 until then.
        /// </summary>
        private int m_SampleCount;

        /// <summary>
        /// Interval choices in seconds, in the same order as the cboInterval items. The last entry
        /// (1800) also sets the length of the sample buffer and the chart's X range.
        /// </summary>
        private int[] IntervalSeconds;

        /// <summary>
        /// Points handed to the chart, rebuilt on every sample as a filtered copy of m_AllPoints.
        /// </summary>
        private ObservableDataSource<Point> m_ShownTimeLineSource;

        /// <summary>
        /// Rolling buffer of (seconds since m_StartMinusTime, megabytes) points. Its count stays at
        /// 1800 because BindData removes one point before adding one.
        /// </summary>
        private ObservableCollection<Point> m_AllPoints;

        /// <summary>
        /// Instant that the chart maps to X 1800.
        /// </summary>
        private System.DateTime m_StartTime;

        /// <summary>
        /// m_StartTime minus the longest interval. Every X value is counted in seconds from this
        /// instant.
        /// </summary>
        private System.DateTime m_StartMinusTime;

        /// <summary>
        /// Label provider taken from the chart's axis and kept so ApplyNewSettings can recolor its
        /// border.
        /// </summary>
        private MayorDateTimeLabelProvider m_HorizontalAxisLabelProvider;

        /// <summary>
        /// The line graph created in SetTimelineChart, kept so its stroke can follow the theme
        /// color.
        /// </summary>
        private LineGraph m_LineGraph;


        public WorkingsetMemoryUC()
        {
            InitializeComponent();
            // WPF groups radios by name across the whole window, so each widget names its own group.
            rdoCircularGauge.GroupName = rdoSemiCircularGauge.GroupName = rdoLinear.GroupName = rdoDigital.GroupName = rdoTimeline.GroupName = Guid.NewGuid().ToString();

            this.m_DashboardItemType = DashboardItemType.Server_Workingset_Memory;
            this.SetTitle();

            // The array index is the combo index, so index 0 means 60 seconds.
            IntervalSeconds = new int[] { 60, 300, 1800 };

            for (int i = 0; i < IntervalSeconds.Length; i++)
            {
                System.Windows.Controls.ComboBoxItem item = new System.Windows.Controls.ComboBoxItem();
                // Only the 60-second entry uses the singular word; 300 and 1800 become "5" and
                // "30" with the plural.
                if (IntervalSeconds[i] == 60)
                {
                    item.Content = (IntervalSeconds[i] / 60).ToString() + " " + BelveNex.Resources.SMC.GUI.R.CommonMinute;
                }
                else
                {
                    item.Content = (IntervalSeconds[i] / 60).ToString() + " " + BelveNex.Resources.SMC.GUI.R.CommonMinutes;
                }

                this.cboInterval.Items.Add(item);
            }


            // Items are added in enum order. The casts between combo index and enum in
            // ApplySettings, ApplyNewSettings and btnCancel_Click match only while the enum values
            // run 0, 1, 2 in that order.
            foreach (BelveNex.SMC.GUI.Constructs.DashboardThemesColor color in Enum.GetValues(typeof(BelveNex.SMC.GUI.Constructs.DashboardThemesColor)))
            {
                this.cboColor.Items.Add(Constructs.DashboardCollectionConstruct.GetLocalizedFieldName(color));
            }

            foreach (BelveNex.SMC.GUI.Constructs.DashboardThemesType type in Enum.GetValues(typeof(BelveNex.SMC.GUI.Constructs.DashboardThemesType)))
            {
                this.cboTheme.Items.Add(Constructs.DashboardCollectionConstruct.GetLocalizedFieldName(type));
            }

            // Server types follow the same index-equals-enum-value rule, which the casts to and
            // from ServerType rely on.
            foreach (ServerType type in Enum.GetValues(typeof(ServerType)))
            {
                this.cboServerType.Items.Add(Constructs.DashboardCollectionConstruct.GetLocalizedFieldName(type));
            }

            this.ExpandingControlHeight = 195;
            this.ExpandingControlWidth = 195;

            // The three gauges take the theme object as DataContext. The timeline chart is
            // recolored directly in ApplyNewSettings instead.
            this.CircularGauge.DataContext = this.DashboardTheme;
            this.DigitalGauge.DataContext = this.DashboardTheme;
            this.LinearGauge.DataContext = this.DashboardTheme;

            // Starts from a fresh settings object, which ApplyNewSettings then fills from the
            // controls' first selections.
            this.Settings = new Constructs.DashboardItemSettings();

            // SetTimelineChart must run before ApplyNewSettings, because ApplyNewSettings sets
            // brushes on m_HorizontalAxisLabelProvider and m_LineGraph, which stay null until the
            // chart is built. It also needs IntervalSeconds, set above.
            this.SetTimelineChart();
            this.ApplyNewSettings();
        }

        public override void BindData(object ReportMetric)
        {
            // A null sample leaves every display unchanged.
            if (ReportMetric == null)
                return;

            // The value is in bytes and shown in megabytes. For example, 209715200 becomes 200,
            // which is over 100, so auto-scale picks a maximum of 500.
            double result = Convert.ToDouble(ReportMetric) / 1024 / 1024;

            // The bounds are strict. For example, exactly 100 MB falls to the 100 maximum and 75
            // MB also gets 100. The top range stops at 500, so larger values exceed the scale.
            if (this.m_IsAutoScale)
            {
                if (result > 100)
                {
                    this.circularTickSet.Maximum = 500;
                    this.circularTickSet.MajorInterval = 50;
                    this.circularTickSet.MinorInterval = 5;

                    this.linearTickSet.Maximum = 500;
                    this.linearTickSet.MajorInterval = 50;
                    this.linearTickSet.MinorInterval = 5;
                }
                else if (result > 50)
                {
                    this.circularTickSet.Maximum = 100;
                    this.circularTickSet.MajorInterval = 10;
                    this.circularTickSet.MinorInterval = 1;

                    this.linearTickSet.Maximum = 100;
                    this.linearTickSet.MajorInterval = 10;
                    this.linearTickSet.MinorInterval = 1;
                }
                else if (result > 10)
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
                    // Up to 10 MB gets one-megabyte major ticks and no minor ticks.
                    this.circularTickSet.Maximum = 10;
                    this.circularTickSet.MajorInterval = 1;
                    this.circularTickSet.MinorInterval = 0;

                    this.linearTickSet.Maximum = 10;
                    this.linearTickSet.MajorInterval = 1;
                    this.linearTickSet.MinorInterval = 0;
                }
            }

            this.CircularGaugeNeedle.Value = result;
            // The digital gauge shows a whole number. Convert.ToInt32 rounds halves to even, so
            // 12.5 shows 12.
            this.DigitalGauge.Value = Convert.ToInt32(result);
            this.LinearGaugeBar.Value = result;

            // Dropping the oldest point keeps the buffer at 1800 entries. The new X is seconds
            // since m_StartMinusTime, so a sample 10 seconds after construction lands near X 1810.
            this.m_AllPoints.RemoveAt(0);
            Point p = new Point() { Y = result, X = (System.DateTime.Now - this.m_StartMinusTime).TotalSeconds };
            this.m_AllPoints.Add(p);

            // Only points newer than the window are shown. With a 60-second interval and the
            // current X near 1810, points with X above 1750 pass, so early on the seeded zeros at
            // 1751 to 1799 still appear beside the real samples.
            this.m_ShownTimeLineSource.Collection.Clear();
            this.m_ShownTimeLineSource.AppendMany(this.m_AllPoints
                                        .Where((point) => point.X > (System.DateTime.Now - m_StartMinusTime).TotalSeconds - m_SampleCount));
        }

        public override void ApplySettings(Constructs.DashboardItemSettings settings)
        {
            // Each field is compared with the current Settings, and only the controls whose value
            // differs are updated.
            bool IsChanged = false;

            if (settings != null)
            {
                if (this.Settings.DashboardItemServerType != settings.DashboardItemServerType)
                {
                    // Index equals enum value, as in the constructor's fill order.
                    this.cboServerType.SelectedIndex = (int)settings.DashboardItemServerType;
                    IsChanged = true;
                }

                if (this.Settings.CounterControlType != settings.CounterControlType)
                {
                    // Unknown control types fall back to the circular gauge, matching
                    // btnCancel_Click.
                    switch (settings.CounterControlType)
                    {
                        case Constructs.CounterControlType.CircularGauge:
                            this.rdoCircularGauge.IsChecked = true;
                            break;

                        case Constructs.CounterControlType.SemiCircularGauge:
                            this.rdoSemiCircularGauge.IsChecked = true;
                            break;

                        case Constructs.CounterControlType.LinearGauge:
                            this.rdoLinear.IsChecked = true;
                            break;

                        case Constructs.CounterControlType.Digital:
                            this.rdoDigital.IsChecked = true;
                            break;

                        case Constructs.CounterControlType.Timeline:
                            this.rdoTimeline.IsChecked = true;
                            break;

                        default:
                            this.rdoCircularGauge.IsChecked = true;
                            break;
                    }

                    IsChanged = true;
                }

                if (this.Settings.DashboardThemesColor != settings.DashboardThemesColor)
                {
                    this.cboColor.SelectedIndex = ((int)settings.DashboardThemesColor);
                    IsChanged = true;
                }

                if (this.Settings.DashboardThemesType != settings.DashboardThemesType)
                {
                    this.cboTheme.SelectedIndex = ((int)settings.DashboardThemesType);
                    IsChanged = true;
                }

                if (this.Settings.DashboardGaugeMax != settings.DashboardGaugeMax)
                {
                    // DashboardGaugeMax is a cboGaugeMax index: 0 means auto-scale and 1 to 4 are
                    // the fixed maxima in SetGaugeScaling.
                    this.cboGaugeMax.SelectedIndex = settings.DashboardGaugeMax;
                    IsChanged = true;
                }

                if (this.Settings.LinearGaugeOrientation != settings.LinearGaugeOrientation)
                {
                    // Orientation is matched by item text rather than by index.
                    this.cboOrientation.Text = settings.LinearGaugeOrientation;
                    IsChanged = true;
                }

                if (this.Settings.TimelineInterval != settings.TimelineInterval)
                {
                    this.cboInterval.SelectedIndex = settings.TimelineInterval;
                    IsChanged = true;
                }

                // If nothing differs, Settings keeps its current object and nothing is reapplied.
                if (IsChanged)
                {
                    this.Settings = settings;
                }
            }
            else
            {
                // With no settings, every control goes back to its first item and the circular
                // gauge. The server type combo is left as it is.
                this.rdoCircularGauge.IsChecked = true;
                this.cboOrientation.SelectedIndex = 0;
                this.cboTheme.SelectedIndex = 0;
                this.cboColor.SelectedIndex = 0;
                this.cboGaugeMax.SelectedIndex = 0;
                this.cboInterval.SelectedIndex = 0;

                IsChanged = true;
            }

            if (IsChanged)
            {
                this.ApplyNewSettings();
            }
        }

        protected override void SetTitle()
        {
            // The title joins the localized server type name and the localized item type name with
            // a space.
            this.widgetTitle.Text = Constructs.DashboardCollectionConstruct.GetLocalizedFieldName(this.ServerType) + " " + Constructs.DashboardCollectionConstruct.GetLocalizedFieldName(this.DashboardItemType);
        }

        private void ApplyNewSettings()
        {
            // The radio buttons are checked in this order: linear, digital, timeline, then
            // semicircular or circular.
            if (this.rdoLinear.IsChecked.HasValue && this.rdoLinear.IsChecked.Value)
            {
                this.Settings.CounterControlType = Constructs.CounterControlType.LinearGauge;
                this.CircularGauge.Visibility = Visibility.Collapsed;
                this.TimelinePanel.Visibility = Visibility.Collapsed;
                this.DigitalGauge.Visibility = Visibility.Collapsed;
                this.LinearGauge.Visibility = Visibility.Visible;
                this.SetGaugeScaling();
            }
            else if (this.rdoDigital.IsChecked.HasValue && this.rdoDigital.IsChecked.Value)
            {
                this.Settings.CounterControlType = Constructs.CounterControlType.Digital;
                this.CircularGauge.Visibility = Visibility.Collapsed;
                this.LinearGauge.Visibility = Visibility.Collapsed;
                this.TimelinePanel.Visibility = Visibility.Collapsed;
                this.DigitalGauge.Visibility = Visibility.Visible;
            }
            else if (this.rdoTimeline.IsChecked.HasValue && this.rdoTimeline.IsChecked.Value)
            {
                this.Settings.CounterControlType = Constructs.CounterControlType.Timeline;
                this.CircularGauge.Visibility = Visibility.Collapsed;
                this.LinearGauge.Visibility = Visibility.Collapsed;
                this.DigitalGauge.Visibility = Visibility.Collapsed;
                this.TimelinePanel.Visibility = Visibility.Visible;

                // Math.Max turns a missing selection (index -1) into the first interval, 60
                // seconds.
                this.m_SampleCount = this.IntervalSeconds[Math.Max(0, this.cboInterval.SelectedIndex)];
            }
            else
            {
                // Neither radio button being checked falls through to circular.
                if (this.rdoSemiCircularGauge.IsChecked.HasValue && this.rdoSemiCircularGauge.IsChecked.Value)
                {
                    this.Settings.CounterControlType = Constructs.CounterControlType.SemiCircularGauge;
                }
                else
                {
                    this.Settings.CounterControlType = Constructs.CounterControlType.CircularGauge;
                }

                this.LinearGauge.Visibility = Visibility.Collapsed;
                this.TimelinePanel.Visibility = Visibility.Collapsed;
                this.DigitalGauge.Visibility = Visibility.Collapsed;
                this.CircularGauge.Visibility = Visibility.Visible;
                this.SetGaugeScaling();
            }

            // The theme type needs the control type, so it must come after the branch above sets
            // CounterControlType.
            this.Settings.DashboardThemesType = (Constructs.DashboardThemesType)Enum.ToObject(typeof(Constructs.DashboardThemesType), this.cboTheme.SelectedIndex);
            this.m_DashboardTheme.SetThemeType(this.Settings.DashboardThemesType, this.Settings.CounterControlType);
            this.Settings.DashboardThemesColor = (Constructs.DashboardThemesColor)Enum.ToObject(typeof(Constructs.DashboardThemesColor), this.cboColor.SelectedIndex);
            this.m_DashboardTheme.SetThemeColor(this.Settings.DashboardThemesColor);
            this.Settings.LinearGaugeOrientation = this.cboOrientation.Text;
            this.m_DashboardTheme.SetLinearGaugeOrientation(this.cboOrientation.Text);
            // The raw index is stored here, without the clamp used for m_SampleCount.
            this.Settings.TimelineInterval = this.cboInterval.SelectedIndex;

            // The white color gets a black axis border and line. Every other color uses the
            // theme's background brush.
            if (this.Settings.DashboardThemesColor == Constructs.DashboardThemesColor.White)
            {
                this.m_HorizontalAxisLabelProvider.TimelineBorder = Brushes.Black;
                this.m_LineGraph.Stroke = Brushes.Black;
            }
            else
            {
                this.m_HorizontalAxisLabelProvider.TimelineBorder = this.m_DashboardTheme.BackgroundBrush;
                this.m_LineGraph.Stroke = this.m_DashboardTheme.BackgroundBrush;
            }

            // This is the reverse cast of the constructor's index-equals-enum-value fill.
            this.Settings.DashboardItemServerType = (ServerType)this.cboServerType.SelectedIndex;
            this.ServerType = this.Settings.DashboardItemServerType;
        }

        private void SetGaugeScaling()
        {
            // The fixed maxima 10, 50, 100 and 500 match the auto-scale steps in BindData. While a
            // fixed maximum is set, BindData leaves the tick sets alone.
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

                // Index 0 and any other value, including -1 when nothing is selected, turn
                // auto-scale back on. The tick sets keep their values until the next sample.
                case 0:
                default:
                    this.m_IsAutoScale = true;
                    break;
            }
        }

        private void SetTimelineChart()
        {
            this.m_StartTime = System.DateTime.Now;
            // The window starts 1800 seconds before now, so X 0 is that instant.
            this.m_StartMinusTime = System.DateTime.Now.AddSeconds((-1) * this.IntervalSeconds[this.IntervalSeconds.Length - 1]);
            this.m_AllPoints = new ObservableCollection<Point>();
            this.m_ShownTimeLineSource = new ObservableDataSource<Point>();

            // i runs from 1800 down to 1, so the seed points have X from 0 to 1799 and Y 0.
            for (int i = this.IntervalSeconds[this.IntervalSeconds.Length - 1]; i > 0; i--)
            {
                this.m_AllPoints.Add(new Point(this.IntervalSeconds[this.IntervalSeconds.Length - 1] - i, 0));
            }


            // These casts depend on the axis types used by the chart. If any of them differs, the
            // cast yields null and the next member access throws.
            HorizontalDateTimeAxis x_axis = this.TimelineChart.HorizontalAxis as HorizontalDateTimeAxis;
            DateTimeAxisControl control = x_axis.Content as DateTimeAxisControl;
            this.m_HorizontalAxisLabelProvider = control.MayorLabelProvider as MayorDateTimeLabelProvider;

            // Each Point is used as-is for the chart's X and Y.
            this.m_ShownTimeLineSource.SetXYMapping(p => p);
            // Maps X 0 to m_StartMinusTime and X 1800 to m_StartTime, so that one X unit is one
            // second.
            this.TimelineChart.SetHorizontalAxisMapping(0, m_StartMinusTime, IntervalSeconds[IntervalSeconds.Length - 1],m_StartTime);
            this.TimelineChart.AddLineGraph(this.m_ShownTimeLineSource, Colors.CornflowerBlue, 2);

            // The graph just added is taken as the chart's last child.
            this.m_LineGraph = this.TimelineChart.Children[TimelineChart.Children.Count - 1] as LineGraph;
            this.TimelineChart.LegendVisible = false;
        }

        private void Settings_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Hides mainPanel while the settings are being edited. Apply and Cancel make it
            // visible again.
            if (this.mainPanel.Visibility == Visibility.Visible)
            {
                this.mainPanel.Visibility = Visibility.Collapsed;
            }
        }

        private void Close_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The widget removes itself from its parent. This assumes the parent is a DragCanvas;
            // any other parent leaves dc null.
            Utilities.DragCanvas dc = this.Parent as Utilities.DragCanvas;
            dc.Children.Remove(this);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is copied into Settings here; the controls are set back from Settings.
            this.cboServerType.SelectedIndex = (int)this.Settings.DashboardItemServerType;

            switch (this.Settings.CounterControlType)
            {
                case Constructs.CounterControlType.CircularGauge:
                    this.rdoCircularGauge.IsChecked = true;
                    break;

                case Constructs.CounterControlType.SemiCircularGauge:
                    this.rdoSemiCircularGauge.IsChecked = true;
                    break;

                case Constructs.CounterControlType.LinearGauge:
                    this.rdoLinear.IsChecked = true;
                    break;

                case Constructs.CounterControlType.Digital:
                    this.rdoDigital.IsChecked = true;
                    break;

                case Constructs.CounterControlType.Timeline:
                    this.rdoTimeline.IsChecked = true;
                    break;

                default:
                    this.rdoCircularGauge.IsChecked = true;
                    break;
            }

            this.cboColor.SelectedIndex = ((int)this.Settings.DashboardThemesColor);
            this.cboTheme.SelectedIndex = ((int)this.Settings.DashboardThemesType);
            this.cboGaugeMax.SelectedIndex = this.Settings.DashboardGaugeMax;
            this.cboOrientation.Text = this.Settings.LinearGaugeOrientation;
            this.cboInterval.SelectedIndex = this.Settings.TimelineInterval;
            this.mainPanel.Visibility = Visibility.Visible;
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // Copies the current controls into Settings and switches the display, then shows the
            // panel again.
            this.ApplyNewSettings();
            this.mainPanel.Visibility = Visibility.Visible;
        }
    } //end class
} //end namespace
