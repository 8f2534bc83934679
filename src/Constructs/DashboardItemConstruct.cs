/*
 * Describes one item placed on a dashboard view: which kind of item it is, its placement and
 * stacking values, and its settings. DashboardItemSettings holds those settings as a flat set of
 * options for all item kinds. Duplicate builds an independent copy of the settings by copying each
 * property in turn.
 */
namespace BelveNex.SMC.GUI.Constructs
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using BelveNex.Constructs.v11;

    [Serializable()]
    public class DashboardItemConstruct
    {
        /// <summary>
        /// The item type is fixed here and cannot be changed afterwards. Settings stays null until
        /// a caller assigns it.
        /// </summary>
        public DashboardItemConstruct(DashboardItemType ItemType)
        {
            Type = ItemType;
            // NaN rather than 0 marks these size and position values as not yet assigned, so
            // callers can test them with double.IsNaN.
            Height = double.NaN;
            Width = double.NaN;
            Left = double.NaN;
            Top = double.NaN;
            Bottom = double.NaN;
        }

        public DashboardItemType Type { get; private set; }

        /// <summary>
        /// Item-specific settings (Different for each item type)
        /// </summary>
        public DashboardItemSettings Settings { get; set; }

        /// <summary>
        /// Position, size and stacking order of the item on the view
        /// </summary>
        public int ZIndex { get; set; }

        public double Height { get; set; }
        public double Width { get; set; }
        public double Left { get; set; }
        public double Right { get; set; }
        public double Top { get; set; }
        public double Bottom { get; set; }
    }

    [Serializable()]
    public class DashboardItemSettings
    {
        public ServerType DashboardItemServerType { get; set; }

        public ListViewableItems ListViewableItems { get; set; }

        public ListScope ListScope { get; set; }

        public CounterControlType CounterControlType { get; set; }

        public DashboardThemesColor DashboardThemesColor { get; set; }

        public DashboardThemesType DashboardThemesType { get; set; }

        public int DashboardGaugeMax { get; set; }

        public string FontFamilyName { get; set; }

        public string LinearGaugeOrientation { get; set; }

        public int TimelineInterval { get; set; }

        /// <summary>
        /// Copies all ten settings into a new object, so edits to the copy do not affect the
        /// source. A property added to this class must also be added here, or it will be lost in
        /// the copy. Passing null throws NullReferenceException.
        /// </summary>
        public static DashboardItemSettings Duplicate(DashboardItemSettings settings)
        {
            DashboardItemSettings returnSettings = new DashboardItemSettings();
            returnSettings.CounterControlType = settings.CounterControlType;
            returnSettings.DashboardGaugeMax = settings.DashboardGaugeMax;
            returnSettings.DashboardItemServerType = settings.DashboardItemServerType;
            returnSettings.DashboardThemesColor = settings.DashboardThemesColor;
            returnSettings.DashboardThemesType = settings.DashboardThemesType;
            returnSettings.FontFamilyName = settings.FontFamilyName;
            returnSettings.LinearGaugeOrientation = settings.LinearGaugeOrientation;
            returnSettings.ListScope = settings.ListScope;
            returnSettings.ListViewableItems = settings.ListViewableItems;
            returnSettings.TimelineInterval = settings.TimelineInterval;

            return returnSettings;
        }
    }
}
