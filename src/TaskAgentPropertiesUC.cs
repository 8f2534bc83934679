/*
 * Shows a task agent's property categories as a grouped list and opens the detail panel for the
 * entry the user picks. BindData first confirms the agent still exists and fetches its properties
 * into the operation manager's CurrentConstruct. It then builds entries whose form depends on
 * which property sets the agent specifies and which features are licensed; if the agent is gone,
 * it asks the host to navigate back instead. A double-click passes the single selected entry to
 * ShowDetailProperty, which checks Modify permission and then shows a cached panel, creating it on
 * first use.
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
    /// Interaction logic for TaskAgentPropertiesUC.xaml
    /// </summary>
    public partial class TaskAgentPropertiesUC : PropertyListUCBase
    {
        #region Protected Fields
        /// <summary>
        /// Panel fields are null until their entry is first opened. Each panel is built once with
        /// the operation manager current at that moment and reused on later openings, so any state
        /// it holds carries over between openings.
        /// </summary>
        protected BelveNex.SMC.GUI.TaskAgentUCs.DetailsUC m_DetailsPanel;
        protected BelveNex.SMC.GUI.RepositoryUCs.NotesUC m_NotesPanel;
        protected BelveNex.SMC.GUI.RepositoryUCs.SecurityUC m_SecurityPanel;
        protected BelveNex.SMC.GUI.TaskAgentUCs.ConstantsUC m_ConstantsPanel;
        protected BelveNex.SMC.GUI.TaskAgentUCs.DefaultUsersUC m_DefaultUsersPanel;
        protected BelveNex.SMC.GUI.TaskAgentUCs.IndicatorsUC m_IndicatorsPanel;
        protected BelveNex.SMC.GUI.TaskAgentUCs.ProxyUC m_ProxyPanel;
        protected BelveNex.SMC.GUI.TaskAgentUCs.SNMPUC m_SNMPPanel;
        protected BelveNex.SMC.GUI.TaskAgentUCs.SqlConnectionsUC m_SqlConnectionsPanel;
        protected BelveNex.SMC.GUI.TaskAgentUCs.StagingUC m_StagingPanel;
        protected BelveNex.SMC.GUI.TaskAgentUCs.SystemUC m_SystemPanel;
        protected BelveNex.SMC.GUI.TaskAgentUCs.TaskIsolationUC m_TaskIsolationPanel;
        protected BelveNex.SMC.GUI.TaskAgentUCs.LoadManagementUC m_LoadManagementPanel;
        protected BelveNex.SMC.GUI.RepositoryUCs.ExculsionsUC m_ExclusionsPanel;
        protected BelveNex.SMC.GUI.TaskAgentUCs.NotificationsUC m_NotificationsPanel;
        #endregion

        public TaskAgentPropertiesUC()
        {
            this.InitializeComponent();
        }

        public override void BindData()
        {
            //check to see if the requested task actually exists before requesting properties for a non existent task
            if (m_OperationManager.DoesObjectExist(m_OperationManager.CurrentConstructInfo))
            {
                // The agent ID comes from CurrentConstructInfo and is sent along with the server,
                // workflow and task IDs this control already holds.
                m_AgentID = ((ObjectConstruct)m_OperationManager.CurrentConstructInfo).ID;

                //need to reset the current construct since the temp id will become invalid.
                this.m_OperationManager.CurrentConstruct = null;
                // The cast below reads the agent's properties from CurrentConstruct after this
                // fetch. If the fetch leaves CurrentConstruct null, the first Specified check
                // throws a NullReferenceException, which this method does not catch.
                m_OperationManager.FetchConstructProperties(ConstructType.Agent, m_ServerID, m_WorkflowID, m_AgentID, m_TaskID, null);

                // The cast assumes the fetched construct is an AgentPropertiesConstruct; any other
                // type throws an InvalidCastException here.
                AgentPropertiesConstruct agentProperties = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;

                ObservableCollection<PropertyGUIConstruct> items = new ObservableCollection<PropertyGUIConstruct>();
                // The agent name is read once and formatted into the tooltips of the Details,
                // Notes, Security, DefaultUser, Staging, Constants, SQLConnections and
                // LoadManagement entries.
                string agentname = ((ObjectConstruct)m_OperationManager.CurrentConstructInfo).Name;
                // List order is display order within each group. Details, Notes and Security go
                // under the general grouping resource, and every later entry goes under the agent
                // grouping resource.
                items.Add(new PropertyGUIConstruct(R.PropertiesDetailsTitle, R.PropertiesGroupingGeneralProperties, "Details", string.Format(R.CommonPropertiesTooltipsTextFormatDetails, agentname), BelvenexDetailProperties.Details));
                items.Add(new PropertyGUIConstruct(R.PropertiesNotesTitle, R.PropertiesGroupingGeneralProperties, "Notes", string.Format(R.CommonPropertiesTooltipsTextFormatNotes, agentname), BelvenexDetailProperties.Notes));

                // This license check only decides whether the Security entry is listed.
                // ShowDetailProperty opens the Security panel without checking the license.
                if (m_OperationManager.EnableFeature(LicensedFeature.Security))
                {
                    items.Add(new PropertyGUIConstruct(R.PropertiesSecurityTitle, R.PropertiesGroupingGeneralProperties, "Security", string.Format(R.CommonPropertiesTooltipsTextFormatSecurity, agentname), BelvenexDetailProperties.Security));
                }

                // Each Specified flag changes only how an entry is built, never whether it
                // appears. When the flag is set, the shorter constructor is used; when it is
                // clear, the longer one adds R.CommonInherited and "DoubleChevy". For example, an
                // agent with only SNMP set gets a plain SNMP entry and the longer form for
                // DefaultUser, Indicators, Mail, Proxy, LoadManagement, TaskIsolation and Misc,
                // plus Staging when that feature is licensed.
                if (agentProperties.DefaultUserPropertiesSpecified)
                    items.Add(new PropertyGUIConstruct(R.PropertiesDefaultUserTitle, R.PropertiesGroupingAgentProperties, "DefaultUser", string.Format(R.TaskAgentPropertiesTooltipsTextFormatDefaultUser, agentname), BelvenexDetailProperties.DefaultUser));
                else
                {
                    items.Add(new PropertyGUIConstruct(R.PropertiesDefaultUserTitle, R.CommonInherited, R.PropertiesGroupingAgentProperties, "DefaultUser", "DoubleChevy", string.Format(R.TaskAgentPropertiesTooltipsTextFormatDefaultUser, agentname), BelvenexDetailProperties.DefaultUser));
                }

                if (agentProperties.IndicatorsPropertiesSpecified)
                    items.Add(new PropertyGUIConstruct(R.PropertiesIndicatorsTitle, R.PropertiesGroupingAgentProperties, "Indicators", R.TaskAgentPropertiesTooltipsTextFormatIndicators, BelvenexDetailProperties.Indicator));
                else
                {
                    items.Add(new PropertyGUIConstruct(R.PropertiesIndicatorsTitle, R.CommonInherited, R.PropertiesGroupingAgentProperties, "Indicators", "DoubleChevy", R.TaskAgentPropertiesTooltipsTextFormatIndicators, BelvenexDetailProperties.Indicator));
                }

                if (agentProperties.SNMPPropertiesSpecified)
                    items.Add(new PropertyGUIConstruct(R.PropertiesSNMPTitle, R.PropertiesGroupingAgentProperties, "SNMP", R.TaskAgentPropertiesTooltipsTextFormatSNMP, BelvenexDetailProperties.SNMP));
                else
                {
                    items.Add(new PropertyGUIConstruct(R.PropertiesSNMPTitle, R.CommonInherited, R.PropertiesGroupingAgentProperties, "SNMP", "DoubleChevy", R.TaskAgentPropertiesTooltipsTextFormatSNMP, BelvenexDetailProperties.SNMP));
                }

                // The Mail entry's tooltip depends on the branch: the specified form uses the SMTP
                // tooltip resource and the other form uses the notifications one.
                if (agentProperties.SMTPPropertiesSpecified)
                    items.Add(new PropertyGUIConstruct(R.PropertiesNotificationsTitle, R.PropertiesGroupingAgentProperties, "Mail", R.TaskAgentPropertiesTooltipsTextFormatSMTP, BelvenexDetailProperties.Notification));
                else
                {
                    items.Add(new PropertyGUIConstruct(R.PropertiesNotificationsTitle, R.CommonInherited, R.PropertiesGroupingAgentProperties, "Mail", "DoubleChevy", R.TaskAgentPropertiesTooltipsTextFormatNotifications, BelvenexDetailProperties.Notification));
                }

                if (agentProperties.ProxyPropertiesSpecified)
                    items.Add(new PropertyGUIConstruct(R.PropertiesProxyTitle, R.PropertiesGroupingAgentProperties, "Proxy", R.TaskAgentPropertiesTooltipsTextFormatProxy, BelvenexDetailProperties.Proxy));
                else
                {
                    items.Add(new PropertyGUIConstruct(R.PropertiesProxyTitle, R.CommonInherited, R.PropertiesGroupingAgentProperties, "Proxy", "DoubleChevy", R.TaskAgentPropertiesTooltipsTextFormatProxy, BelvenexDetailProperties.Proxy));
                }

                // Staging is the only agent-group entry behind a license. With both Security and
                // Staging unlicensed, the list holds 13 entries instead of 15.
                if (m_OperationManager.EnableFeature(LicensedFeature.Staging))
                {
                    if (agentProperties.StagingPropertiesSpecified)
                        items.Add(new PropertyGUIConstruct(R.PropertiesStagingTitle, R.PropertiesGroupingAgentProperties, "Staging", string.Format(R.TaskAgentPropertiesTooltipsTextFormatStaging, agentname), BelvenexDetailProperties.Staging));
                    else
                    {
                        items.Add(new PropertyGUIConstruct(R.PropertiesStagingTitle, R.CommonInherited, R.PropertiesGroupingAgentProperties, "Staging", "DoubleChevy", string.Format(R.TaskAgentPropertiesTooltipsTextFormatStaging, agentname), BelvenexDetailProperties.Staging));
                    }
                }

                // Constants, SQL connections and agent exclusions have no Specified flag and
                // always appear in the shorter form.
                items.Add(new PropertyGUIConstruct(R.PropertiesConstantsTitle, R.PropertiesGroupingAgentProperties, "Constants", string.Format(R.TaskAgentPropertiesTooltipsTextFormatConstants, agentname), BelvenexDetailProperties.Constants));
                items.Add(new PropertyGUIConstruct(R.PropertiesSQLConnectionsTitle, R.PropertiesGroupingAgentProperties, "SQLConnections", string.Format(R.TaskAgentPropertiesTooltipsTextFormatSQLConnections, agentname), BelvenexDetailProperties.SQLConnections));

                if (agentProperties.LoadManagementPropertiesSpecified)
                    items.Add(new PropertyGUIConstruct(R.PropertiesLoadManagementTitle, R.PropertiesGroupingAgentProperties, "LoadManagement", string.Format(R.TaskAgentPropertiesTooltipsTextFormatLoadManagment, agentname), BelvenexDetailProperties.LoadManagement));
                else
                {
                    items.Add(new PropertyGUIConstruct(R.PropertiesLoadManagementTitle, R.CommonInherited, R.PropertiesGroupingAgentProperties, "LoadManagement", "DoubleChevy", string.Format(R.TaskAgentPropertiesTooltipsTextFormatLoadManagment, agentname), BelvenexDetailProperties.LoadManagement));
                }
                // The TaskIsolation, AgentExclusions and Misc entries pass no tooltip argument,
                // unlike the entries above them.
                if (agentProperties.TaskIsolationPropertiesSpecified)
                    items.Add(new PropertyGUIConstruct(R.PropertiesTaskIsolationTitle, R.PropertiesGroupingAgentProperties, "TaskIsolation", BelvenexDetailProperties.TaskIsolation));
                else
                {
                    items.Add(new PropertyGUIConstruct(R.PropertiesTaskIsolationTitle, R.CommonInherited, R.PropertiesGroupingAgentProperties, "TaskIsolation", "DoubleChevy", BelvenexDetailProperties.TaskIsolation));
                }
                items.Add(new PropertyGUIConstruct(R.PropertiesAgentExclusionTitle, R.PropertiesGroupingAgentProperties, "AgentExclusions", BelvenexDetailProperties.TaskAgentExclusions));

                // The Misc entry carries BelvenexDetailProperties.Miscellaneous, which
                // ShowDetailProperty opens as the SystemUC panel.
                if (agentProperties.SystemPropertiesSpecified)
                    items.Add(new PropertyGUIConstruct(R.PropertiesMiscellaneousTitle, R.PropertiesGroupingAgentProperties, "Misc", BelvenexDetailProperties.Miscellaneous));
                else
                {
                    items.Add(new PropertyGUIConstruct(R.PropertiesMiscellaneousTitle, R.CommonInherited, R.PropertiesGroupingAgentProperties, "Misc", "DoubleChevy", BelvenexDetailProperties.Miscellaneous));
                }


                // Binding through the CollectionViewSource makes the ListView show its view
                // grouped by each item's Group property. Every successful BindData replaces the
                // previous binding with a freshly built collection.
                CollectionViewSource itemSource = new CollectionViewSource() { Source = items };

                //Create a GroupDescription to group the results according to their 
                //PropertyGroup Datamember.
                itemSource.GroupDescriptions.Add(new PropertyGroupDescription("Group"));

                Binding b = new Binding() { Source = itemSource };
                BindingOperations.SetBinding(this.listProperties, ListView.ItemsSourceProperty, b);
            }
            else
            {
                // When the agent no longer exists, the user is sent back instead of being shown a
                // list for it.
                RaiseBackNavigationRequested();
            }
        }

        protected override void HandleDoubleClick()
        {
            // A double-click with no row or several rows selected is ignored.
            if (this.listProperties.SelectedItems.Count == 1)
            {
                // The cast relies on the rows being the PropertyGUIConstruct items that BindData
                // puts in the list.
                PropertyGUIConstruct prop = (PropertyGUIConstruct)this.listProperties.SelectedItems[0];
                // Going through the public ShowDetailProperty gives double-clicks the same
                // permission check as any other caller.
                ShowDetailProperty(prop.BelvenexDetailProperty);
            }
        }

        /// <summary>
        /// Opens the panel for a detail property, provided the user holds Modify permission on the
        /// current object. The check covers every entry, including Notes and LaunchEdit. Values
        /// without a case do nothing.
        /// </summary>
        public override void ShowDetailProperty(BelvenexDetailProperties DetailProperty)
        {
            // Permission is checked against the ID in CurrentConstructInfo at call time, not
            // against the m_AgentID stored by BindData. A denial shows the restricted-access
            // message box and opens nothing.
            if (this.m_OperationManager.ValidateItemOperation(((ObjectConstruct)m_OperationManager.CurrentConstructInfo).ID, ItemPermissionType.Modify))
            {
                switch (DetailProperty)
                {
                    // LaunchEdit opens no panel; it only raises the construct edit request for the
                    // host to handle.
                    case BelvenexDetailProperties.LaunchEdit:
                        RaiseConstructEditRequested();
                        break;
                    // The cases below follow one pattern: create the panel with the operation
                    // manager if its field is still null, then pass the cached instance to
                    // ShowPropertyPanel. A new category needs a field, a case here and an entry in
                    // BindData.
                    case BelvenexDetailProperties.Details:
                        if (m_DetailsPanel == null)
                        {
                            m_DetailsPanel = new BelveNex.SMC.GUI.TaskAgentUCs.DetailsUC() { OperationManager = this.m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_DetailsPanel);
                        break;
                    case BelvenexDetailProperties.Notes:
                        if (m_NotesPanel == null)
                        {
                            m_NotesPanel = new BelveNex.SMC.GUI.RepositoryUCs.NotesUC() { OperationManager = this.m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_NotesPanel);
                        break;
                    case BelvenexDetailProperties.Security:
                        if (m_SecurityPanel == null)
                        {
                            m_SecurityPanel = new BelveNex.SMC.GUI.RepositoryUCs.SecurityUC() { OperationManager = this.m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_SecurityPanel);
                        break;
                    case BelvenexDetailProperties.DefaultUser:
                        if (m_DefaultUsersPanel == null)
                        {
                            m_DefaultUsersPanel = new BelveNex.SMC.GUI.TaskAgentUCs.DefaultUsersUC() { OperationManager = this.m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_DefaultUsersPanel);
                        break;
                    case BelvenexDetailProperties.Indicator:
                        if (m_IndicatorsPanel == null)
                        {
                            m_IndicatorsPanel = new BelveNex.SMC.GUI.TaskAgentUCs.IndicatorsUC() { OperationManager = this.m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_IndicatorsPanel);
                        break;
                    case BelvenexDetailProperties.SNMP:
                        if (m_SNMPPanel == null)
                        {
                            m_SNMPPanel = new BelveNex.SMC.GUI.TaskAgentUCs.SNMPUC() { OperationManager = this.m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_SNMPPanel);
                        break;
                    case BelvenexDetailProperties.Proxy:
                        if (m_ProxyPanel == null)
                        {
                            m_ProxyPanel = new BelveNex.SMC.GUI.TaskAgentUCs.ProxyUC() { OperationManager = this.m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_ProxyPanel);
                        break;
                    // This case runs for any caller that passes Staging, whatever the license
                    // state. BindData only leaves the entry out of the list.
                    case BelvenexDetailProperties.Staging:
                        if (m_StagingPanel == null)
                        {
                            m_StagingPanel = new BelveNex.SMC.GUI.TaskAgentUCs.StagingUC() { OperationManager = this.m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_StagingPanel);
                        break;
                    case BelvenexDetailProperties.TaskIsolation:
                        if (m_TaskIsolationPanel == null)
                        {
                            m_TaskIsolationPanel = new BelveNex.SMC.GUI.TaskAgentUCs.TaskIsolationUC() { OperationManager = this.m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_TaskIsolationPanel);
                        break;
                    case BelvenexDetailProperties.Constants:
                        if (m_ConstantsPanel == null)
                        {
                            m_ConstantsPanel = new BelveNex.SMC.GUI.TaskAgentUCs.ConstantsUC() { OperationManager = this.m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_ConstantsPanel);
                        break;
                    case BelvenexDetailProperties.SQLConnections:
                        if (m_SqlConnectionsPanel == null)
                        {
                            m_SqlConnectionsPanel = new BelveNex.SMC.GUI.TaskAgentUCs.SqlConnectionsUC() { OperationManager = this.m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_SqlConnectionsPanel);
                        break;
                    case BelvenexDetailProperties.LoadManagement:
                        if (m_LoadManagementPanel == null)
                        {
                            m_LoadManagementPanel = new BelveNex.SMC.GUI.TaskAgentUCs.LoadManagementUC() { OperationManager = this.m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_LoadManagementPanel);
                        break;
                    case BelvenexDetailProperties.Miscellaneous:
                        if (m_SystemPanel == null)
                        {
                            m_SystemPanel = new BelveNex.SMC.GUI.TaskAgentUCs.SystemUC() { OperationManager = this.m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_SystemPanel);
                        break;
                    // The exclusions panel is the only one here given a SourceType,
                    // ConstructType.TaskAgent. Like the manager, it is set once, when the panel is
                    // created.
                    case BelvenexDetailProperties.TaskAgentExclusions:
                        if (m_ExclusionsPanel == null)
                        {
                            m_ExclusionsPanel = new BelveNex.SMC.GUI.RepositoryUCs.ExculsionsUC() { OperationManager = this.m_OperationManager, SourceType = ConstructType.TaskAgent };
                        }
                        m_OperationManager.ShowPropertyPanel(m_ExclusionsPanel);
                        break;
                    // The Notification value, listed under the "Mail" key in BindData, opens the
                    // notifications panel.
                    case BelvenexDetailProperties.Notification:
                        if (m_NotificationsPanel == null)
                        {
                            m_NotificationsPanel = new BelveNex.SMC.GUI.TaskAgentUCs.NotificationsUC() { OperationManager = this.m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_NotificationsPanel);
                        break;
                }

            }
            else
            {
                // The message box has a single OK button and the Hand icon; afterwards the method
                // returns without touching any panel.
                MessageBox.Show(R.CommonRestrictedAccessMessage, R.CommonRestrictedAccessTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
