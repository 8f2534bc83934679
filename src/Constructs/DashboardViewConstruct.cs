/*
 * Holds one named dashboard view and the items placed on it, with a flag that marks preset views.
 */
namespace BelveNex.SMC.GUI.Constructs
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    using BelveNex.Constructs.v11;
    using BelveNex.Resources.SMC.GUI;

    [Serializable()]
    public class DashboardViewConstruct
    {
        /// <summary>
        /// Starts with an empty label and an empty item list, so neither is null.
        /// </summary>
        public DashboardViewConstruct()
        {
            DashboardViewItems = new List<DashboardItemConstruct>();
            ViewLabel = string.Empty;
        }

        public DashboardViewConstruct(string ViewName)
        {
            ViewLabel = ViewName;
            DashboardViewItems = new List<DashboardItemConstruct>();
        }

        /// <summary>
        /// Keeps the caller's list itself rather than a copy, so later changes made through either
        /// reference are shared. A null list stays null.
        /// </summary>
        public DashboardViewConstruct(string ViewName, List<DashboardItemConstruct> Items)
        {
            DashboardViewItems = Items;
            ViewLabel = ViewName;
        }

        public string ViewLabel { get; set; }
           
        public bool IsPresetView { get; set; }

        public List<DashboardItemConstruct> DashboardViewItems { get; set; }
    }
}
