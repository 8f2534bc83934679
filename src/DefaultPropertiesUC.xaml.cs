/*
 * Builds the "Default" properties page, a grouped list of property categories, and opens the
 * matching editing panel when the user double-clicks one. BindData fills an observable collection
 * of PropertyGUIConstruct entries, wraps it in a CollectionViewSource grouped by each entry's
 * "Group" property, and binds that view to listProperties. HandleDoubleClick reads the single
 * selected entry and passes its BelvenexDetailProperty value to ShowDetailProperty.
 * ShowDetailProperty first publishes a fixed Default construct as the operation manager's current
 * construct, then creates the requested panel on first use, caches it in a field and asks the
 * operation manager to show it. Later requests reuse the cached panel.
 */
namespace BelveNex.SMC.GUI
{
    using BelveNex.Constructs.v11;
    using BelveNex.Resources.SMC.GUI;
    using BelveNex.Utilities.v11;
    using BelveNex.SMC.GUI.DefaultUCs;
    using BelveNex.SMC.GUI.TaskAgentUCs;
    using BelveNex.SMC.GUI.TaskUCs;
    using BelveNex.SMC.GUI.WorkFlowItemUCs;
    using BelveNex.SMC.GUI.WorkFlowUCs;
    using System.Windows.Controls;
    using System.Windows.Data;
    
    public partial class DefaultPropertiesUC : PropertyListUCBase
    {
        /// <summary>
        /// Each field caches one detail panel. It stays null until ShowDetailProperty first asks
        /// for that panel, then holds the same instance for the life of this control, so edits and
        /// state in a panel survive switching between entries.
        /// </summary>
        protected TaskIsolationUC m_TaskIsolationPanel;
        protected LoadManagementUC m_LoadManagementPanel;
        protected DefaultUsersUC m_DefaultUsersPanel;
        protected IndicatorsUC m_IndicatorsPanel;
        protected ProxyUC m_ProxyPanel;
        protected SNMPUC m_SNMPPanel;
        protected StagingUC m_StagingPanel;
        protected SystemUC m_SystemPanel;
        protected NotificationsUC m_NotificationsPanel;
        protected DefaultAgentUC m_DefaultAgentPanel;
        /// <summary>
        /// Several panel class names exist in more than one namespace, including
        /// ErrorNotificationUC, PriorityUC and TimeoutUC. The namespace prefix on these field types
        /// picks which variant each field holds, so workflow, task and workflow item panels stay
        /// separate objects.
        /// </summary>
        protected WorkFlowUCs.ErrorNotificationUC m_WorkFlowErrorNotificationPanel;
        protected WorkFlowUCs.PriorityUC m_WorkflowPriorityPanel;
        protected WorkFlowUCs.TimeoutUC m_WorkflowTimeoutPanel;
        protected LogonUC m_LogonPanel;
        protected TaskUCs.PriorityUC m_TaskPriorityPanel;
        protected ExecutionUC m_ExecutionPanel;
        protected IsolationUC m_IsolationPanel;
        protected TaskUCs.ErrorNotificationUC m_TaskErrorNotificationPanel;
        protected DistributionUC m_AgentgroupDistributionPanel;
        /// <summary>
        /// This field holds the workflow item variant of ErrorNotificationUC. It is separate from
        /// the workflow and task error notification fields above, even though all three share a
        /// class name.
        /// </summary>
        protected WorkFlowItemUCs.ErrorNotificationUC m_WorkFlowItemErrorNotificationPanel;
        protected ErrorCauseUC m_ErrorsPanel;
        protected WorkFlowItemUCs.TimeoutUC m_WorkflowItemTimeoutPanel;
        /// <summary>
        /// One exclusions panel is shared by all the exclusion entries. Which kind of exclusions it
        /// edits depends only on the SourceType that ShowDetailProperty assigns just before showing
        /// it.
        /// </summary>
        protected BelveNex.SMC.GUI.DefaultUCs.ExculsionsUC m_ExclusionsPanel;
        /// <summary>
        /// The constructor loads the XAML-defined layout and sets the help topic that belongs to
        /// this page.
        /// </summary>
        public DefaultPropertiesUC()
        {
            // InitializeComponent creates listProperties from the XAML. BindData and
            // HandleDoubleClick use that list, so it has to run before either of them.
            this.InitializeComponent();
            m_HelpTopic = HelpTopics.grpDefault;
        }
        /// <summary>
        /// BindData rebuilds the whole list from scratch on each call. It adds entries in a fixed
        /// order, skips those whose licensed feature is not enabled, then binds a grouped view of
        /// the result to the list control. Nothing from an earlier call is kept.
        /// </summary>
        public override void BindData()
        {
            // A fresh collection is made on every call, so calling BindData again replaces the
            // earlier entries instead of adding duplicates to them.
            System.Collections.ObjectModel.ObservableCollection<PropertyGUIConstruct> data = new System.Collections.ObjectModel.ObservableCollection<PropertyGUIConstruct>();
            
            // Each entry takes a title, a grouping label, a short string key, an optional tooltip
            // format and the BelvenexDetailProperties value. That last value is what a
            // double-click later passes to ShowDetailProperty.
            data.Add(new PropertyGUIConstruct(R.PropertiesDefaultUserTitle, R.PropertiesGroupingDefaultTaskAgentProperties, "DefaultUser", 
                R.DefaultPropertiesTooltipsTextFormatDefaultUser, BelvenexDetailProperties.DefaultUser));

            data.Add(new PropertyGUIConstruct(R.PropertiesIndicatorsTitle, R.PropertiesGroupingDefaultTaskAgentProperties, "Indicators", 
                R.DefaultPropertiesTooltipsTextFormatIndicator, BelvenexDetailProperties.Indicator));

            data.Add(new PropertyGUIConstruct(R.PropertiesSNMPTitle, R.PropertiesGroupingDefaultTaskAgentProperties, "SNMP", 
                R.DefaultPropertiesTooltipsTextFormatSNMP, BelvenexDetailProperties.SNMP));

            data.Add(new PropertyGUIConstruct(R.PropertiesNotificationsTitle, R.PropertiesGroupingDefaultTaskAgentProperties, "Mail", 
                R.DefaultPropertiesTooltipsTextFormatNotifications, BelvenexDetailProperties.Notification));

            data.Add(new PropertyGUIConstruct(R.PropertiesProxyTitle, R.PropertiesGroupingDefaultTaskAgentProperties, "Proxy", 
                R.DefaultPropertiesTooltipsTextFormatProxy, BelvenexDetailProperties.Proxy));

            // The Staging entry is added only when the operation manager reports the Staging
            // feature as enabled. Without that license the category is not listed and cannot be
            // double-clicked.
            if (this.m_OperationManager.EnableFeature(LicensedFeature.Staging))
                data.Add(new PropertyGUIConstruct(R.PropertiesStagingTitle, R.PropertiesGroupingDefaultTaskAgentProperties, "Staging", 
                    R.DefaultPropertiesTooltipsTextFormatStaging, BelvenexDetailProperties.Staging));

            data.Add(new PropertyGUIConstruct(R.PropertiesLoadManagementTitle, R.PropertiesGroupingDefaultTaskAgentProperties, "LoadManagement", 
                R.DefaultPropertiesTooltipsTextFormatLoadManagement, BelvenexDetailProperties.LoadManagement));

            // Exclusion entries and Miscellaneous use the constructor overload without a tooltip
            // format argument. Those rows get no tooltip text from this code.
            data.Add(new PropertyGUIConstruct(R.PropertiesTaskAgentExclusionTitle, R.PropertiesGroupingDefaultTaskAgentProperties, "AgentExclusions", BelvenexDetailProperties.TaskAgentExclusions));

            data.Add(new PropertyGUIConstruct(R.PropertiesMiscellaneousTitle, R.PropertiesGroupingDefaultTaskAgentProperties, "Misc", BelvenexDetailProperties.Miscellaneous));

            // The process agent exclusions entry depends on the ProcessAgent feature. The same
            // check appears again further down for the process exclusions entry in a different
            // group.
            if (this.m_OperationManager.EnableFeature(LicensedFeature.ProcessAgent))
                data.Add(new PropertyGUIConstruct(R.PropertiesProcessAgentExclusionTitle, R.PropertiesGroupingDefaultProcessAgentProperties, "ProcessExclusions", BelvenexDetailProperties.ProcessAgentExclusions));

            // From here on, entries carry the workflow grouping label, so the grouped view shows
            // them under a separate header from the task agent entries added above.
            data.Add(new PropertyGUIConstruct(R.PropertiesDefaultAgentTitle, R.PropertiesGroupingDefaultWorkflowProperties, "DefaultAgent", 
                R.DefaultPropertiesTooltipsTextFormatDefaultAgent, BelvenexDetailProperties.DefaultAgent));

            data.Add(new PropertyGUIConstruct(R.PropertiesOnWorkflowErrorTitle, R.PropertiesGroupingDefaultWorkflowProperties, "WorkflowError", 
                R.DefaultPropertiesTooltipsTextFormatOnWorkflowError, BelvenexDetailProperties.OnWorkflowError));

            // The third argument "Priority" is also used by the task priorities entry, and
            // "ProcessExclusions" is used twice as well. ShowDetailProperty dispatches on the
            // BelvenexDetailProperties value, not on this string, so the repeats do not collide
            // there.
            data.Add(new PropertyGUIConstruct(R.PropertiesWorkflowPrioritiesTitle, R.PropertiesGroupingDefaultWorkflowProperties, 
                "Priority", R.DefaultPropertiesTooltipsTextFormatWorkflowPriorities, BelvenexDetailProperties.WorkflowPriorities));

            data.Add(new PropertyGUIConstruct(R.PropertiesWorkflowTimeoutTitle, R.PropertiesGroupingDefaultWorkflowProperties, "WorkflowTimeout", 
                R.DefaultPropertiesTooltipsTextFormatWorkflowTimeout, BelvenexDetailProperties.WorkflowTimeout));

            data.Add(new PropertyGUIConstruct(R.PropertiesWorkflowExclusionTitle, R.PropertiesGroupingDefaultWorkflowProperties, 
                "WorkflowExclusions", BelvenexDetailProperties.WorkflowExclusions));

            // The row is keyed "ConditionExclusions" but carries TriggerExclusions.
            // ShowDetailProperty maps that value to the shared exclusions panel with SourceType
            // Condition.
            data.Add(new PropertyGUIConstruct(R.PropertiesConditionExclusionTitle, R.PropertiesGroupingDefaultConditionProperties, "ConditionExclusions", BelvenexDetailProperties.TriggerExclusions));

            // Task group entries begin here. Logon, priorities, execution, exclusions and on-error
            // settings all share the task grouping label.
            data.Add(new PropertyGUIConstruct(R.PropertiesLogonTitle, R.PropertiesGroupingDefaultTaskProperties, "Logon", 
                R.DefaultPropertiesTooltipsTextFormatLogon, BelvenexDetailProperties.Logon));

            data.Add(new PropertyGUIConstruct(R.PropertiesPrioritiesTitle, R.PropertiesGroupingDefaultTaskProperties, "Priority", 
                R.DefaultPropertiesTooltipsTextFormatPriorities, BelvenexDetailProperties.TaskPriorities));

            data.Add(new PropertyGUIConstruct(R.PropertiesExecutionTitle, R.PropertiesGroupingDefaultTaskProperties, "Execution", 
                R.DefaultPropertiesTooltipsTextFormatExecution, BelvenexDetailProperties.Execution));

            data.Add(new PropertyGUIConstruct(R.PropertiesTaskExclusionTitle, R.PropertiesGroupingDefaultTaskProperties, "TaskExclusions", BelvenexDetailProperties.TaskExclusions));

            data.Add(new PropertyGUIConstruct(R.PropertiesOnTaskErrorTitle, R.PropertiesGroupingDefaultTaskProperties, "OnError", R.DefaultPropertiesTooltipsTextFormatOnTaskError, BelvenexDetailProperties.OnTaskError));

            // This second ProcessAgent check guards a distinct entry, ProcessExclusions in the
            // process grouping. It is separate from the ProcessAgentExclusions entry guarded
            // earlier, even though both use the "ProcessExclusions" key.
            if (this.m_OperationManager.EnableFeature(LicensedFeature.ProcessAgent))
                data.Add(new PropertyGUIConstruct(R.PropertiesProcessExclusionTitle, R.PropertiesGroupingDefaultProcessProperties, "ProcessExclusions", BelvenexDetailProperties.ProcessExclusions));

            // The workflow item entries come last: error causes, on-error, agent group
            // distribution and timeout.
            data.Add(new PropertyGUIConstruct(R.PropertiesErrorCausesTitle, R.PropertiesGroupingDefaultWorkflowItemProperties, 
                "ErrorCauses", R.DefaultPropertiesTooltipsTextFormatErrorCauses, BelvenexDetailProperties.ErrorCause));

            data.Add(new PropertyGUIConstruct(R.PropertiesOnErrorTitle, R.PropertiesGroupingDefaultWorkflowItemProperties, 
                "ItemOnError", R.DefaultPropertiesTooltipsTextFormatOnError, BelvenexDetailProperties.OnWorkflowItemError));

            data.Add(new PropertyGUIConstruct(R.PropertiesAgentGroupDistributionTitle, R.PropertiesGroupingDefaultWorkflowItemProperties, 
                "AgentDistro", R.DefaultPropertiesTooltipsTextFormatAgentGroupDistribution, BelvenexDetailProperties.Distribution));

            data.Add(new PropertyGUIConstruct(R.PropertiesTimeoutTitle, R.PropertiesGroupingDefaultWorkflowItemProperties, "ItemTimeout", 
                R.DefaultPropertiesTooltipsTextFormatTimeout, BelvenexDetailProperties.WorkflowItemTimeout));

            // The CollectionViewSource wraps the plain collection so grouping can be applied
            // without changing the data itself.
            CollectionViewSource viewSource = new CollectionViewSource { Source = data };
            // Grouping is by the property named "Group" on each PropertyGUIConstruct. No sort
            // description is added, so entries keep the order in which they were added above.
            viewSource.GroupDescriptions.Add(new PropertyGroupDescription("Group"));

            // place the view model in the lists collection view
            Binding groupingBinding = new Binding { Source = viewSource };
            // Binding ItemsSource to the CollectionViewSource makes WPF use its grouped view
            // rather than the raw collection. Because the binding is set again on each BindData
            // call, it replaces the previous source.
            BindingOperations.SetBinding(this.listProperties, ListView.ItemsSourceProperty, groupingBinding);
        }
        /// <summary>
        /// HandleDoubleClick turns a double-click on the list into a call to ShowDetailProperty for
        /// the entry under the selection.
        /// </summary>
        protected override void HandleDoubleClick()
        {
            // It acts only when exactly one item is selected. With no selection or a
            // multi-selection, the double-click does nothing.
            if (this.listProperties.SelectedItems.Count == 1)
            {
                // The cast holds because BindData fills the list only with PropertyGUIConstruct
                // objects.
                PropertyGUIConstruct item = (PropertyGUIConstruct)this.listProperties.SelectedItems[0];
                this.ShowDetailProperty(item.BelvenexDetailProperty);
            }
        }
        /// <summary>
        /// ShowDetailProperty shows the editing panel for one property category. It creates the
        /// panel on first use, caches it in its field and passes it to the operation manager for
        /// display.
        /// </summary>
        public override void ShowDetailProperty(BelvenexDetailProperties detailProperty)
        {
            // A fresh construct info object is built on every call, always with the same fixed ID
            // and the Default construct type.
            AutomationObjectInfoConstruct construct = new AutomationObjectInfoConstruct()
            {
                ID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}",
                Type = ConstructType.Default
            };

            // The current construct is set before the switch, so any panel shown below already
            // finds it in place. It is set even when the switch matches no case.
            this.m_OperationManager.CurrentConstructInfo = construct;

            // The switch has no default case. A value with no case leaves the current construct
            // changed but shows no panel.
            switch (detailProperty)
            {
                // Most cases follow the same pattern. On first use the panel is created, its
                // inheritance links are hidden and it is given the operation manager; after that
                // the cached instance is shown. The operation manager is handed over only at
                // creation, so a cached panel keeps the one it got first.
                case BelvenexDetailProperties.DefaultUser:
                    if (this.m_DefaultUsersPanel == null)
                    {
                        this.m_DefaultUsersPanel = new DefaultUsersUC();
                        this.m_DefaultUsersPanel.HideInheritanceLinks();
                        this.m_DefaultUsersPanel.OperationManager = m_OperationManager;
                    }
                    // ShowPropertyPanel runs on every request, not just the first, so asking for
                    // the same category again brings back the existing panel with its current
                    // state.
                    m_OperationManager.ShowPropertyPanel(m_DefaultUsersPanel);                    
                    break;
                // The shared exclusions panel is created with its OperationManager set through an
                // object initializer. Unlike the other panels, this creation path does not call
                // HideInheritanceLinks.
                case BelvenexDetailProperties.TaskAgentExclusions:
                {
                    if (this.m_ExclusionsPanel == null)
                    {
                        this.m_ExclusionsPanel = new BelveNex.SMC.GUI.DefaultUCs.ExculsionsUC { OperationManager = m_OperationManager };
                    }
                    // SourceType must be assigned before every show, not only at creation, because
                    // the same instance may last have been set to Workflow, Task, Process or
                    // Condition by another case.
                    this.m_ExclusionsPanel.SourceType = ConstructType.Agent;
                    m_OperationManager.ShowPropertyPanel(m_ExclusionsPanel);
                }
					break;
                // The indicators panel follows the same lazy create, cache and show sequence as
                // the default users panel above.
                case BelvenexDetailProperties.Indicator:
                    if (this.m_IndicatorsPanel == null)
                    {
                        this.m_IndicatorsPanel = new IndicatorsUC();
                        this.m_IndicatorsPanel.HideInheritanceLinks();
                        this.m_IndicatorsPanel.OperationManager = m_OperationManager;
                    }
                    m_OperationManager.ShowPropertyPanel(m_IndicatorsPanel);                    
                    break;
                case BelvenexDetailProperties.SNMP:
                    if (this.m_SNMPPanel == null)
                    {
                        this.m_SNMPPanel = new SNMPUC();
                        this.m_SNMPPanel.HideInheritanceLinks();
                        this.m_SNMPPanel.OperationManager = m_OperationManager;
                    }
                    m_OperationManager.ShowPropertyPanel(m_SNMPPanel);
                    break;
                case BelvenexDetailProperties.Proxy:
                    if (this.m_ProxyPanel == null)
                    {
                        this.m_ProxyPanel = new ProxyUC();
                        this.m_ProxyPanel.HideInheritanceLinks();
                        this.m_ProxyPanel.OperationManager = m_OperationManager;
                    }
                    m_OperationManager.ShowPropertyPanel(m_ProxyPanel);                    
                    break;
                // This case does not check the Staging license itself. The check lives only in
                // BindData, which decides whether the entry is listed at all.
                case BelvenexDetailProperties.Staging:
                    if (this.m_StagingPanel == null)
                    {
                        this.m_StagingPanel = new StagingUC();
                        this.m_StagingPanel.HideInheritanceLinks();
                        this.m_StagingPanel.OperationManager = m_OperationManager;
                    }
                    m_OperationManager.ShowPropertyPanel(m_StagingPanel);                    
                    break;
                case BelvenexDetailProperties.TaskIsolation:
                    if (this.m_TaskIsolationPanel == null)
                    {
                        this.m_TaskIsolationPanel = new TaskIsolationUC();
                        this.m_TaskIsolationPanel.HideInheritanceLinks();
                        this.m_TaskIsolationPanel.OperationManager = m_OperationManager;
                    }
                    m_OperationManager.ShowPropertyPanel(m_TaskIsolationPanel);                    
                    break;
                case BelvenexDetailProperties.LoadManagement:
                    if (this.m_LoadManagementPanel == null)
                    {
                        this.m_LoadManagementPanel = new LoadManagementUC();
                        this.m_LoadManagementPanel.HideInheritanceLinks();
                        this.m_LoadManagementPanel.OperationManager = m_OperationManager;
                    }
                    m_OperationManager.ShowPropertyPanel(m_LoadManagementPanel);                    
                    break;
                // The Miscellaneous category is edited by SystemUC and cached in m_SystemPanel.
                // The enum value and the panel type have different names.
                case BelvenexDetailProperties.Miscellaneous:
                    if (this.m_SystemPanel == null)
                    {
                        this.m_SystemPanel = new SystemUC();
                        this.m_SystemPanel.HideInheritanceLinks();
                        this.m_SystemPanel.OperationManager = m_OperationManager;
                    }
                    m_OperationManager.ShowPropertyPanel(m_SystemPanel);                    
                    break;
                case BelvenexDetailProperties.Notification:
                    if (this.m_NotificationsPanel == null)
                    {
                        this.m_NotificationsPanel = new NotificationsUC();
                        this.m_NotificationsPanel.HideInheritanceLinks();
                        this.m_NotificationsPanel.OperationManager = m_OperationManager;
                    }
                    m_OperationManager.ShowPropertyPanel(m_NotificationsPanel);                    
                    break;
                case BelvenexDetailProperties.ProcessAgentExclusions:
                {
                    if (this.m_ExclusionsPanel == null)
                    {
                        this.m_ExclusionsPanel = new BelveNex.SMC.GUI.DefaultUCs.ExculsionsUC { OperationManager = m_OperationManager };
                    }
                    this.m_ExclusionsPanel.SourceType = ConstructType.Agent;
                    m_OperationManager.ShowPropertyPanel(m_ExclusionsPanel);
                }
                break;
                // The default agent panel is the first of the workflow group panels. Like the
                // others, it is cached in its own field.
                case BelvenexDetailProperties.DefaultAgent:
                    if (this.m_DefaultAgentPanel == null)
                    {
                        this.m_DefaultAgentPanel = new DefaultAgentUC();
                        this.m_DefaultAgentPanel.HideInheritanceLinks();
                        this.m_DefaultAgentPanel.OperationManager = m_OperationManager;
                    }
                    m_OperationManager.ShowPropertyPanel(m_DefaultAgentPanel);
                    break;
                case BelvenexDetailProperties.OnWorkflowError:
                    if (this.m_WorkFlowErrorNotificationPanel == null)
                    {
                        this.m_WorkFlowErrorNotificationPanel = new WorkFlowUCs.ErrorNotificationUC();
                        this.m_WorkFlowErrorNotificationPanel.HideInheritanceLinks();
                        this.m_WorkFlowErrorNotificationPanel.OperationManager = m_OperationManager;
                    }
                    m_OperationManager.ShowPropertyPanel(m_WorkFlowErrorNotificationPanel);
                    break;
                case BelvenexDetailProperties.WorkflowPriorities:
                    if (this.m_WorkflowPriorityPanel == null)
                    {
                        this.m_WorkflowPriorityPanel = new WorkFlowUCs.PriorityUC();
                        this.m_WorkflowPriorityPanel.HideInheritanceLinks();
                        this.m_WorkflowPriorityPanel.OperationManager = m_OperationManager;
                    }
                    m_OperationManager.ShowPropertyPanel(m_WorkflowPriorityPanel);
                    break;
                // Workflow exclusions reuse the shared exclusions panel with SourceType Workflow.
                case BelvenexDetailProperties.WorkflowExclusions:
                {
                    if (this.m_ExclusionsPanel == null)
                    {
                        this.m_ExclusionsPanel = new BelveNex.SMC.GUI.DefaultUCs.ExculsionsUC { OperationManager = m_OperationManager };
                    }
                    this.m_ExclusionsPanel.SourceType = ConstructType.Workflow;
                    m_OperationManager.ShowPropertyPanel(m_ExclusionsPanel);
                }
					break;
                // The workflow timeout panel is a WorkFlowUCs.TimeoutUC. It is a separate instance
                // from the workflow item timeout panel handled near the end.
                case BelvenexDetailProperties.WorkflowTimeout:
                    if (this.m_WorkflowTimeoutPanel == null)
                    {
                        this.m_WorkflowTimeoutPanel = new WorkFlowUCs.TimeoutUC();
                        this.m_WorkflowTimeoutPanel.HideInheritanceLinks();
                        this.m_WorkflowTimeoutPanel.OperationManager = m_OperationManager;
                    }
                    m_OperationManager.ShowPropertyPanel(this.m_WorkflowTimeoutPanel);
                    break;
                case BelvenexDetailProperties.Execution:
                    if (this.m_ExecutionPanel == null)
                    {
                        this.m_ExecutionPanel = new ExecutionUC();
                        this.m_ExecutionPanel.HideInheritanceLinks();
                        this.m_ExecutionPanel.OperationManager = m_OperationManager;
                    }
                    m_OperationManager.ShowPropertyPanel(m_ExecutionPanel);
                    break;
                case BelvenexDetailProperties.Isolation:
                    if (this.m_IsolationPanel == null)
                    {
                        this.m_IsolationPanel = new IsolationUC();
                        this.m_IsolationPanel.HideInheritanceLinks();
                        this.m_IsolationPanel.OperationManager = m_OperationManager;
                    }
                    m_OperationManager.ShowPropertyPanel(m_IsolationPanel);
                    break;
                // The logon panel is the first of the task group panels. It follows the same
                // create-once pattern.
                case BelvenexDetailProperties.Logon:
                    if (this.m_LogonPanel == null)
                    {
                        this.m_LogonPanel = new LogonUC();
                        this.m_LogonPanel.HideInheritanceLinks();
                        this.m_LogonPanel.OperationManager = m_OperationManager;
                    }
                    m_OperationManager.ShowPropertyPanel(m_LogonPanel);
                    break;
                case BelvenexDetailProperties.OnTaskError:
                    if (this.m_TaskErrorNotificationPanel == null)
                    {
                        this.m_TaskErrorNotificationPanel = new BelveNex.SMC.GUI.TaskUCs.ErrorNotificationUC();
                        this.m_TaskErrorNotificationPanel.HideInheritanceLinks();
                        this.m_TaskErrorNotificationPanel.OperationManager = m_OperationManager;
                    }
                    m_OperationManager.ShowPropertyPanel(m_TaskErrorNotificationPanel);
                    break;
                // This is the task priorities panel, a TaskUCs.PriorityUC. It is distinct from the
                // workflow priorities panel, although both entries use the "Priority" key.
                case BelvenexDetailProperties.TaskPriorities:
                    if (this.m_TaskPriorityPanel == null)
                    {
                        this.m_TaskPriorityPanel = new TaskUCs.PriorityUC();
                        this.m_TaskPriorityPanel.HideInheritanceLinks();
                        this.m_TaskPriorityPanel.OperationManager = m_OperationManager;
                    }
                    m_OperationManager.ShowPropertyPanel(m_TaskPriorityPanel);
                    break;
                // Task exclusions reuse the shared exclusions panel with SourceType Task.
                case BelvenexDetailProperties.TaskExclusions:
                {
                    if (this.m_ExclusionsPanel == null)
                    {
                        this.m_ExclusionsPanel = new BelveNex.SMC.GUI.DefaultUCs.ExculsionsUC { OperationManager = m_OperationManager };
                    }
                    this.m_ExclusionsPanel.SourceType = ConstructType.Task;
                    m_OperationManager.ShowPropertyPanel(m_ExclusionsPanel);
                }
					break;
                case BelvenexDetailProperties.Distribution:
                    if (this.m_AgentgroupDistributionPanel == null)
                    {
                        this.m_AgentgroupDistributionPanel = new DistributionUC();
                        this.m_AgentgroupDistributionPanel.HideInheritanceLinks();
                        this.m_AgentgroupDistributionPanel.OperationManager = m_OperationManager;
                    }
                    m_OperationManager.ShowPropertyPanel(m_AgentgroupDistributionPanel);
                    break;
                // The ErrorCause value is handled by ErrorCauseUC, cached in m_ErrorsPanel.
                case BelvenexDetailProperties.ErrorCause:
                    if (this.m_ErrorsPanel == null)
                    {
                        this.m_ErrorsPanel = new ErrorCauseUC();
                        this.m_ErrorsPanel.HideInheritanceLinks();
                        this.m_ErrorsPanel.OperationManager = m_OperationManager;
                    }
                    m_OperationManager.ShowPropertyPanel(m_ErrorsPanel);
                    break;
                case BelvenexDetailProperties.OnWorkflowItemError:
                    if (this.m_WorkFlowItemErrorNotificationPanel == null)
                    {
                        this.m_WorkFlowItemErrorNotificationPanel = new BelveNex.SMC.GUI.WorkFlowItemUCs.ErrorNotificationUC();
                        this.m_WorkFlowItemErrorNotificationPanel.HideInheritanceLinks();
                        this.m_WorkFlowItemErrorNotificationPanel.OperationManager = m_OperationManager;
                    }
                    m_OperationManager.ShowPropertyPanel(m_WorkFlowItemErrorNotificationPanel);
                    break;
                // The workflow item timeout panel is a WorkFlowItemUCs.TimeoutUC. It is kept in
                // its own field, apart from the workflow timeout panel.
                case BelvenexDetailProperties.WorkflowItemTimeout:
                    if (this.m_WorkflowItemTimeoutPanel == null)
                    {
                        this.m_WorkflowItemTimeoutPanel = new WorkFlowItemUCs.TimeoutUC();
                        this.m_WorkflowItemTimeoutPanel.HideInheritanceLinks();
                        this.m_WorkflowItemTimeoutPanel.OperationManager = m_OperationManager;
                    }
                    m_OperationManager.ShowPropertyPanel(m_WorkflowItemTimeoutPanel);
                    break;
                // Process exclusions reuse the shared exclusions panel with SourceType Process.
                case BelvenexDetailProperties.ProcessExclusions:
                {
                    if (this.m_ExclusionsPanel == null)
                    {
                        this.m_ExclusionsPanel = new BelveNex.SMC.GUI.DefaultUCs.ExculsionsUC { OperationManager = m_OperationManager };
                    }
                    this.m_ExclusionsPanel.SourceType = ConstructType.Process;
                    m_OperationManager.ShowPropertyPanel(m_ExclusionsPanel);
                }
					break;
                // TriggerExclusions, listed in BindData as the condition exclusions entry, shows
                // the shared exclusions panel with SourceType Condition.
                case BelvenexDetailProperties.TriggerExclusions:
                {
                    if (this.m_ExclusionsPanel == null)
                    {
                        this.m_ExclusionsPanel = new BelveNex.SMC.GUI.DefaultUCs.ExculsionsUC { OperationManager = m_OperationManager };
                    }
                    this.m_ExclusionsPanel.SourceType = ConstructType.Condition;
                    m_OperationManager.ShowPropertyPanel(m_ExclusionsPanel);
                }
					break;
            }
        }
    }
}
