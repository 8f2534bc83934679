/*
 * Provides a base class for dashboard widgets and the built-in default view. The base class keeps
 * the widget's type, theme, settings and server type, and snaps its width and height to a 10-unit
 * grid through property coercion. It leaves BindData and SetTitle as empty hooks for subclasses.
 * PresetViews builds a fresh collection that holds one preset view of four widgets.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using BelveNex.SMC.GUI.Constructs;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.Dashboard
{
    public class DashboardUCBase : UserControl
    {
        /// <summary>
        /// Protected so that subclasses can set their own help topic and widget type;
        /// DashboardItemType stays Unknown unless a subclass assigns it.
        /// </summary>
        protected HelpTopics m_HelpTopic = HelpTopics.BelveNexManagementConsole_Dashboards_GettingStarted;
        protected DashboardItemType m_DashboardItemType = DashboardItemType.Unknown;
        protected DashboardTheme m_DashboardTheme = new DashboardTheme();
        /// <summary>
        /// Defaults to Execution, and is changed through the ServerType property so that SetTitle
        /// runs.
        /// </summary>
        private ServerType m_ServerType = ServerType.Execution;

        public DashboardItemType DashboardItemType { get { return m_DashboardItemType; } }
        protected DashboardTheme DashboardTheme { get { return m_DashboardTheme; } }

        /// <summary>
        /// Set by ApplySettings; the canvas's StoreState duplicates it when taking a snapshot.
        /// </summary>
        public DashboardItemSettings Settings { get; protected set; }
        public ServerType ServerType
        {
            get { return m_ServerType; }
            // Every assignment, even of the same value, calls SetTitle so a subclass can update
            // its title.
            set
            {
                m_ServerType = value;
                SetTitle();
            }
        }

        private const double GRIDSPACING = 10.0;


        #region Size & Resolution

        public static DependencyProperty ExpandingControlWidthProperty =
                DependencyProperty.Register("ExpandingControlWidth", typeof(double), typeof(DashboardUCBase), new FrameworkPropertyMetadata(double.NaN, OnExpandingControlWidthChanged, CoerceExpandingControlWidth));

        /// <summary>
        /// Re-runs coercion after each change, so the effective value goes through
        /// CoerceExpandingControlWidth.
        /// </summary>
        private static void OnExpandingControlWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ExpandingControlWidthProperty);
        }

        /// <summary>
        /// Rounds to the nearest multiple of GRIDSPACING by adding half a step, dividing and
        /// truncating. For example, 123 gives 128 / 10 = 12.8, which truncates to 12, so 120; 127
        /// gives 13.2, so 130.
        /// </summary>
        private static object CoerceExpandingControlWidth(DependencyObject d, Object value)
        {
            double correctedWidth = ((int)(((double)value + (GRIDSPACING / 2)) / GRIDSPACING) * GRIDSPACING);
            return correctedWidth;
        }

        public double ExpandingControlWidth
        {
            get { return (double)GetValue(ExpandingControlWidthProperty); }
            set { SetValue(ExpandingControlWidthProperty, value); }
        }

        public static DependencyProperty ExpandingControlHeightProperty =
                DependencyProperty.Register("ExpandingControlHeight", typeof(double), typeof(DashboardUCBase), new FrameworkPropertyMetadata(double.NaN, OnExpandingControlHeightChanged, CoerceExpandingControlHeight));

        private static void OnExpandingControlHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ExpandingControlHeightProperty);
        }

        /// <summary>
        /// Uses the same rounding as the width: 215 gives 220 / 10 = 22, so 220, and 214 gives
        /// 21.9, which truncates to 21, so 210.
        /// </summary>
        private static object CoerceExpandingControlHeight(DependencyObject d, Object value)
        {
            double correctedHeight = ((int)(((double)value + (GRIDSPACING / 2)) / GRIDSPACING) * GRIDSPACING);
            return correctedHeight;
        }

        public double ExpandingControlHeight
        {
            get { return (double)GetValue(ExpandingControlHeightProperty); }
            set { SetValue(ExpandingControlHeightProperty, value); }
        }

        #endregion
        
        #region Public Methods

        /// <summary>
        /// The default ignores the data; widget classes override it to show the values passed by
        /// DashboardCanvasUC.BindData.
        /// </summary>
        public virtual void BindData(object ReportMetric)
        {

        }

        /// <summary>
        /// Stores the settings object as given, without copying it; the canvas passes a duplicate
        /// when restoring a snapshot.
        /// </summary>
        public virtual void ApplySettings(DashboardItemSettings settings)
        {
            Settings = settings;
        }


        #endregion

        /// <summary>
        /// Hook called from the ServerType setter; it is empty here.
        /// </summary>
        protected virtual void SetTitle()
        {
        }
    }

    /// <summary>
    /// Static factory for the built-in views; the private constructor prevents instances.
    /// </summary>
    public class PresetViews
    {
        private PresetViews() { }

        /// <summary>
        /// Returns a new collection on each call, holding one preset view laid out as a 2x2 grid.
        /// The columns sit at Left 10 and 475 with width 440, leaving a 25-unit gap, and the rows
        /// sit at Top 10 and 285 with height 220, leaving a 55-unit gap. The sizes are multiples of
        /// 10, so the widget size coercion keeps them unchanged.
        /// </summary>
        public static DashboardCollectionConstruct FetchViews()
        {
            DashboardCollectionConstruct views = new DashboardCollectionConstruct();
            DashboardViewConstruct view = new DashboardViewConstruct(BelveNex.Resources.SMC.GUI.R.DashboardDefaultViewName) { IsPresetView = true };
            DashboardItemConstruct item = new DashboardItemConstruct(DashboardItemType.Running_Workflows) { Top = 10, Left = 10, Height = 220, Width = 440 };
            item.Settings = new DashboardItemSettings()
            {
                DashboardThemesColor = DashboardThemesColor.White,
                DashboardThemesType = DashboardThemesType.Circular,
                CounterControlType = CounterControlType.Timeline,
                LinearGaugeOrientation = "Horizontal"
            };
            view.DashboardViewItems.Add(item);
            
            item = new DashboardItemConstruct(DashboardItemType.Queued_Workflows) { Top = 10, Left = 475, Height = 220, Width = 440 };
            item.Settings = new DashboardItemSettings()
            {
                DashboardThemesColor = DashboardThemesColor.White,
                DashboardThemesType = DashboardThemesType.Circular,
                CounterControlType = CounterControlType.Timeline,
                LinearGaugeOrientation = "Horizontal"
            };
            view.DashboardViewItems.Add(item);

            // The recent-workflows list gets no settings object here, unlike the three counters.
            item = new DashboardItemConstruct(DashboardItemType.Recent_Workflows) { Top = 285, Left = 10, Height = 220, Width = 440 };
            view.DashboardViewItems.Add(item);

            item = new DashboardItemConstruct(DashboardItemType.Connected_Agents) { Top = 285, Left = 475, Height = 220, Width = 440 };
            item.Settings = new DashboardItemSettings()
            {
                DashboardThemesColor = DashboardThemesColor.White,
                DashboardThemesType = DashboardThemesType.Circular,
                CounterControlType = CounterControlType.Timeline,
                LinearGaugeOrientation = "Horizontal"
            };
            view.DashboardViewItems.Add(item);

            views.Add(view);

            return views;
        }

    }
}
