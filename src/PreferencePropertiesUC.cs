/*
 * Lists three preference categories in a grouped view. When the user double-clicks a single entry,
 * it opens the matching settings panel through the operation manager. BindData fills and binds the
 * list. HandleDoubleClick reads the chosen entry's BelvenexDetailProperty and shows that entry's
 * panel, building it on first use and reusing it afterwards, so a panel keeps its own state
 * between openings.
 */
namespace BelveNex.SMC.GUI
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using BelveNex.Constructs.v11;
    using BelveNex.Resources.SMC.GUI;
    using BelveNex.Utilities.v11;

    /// <summary>
    /// Interaction logic for PreferencePropertiesUC.xaml
    /// </summary>
    public partial class PreferencePropertiesUC : PropertyListUCBase
    {
        #region Protected Fields
        /// <summary>
        /// Each panel field stays null until its entry is first double-clicked. The operation
        /// manager is handed over only at that moment, so a panel keeps the manager that was
        /// current when it was created.
        /// </summary>
        protected BelveNex.SMC.GUI.PreferencesUCs.LoggingOutputUC m_LoggingOutputPanel;
        protected BelveNex.SMC.GUI.PreferencesUCs.VersionCheckUC m_VersionCheckPanel;
        protected BelveNex.SMC.GUI.PreferencesUCs.BehaviorUC m_BehaviorPanel;
        #endregion

        public PreferencePropertiesUC()
        {
            this.InitializeComponent();
            m_HelpTopic = HelpTopics.AMStudio11_Preferences;
        }

        public override void BindData()
        {
            // All three entries use the preferences grouping resource, so the grouped view shows a
            // single group, and the order of the Add calls is their order within it. Unlike the
            // other two, the Misc entry passes no tooltip argument.
            ObservableCollection<PropertyGUIConstruct> items = new ObservableCollection<PropertyGUIConstruct>();
            items.Add(new PropertyGUIConstruct(R.PropertiesLoggingOutputTitle, R.PropertiesGroupingPreferencesProperties, "LoggingOutput", R.PreferencePropertiesTooltipsTextFormatLoggingOutput, BelvenexDetailProperties.LoggingOutput));
            items.Add(new PropertyGUIConstruct(R.PropertiesMiscellaneousTitle, R.PropertiesGroupingPreferencesProperties, "Misc", BelvenexDetailProperties.Behavior));
            items.Add(new PropertyGUIConstruct(R.PropertiesCheckProductVersionTitle, R.PropertiesGroupingPreferencesProperties, "CheckVersion", R.PreferencePropertiesTooltipsTextFormatCheckProductVersion, BelvenexDetailProperties.VersionCheck));

            CollectionViewSource itemSource = new CollectionViewSource() { Source = items };

            //Create a GroupDescription to group the results according to their 
            //PropertyGroup Datamember.
            itemSource.GroupDescriptions.Add(new PropertyGroupDescription("Group"));

            // Binding to the CollectionViewSource makes WPF show its view grouped by each item's
            // Group property rather than the raw collection. Each call builds a fresh collection
            // and replaces the previous binding.
            Binding b = new Binding() { Source = itemSource };
            BindingOperations.SetBinding(this.listProperties, ListView.ItemsSourceProperty, b);


        }

        protected override void HandleDoubleClick()
        {
            // A double-click with no row or several rows selected does nothing. No permission
            // check is made before a preference panel opens.
            if (this.listProperties.SelectedItems.Count == 1)
            {
                PropertyGUIConstruct prop = (PropertyGUIConstruct)this.listProperties.SelectedItems[0];
                // A value other than the three handled here falls through the switch with no
                // effect.
                switch (prop.BelvenexDetailProperty)
                {
                    case BelvenexDetailProperties.Behavior:
                        if (m_BehaviorPanel == null)
                        {
                            m_BehaviorPanel = new BelveNex.SMC.GUI.PreferencesUCs.BehaviorUC() { OperationManager = this.m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_BehaviorPanel);
                        break;
                    case BelvenexDetailProperties.LoggingOutput:
                        if (m_LoggingOutputPanel == null)
                        {
                            m_LoggingOutputPanel = new BelveNex.SMC.GUI.PreferencesUCs.LoggingOutputUC() { OperationManager = this.m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_LoggingOutputPanel);
                        break;
                    case BelvenexDetailProperties.VersionCheck:
                        if (m_VersionCheckPanel == null)
                        {
                            m_VersionCheckPanel = new BelveNex.SMC.GUI.PreferencesUCs.VersionCheckUC() { OperationManager = this.m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_VersionCheckPanel);
                        break;
                }
            }
        }
    }
}
