/*
 * Builds a grouped list of property entries for the workflow selected in the operation manager,
 * and opens the matching detail panel when the user picks an entry. BindData fetches three
 * property constructs (workflow, task and workflow item) through the operation manager. It adds
 * one PropertyGUIConstruct per entry, marks entries whose settings are not specified as inherited,
 * and binds the list through a grouping CollectionViewSource. A double click on a single entry, or
 * any caller of ShowDetailProperty, leads to a View permission check. If that passes, a panel is
 * created on first use, cached in a field and handed to the operation manager to display. The
 * operation manager and the ID fields hold the state that links these steps.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BelveNex.SMC.GUI.RepositoryUCs;
using BelveNex.SMC.GUI.TaskUCs;
using BelveNex.SMC.GUI.WorkFlowItemUCs;
using BelveNex.SMC.GUI.WorkFlowUCs;
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC.GUI;

namespace BelveNex.SMC.GUI
{
	/// <summary>
	/// Interaction logic for WorkflowPropertiesUC.xaml
	/// </summary>
	public partial class WorkflowPropertiesUC : PropertyListUCBase
	{
		#region Fields

		/// <summary>
		/// Detail panels, each created the first time ShowDetailProperty asks for it and then kept
		/// for the life of this control, so a panel's state carries over from one opening to the
		/// next.
		/// </summary>
		protected NotesUC m_NotesPanel;
		protected SecurityUC m_SecurityPanel;
		/// <summary>
		/// One exclusions panel serves four entries (workflow, task, process and condition
		/// exclusions), and ShowDetailProperty switches its SourceType on every opening.
		/// </summary>
		protected ExculsionsUC m_ExculsionsPanel;
		protected WorkFlowUCs.DetailsUC m_DetailsPanel;
		protected VersionsUC	m_VersionsPanel;
		protected DefaultAgentUC	m_DefaultAgentPanel;
		/// <summary>
		/// Fully qualified because PriorityUC, ErrorNotificationUC and TimeoutUC each exist in more
		/// than one imported namespace; the namespace picks the workflow, task or workflow item
		/// variant.
		/// </summary>
		protected BelveNex.SMC.GUI.WorkFlowUCs.PriorityUC	m_WorkflowPriorityPanel;
		protected BelveNex.SMC.GUI.WorkFlowUCs.ErrorNotificationUC	m_WorkFlowErrorNotificationPanel;
		protected BelveNex.SMC.GUI.WorkFlowUCs.TimeoutUC	m_WorkflowTimeoutPanel;
		protected BelveNex.SMC.GUI.TaskUCs.ErrorNotificationUC	m_TaskErrorNotificationPanel;
		protected LogonUC	m_LogonPanel;
		protected BelveNex.SMC.GUI.TaskUCs.PriorityUC	m_TaskPriorityPanel;
		protected ExecutionUC	m_ExecutionPanel;
		/// <summary>
		/// Opened only by the Isolation case of ShowDetailProperty; BindData adds no entry with
		/// that value, so it is reached only when a caller passes it directly.
		/// </summary>
		protected IsolationUC	m_IsolationPanel;
		protected DistributionUC	m_AgentgroupSubsetsPanel;
		protected BelveNex.SMC.GUI.WorkFlowItemUCs.ErrorNotificationUC	m_WorkFlowItemErrorNotificationPanel;
		protected ErrorCauseUC	m_ErrorsPanel;
		protected BelveNex.SMC.GUI.WorkFlowItemUCs.TimeoutUC	m_WorkflowItemTimeoutPanel;

		#endregion

		public WorkflowPropertiesUC()
		{
			// Loads the XAML content, including listProperties, which BindData and
			// HandleDoubleClick rely on, so it must run before either is called.
			this.InitializeComponent();
		}

		/// <summary>
		/// Works only while the current construct still exists; otherwise it asks to navigate back.
		/// Each of the three fetches leaves its result in m_OperationManager.CurrentConstruct,
		/// which is read and cast straight after the call. The three clear-fetch-read steps must
		/// therefore keep this order with nothing in between that changes CurrentConstruct.
		/// </summary>
		public override void BindData()
		{
            if (m_OperationManager.DoesObjectExist( m_OperationManager.CurrentConstructInfo ))
            {
                // Workflow properties
                m_WorkflowID = ((ObjectConstruct)( m_OperationManager.CurrentConstructInfo )).ID;
                // Captured once here because it feeds the edit entry title and most of the
                // tooltips below.
                string workflowName = ((ObjectConstruct)( m_OperationManager.CurrentConstructInfo )).Name;
                // Clearing CurrentConstruct first means the cast below sees either this fetch's
                // result or null, never a construct left from an earlier call; on null, the first
                // Specified check further down throws a NullReferenceException.
                m_OperationManager.CurrentConstruct = null;
                // Workflow-level settings; this overload takes no workflow item ID, and the final
                // null fills its last parameter.
                m_OperationManager.FetchConstructProperties(
                   ConstructType.WorkflowProperties,
                   m_ServerID,
                   m_WorkflowID,
                   m_AgentID,
                   m_TaskID,
                   null );
                // Its Specified flags decide which of the workflow-group entries are shown as
                // inherited.
                WorkflowPropertiesConstruct workflowProperties = ( WorkflowPropertiesConstruct )m_OperationManager.CurrentConstruct;

                // Task properties
                m_TaskID = ((ObjectConstruct)( m_OperationManager.CurrentConstructInfo )).ID;
                // Cleared again so the task cast cannot pick up the workflow construct fetched
                // above.
                m_OperationManager.CurrentConstruct = null;
                // Task defaults for this workflow, requested with the IDs as they stand after the
                // assignment above.
                m_OperationManager.FetchConstructProperties(
                    ConstructType.TaskProperties,
                    m_ServerID,
                    m_WorkflowID,
                    m_AgentID,
                    m_TaskID,
                    null );
                // Supplies the Specified flags for the default task entries: logon, priority,
                // execution and task error notification.
                TaskPropertiesConstruct taskProperties = ( TaskPropertiesConstruct )m_OperationManager.CurrentConstruct;

                // Workflow item properties
                m_WorkflowItemID = ((ObjectConstruct)( m_OperationManager.CurrentConstructInfo )).ID;
                // Cleared again for the same reason, before the third fetch.
                m_OperationManager.CurrentConstruct = null;
                // Unlike the two fetches above, this overload also takes m_WorkflowItemID, set
                // just before it.
                m_OperationManager.FetchConstructProperties(
                   ConstructType.WorkflowItemProperties,
                   m_ServerID,
                   m_WorkflowID,
                   m_AgentID,
                   m_TaskID,
                   m_WorkflowItemID,
                   null );
                // Supplies the Specified flags for the default workflow item entries: error
                // causes, item error notification, distribution and item timeout.
                WorkflowItemPropertiesConstruct workflowItemProperties = ( WorkflowItemPropertiesConstruct )m_OperationManager.CurrentConstruct;

                // Entries appear in the order they are added; without sorting, the grouped view
                // keeps that order within each group, and groups appear in the order their first
                // entry was added.
                System.Collections.ObjectModel.ObservableCollection<PropertyGUIConstruct> propertyItems = new System.Collections.ObjectModel.ObservableCollection<PropertyGUIConstruct>();
                string tooltipText = string.Empty;
                string resourceKey = string.Empty;
                // Passed only to the seven-argument constructor used for inherited entries,
                // together with R.CommonInherited.
                string iconKey = "DoubleChevy";
                string groupName = string.Empty;

                //Operations
                tooltipText = string.Format(R.WorkflowPropertiesTooltipsTextFormatEditItem,  workflowName);
                resourceKey = "EditWorkflow";
				// The edit entry is always present, and choosing it raises an edit request instead
				// of opening a panel.
				propertyItems.Add(new PropertyGUIConstruct(String.Format(R.CommonEditItemStringFormat, workflowName), R.PropertiesGroupingOperations, resourceKey, tooltipText, BelvenexDetailProperties.LaunchEdit));

                //General properties
                groupName = R.PropertiesGroupingGeneralProperties;

                //Details
                tooltipText = string.Format(R.CommonPropertiesTooltipsTextFormatDetails,  workflowName);
                resourceKey = "Details";
				propertyItems.Add(new PropertyGUIConstruct(R.PropertiesDetailsTitle, groupName, resourceKey, tooltipText, BelvenexDetailProperties.Details));

                //Notes
                tooltipText = string.Format(R.CommonPropertiesTooltipsTextFormatNotes,  workflowName);
                resourceKey = "Notes";
				propertyItems.Add(new PropertyGUIConstruct(R.PropertiesNotesTitle, groupName, resourceKey, tooltipText, BelvenexDetailProperties.Notes));


                // Versions
                tooltipText = string.Format(R.CommonPropertiesTooltipsTextFormatVersions,  workflowName);
                resourceKey = "WorkflowPreviousVersions";
                // The Versions and Security entries are added only when the operation manager
                // enables the matching licensed feature; when it is off they are left out of the
                // list.
                if (m_OperationManager.EnableFeature(LicensedFeature.Version))
					propertyItems.Add(new PropertyGUIConstruct(R.PropertiesVersionsTitle, groupName, resourceKey, tooltipText, BelvenexDetailProperties.Versions));

                // Security
                tooltipText = string.Format(R.CommonPropertiesTooltipsTextFormatSecurity,  workflowName);
                resourceKey = "Security";
                if (m_OperationManager.EnableFeature(LicensedFeature.Security))
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesSecurityTitle, groupName, resourceKey, tooltipText, BelvenexDetailProperties.Security));

                //Workflow properties
                groupName = R.PropertiesGroupingWorkflowProperties;
                tooltipText = string.Format(R.WorkflowPropertiesTooltipsTextFormatDefaultAgent,  workflowName);
                resourceKey = "DefaultAgent";
                // This pattern repeats for every entry with a Specified flag. A set flag gives the
                // five-argument entry, and an unset flag gives the seven-argument one with
                // R.CommonInherited and iconKey. Both carry the same detail property, so a double
                // click opens the same panel either way.
                if (workflowProperties.DefaultAgentPropertiesSpecified)
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesDefaultAgentTitle, groupName, resourceKey, tooltipText, BelvenexDetailProperties.DefaultAgent));
                else
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesDefaultAgentTitle, R.CommonInherited, groupName, resourceKey, iconKey, tooltipText, BelvenexDetailProperties.DefaultAgent));

                // Workflow priority panel
                tooltipText = string.Format(R.WorkflowPropertiesTooltipsTextFormatWorkflowPriority,  workflowName);
                // Workflow priority and default task priority share the resource key "Priority".
                // They are told apart by title and by BelvenexDetailProperties value.
                resourceKey = "Priority";
                if (workflowProperties.PriorityPropertiesSpecified)
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesWorkflowPrioritiesTitle, groupName, resourceKey, tooltipText, BelvenexDetailProperties.WorkflowPriorities));
                else
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesWorkflowPrioritiesTitle, R.CommonInherited, groupName, resourceKey, iconKey, tooltipText, BelvenexDetailProperties.WorkflowPriorities));

                 //Error notifications panel
                tooltipText = string.Format(R.WorkflowPropertiesTooltipsTextFormatOnWorkflowError,  workflowName);
                resourceKey = "WorkflowError";
                if (workflowProperties.ErrorNotificationPropertiesSpecified)
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesOnWorkflowErrorTitle, groupName, resourceKey, tooltipText, BelvenexDetailProperties.OnWorkflowError));
                else
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesOnWorkflowErrorTitle, R.CommonInherited, groupName, resourceKey, iconKey, tooltipText, BelvenexDetailProperties.OnWorkflowError));

                // Timeout panel
                tooltipText = string.Format(R.WorkflowPropertiesTooltipsTextFormatWorkflowTimeout,  workflowName);
                resourceKey = "WorkflowTimeout";
                if (workflowProperties.TimeoutPropertiesSpecified)
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesWorkflowTimeoutTitle, groupName, resourceKey, tooltipText, BelvenexDetailProperties.WorkflowTimeout));
                else
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesWorkflowTimeoutTitle, R.CommonInherited, groupName, resourceKey, iconKey, tooltipText, BelvenexDetailProperties.WorkflowTimeout));

                // Exclusions
                tooltipText = string.Format(R.CommonPropertiesTooltipsTextFormatExclusions,  workflowName);
                resourceKey = "WorkflowExclusions";
                // Exclusion entries have no Specified flag and are always added without the
                // inherited marker.
                propertyItems.Add(new PropertyGUIConstruct(R.PropertiesWorkflowExclusionTitle, groupName, resourceKey, tooltipText, BelvenexDetailProperties.WorkflowExclusions));

                //Default condition properties
                groupName = R.PropertiesGroupingDefaultConditionProperties;

                // Exclusions
                tooltipText = string.Format(R.CommonPropertiesTooltipsTextFormatExclusionConditions,  workflowName);
                resourceKey = "ConditionExclusions";
                // Condition exclusions carry TriggerExclusions, which ShowDetailProperty maps to
                // the shared exclusions panel with SourceType set to Trigger.
                propertyItems.Add(new PropertyGUIConstruct(R.PropertiesConditionExclusionTitle, groupName, resourceKey, tooltipText, BelvenexDetailProperties.TriggerExclusions));

                //Default task properties
                groupName = R.PropertiesGroupingDefaultTaskProperties;

                // Logon
                tooltipText = R.WorkflowPropertiesTooltipsTextFormatLogon;          
                resourceKey = "Logon";
                // Tooltips in this group are used as they are rather than formatted with
                // workflowName, except the one for task exclusions.
                if (taskProperties.LogonPropertiesSpecified)
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesLogonTitle, groupName, resourceKey, tooltipText, BelvenexDetailProperties.Logon));
                else
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesLogonTitle, R.CommonInherited, groupName, resourceKey, iconKey, tooltipText, BelvenexDetailProperties.Logon));

                // Priority
                tooltipText = R.WorkflowPropertiesTooltipsTextFormatPriority;
                // Same key as the workflow priority entry; BelvenexDetailProperties.TaskPriorities
                // sends it to the task PriorityUC rather than the workflow one.
                resourceKey = "Priority";
                if (taskProperties.PriorityPropertiesSpecified)
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesPrioritiesTitle, groupName, resourceKey, tooltipText, BelvenexDetailProperties.TaskPriorities));
                else
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesPrioritiesTitle, R.CommonInherited, groupName, resourceKey, iconKey, tooltipText, BelvenexDetailProperties.TaskPriorities));

                // Execution
                tooltipText = R.WorkflowPropertiesTooltipsTextFormatExecution;
                resourceKey = "Execution";
                if (taskProperties.ExecutionPropertiesSpecified)
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesExecutionTitle, groupName, resourceKey, tooltipText, BelvenexDetailProperties.Execution));
                else
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesExecutionTitle, R.CommonInherited, groupName, resourceKey, iconKey, tooltipText, BelvenexDetailProperties.Execution));


                // Exclusions
                tooltipText = string.Format(R.CommonPropertiesTooltipsTextFormatExclusionTasks,  workflowName);
                resourceKey = "TaskExclusions";
                propertyItems.Add(new PropertyGUIConstruct(R.PropertiesTaskExclusionTitle, groupName, resourceKey, tooltipText, BelvenexDetailProperties.TaskExclusions));

                // Error notifications panel
                tooltipText = R.WorkflowPropertiesTooltipsTextFormatOnTaskError;
                resourceKey = "OnError";
                if (taskProperties.ErrorNotificationPropertiesSpecified)
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesOnTaskErrorTitle, groupName, resourceKey, tooltipText, BelvenexDetailProperties.OnTaskError));
                else
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesOnTaskErrorTitle, R.CommonInherited, groupName, resourceKey, iconKey, tooltipText, BelvenexDetailProperties.OnTaskError));


                // The whole default process group exists only when the Process feature is enabled;
                // with no entries, the grouped view shows no header for it.
                if (m_OperationManager.EnableFeature(LicensedFeature.Process))
                {
                    //Default process properties
                    groupName = R.PropertiesGroupingDefaultProcessProperties;

                    // Exclusions
                    tooltipText = string.Format(R.CommonPropertiesTooltipsTextFormatExclusionProcesses,  workflowName);
                    resourceKey = "ProcessExclusions";
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesProcessExclusionTitle, groupName, resourceKey, tooltipText, BelvenexDetailProperties.ProcessExclusions));
                }

                //Default work flow item properties
                groupName = R.PropertiesGroupingDefaultWorkflowItemProperties;

                // Error cause panel
                tooltipText = R.WorkflowPropertiesTooltipsTextFormatErrorCauses;
                resourceKey = "ErrorCauses";
                // From here on, every entry belongs to the default workflow item group, and all
                // four follow the specified/inherited pattern using flags from the third fetch.
                if (workflowItemProperties.ErrorCausesPropertiesSpecified)
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesErrorCausesTitle, groupName, resourceKey, tooltipText, BelvenexDetailProperties.ErrorCause));
                else
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesErrorCausesTitle, R.CommonInherited, groupName, resourceKey, iconKey, tooltipText, BelvenexDetailProperties.ErrorCause));

                // Error notifications panel
                tooltipText = R.WorkflowPropertiesTooltipsTextFormatOnItemError;
                resourceKey = "ItemOnError";
                if (workflowItemProperties.OnErrorPropertiesSpecified)
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesOnErrorTitle, groupName, resourceKey, tooltipText, BelvenexDetailProperties.OnWorkflowItemError));
                else
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesOnErrorTitle, R.CommonInherited, groupName, resourceKey, iconKey, tooltipText, BelvenexDetailProperties.OnWorkflowItemError));

                // Agent group distributions panel
                tooltipText = string.Format(R.WorkflowPropertiesTooltipsTextFormatAgentGroupDistribution,  workflowName);
                resourceKey = "AgentDistro";
                if (workflowItemProperties.DistributionPropertiesSpecified)
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesAgentGroupDistributionTitle, groupName, resourceKey, tooltipText, BelvenexDetailProperties.Distribution));
                else
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesAgentGroupDistributionTitle, R.CommonInherited, groupName, resourceKey, iconKey, tooltipText, BelvenexDetailProperties.Distribution));


                //  Timeout panel
                tooltipText = string.Format( R.WorkflowPropertiesTooltipsTextFormatTimeout,  workflowName);
                resourceKey = "ItemTimeout";
                if (workflowItemProperties.TimeoutPropertiesSpecified)
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesTimeoutTitle, groupName, resourceKey, tooltipText, BelvenexDetailProperties.WorkflowItemTimeout));
                else
                    propertyItems.Add(new PropertyGUIConstruct(R.PropertiesTimeoutTitle, R.CommonInherited, groupName, resourceKey, iconKey, tooltipText, BelvenexDetailProperties.WorkflowItemTimeout));


                // The view wraps this freshly built collection, so each BindData call starts from
                // a new list rather than adding to the old one.
                System.Windows.Data.CollectionViewSource source = new System.Windows.Data.CollectionViewSource() { Source = propertyItems };
                // Groups entries by the value of their Group property, so entries built with the
                // same group name share one header.
                source.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("Group"));
                // Binding to the CollectionViewSource itself lets WPF use its grouped view as the
                // ItemsSource.
                System.Windows.Data.Binding myBinding = new System.Windows.Data.Binding() { Source = source };
                // Replaces any earlier ItemsSource binding on the list, so calling BindData again
                // rebuilds what is shown.
                System.Windows.Data.BindingOperations.SetBinding( this.listProperties, ItemsControl.ItemsSourceProperty, myBinding );
            }
            else
            {
                // The current construct no longer exists, so nothing is fetched and the host is
                // asked to go back.
                this.RaiseBackNavigationRequested();
            }
        }

        protected override void HandleDoubleClick()
        {
			// Acts only when exactly one entry is selected; no selection or several selected
			// entries are ignored.
			if ( listProperties.SelectedItems.Count == 1 )
			{
                // The cast relies on the list holding only PropertyGUIConstruct items, as BindData
                // builds it.
                PropertyGUIConstruct item = (PropertyGUIConstruct)listProperties.SelectedItems[0];
				this.ShowDetailProperty( item.BelvenexDetailProperty );
			}
		}


		#region Methods

		#region Show panel

		/// <summary>
		/// The View permission on the current construct's ID is checked before anything else;
		/// without it, a restricted-access message is shown and no panel opens. Otherwise the value
		/// selects either an edit request or a cached panel passed to ShowPropertyPanel, and values
		/// whose case has no body do nothing.
		/// </summary>
		public override void ShowDetailProperty( BelvenexDetailProperties detailProperty )
		{
            if (m_OperationManager.ValidateItemOperation(((ObjectConstruct)(m_OperationManager.CurrentConstructInfo)).ID, ItemPermissionType.View))
            {
                switch (detailProperty)
                {
                    case BelvenexDetailProperties.LaunchEdit:
                        // Editing is handed to the host through this request rather than shown as
                        // a property panel.
                        this.RaiseConstructEditRequested();
                        break;
                    case BelvenexDetailProperties.Details:
                        // Each panel is built once, with the operation manager current at that
                        // moment; later calls reuse that instance and do not reassign it.
                        if (m_DetailsPanel == null)
							m_DetailsPanel = new WorkFlowUCs.DetailsUC( ) { OperationManager = m_OperationManager };
                        m_OperationManager.ShowPropertyPanel(m_DetailsPanel);
                        break;
                    case BelvenexDetailProperties.Notes:
                        if (m_NotesPanel == null)
							m_NotesPanel = new NotesUC() { OperationManager = m_OperationManager };
                        m_OperationManager.ShowPropertyPanel(m_NotesPanel);
                        break;
                    case BelvenexDetailProperties.Versions:
                        if (m_VersionsPanel == null)
                        {
                            m_VersionsPanel = new VersionsUC() { OperationManager = m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_VersionsPanel);
                        break;
                    case BelvenexDetailProperties.Security:
                        if (m_SecurityPanel == null)
							m_SecurityPanel = new SecurityUC() { OperationManager = m_OperationManager };
                        m_OperationManager.ShowPropertyPanel(m_SecurityPanel);
                        break;
                    case BelvenexDetailProperties.DefaultAgent:
                        if (m_DefaultAgentPanel == null)
							m_DefaultAgentPanel = new DefaultAgentUC( ) { OperationManager = m_OperationManager };
                        m_OperationManager.ShowPropertyPanel(m_DefaultAgentPanel);
                        break;
                    case BelvenexDetailProperties.WorkflowPriorities:
                        if (m_WorkflowPriorityPanel == null)
							m_WorkflowPriorityPanel = new BelveNex.SMC.GUI.WorkFlowUCs.PriorityUC( ) { OperationManager = m_OperationManager };
                        m_OperationManager.ShowPropertyPanel(m_WorkflowPriorityPanel);
                        break;
                    case BelvenexDetailProperties.OnWorkflowError:
                        if (m_WorkFlowErrorNotificationPanel == null)
                        {
                            m_WorkFlowErrorNotificationPanel = new BelveNex.SMC.GUI.WorkFlowUCs.ErrorNotificationUC() { OperationManager = m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_WorkFlowErrorNotificationPanel);
                        break;
                    case BelvenexDetailProperties.WorkflowTimeout:
                        if (m_WorkflowTimeoutPanel == null)
                        {
                            m_WorkflowTimeoutPanel = new BelveNex.SMC.GUI.WorkFlowUCs.TimeoutUC() { OperationManager = m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_WorkflowTimeoutPanel);
                        break;
                    case BelvenexDetailProperties.WorkflowExclusions:
                        if (m_ExculsionsPanel == null)
                        {
                            // WorkflowID is given only when the panel is first created; later
                            // openings change only SourceType.
                            m_ExculsionsPanel = new ExculsionsUC() { OperationManager = m_OperationManager, WorkflowID = m_WorkflowID };
                        }
                        // SourceType must be set on every opening because the same instance also
                        // serves task, process and condition exclusions; without it, the panel
                        // would keep the kind it had on its last use.
                        m_ExculsionsPanel.SourceType = ConstructType.Workflow;
                        m_OperationManager.ShowPropertyPanel(m_ExculsionsPanel);
                        break;
                    case BelvenexDetailProperties.Logon:
                        if (m_LogonPanel == null)
                        {
                            m_LogonPanel = new LogonUC() { OperationManager = m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_LogonPanel);
                        break;
                    case BelvenexDetailProperties.TaskPriorities:
                        if (m_TaskPriorityPanel == null)
						{
							m_TaskPriorityPanel = new BelveNex.SMC.GUI.TaskUCs.PriorityUC() { OperationManager = m_OperationManager };
						}
                        m_OperationManager.ShowPropertyPanel(m_TaskPriorityPanel);
                        break;
					case BelvenexDetailProperties.Execution:
                        if (m_ExecutionPanel == null)
						{
							m_ExecutionPanel = new ExecutionUC() { OperationManager = m_OperationManager };
						}
                        m_OperationManager.ShowPropertyPanel(m_ExecutionPanel);
                        break;
					case BelvenexDetailProperties.Isolation:
                        if (m_IsolationPanel == null)
						{
							m_IsolationPanel = new IsolationUC() { OperationManager = m_OperationManager };
						}
                        m_OperationManager.ShowPropertyPanel(m_IsolationPanel);
                        break;
                    case BelvenexDetailProperties.OnTaskError:
                        if (m_TaskErrorNotificationPanel == null)
                        {
                            m_TaskErrorNotificationPanel = new BelveNex.SMC.GUI.TaskUCs.ErrorNotificationUC() { OperationManager = m_OperationManager };
                        }
                        m_OperationManager.ShowPropertyPanel(m_TaskErrorNotificationPanel);
                        break;
                    // Same shared panel as workflow exclusions, switched to the task source type
                    // before it is shown.
                    case BelvenexDetailProperties.TaskExclusions:
                        if (m_ExculsionsPanel == null)
                        {
                            m_ExculsionsPanel = new ExculsionsUC() { OperationManager = m_OperationManager, WorkflowID = m_WorkflowID };
                        }
                        m_ExculsionsPanel.SourceType = ConstructType.Task;
                        m_OperationManager.ShowPropertyPanel(m_ExculsionsPanel);
                        break;
                    // Same shared panel again, switched to the process source type; this entry
                    // exists only when the Process feature is enabled.
                    case BelvenexDetailProperties.ProcessExclusions:
                        if (m_ExculsionsPanel == null)
                        {
                            m_ExculsionsPanel = new ExculsionsUC() { OperationManager = m_OperationManager, WorkflowID = m_WorkflowID };
                        }
                        m_ExculsionsPanel.SourceType = ConstructType.Process;
                        m_OperationManager.ShowPropertyPanel(m_ExculsionsPanel);
                        break;
                    // Same shared panel, switched to the trigger source type for the condition
                    // exclusions entry.
                    case BelvenexDetailProperties.TriggerExclusions:
                        if (m_ExculsionsPanel == null)
                        {
                            m_ExculsionsPanel = new ExculsionsUC() { OperationManager = m_OperationManager, WorkflowID = m_WorkflowID };
                        }
                        m_ExculsionsPanel.SourceType = ConstructType.Trigger;
                        m_OperationManager.ShowPropertyPanel(m_ExculsionsPanel);
                        break;
                    case BelvenexDetailProperties.ErrorCause:
                        // The workflow item panels below also receive m_WorkflowID, and again only
                        // when they are first created.
                        if (m_ErrorsPanel == null)
							m_ErrorsPanel = new ErrorCauseUC() { OperationManager = m_OperationManager, WorkflowID = m_WorkflowID };
                        m_OperationManager.ShowPropertyPanel(m_ErrorsPanel);
                        break;
                    case BelvenexDetailProperties.Distribution:
                        if (m_AgentgroupSubsetsPanel == null)
							m_AgentgroupSubsetsPanel = new DistributionUC() { OperationManager = m_OperationManager, WorkflowID = m_WorkflowID };
                        m_OperationManager.ShowPropertyPanel(m_AgentgroupSubsetsPanel);
                        break;
                    case BelvenexDetailProperties.OnWorkflowItemError:
                        if (m_WorkFlowItemErrorNotificationPanel == null)
							m_WorkFlowItemErrorNotificationPanel = new BelveNex.SMC.GUI.WorkFlowItemUCs.ErrorNotificationUC() { OperationManager = m_OperationManager, WorkflowID = m_WorkflowID };
                        m_OperationManager.ShowPropertyPanel(m_WorkFlowItemErrorNotificationPanel);
                        break;
                    case BelvenexDetailProperties.WorkflowItemTimeout:
                        if (m_WorkflowItemTimeoutPanel == null)
							m_WorkflowItemTimeoutPanel = new BelveNex.SMC.GUI.WorkFlowItemUCs.TimeoutUC() { OperationManager = m_OperationManager, WorkflowID = m_WorkflowID };
                        m_OperationManager.ShowPropertyPanel(m_WorkflowItemTimeoutPanel);
                        break;
                    // These values reach this switch without effect: no panel opens and no message
                    // is shown.
                    case BelvenexDetailProperties.DefaultUser:
                        break;
                    case BelvenexDetailProperties.Indicator:
                        break;
                    case BelvenexDetailProperties.IPBlocking:
                        break;
                    case BelvenexDetailProperties.LoadManagement:
                        break;
                    case BelvenexDetailProperties.LoggingOutput:
                        break;
                    case BelvenexDetailProperties.LogManagement:
                        break;
                    case BelvenexDetailProperties.Miscellaneous:
                        break;
                    case BelvenexDetailProperties.Proxy:
                        break;
                    case BelvenexDetailProperties.SMTP:
                        break;
                    case BelvenexDetailProperties.SNMP:
                        break;
                    case BelvenexDetailProperties.SQLConnections:
                        break;
                    case BelvenexDetailProperties.SSL:
                        break;
                    case BelvenexDetailProperties.Staging:
                        break;
                    case BelvenexDetailProperties.TaskIsolation:
                        break;
                    case BelvenexDetailProperties.VersionCheck:
                        break;
                    case BelvenexDetailProperties.WorkflowItemExclusions:
                        break;
                    case BelvenexDetailProperties.Holidays:
                        break;
                    default:
                        break;
                }
            }
			else
			{
				// Shown only when the View check fails; after it is dismissed, the list and any
				// open panel stay as they were.
				MessageBox.Show(R.CommonRestrictedAccessMessage, R.CommonRestrictedAccessTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}
		#endregion
		#endregion
	}
}
