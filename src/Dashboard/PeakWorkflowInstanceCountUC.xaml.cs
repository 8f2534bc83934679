/*
 * A dashboard widget that shows one numeric metric as a circular, semicircular, linear or digital
 * gauge, or as a scrolling timeline chart. The constructor fills the combo boxes and builds the
 * chart, then calls ApplyNewSettings. ApplyNewSettings reads the radio buttons and combo boxes
 * back into the shared Settings object and the theme, so the controls, not Settings, are the
 * source of each choice. ApplySettings, Cancel and Apply move values between Settings and the
 * controls. BindData pushes each new reading into every gauge and into a fixed-size point buffer,
 * and the chart shows the recent part of that buffer.
 */
using System;
using System.Collections.Generic;
using BelveNex.Resources.SMC.GUI;
using BelveNex.SMC.GUI.Constructs;
using Microsoft.Research.DynamicDataDisplay.Charts;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BelveNex.SMC.GUI.Utilities;
using System.Collections.ObjectModel;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace BelveNex.SMC.GUI.Dashboard
{

    /// <summary>
    /// Interaction logic for PeakWorkflowInstanceCountUC.xaml
    /// </summary>
    public partial class PeakWorkflowInstanceCountUC : DashboardUCBase
    {
        /// <summary>
        /// When true, BindData picks the gauge range from each value. SetGaugeScaling clears it
        /// whenever a fixed maximum (cboGaugeMax index 1 to 4) is chosen.
        /// </summary>
        private bool m_IsAutoScale = true;

        /// <summary>
        /// Width in seconds of the visible timeline window. It is set only in the timeline branch
        /// of ApplyNewSettings and stays 0 until that branch runs.
        /// </summary>
        private Int32 m_SampleCount;
        /// <summary>
        /// Timeline spans in seconds, in the same order as the cboInterval items. The last entry
        /// also sets the length of the point buffer and the axis mapping.
        /// </summary>
        private Int32[] IntervalSeconds;
        /// <summary>
        /// Holds only the points currently drawn. BindData clears and refills it on every reading.
        /// </summary>
        private ObservableDataSource<Point> m_ShownTimeLineSource;
        /// <summary>
        /// Rolling buffer of every point the chart can show. BindData removes one point and adds
        /// one, so the count stays at its initial 1800.
        /// </summary>
        private ObservableCollection<Point> m_AllPoints;
        private DateTime m_StartTime;
        /// <summary>
        /// m_StartTime minus the longest interval. X values are seconds measured from this instant.
        /// </summary>
        private DateTime m_StartMinusTime;
        /// <summary>
        /// Both are captured in SetTimelineChart and restyled in ApplyNewSettings, so the chart
        /// must be built before any settings are applied.
        /// </summary>
        private MayorDateTimeLabelProvider m_HorizontalAxisLabelProvider;
        private Microsoft.Research.DynamicDataDisplay.LineGraph m_LineGraph;

        /// <summary>
        /// The order matters: IntervalSeconds must be filled before SetTimelineChart, and
        /// SetTimelineChart must run before ApplyNewSettings, which touches the chart's label
        /// provider and line graph.
        /// </summary>
        public PeakWorkflowInstanceCountUC()
        {
            InitializeComponent();
            // WPF groups radios by name across the whole window, so each widget names its own group.
            rdoCircularGauge.GroupName = rdoSemiCircularGauge.GroupName = rdoLinear.GroupName = rdoDigital.GroupName = rdoTimeline.GroupName = Guid.NewGuid().ToString();
            this.m_DashboardItemType = DashboardItemType.Peak_Workflows;
            SetTitle();

            IntervalSeconds = new Int32[3];
            IntervalSeconds[0] = 60;
            IntervalSeconds[1] = 300;
            IntervalSeconds[2] = 1800;
            for (Int32 i = 0; i < IntervalSeconds.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                // Only the 60-second span gets the singular word. The others read, for example,
                // 300 / 60 = 5 giving "5 " plus the plural word.
                if (IntervalSeconds[i] == 60)
                {
                    item.Content = (IntervalSeconds[i] / 60).ToString() + " " + R.CommonMinute;
                } else
                {
                    item.Content = (IntervalSeconds[i] / 60).ToString() + " " + R.CommonMinutes;
                }
                cboInterval.Items.Add(item);
            }

            // Items are added in Enum.GetValues order. Later code treats a combo index as the
            // enum's integer value, which matches only while the values run 0, 1, 2 and so on.
            foreach (DashboardThemesColor value in Enum.GetValues(typeof(DashboardThemesColor)))
            {
                cboColor.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(value));
            }

            foreach (DashboardThemesType value in Enum.GetValues(typeof(DashboardThemesType)))
            {
                cboTheme.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(value));
            }

            this.ExpandingControlHeight = 195;
            this.ExpandingControlWidth = 195;

            // The gauges bind to the theme object, so SetThemeType and SetThemeColor calls in
            // ApplyNewSettings reach them through bindings.
            this.CircularGauge.DataContext = this.DashboardTheme;
            this.DigitalGauge.DataContext = this.DashboardTheme;
            this.LinearGauge.DataContext = this.DashboardTheme;

            // A fresh Settings is needed before ApplyNewSettings, which writes every field from
            // the current control state.
            Settings = new DashboardItemSettings();

            SetTimelineChart();
            ApplyNewSettings();
        }

        public override void BindData(object ReportMetric)
        {
            if (ReportMetric == null)
            {
                return;
            }

            Double current = Convert.ToDouble(ReportMetric);

            // Autoscale picks the smallest range above the value. For example, 75 is above 50 but
            // not above 100, so the maximum becomes 100 with ticks of 10 and 1. A value of exactly
            // 10 falls to the last branch, giving a maximum of 10.
            if (m_IsAutoScale)
            {
                if (current > 100)
                {
                    this.circularTickSet.Maximum = 500;
                    this.circularTickSet.MajorInterval = 50;
                    this.circularTickSet.MinorInterval = 5;

                    this.linearTickSet.Maximum = 500;
                    this.linearTickSet.MajorInterval = 50;
                    this.linearTickSet.MinorInterval = 5;
                } else if (current > 50)
                {
                    this.circularTickSet.Maximum = 100;
                    this.circularTickSet.MajorInterval = 10;
                    this.circularTickSet.MinorInterval = 1;

                    this.linearTickSet.Maximum = 100;
                    this.linearTickSet.MajorInterval = 10;
                    this.linearTickSet.MinorInterval = 1;
                } else if (current > 10)
                {
                    this.circularTickSet.Maximum = 50;
                    this.circularTickSet.MajorInterval = 5;
                    this.circularTickSet.MinorInterval = 1;

                    this.linearTickSet.Maximum = 50;
                    this.linearTickSet.MajorInterval = 5;
                    this.linearTickSet.MinorInterval = 1;
                } else
                {
                    this.circularTickSet.Maximum = 10;
                    this.circularTickSet.MajorInterval = 1;
                    this.circularTickSet.MinorInterval = 0;

                    this.linearTickSet.Maximum = 10;
                    this.linearTickSet.MajorInterval = 1;
                    this.linearTickSet.MinorInterval = 0;
                }
            }

            this.CircularGaugeNeedle.Value = current;

            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even number,
            // so 2.5 shows as 2.
            this.DigitalGauge.Value = Convert.ToInt32(current);

            this.LinearGaugeBar.Value = current;

            // The buffer is trimmed by count, not by age, so the time it covers depends on how
            // often BindData is called.
            m_AllPoints.RemoveAt(0);
            Point newPoint = new Point();
            newPoint.Y = current;
            // At start-up this is about 1800, just past the seeded points at 0 to 1799.
            newPoint.X = ((DateTime.Now - m_StartMinusTime)).TotalSeconds;
            m_AllPoints.Add(newPoint);
            m_ShownTimeLineSource.Collection.Clear();
            // Keeps only points from the last m_SampleCount seconds. Example: 100 s after start
            // with a 300 s window, now is X ≈ 1900, so points with X > 1600 are drawn.
            m_ShownTimeLineSource.AppendMany(m_AllPoints.Where(p => p.X > (DateTime.Now - m_StartMinusTime).TotalSeconds - m_SampleCount));
        }

        /// <summary>
        /// Copies an incoming settings object into the controls, then lets ApplyNewSettings read
        /// them back. A null argument resets the controls to their first choices.
        /// </summary>
        public override void ApplySettings(DashboardItemSettings settings)
        {
            if (null != settings)
            {
                bool changed = false;
                // Each field is compared with the current Settings, and only controls whose value
                // differs are touched.
                if (this.Settings.CounterControlType != settings.CounterControlType)
                {
                    switch (settings.CounterControlType)
                    {
                        case CounterControlType.CircularGauge:
                            {
                                this.rdoCircularGauge.IsChecked = true;
                                break;
                            }
                        case CounterControlType.SemiCircularGauge:
                            {
                                this.rdoSemiCircularGauge.IsChecked = true;
                                break;
                            }
                        case CounterControlType.LinearGauge:
                            {
                                this.rdoLinear.IsChecked = true;
                                break;
                            }
                        case CounterControlType.Digital:
                            {
                                this.rdoDigital.IsChecked = true;
                                break;
                            }
                        case CounterControlType.Timeline:
                            {
                                this.rdoTimeline.IsChecked = true;
                                break;
                            }
                        default:
                            {
                                this.rdoCircularGauge.IsChecked = true;
                                break;
                            }
                    }
                    changed = true;
                }

                if (this.Settings.DashboardThemesColor != settings.DashboardThemesColor)
                {
                    this.cboColor.SelectedIndex = (Int32)settings.DashboardThemesColor;
                    changed = true;
                }

                if (this.Settings.DashboardThemesType != settings.DashboardThemesType)
                {
                    this.cboTheme.SelectedIndex = (Int32)settings.DashboardThemesType;
                    changed = true;
                }

                if (this.Settings.DashboardGaugeMax != settings.DashboardGaugeMax)
                {
                    this.cboGaugeMax.SelectedIndex = settings.DashboardGaugeMax;
                    changed = true;
                }

                if (this.Settings.LinearGaugeOrientation != settings.LinearGaugeOrientation)
                {
                    this.cboOrientation.Text = settings.LinearGaugeOrientation;
                    changed = true;
                }

                if (this.Settings.TimelineInterval != settings.TimelineInterval)
                {
                    this.cboInterval.SelectedIndex = settings.TimelineInterval;
                    changed = true;
                }

                // The incoming object replaces Settings only if some field differed. Otherwise
                // ApplyNewSettings writes into the existing Settings object.
                if (changed)
                {
                    this.Settings = settings;
                }

            }
            else
            {
                // Default state: circular gauge, and index 0 in every combo box, which also turns
                // autoscale back on.
                this.rdoCircularGauge.IsChecked = true;

                this.cboOrientation.SelectedIndex = 0;
                this.cboTheme.SelectedIndex = 0;
                this.cboColor.SelectedIndex = 0;
                this.cboGaugeMax.SelectedIndex = 0;
                this.cboInterval.SelectedIndex = 0;
            }

            ApplyNewSettings();
        }

        protected override void SetTitle()
        {
            this.widgetTitle.Text = DashboardCollectionConstruct.GetLocalizedFieldName(this.DashboardItemType);
        }

        /// <summary>
        /// Turns control state into Settings, visibility and theme. Exactly one display panel is
        /// left visible.
        /// </summary>
        private void ApplyNewSettings()
        {
            // Radios are checked in this order: linear, then digital, then timeline. Anything
            // else, including no radio checked, falls to the circular branch.
            if (this.rdoLinear.IsChecked.HasValue && this.rdoLinear.IsChecked.Value)
            {
                this.Settings.CounterControlType = CounterControlType.LinearGauge;
                this.CircularGauge.Visibility = Visibility.Collapsed;
                this.TimelinePanel.Visibility = Visibility.Collapsed;
                this.DigitalGauge.Visibility = Visibility.Collapsed;
                this.LinearGauge.Visibility = Visibility.Visible;
                SetGaugeScaling();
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

                // With no cboInterval selection (index -1) the first span in IntervalSeconds is used.
                m_SampleCount = IntervalSeconds[Math.Max(0, cboInterval.SelectedIndex)];
            }

            else
            {
                // Semicircular and circular share the CircularGauge panel. The difference reaches
                // the display through SetThemeType, which receives the control type.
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
                SetGaugeScaling();
            }

            // The theme type is applied after the control type is settled, because SetThemeType
            // takes both.
            this.Settings.DashboardThemesType = (DashboardThemesType)Enum.ToObject(typeof(DashboardThemesType), cboTheme.SelectedIndex);
            this.m_DashboardTheme.SetThemeType(this.Settings.DashboardThemesType, this.Settings.CounterControlType);

            this.Settings.DashboardThemesColor = (DashboardThemesColor)Enum.ToObject(typeof(DashboardThemesColor), cboColor.SelectedIndex);
            this.m_DashboardTheme.SetThemeColor(this.Settings.DashboardThemesColor);

            this.Settings.LinearGaugeOrientation = this.cboOrientation.Text;
            this.m_DashboardTheme.SetLinearGaugeOrientation(this.cboOrientation.Text);

            // The raw combo index is stored, and -1 is stored if nothing is selected.
            this.Settings.TimelineInterval = this.cboInterval.SelectedIndex;
            // For the White color the axis border and the line are drawn black. Every other color
            // uses the theme's background brush.
            if (this.Settings.DashboardThemesColor == DashboardThemesColor.White)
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
        /// Stores the chosen cboGaugeMax index and sets fixed tick ranges for both the circular and
        /// linear tick sets. Index 1 to 4 map to maxima 10, 50, 100 and 500, with the same tick
        /// spacing that autoscale uses.
        /// </summary>
        private void SetGaugeScaling()
        {
            this.Settings.DashboardGaugeMax = this.cboGaugeMax.SelectedIndex;
            m_IsAutoScale = false;
            switch (this.cboGaugeMax.SelectedIndex)
            {
                case 1:
                    {
                        this.circularTickSet.Maximum = 10;
                        this.circularTickSet.MajorInterval = 1;
                        this.circularTickSet.MinorInterval = 0;

                        this.linearTickSet.Maximum = 10;
                        this.linearTickSet.MajorInterval = 1;
                        this.linearTickSet.MinorInterval = 0;
                        break;
                    }
                case 2:
                    {
                        this.circularTickSet.Maximum = 50;
                        this.circularTickSet.MajorInterval = 5;
                        this.circularTickSet.MinorInterval = 1;

                        this.linearTickSet.Maximum = 50;
                        this.linearTickSet.MajorInterval = 5;
                        this.linearTickSet.MinorInterval = 1;
                        break;
                    }
                case 3:
                    {
                        this.circularTickSet.Maximum = 100;
                        this.circularTickSet.MajorInterval = 10;
                        this.circularTickSet.MinorInterval = 1;

                        this.linearTickSet.Maximum = 100;
                        this.linearTickSet.MajorInterval = 10;
                        this.linearTickSet.MinorInterval = 1;
                        break;
                    }
                case 4:
                    {
                        this.circularTickSet.Maximum = 500;
                        this.circularTickSet.MajorInterval = 50;
                        this.circularTickSet.MinorInterval = 5;

                        this.linearTickSet.Maximum = 500;
                        this.linearTickSet.MajorInterval = 50;
                        this.linearTickSet.MinorInterval = 5;
                        break;
                    }
                // Index 0, or no selection (-1), turns autoscale back on. The ranges are then set
                // by the next BindData.
                default:
                    {
                        m_IsAutoScale = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Builds the timeline once. It seeds the buffer, finds the axis label provider and adds
        /// the single line graph that later styling targets.
        /// </summary>
        private void SetTimelineChart()
        {
            m_StartTime = DateTime.Now;
            // With IntervalSeconds ending in 1800, this is 30 minutes before start-up.
            m_StartMinusTime = DateTime.Now.AddSeconds(-1 * IntervalSeconds[IntervalSeconds.Length-1]);
            m_AllPoints = new ObservableCollection<Point>();
            m_ShownTimeLineSource = new ObservableDataSource<Point>();
            // Seeds 1800 zero-valued points with X from 1800 − 1800 = 0 up to 1800 − 1 = 1799, one
            // per second before start-up.
            for (Int32 i = IntervalSeconds[IntervalSeconds.Length - 1]; i > 0; i--)
            {
                m_AllPoints.Add(new Point(IntervalSeconds[IntervalSeconds.Length - 1] - i, 0));
            }
            // Expects the chart's horizontal axis to be a HorizontalDateTimeAxis whose content is
            // a DateTimeAxisControl with a MayorDateTimeLabelProvider.
            var ha = TimelineChart.HorizontalAxis as HorizontalDateTimeAxis;
            var dax = ha.Content as DateTimeAxisControl;
            m_HorizontalAxisLabelProvider = dax.MayorLabelProvider as MayorDateTimeLabelProvider;
            m_ShownTimeLineSource.SetXYMapping(p => p);
            // Maps X = 0 to m_StartMinusTime and X = 1800 to m_StartTime, so the axis labels the
            // seconds-based X values as clock times.
            TimelineChart.SetHorizontalAxisMapping(0, m_StartMinusTime, IntervalSeconds[IntervalSeconds.Length - 1], m_StartTime);
            TimelineChart.AddLineGraph(m_ShownTimeLineSource, Colors.CornflowerBlue, 2);
            // AddLineGraph has just appended the graph, so the last child is taken as it.
            m_LineGraph = TimelineChart.Children[TimelineChart.Children.Count - 1] as Microsoft.Research.DynamicDataDisplay.LineGraph;
            TimelineChart.LegendVisible = false;
        }

        /// <summary>
        /// Collapses mainPanel. btnCancel and btnApply make it visible again.
        /// </summary>
        private void Settings_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            if (this.mainPanel.Visibility == Visibility.Visible)
            {
                this.mainPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Expects the widget's parent to be a DragCanvas, and removes the widget from it.
        /// </summary>
        private void Close_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            DragCanvas items = this.Parent as DragCanvas;
            items.Children.Remove(this);
        }

        /// <summary>
        /// Nothing is copied into Settings here; the controls are set back from Settings.
        /// </summary>
        private void btnCancel_Click(Object sender, RoutedEventArgs e)
        {
            switch (this.Settings.CounterControlType)
            {
                case CounterControlType.CircularGauge:
                    {
                        this.rdoCircularGauge.IsChecked = true;
                        break;
                    }
                case CounterControlType.SemiCircularGauge:
                    {
                        this.rdoSemiCircularGauge.IsChecked = true;
                        break;
                    }
                case CounterControlType.LinearGauge:
                    {
                        this.rdoLinear.IsChecked = true;
                        break;
                    }
                case CounterControlType.Digital:
                    {
                        this.rdoDigital.IsChecked = true;
                        break;
                    }
                case CounterControlType.Timeline:
                    {
                        this.rdoTimeline.IsChecked = true;
                        break;
                    }
                default:
                    {
                        this.rdoCircularGauge.IsChecked = true;
                        break;
                    }
            }

            this.cboColor.SelectedIndex = (Int32)this.Settings.DashboardThemesColor;
            this.cboTheme.SelectedIndex = (Int32)this.Settings.DashboardThemesType;
            // Setting cboGaugeMax, cboInterval and the other controls here does not rerun
            // ApplyNewSettings, so the displays keep their last applied state.
            this.cboGaugeMax.SelectedIndex = this.Settings.DashboardGaugeMax;
            this.cboOrientation.Text = this.Settings.LinearGaugeOrientation;
            this.cboInterval.SelectedIndex = this.Settings.TimelineInterval;
            this.mainPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Commits the current control state into Settings and the displays, then shows mainPanel
        /// again.
        /// </summary>
        private void btnApply_Click(Object sender, RoutedEventArgs e)
        {
            ApplyNewSettings();
            this.mainPanel.Visibility = Visibility.Visible;
        }
    }
}
