/*
 * A dashboard widget that shows a single numeric metric, the queued workflow count, as a circular,
 * semicircular, linear, digital or timeline view. The constructor fills the settings combo boxes,
 * builds the timeline chart and then calls ApplyNewSettings, which reads the settings panel into
 * Settings and shows the chosen view. BindData pushes each new value into every view at once and
 * slides it into a fixed-size point history for the timeline. ApplySettings copies an outside
 * settings object into the panel controls and then runs the same ApplyNewSettings path that the
 * Apply button uses.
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
using ActiproSoftware.Windows.Controls.Gauge;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace BelveNex.SMC.GUI.Dashboard
{
  /// <summary>
  /// Interaction logic for QueuedWorkflowInstanceCountUC.xaml.
  /// </summary>
  public partial class QueuedWorkflowInstanceCountUC : DashboardUCBase
  {
    #region Variable

    /// <summary>
    /// True while the gauge maximum is Auto; BindData then rescales both tick sets from each value.
    /// SetGaugeScaling clears it when a fixed maximum is chosen.
    /// </summary>
    private bool m_IsAutoScale = true;
    /// <summary>
    /// Visible timeline span in seconds, taken from IntervalSeconds. It is only set when the
    /// Timeline view is applied, and BindData uses it to filter points.
    /// </summary>
    private int m_SampleCount;
    /// <summary>
    /// Timeline spans in seconds, in the same order as the cboInterval items. The last entry (1800)
    /// also sets the history length and the origin of the axis mapping.
    /// </summary>
    private int[] IntervalSeconds;
    /// <summary>
    /// Points currently drawn by the line graph, rebuilt from m_AllPoints on every BindData call.
    /// </summary>
    private ObservableDataSource<Point> m_ShownTimeLineSource;
    /// <summary>
    /// Full history of exactly 1800 points, one per BindData call once the initial zero points
    /// scroll out. BindData drops the oldest point before adding a new one, so the count never
    /// changes.
    /// </summary>
    private ObservableCollection<Point> m_AllPoints;
    private DateTime m_StartTime;
    private DateTime m_StartMinusTime;
    private MayorDateTimeLabelProvider m_HorizontalAxisLabelProvider;
    private Microsoft.Research.DynamicDataDisplay.LineGraph m_LineGraph;

    #endregion

    #region Constructor

    public QueuedWorkflowInstanceCountUC()
    {
      InitializeComponent();
      // WPF groups radios by name across the whole window, so each widget names its own group.
      rdoCircularGauge.GroupName = rdoSemiCircularGauge.GroupName = rdoLinear.GroupName = rdoDigital.GroupName = rdoTimeline.GroupName = Guid.NewGuid().ToString();

      this.m_DashboardItemType = DashboardItemType.Queued_Workflows;
      this.SetTitle();

      // Must be set before SetTimelineChart runs, because that method reads the last entry.
      this.IntervalSeconds = new int[] { 60, 300, 1800 };
      for (int i = 0; i < this.IntervalSeconds.Length; i++)
      {
        System.Windows.Controls.ComboBoxItem cbi = new System.Windows.Controls.ComboBoxItem();
        // Gives singular or plural wording, for example 60 gives "1 " plus CommonMinute and 300
        // gives "5 " plus CommonMinutes.
        if (this.IntervalSeconds[i] == 60)
        {
          cbi.Content = (this.IntervalSeconds[i] / 60).ToString() + " " + R.CommonMinute;
        }
        else
        {
          cbi.Content = (this.IntervalSeconds[i] / 60).ToString() + " " + R.CommonMinutes;
        }

        this.cboInterval.Items.Add(cbi);
      }
      // Items are added in Enum.GetValues order, so a combo index can be cast back to the enum in
      // ApplyNewSettings and ApplySettings.
      foreach (DashboardThemesColor ColorTheme in Enum.GetValues(typeof(DashboardThemesColor)))
      {
        this.cboColor.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(ColorTheme));
      }
      foreach (DashboardThemesType MainTheme in Enum.GetValues(typeof(DashboardThemesType)))
      {
        this.cboTheme.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(MainTheme));
      }

      this.ExpandingControlHeight = 195;
      this.ExpandingControlWidth = 195;
      this.CircularGauge.DataContext = this.DashboardTheme;
      this.DigitalGauge.DataContext = this.DashboardTheme;
      this.LinearGauge.DataContext = this.DashboardTheme;
      this.Settings = new DashboardItemSettings();

      // SetTimelineChart creates the axis label provider and line graph that ApplyNewSettings
      // recolors, so it has to run first.
      this.SetTimelineChart();
      this.ApplyNewSettings();
    }

    #endregion

    #region Event Handlers

    public override void BindData(object ReportMetric)
    {
      if (ReportMetric == null)
      {
        return;
      }

      double dblReportMetric = Convert.ToDouble(ReportMetric);

      if (this.m_IsAutoScale)
      {
        // Picks the smallest range that holds the value, with each bound exclusive. For example,
        // 75 falls in the "> 50" branch and gets a maximum of 100 with major ticks every 10, while
        // exactly 10 falls through to the maximum-10 branch.
        if (dblReportMetric > 100)
        {
          this.circularTickSet.Maximum = 500;
          this.circularTickSet.MajorInterval = 50;
          this.circularTickSet.MinorInterval = 5;

          this.linearTickSet.Maximum = 500;
          this.linearTickSet.MajorInterval = 50;
          this.linearTickSet.MinorInterval = 5;

        }
        else if (dblReportMetric > 50)
        {
          this.circularTickSet.Maximum = 100;
          this.circularTickSet.MajorInterval = 10;
          this.circularTickSet.MinorInterval = 1;

          this.linearTickSet.Maximum = 100;
          this.linearTickSet.MajorInterval = 10;
          this.linearTickSet.MinorInterval = 1;

        }
        else if (dblReportMetric > 10)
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

      this.CircularGaugeNeedle.Value = dblReportMetric;

      // Convert.ToInt32 rounds to the nearest integer, and exact halves go to the even neighbour,
      // so 2.5 shows as 2.
      this.DigitalGauge.Value = Convert.ToInt32(dblReportMetric);

      this.LinearGaugeBar.Value = dblReportMetric;

      // Keeps the history at its fixed size; m_AllPoints is never empty here because
      // SetTimelineChart pre-fills it.
      this.m_AllPoints.RemoveAt(0);
      // X is the number of seconds since m_StartMinusTime, which matches the axis mapping set up
      // in SetTimelineChart.
      Point pt = new Point
      {
        X = (DateTime.Now - m_StartMinusTime).TotalSeconds,
        Y = dblReportMetric
      };

      this.m_AllPoints.Add(pt);

      this.m_ShownTimeLineSource.Collection.Clear();

      // Keeps only the points from the last m_SampleCount seconds. With a 300-second span and the
      // current X at 2100, only points whose X is above 1800 are shown.
      this.m_ShownTimeLineSource.AppendMany(from p in this.m_AllPoints
                                            where p.X > (DateTime.Now - m_StartMinusTime).TotalSeconds - m_SampleCount
                                            select p);

    }

    /// <summary>
    /// Only fields that differ from the current Settings are pushed into the panel controls.
    /// Settings is replaced by the passed object only if at least one field differed, and
    /// ApplyNewSettings then writes the control values back into Settings either way.
    /// </summary>
    public override void ApplySettings(DashboardItemSettings settings)
    {
      if (settings != null)
      {
        bool blnChanged = false;

        if (this.Settings.CounterControlType != settings.CounterControlType)
        {
          switch (settings.CounterControlType)
          {
            case CounterControlType.CircularGauge:
            // Unknown control types fall back to the circular gauge, as ApplyNewSettings does.
            default:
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
          }
          blnChanged = true;
        }

        if (this.Settings.DashboardThemesColor != settings.DashboardThemesColor)
        {
          // The enum value is used directly as the combo index, which relies on the combo being
          // filled in enum order.
          this.cboColor.SelectedIndex = (int)settings.DashboardThemesColor;
          blnChanged = true;
        }

        if (this.Settings.DashboardThemesType != settings.DashboardThemesType)
        {
          this.cboTheme.SelectedIndex = (int)settings.DashboardThemesType;
          blnChanged = true;
        }

        if (this.Settings.DashboardGaugeMax != settings.DashboardGaugeMax)
        {
          this.cboGaugeMax.SelectedIndex = settings.DashboardGaugeMax;
          blnChanged = true;
        }

        if (this.Settings.LinearGaugeOrientation != settings.LinearGaugeOrientation)
        {
          this.cboOrientation.Text = settings.LinearGaugeOrientation;
          blnChanged = true;
        }

        if (this.Settings.TimelineInterval != settings.TimelineInterval)
        {
          this.cboInterval.SelectedIndex = settings.TimelineInterval;
          blnChanged = true;
        }

        if (blnChanged)
        {
          this.Settings = settings;
        }
      }
      else
      {
        // A null settings object resets every control to its first entry, which gives the circular
        // gauge and the first interval.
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

    #region Private Methods

    /// <summary>
    /// Reads the settings panel controls into Settings and the theme, and shows exactly one view.
    /// The views share one grid cell, so the others are hidden, not collapsed. If no style button
    /// is checked, the circular gauge is used.
    /// </summary>
    private void ApplyNewSettings()
    {
      if (this.rdoLinear.IsChecked.HasValue && this.rdoLinear.IsChecked.Value)
      {
        this.Settings.CounterControlType = CounterControlType.LinearGauge;
        this.CircularGauge.Visibility = Visibility.Hidden;
        this.TimelinePanel.Visibility = Visibility.Hidden;
        this.DigitalGauge.Visibility = Visibility.Hidden;
        this.LinearGauge.Visibility = Visibility.Visible;

        // Fixed gauge maximums are only read for the two gauge kinds that use tick sets, the
        // linear and the circular ones.
        this.SetGaugeScaling();
      }
      else if (this.rdoDigital.IsChecked.HasValue && this.rdoDigital.IsChecked.Value)
      {
        this.Settings.CounterControlType = CounterControlType.Digital;
        this.CircularGauge.Visibility = Visibility.Hidden;
        this.LinearGauge.Visibility = Visibility.Hidden;
        this.TimelinePanel.Visibility = Visibility.Hidden;
        this.DigitalGauge.Visibility = Visibility.Visible;
      }
      else if (this.rdoTimeline.IsChecked.HasValue && this.rdoTimeline.IsChecked.Value)
      {
        this.Settings.CounterControlType = CounterControlType.Timeline;
        this.CircularGauge.Visibility = Visibility.Hidden;
        this.LinearGauge.Visibility = Visibility.Hidden;
        this.DigitalGauge.Visibility = Visibility.Hidden;
        this.TimelinePanel.Visibility = Visibility.Visible;

        // With no cboInterval selection the first span is used. The value is the span in seconds
        // used by the BindData filter.
        this.m_SampleCount = this.IntervalSeconds[Math.Max(0, this.cboInterval.SelectedIndex)];
      }
      else
      {
        if (this.rdoSemiCircularGauge.IsChecked.HasValue && this.rdoSemiCircularGauge.IsChecked.Value)
        {
          this.Settings.CounterControlType = CounterControlType.SemiCircularGauge;
        }
        else
        {
          this.Settings.CounterControlType = CounterControlType.CircularGauge;
        }

        this.LinearGauge.Visibility = Visibility.Hidden;
        this.TimelinePanel.Visibility = Visibility.Hidden;
        this.DigitalGauge.Visibility = Visibility.Hidden;
        this.CircularGauge.Visibility = Visibility.Visible;

        this.SetGaugeScaling();
      }

      // Converts the combo index back to the enum. This holds because the constructor filled the
      // combo in Enum.GetValues order.
      this.Settings.DashboardThemesType = (DashboardThemesType)Enum.ToObject(typeof(DashboardThemesType), this.cboTheme.SelectedIndex);
      this.m_DashboardTheme.SetThemeType(this.Settings.DashboardThemesType, this.Settings.CounterControlType);

      this.Settings.DashboardThemesColor = (DashboardThemesColor)Enum.ToObject(typeof(DashboardThemesColor), this.cboColor.SelectedIndex);
      this.m_DashboardTheme.SetThemeColor(this.Settings.DashboardThemesColor);

      this.Settings.LinearGaugeOrientation = this.cboOrientation.Text;
      this.m_DashboardTheme.SetLinearGaugeOrientation(this.cboOrientation.Text);

      // Stores the raw index, which can be -1 if nothing is selected. The Math.Max above only
      // guards the array lookup.
      this.Settings.TimelineInterval = this.cboInterval.SelectedIndex;

      // Hack for the white color
      if (Settings.DashboardThemesColor == DashboardThemesColor.White)
      {
        // The white theme gets a black axis border and line; every other colour uses the theme
        // background brush.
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
    /// Maps cboGaugeMax to a fixed scale for both tick sets. Indexes 1 to 4 give the same four
    /// ranges as the BindData auto-scaling.
    /// </summary>
    private void SetGaugeScaling()
    {
      this.Settings.DashboardGaugeMax = this.cboGaugeMax.SelectedIndex;

      this.m_IsAutoScale = false;
      switch (this.cboGaugeMax.SelectedIndex)
      {
        // Zero is Auto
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

        // Covers index 0 (Auto) and no selection. The tick sets keep their current values until
        // the next BindData rescales them.
        default:
          this.m_IsAutoScale = true;
          break;
      }
    }

    private void SetTimelineChart()
    {
      this.m_StartTime = DateTime.Now;
      // X values are seconds counted from a moment one longest span (1800 s) before construction.
      // Mapping X 0 to that moment and X 1800 to construction time lets plain seconds be drawn as
      // clock times.
      this.m_StartMinusTime = DateTime.Now.AddSeconds(-1 * this.IntervalSeconds[this.IntervalSeconds.Length - 1]);

      // Pre-fills 1800 points with X values 0 to 1799 and Y 0, so the history starts full and the
      // timeline starts as a flat zero line.
      this.m_AllPoints = new ObservableCollection<Point>();
      this.m_ShownTimeLineSource = new ObservableDataSource<Point>();

      for (int i = this.IntervalSeconds[this.IntervalSeconds.Length - 1]; i > 0; i--)
      {
        m_AllPoints.Add(new Point(this.IntervalSeconds[this.IntervalSeconds.Length - 1] - i, 0));
      }

      // These casts assume the chart's horizontal axis is a date-time axis; the label provider
      // found here is the one ApplyNewSettings recolors.
      HorizontalDateTimeAxis horizontalAxis = this.TimelineChart.HorizontalAxis as HorizontalDateTimeAxis;
      DateTimeAxisControl axisControl = horizontalAxis.Content as DateTimeAxisControl;
      m_HorizontalAxisLabelProvider = axisControl.MayorLabelProvider as MayorDateTimeLabelProvider;

      m_ShownTimeLineSource.SetXYMapping(p => p);
      // Ties X 0 to m_StartMinusTime and X 1800 to m_StartTime, so that later X values are drawn
      // as clock times past construction.
      this.TimelineChart.SetHorizontalAxisMapping(0d, m_StartMinusTime, this.IntervalSeconds[this.IntervalSeconds.Length - 1], m_StartTime);

      this.TimelineChart.AddLineGraph(m_ShownTimeLineSource, System.Windows.Media.Colors.CornflowerBlue, 2d);

      // AddLineGraph appends the graph as the chart's last child, so that child is the graph
      // created on the line above.
      this.m_LineGraph = this.TimelineChart.Children[this.TimelineChart.Children.Count - 1] as Microsoft.Research.DynamicDataDisplay.LineGraph;

      this.TimelineChart.LegendVisible = false;
    }

    #endregion

    #region Private Events

    /// <summary>
    /// Open Settings
    /// </summary>
    private void Settings_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      // Hides the main view panel; the Cancel and Apply handlers make it visible again.
      if (this.mainPanel.Visibility == Visibility.Visible)
      {
        this.mainPanel.Visibility = Visibility.Hidden;
      }
    }

    /// <summary>
    /// Close Widget
    /// </summary>
    private void Close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      // Removes the widget from the DragCanvas that hosts it.
      DragCanvas parent = this.Parent as DragCanvas;
      parent.Children.Remove(this);
    }

    /// <summary>
    /// Cancel "Settings" Button
    /// </summary>
    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
      // Nothing is copied into Settings here; the controls are set back from Settings.
      switch (this.Settings.CounterControlType)
      {
        case CounterControlType.CircularGauge:
        default:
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
      }
      // Reverses the casts made in ApplyNewSettings, so the combo order must keep matching the
      // enum order.
      this.cboColor.SelectedIndex = (int)this.Settings.DashboardThemesColor;
      this.cboTheme.SelectedIndex = (int)this.Settings.DashboardThemesType;
      this.cboGaugeMax.SelectedIndex = this.Settings.DashboardGaugeMax;
      this.cboOrientation.Text = this.Settings.LinearGaugeOrientation;
      this.cboInterval.SelectedIndex = this.Settings.TimelineInterval;
      // Shows the main view again and leaves the displayed view unchanged, because
      // ApplyNewSettings is not called.
      this.mainPanel.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Apply "Settings" Button
    /// </summary>
    private void btnApply_Click(object sender, RoutedEventArgs e)
    {
      // Reads the panel into Settings, switches the view, and then shows the main panel again.
      this.ApplyNewSettings();
      this.mainPanel.Visibility = Visibility.Visible;
    }

    #endregion

  }
}
