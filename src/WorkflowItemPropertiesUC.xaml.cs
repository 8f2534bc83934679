/*
 * Lists four per-item workflow properties and opens the settings panel for the one the user
 * double-clicks. BindData takes the item ID from m_OperationManager.CurrentConstructInfo, fetches
 * that item's WorkflowItemPropertiesConstruct, and for each property adds either a plain entry or,
 * when the matching Specified flag is false, an entry built with R.CommonInherited.
 * HandleDoubleClick passes the selected entry's detail value to ShowDetailProperty, which creates,
 * caches and shows the matching panel. WorkflowID must be set before BindData and before a panel
 * is first opened, since both the fetch and each new panel read m_WorkflowID.
 */
namespace BelveNex.SMC.GUI
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    using BelveNex.Constructs.v11;
    using BelveNex.Resources.SMC.GUI;
    using BelveNex.SMC.GUI.WorkFlowItemUCs;
    using BelveNex.Utilities.v11;

    /// <summary>
    /// Interaction logic for WorkflowItemPropertiesUC.xaml
    /// </summary>
    public partial class WorkflowItemPropertiesUC : PropertyListUCBase
    {
        /// <summary>
        /// Gets or sets _AgentGroupSubsetsPanel.
        /// </summary>
        protected DistributionUC m_AgentgroupSubsetsPanel;

        /// <summary>
        /// Gets or sets _WorkflowItemErrorNotificationPanel.
        /// </summary>
        protected ErrorNotificationUC m_WorkFlowItemErrorNotificationPanel;

        /// <summary>
        /// Gets or sets _ErrorsPanel.
        /// </summary>
        protected ErrorCauseUC m_ErrorsPanel;

        /// <summary>
        /// Gets or sets _TimeoutPanel.
        /// </summary>
        protected TimeoutUC m_TimeoutPanel;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowItemPropertiesUC"/> class. 
        /// Basic Constructor
        /// </summary>
        public WorkflowItemPropertiesUC()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Sets the WorkflowID.
        /// </summary>
        public string WorkflowID
        {
            // Write-only; the value lands in m_WorkflowID, which the fetch in BindData and each
            // newly created panel read, so a panel created before a later change keeps the old ID.
            set
            {
                this.m_WorkflowID = value;
            }
        }

        /// <summary>
        /// Binds the Data
        /// </summary>
        public override void BindData()
        {
            // The cast requires CurrentConstructInfo to hold an ObjectConstruct; its ID becomes
            // m_WorkflowItemID and is passed to the fetch below.
            this.m_WorkflowItemID = ((ObjectConstruct)this.m_OperationManager.CurrentConstructInfo).ID;
            
            // Fixed text substituted into the distribution and timeout tooltip formats below.
            string itemTypeDescription = "Workflow Item";
            // Clearing CurrentConstruct first means the cast below reads only what this fetch
            // stores, not a construct left over from an earlier fetch; if the fetch stores
            // nothing, pro is null and the first Specified check throws a NullReferenceException.
            this.m_OperationManager.CurrentConstruct = null;
            // Passes the server, workflow, agent, task and item IDs held by this control plus a
            // final null; the result is read back through CurrentConstruct.
            this.m_OperationManager.FetchConstructProperties(ConstructType.WorkflowItemProperties, this.m_ServerID, this.m_WorkflowID, this.m_AgentID, this.m_TaskID, this.m_WorkflowItemID, null);
            var pro = (WorkflowItemPropertiesConstruct)this.m_OperationManager.CurrentConstruct;
            // Exactly four entries are always added, one per property and in this order, whichever
            // of the Specified flags are set.
            var Properties = new ObservableCollection<PropertyGUIConstruct>();
            // A true flag uses the five-argument constructor; a false one uses the longer one that
            // adds R.CommonInherited and "DoubleChevy". Both carry
            // BelvenexDetailProperties.ErrorCause, so either entry opens the same panel.
            if (pro.ErrorCausesPropertiesSpecified)
                Properties.Add(new PropertyGUIConstruct(
                                   R.PropertiesErrorCausesTitle, 
                                   R.PropertiesGroupingWorkflowItemProperties, 
                                   "ErrorCauses",
                                   R.TaskPropertiesTooltipsTextFormatErrorCauses, 
                                   BelvenexDetailProperties.ErrorCause));
            else
                Properties.Add(new PropertyGUIConstruct(
                                   R.PropertiesErrorCausesTitle, 
                                   R.CommonInherited, 
                                   R.PropertiesGroupingWorkflowItemProperties, 
                                   "ErrorCauses",
                                   "DoubleChevy", 
                                   R.TaskPropertiesTooltipsTextFormatErrorCauses, 
                                   BelvenexDetailProperties.ErrorCause));
            // Same specified-or-inherited choice for on-error handling, mapped to
            // OnWorkflowItemError.
            if (pro.OnErrorPropertiesSpecified)
                Properties.Add(new PropertyGUIConstruct(
                                   R.PropertiesOnErrorTitle, 
                                   R.PropertiesGroupingWorkflowItemProperties, 
                                   "ItemOnError",
                                   R.TaskPropertiesTooltipsTextFormatOnError, 
                                   BelvenexDetailProperties.OnWorkflowItemError));
            else
                Properties.Add(new PropertyGUIConstruct(
                                   R.PropertiesOnErrorTitle,
                                   R.CommonInherited,
                                   R.PropertiesGroupingWorkflowItemProperties,
                                   "ItemOnError",
                                   "DoubleChevy",
                                   R.TaskPropertiesTooltipsTextFormatOnError, 
                                   BelvenexDetailProperties.OnWorkflowItemError));
            // Unlike the two error entries, the distribution tooltip is built with string.Format,
            // placing itemTypeDescription into
            // R.TaskPropertiesTooltipsTextFormatAgentGroupDistribution.
            if (pro.DistributionPropertiesSpecified)
                Properties.Add(new PropertyGUIConstruct(
                                   R.PropertiesAgentGroupDistributionTitle, 
                                   R.PropertiesGroupingWorkflowItemProperties, 
                                   "AgentDistro",
                                   string.Format(R.TaskPropertiesTooltipsTextFormatAgentGroupDistribution, itemTypeDescription),
                                   BelvenexDetailProperties.Distribution));
            else
                Properties.Add(new PropertyGUIConstruct(
                                   R.PropertiesAgentGroupDistributionTitle, 
                                   R.CommonInherited,
                                   R.PropertiesGroupingWorkflowItemProperties, 
                                   "AgentDistro", 
                                   "DoubleChevy",
                                   string.Format(R.TaskPropertiesTooltipsTextFormatAgentGroupDistribution, itemTypeDescription),
                                   BelvenexDetailProperties.Distribution));
            // The timeout entry follows the same choice and tooltip formatting as distribution and
            // maps to WorkflowItemTimeout.
            if (pro.TimeoutPropertiesSpecified)
                Properties.Add(new PropertyGUIConstruct(
                                   R.PropertiesTimeoutTitle, 
                                   R.PropertiesGroupingWorkflowItemProperties, 
                                   "ItemTimeout",
                                   string.Format(R.TaskPropertiesTooltipsTextFormatTimeout, itemTypeDescription),
                                   BelvenexDetailProperties.WorkflowItemTimeout));
            else
                Properties.Add(new PropertyGUIConstruct(
                                   R.PropertiesTimeoutTitle, 
                                   R.CommonInherited, 
                                   R.PropertiesGroupingWorkflowItemProperties, 
                                   "ItemTimeout", 
                                   "DoubleChevy",
                                   string.Format(R.TaskPropertiesTooltipsTextFormatTimeout, itemTypeDescription),
                                   BelvenexDetailProperties.WorkflowItemTimeout));

            //define a CollectionView
            var cvs = new CollectionViewSource { Source = Properties };
            
            //set the groups for the CollectionView
            cvs.GroupDescriptions.Add(new PropertyGroupDescription("Group"));

            //bind our data
            var bnd = new Binding { Source = cvs };
            
            // Binds through the grouped view; all four entries use
            // R.PropertiesGroupingWorkflowItemProperties, so one group is shown, and a repeat
            // BindData replaces the earlier binding.
            this.listProperties.SetBinding(ItemsControl.ItemsSourceProperty, bnd);
        }

        /// <summary>
        /// Determines handling of the double click event on the list view
        /// </summary>
        protected override void HandleDoubleClick()
        {
            // Only a single selected entry opens a panel; none or several selected does nothing.
            if (this.listProperties.SelectedItems.Count == 1)
            {
                var selItem = (PropertyGUIConstruct)this.listProperties.SelectedItems[0];
                // No permission check is made on this path; the entry's detail value goes straight
                // to the public ShowDetailProperty, which can also be called directly with a
                // detail value.
                this.ShowDetailProperty(selItem.BelvenexDetailProperty);
            }
        }

        /// <summary>
        /// Cause propertypanel to load the items proper UC based on the detail property passed in
        /// </summary>
        /// <param name="DetailProperty">BelvenexDetailProperties of the item to display</param>
        public override void ShowDetailProperty(BelvenexDetailProperties DetailProperty)
        {
            // Only the four detail values this list adds have cases; any other value shows
            // nothing.
            switch (DetailProperty)
            {
                case BelvenexDetailProperties.ErrorCause:
                    // Each panel is created on first use with the OperationManager and
                    // m_WorkflowID current at that moment, then cached; opening ErrorCause twice
                    // builds one ErrorCauseUC and shows it both times.
                    if (this.m_ErrorsPanel == null)
                        this.m_ErrorsPanel = new ErrorCauseUC { OperationManager = this.m_OperationManager, WorkflowID = this.m_WorkflowID };
                    
                    this.m_OperationManager.ShowPropertyPanel(this.m_ErrorsPanel);
                    break;
                
                case BelvenexDetailProperties.Distribution:
                    if (this.m_AgentgroupSubsetsPanel == null)
                        this.m_AgentgroupSubsetsPanel = new DistributionUC { OperationManager = this.m_OperationManager, WorkflowID = this.m_WorkflowID };
                    this.m_OperationManager.ShowPropertyPanel(this.m_AgentgroupSubsetsPanel);
                    break;

                case BelvenexDetailProperties.OnWorkflowItemError:
                    if (this.m_WorkFlowItemErrorNotificationPanel == null)
                        this.m_WorkFlowItemErrorNotificationPanel = new ErrorNotificationUC { OperationManager = this.m_OperationManager, WorkflowID = this.m_WorkflowID };
                    this.m_OperationManager.ShowPropertyPanel(this.m_WorkFlowItemErrorNotificationPanel);
                    break;
                
                case BelvenexDetailProperties.WorkflowItemTimeout:
                    if (this.m_TimeoutPanel == null)
                        this.m_TimeoutPanel = new TimeoutUC { OperationManager = this.m_OperationManager, WorkflowID = this.m_WorkflowID };
                    this.m_OperationManager.ShowPropertyPanel(this.m_TimeoutPanel);
                    break;
            }
        }
    }
}
