/*
 * A dashboard widget that shows a server's private memory as a circular or semicircular gauge, a
 * linear gauge, a digital readout or a timeline chart. The constructor fills the settings combo
 * boxes, builds the timeline around a fixed window of zero points, and then calls ApplyNewSettings
 * so the display matches the controls. BindData turns each reported byte count into megabytes,
 * rescales the gauges while autoscale is on, and slides one new point into the timeline.
 * ApplySettings and Cancel push stored settings into the controls, while ApplyNewSettings (also
 * run by Apply) reads the controls back into Settings and the theme. SetGaugeScaling writes
 * m_IsAutoScale and BindData reads it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

using ActiproSoftware.Windows.Controls.Gauge.Primitives;

using BelveNex.SMC.GUI.Constructs;
using BelveNex.SMC.GUI.Utilities;

using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace BelveNex.SMC.GUI.Dashboard {
  /// <summary>
  /// Interaction logic for PrivateMemoryUC.xaml
  /// </summary>
  public partial class PrivateMemoryUC : DashboardUCBase {
    /// <summary>
    /// Width in seconds of the visible timeline window, picked from IntervalSeconds by the selected
    /// interval; BindData shows only points newer than this.
    /// </summary>
    private int m_SampleCount;
    /// <summary>
    /// Timeline window lengths in seconds, in the same order as the cboInterval items; the last one
    /// (1800) also sets how many points the full history holds.
    /// </summary>
    private int[] IntervalSeconds;    
    /// <summary>
    /// Chart source; BindData clears and refills it from m_AllPoints on every sample.
    /// </summary>
    private ObservableDataSource<System.Windows.Point> m_ShownTimeLineSource;
    /// <summary>
    /// Full history with X in seconds since m_StartMinusTime. It starts with 1800 zero points, and
    /// BindData removes one for each one it adds, so the count stays at 1800.
    /// </summary>
    private ObservableCollection<System.Windows.Point> m_AllPoints;
    private DateTime m_StartTime;
    /// <summary>
    /// Origin of the X axis, 1800 seconds before m_StartTime.
    /// </summary>
    private DateTime m_StartMinusTime;
    private MayorDateTimeLabelProvider m_HorizontalAxisLabelProvider;
    private LineGraph m_LineGraph;
    /// <summary>
    /// True while BindData picks the gauge maximum from the value; SetGaugeScaling clears it when a
    /// fixed maximum is chosen.
    /// </summary>
    private bool m_IsAutoScale = true;
    public PrivateMemoryUC() {
      InitializeComponent();
      // WPF groups radios by name across the whole window, so each widget names its own group.
      rdoCircularGauge.GroupName = rdoSemiCircularGauge.GroupName = rdoLinear.GroupName = rdoDigital.GroupName = rdoTimeline.GroupName = Guid.NewGuid().ToString();

      m_DashboardItemType = DashboardItemType.Server_Private_Memory;

      SetTitle();

      // Labels come out as "1 " plus the singular word for 60, and "5 " and "30 " plus the plural
      // for 300 and 1800.
      IntervalSeconds = new int[3] { 60, 300, 1800 };
      for (int iDx = 0; iDx < IntervalSeconds.Length; iDx++) {
        ComboBoxItem itm = new ComboBoxItem();

        if (IntervalSeconds[iDx] == 60) {
          itm.Content = (IntervalSeconds[iDx] / 60).ToString() + " " + BelveNex.Resources.SMC.GUI.R.CommonMinute;
        } else {
          itm.Content = (IntervalSeconds[iDx] / 60).ToString() + " " + BelveNex.Resources.SMC.GUI.R.CommonMinutes;
        }

        cboInterval.Items.Add(itm);
      }

      //apply locallization values to color choices
      foreach (DashboardThemesColor colorTheme in Enum.GetValues(typeof(DashboardThemesColor))) {
        // Items are added in Enum.GetValues order, and the index-to-enum casts in ApplySettings,
        // ApplyNewSettings and Cancel rely on that order matching the numeric values.
        cboColor.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(colorTheme));
      }

      //apply locallization values to theme types
      foreach (DashboardThemesType mainTheme in Enum.GetValues(typeof(DashboardThemesType))) {
        cboTheme.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(mainTheme));
      }

      //applied localized values to server type selection
      foreach (ServerType serverType in Enum.GetValues(typeof(ServerType))) {
        cboServerType.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(serverType));
      }

      ExpandingControlHeight = 195;
      ExpandingControlWidth = 195;

      // The three gauges bind to the theme object, so the theme calls in ApplyNewSettings restyle
      // them.
      this.CircularGauge.DataContext = this.DashboardTheme;
      this.DigitalGauge.DataContext = this.DashboardTheme;
      this.LinearGauge.DataContext = this.DashboardTheme;

      this.Settings = new DashboardItemSettings();

      // Must run before ApplyNewSettings, which recolors m_HorizontalAxisLabelProvider and
      // m_LineGraph, and before any BindData, which needs m_AllPoints.
      SetTimelineChart();
      
      // If no radio button is checked, the final branch selects the circular gauge.
      ApplyNewSettings();
    }

    #region overrides

    /// <summary>
    /// Shows the reported memory value, in bytes, in megabytes.
    /// </summary>
    /// <param name="ReportMetric"></param>
    public override void BindData(object ReportMetric) {
      if (ReportMetric == null)
        return;

      // A reported value of 209715200 shows as 200.
      double DataVal = Convert.ToDouble(ReportMetric) / 1024 / 1024; // to megabytes

      #region autoscale

      // Bands by megabytes: 75 gives a maximum of 100 with major ticks every 10; any value above
      // 100 uses 500; 10 or less uses 10 with no minor ticks.
      if (m_IsAutoScale) {
        if (DataVal > 100) {
          circularTickSet.Maximum = 500;
          circularTickSet.MajorInterval = 50;
          circularTickSet.MinorInterval = 5;
          linearTickSet.Maximum = 500;
          linearTickSet.MajorInterval = 50;
          linearTickSet.MinorInterval = 5;
        } else if (DataVal > 50) {
          circularTickSet.Maximum = 100;
          circularTickSet.MajorInterval = 10;
          circularTickSet.MinorInterval = 1;
          linearTickSet.Maximum = 100;
          linearTickSet.MajorInterval = 10;
          linearTickSet.MinorInterval = 1;
        } else if (DataVal > 10) {
          circularTickSet.Maximum = 50;
          circularTickSet.MajorInterval = 5;
          circularTickSet.MinorInterval = 1;
          linearTickSet.Maximum = 50;
          linearTickSet.MajorInterval = 5;
          linearTickSet.MinorInterval = 1;
        } else {
          circularTickSet.Maximum = 10;
          circularTickSet.MajorInterval = 1;
          circularTickSet.MinorInterval = 0;
          linearTickSet.Maximum = 10;
          linearTickSet.MajorInterval = 1;
          linearTickSet.MinorInterval = 0;
        }
      }

      #endregion

      CircularGaugeNeedle.Value = DataVal;
      // The digital readout shows a whole number; Convert.ToInt32 rounds halves to even, so 200.5
      // shows as 200.
      DigitalGauge.Value = Convert.ToInt32(DataVal);
      LinearGaugeBar.Value = DataVal;

      #region timeline plotter
      //remove the first record and add the new one
      m_AllPoints.RemoveAt(0);
      // The oldest point was dropped just above. The new X is seconds since the axis origin, so a
      // sample 10 seconds after creation gets X near 1810.
      Point N = new Point() { Y = DataVal, X = (DateTime.Now - m_StartMinusTime).TotalSeconds };
      m_AllPoints.Add(N);

      m_ShownTimeLineSource.Collection.Clear();
      // Only the chosen window is shown: with a 60-second interval and the newest X at 1900,
      // points with X above 1840 are appended.
      m_ShownTimeLineSource.AppendMany(m_AllPoints.Where(p => p.X > (DateTime.Now - m_StartMinusTime).TotalSeconds - m_SampleCount));
      #endregion
    }

    /// <summary>
    /// Apply persisted settings for the control.
    /// </summary>
    /// <param name="settings"></param>
    public override void ApplySettings(DashboardItemSettings settings) {
      // Set when any stored value differs from the current Settings, or when no settings are
      // given; only then does ApplyNewSettings run.
      bool Dirty = false;
      if (settings != null) {
        if (Settings.DashboardItemServerType != settings.DashboardItemServerType) {
          // Each changed value only moves a control here; ApplyNewSettings later reads the
          // controls back into Settings.
          this.cboServerType.SelectedIndex = (int)settings.DashboardItemServerType;
          Dirty = true;
        }

        if (Settings.CounterControlType != settings.CounterControlType) {
          //apply select type
          switch (settings.CounterControlType) {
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

          Dirty = true;
        }

        if (Settings.DashboardThemesColor != settings.DashboardThemesColor) {
          this.cboColor.SelectedIndex = (int)settings.DashboardThemesColor;
          Dirty = true;
        }

        if (Settings.DashboardThemesType != settings.DashboardThemesType) {
          this.cboTheme.SelectedIndex = (int)settings.DashboardThemesType;
          Dirty = true;
        }

        if (Settings.DashboardGaugeMax != settings.DashboardGaugeMax) {
          // The gauge maximum is stored as a combo index, not a number: 0 is autoscale and 1 to 4
          // are fixed maximums in SetGaugeScaling.
          this.cboGaugeMax.SelectedIndex = settings.DashboardGaugeMax;
          Dirty = true;
        }

        if (Settings.LinearGaugeOrientation != settings.LinearGaugeOrientation) {
          // Orientation is stored and restored as the combo's text.
          this.cboOrientation.Text = settings.LinearGaugeOrientation;
          Dirty = true;
        }

        if (Settings.TimelineInterval != settings.TimelineInterval) {
          this.cboInterval.SelectedIndex = settings.TimelineInterval;
          Dirty = true;
        }

        // The given settings replace Settings, and ApplyNewSettings then overwrites their fields
        // from the controls.
        if (Dirty) {
          //only apply the settings if something is different
          this.Settings = settings;
        }
      } else {
        // With no stored settings, every list goes to its first item and the circular gauge is
        // selected; cboServerType is left as it is.
        this.rdoCircularGauge.IsChecked = true;
        this.cboOrientation.SelectedIndex = 0;
        this.cboTheme.SelectedIndex = 0;
        this.cboColor.SelectedIndex = 0;
        this.cboGaugeMax.SelectedIndex = 0;
        this.cboInterval.SelectedIndex = 0;
        Dirty = true;
      }

      if (Dirty == true) {
        ApplyNewSettings();
      }
    }

    protected override void SetTitle() {
      // The title is the localized server type followed by the localized item type.
      this.widgetTitle.Text = DashboardCollectionConstruct.GetLocalizedFieldName(this.ServerType) + " " +
        DashboardCollectionConstruct.GetLocalizedFieldName(this.DashboardItemType);
    }
    #endregion

    #region private methods
    /// <summary>
    /// The radios are tested in order linear, digital, timeline; anything else shows the
    /// semicircular or circular gauge. Each branch hides the other three displays and records the
    /// choice in Settings.
    /// </summary>
    private void ApplyNewSettings() {
      //update which control to display
      if (this.rdoLinear.IsChecked == true) {
        Settings.CounterControlType = CounterControlType.LinearGauge;

        this.CircularGauge.Visibility = Visibility.Hidden;
        this.TimelinePanel.Visibility = Visibility.Hidden;
        this.DigitalGauge.Visibility = Visibility.Hidden;
        this.LinearGauge.Visibility = Visibility.Visible;

        // Only the gauge branches call SetGaugeScaling, so choosing digital or timeline leaves
        // m_IsAutoScale and DashboardGaugeMax as they were.
        SetGaugeScaling();
      } else if (this.rdoDigital.IsChecked == true) {
        Settings.CounterControlType = CounterControlType.Digital;

        this.CircularGauge.Visibility = Visibility.Hidden;
        this.LinearGauge.Visibility = Visibility.Hidden;
        this.TimelinePanel.Visibility = Visibility.Hidden;
        this.DigitalGauge.Visibility = Visibility.Visible;
      } else if (this.rdoTimeline.IsChecked == true) {
        Settings.CounterControlType = CounterControlType.Timeline;

        this.CircularGauge.Visibility = Visibility.Hidden;
        this.LinearGauge.Visibility = Visibility.Hidden;
        this.DigitalGauge.Visibility = Visibility.Hidden;
        this.TimelinePanel.Visibility = Visibility.Visible;

        // An interval combo with nothing selected (index -1) falls back to the first entry, 60
        // seconds; index 2 gives 1800.
        m_SampleCount = IntervalSeconds[Math.Max(0, this.cboInterval.SelectedIndex)];

      } else {
        if (this.rdoSemiCircularGauge.IsChecked == true) {
          Settings.CounterControlType = CounterControlType.SemiCircularGauge;
        } else {
          Settings.CounterControlType = CounterControlType.CircularGauge;
        }

        this.LinearGauge.Visibility = Visibility.Hidden;
        this.TimelinePanel.Visibility = Visibility.Hidden;
        this.DigitalGauge.Visibility = Visibility.Hidden;
        this.CircularGauge.Visibility = Visibility.Visible;

        SetGaugeScaling();
      }

      // The theme type is set with the counter type, so the counter type must already be decided
      // above.
      Settings.DashboardThemesType = (DashboardThemesType)Enum.ToObject(typeof(DashboardThemesType), this.cboTheme.SelectedIndex);
      m_DashboardTheme.SetThemeType(Settings.DashboardThemesType, Settings.CounterControlType);

      Settings.DashboardThemesColor = (DashboardThemesColor)Enum.ToObject(typeof(DashboardThemesColor), this.cboColor.SelectedIndex);
      m_DashboardTheme.SetThemeColor(Settings.DashboardThemesColor);

      Settings.LinearGaugeOrientation = this.cboOrientation.Text;
      m_DashboardTheme.SetLinearGaugeOrientation(this.cboOrientation.Text);

      Settings.TimelineInterval = this.cboInterval.SelectedIndex;

      #region Timeline zero bar

      // A white theme gets a black line and border; otherwise both use the theme's background
      // brush.
      if (Settings.DashboardThemesColor == DashboardThemesColor.White) {
        m_HorizontalAxisLabelProvider.TimelineBorder = Brushes.Black;
        m_LineGraph.Stroke = Brushes.Black;
      } else {
        m_HorizontalAxisLabelProvider.TimelineBorder = m_DashboardTheme.BackgroundBrush;
        m_LineGraph.Stroke = m_DashboardTheme.BackgroundBrush;
      }

      #endregion

      //update the dashboard item server type
      Settings.DashboardItemServerType = (ServerType)this.cboServerType.SelectedIndex;
      // The server type is copied last, after Settings takes the combo's value.
      this.ServerType = Settings.DashboardItemServerType;

    }
    /// <summary>
    /// Index 0 or any index outside 1 to 4 turns autoscale back on and leaves the current tick sets
    /// for BindData to replace; indexes 1 to 4 use the same maximums as the autoscale bands: 10,
    /// 50, 100 and 500.
    /// </summary>
    private void SetGaugeScaling() {
      //update the counter max scaling

      Settings.DashboardGaugeMax = this.cboGaugeMax.SelectedIndex;
      m_IsAutoScale = false;

      switch (this.cboGaugeMax.SelectedIndex) {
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
    private void SetTimelineChart() {

      m_StartTime = DateTime.Now;
      // The axis origin is set back by the longest interval, so the full 1800-second history fits
      // between it and m_StartTime.
      m_StartMinusTime = DateTime.Now.AddSeconds(-1 * IntervalSeconds[IntervalSeconds.Length - 1]);

      #region timeline plotter
      m_AllPoints = new ObservableCollection<Point>();
      m_ShownTimeLineSource = new ObservableDataSource<Point>();

      // Builds zero points at X 0 through 1799, one per second, so BindData always has a first
      // point to remove.
      for (int iDx = IntervalSeconds[IntervalSeconds.Length - 1]; iDx > 0; iDx--) {
        m_AllPoints.Add(new Point(IntervalSeconds[IntervalSeconds.Length - 1] - iDx, 0));
      }

      var datetimeAxis = TimelineChart.HorizontalAxis as HorizontalDateTimeAxis;
      var dateTimeAxisControl = datetimeAxis.Content as DateTimeAxisControl;

      m_HorizontalAxisLabelProvider = dateTimeAxisControl.MayorLabelProvider as MayorDateTimeLabelProvider;

      // Points already hold chart coordinates, so they are mapped straight through.
      m_ShownTimeLineSource.SetXYMapping(p => p);

      // X 0 maps to m_StartMinusTime and X 1800 to m_StartTime, so X values in seconds are drawn
      // as clock times.
      TimelineChart.SetHorizontalAxisMapping(0, m_StartMinusTime,
          IntervalSeconds[IntervalSeconds.Length - 1], m_StartTime);

      TimelineChart.AddLineGraph(m_ShownTimeLineSource, Colors.CornflowerBlue, 2);

      // The graph just added is taken from the end of Children so that ApplyNewSettings can
      // recolor its stroke.
      m_LineGraph = TimelineChart.Children[TimelineChart.Children.Count - 1] as LineGraph;

      TimelineChart.LegendVisible = false;
      #endregion

    }
    #endregion

    #region event handlers
    private void Settings_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
      // Hides mainPanel when it is shown; Apply and Cancel make it visible again.
      if (this.mainPanel.Visibility == Visibility.Visible) {
        this.mainPanel.Visibility = Visibility.Hidden;
      }
    }
    //perform cleanup of this object on the close button click
    private void Close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
      // The widget takes itself out of its DragCanvas parent.
      DragCanvas parent = this.Parent as DragCanvas;
      parent.Children.Remove(this);
    }
    #endregion

    /// <summary>
    /// Nothing is copied into Settings here; the controls are set back from Settings, and
    /// ApplyNewSettings is not called, so the display keeps its current state.
    /// </summary>
    private void btnCancel_Click(object sender, RoutedEventArgs e) {
      // Nothing is copied into Settings here; the controls are set back from Settings.
      this.cboServerType.SelectedIndex = (int)Settings.DashboardItemServerType;

      switch (Settings.CounterControlType) {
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

      this.cboColor.SelectedIndex = (int)Settings.DashboardThemesColor;
      this.cboTheme.SelectedIndex = (int)Settings.DashboardThemesType;
      this.cboGaugeMax.SelectedIndex = Settings.DashboardGaugeMax;
      this.cboOrientation.Text = Settings.LinearGaugeOrientation;
      this.cboInterval.SelectedIndex = Settings.TimelineInterval;
      // Shows mainPanel again, as Apply also does.
      this.mainPanel.Visibility = Visibility.Visible;
    }

    private void btnApply_Click(object sender, RoutedEventArgs e) {
      // Commits the current control values to Settings and the display.
      ApplyNewSettings();
      this.mainPanel.Visibility = Visibility.Visible;
    }
  }
}
