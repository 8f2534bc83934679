using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC;
using BelveNex.SMC.GUI.Utilities;
using R = BelveNex.Resources.SMC.GUI.R;
using BelveNex.Utilities;

namespace BelveNex.SMC.GUI.TaskUCs
{
    public partial class DetailsUC
    {
        /// <summary>
        /// These collections are reused across items. BindData clears and refills them because the
        /// constructor's bindings hold these exact instances.
        /// </summary>
        private readonly ObservableCollection<AutomationObjectInfoConstruct> workflowCollection = new ObservableCollection<AutomationObjectInfoConstruct>();
        private readonly ObservableCollection<AutomationObjectInfoConstruct> agentCollection = new ObservableCollection<AutomationObjectInfoConstruct>();
        private readonly CollectionViewSource workflowSource = new CollectionViewSource();
        private readonly CollectionViewSource agentSource = new CollectionViewSource();

        public DetailsUC()
        {
            InitializeComponent();

            // The task page shares the help topic used for adding a trigger.
            m_HelpTopic = BelveNex.Utilities.v11.HelpTopics.TaskAddNewTrigger;

            // Initialize the CollectionViewSource for the list of Hosted-By Workflows
            workflowSource.Source = workflowCollection;
            var workflowBinding = new Binding { Source = workflowSource };
            BindingOperations.SetBinding(listWorkflows, ItemsControl.ItemsSourceProperty, workflowBinding);

            // Initialize the CollectionViewSource for the list of Agents
            agentSource.Source = agentCollection;
            var agentBinding = new Binding { Source = agentSource };
            // Change notifications from the collection keep the list current without rebinding.
            BindingOperations.SetBinding(listAgents, ItemsControl.ItemsSourceProperty, agentBinding);
        }

        /// <summary>
        /// Binds the data as it arrived from the Server Object Database request to the
        /// controls on the UserControl when the UserControl is instantiated.
        /// </summary>
        public override void BindData()
        {
            // Scroll to the top of the UserControl in case we are editing more than
            // one item and need to scroll back to the top before applying changes
            UCScrollViewer.ScrollToHome();

            // Clearing first keeps a construct from an earlier item from being read below. A null
            // result makes the cast yield null and the next property read throw.
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstruct(m_OperationManager.CurrentConstructInfo);

            AutomationConstruct trigger = (AutomationConstruct)m_OperationManager.CurrentConstruct;

            // Same positional layout as the trigger report: slot 2 is the last event, slot 3 its
            // agent, and slots 4 to 6 are lists. A mismatched type throws InvalidCastException.
            ArrayList report = m_OperationManager.GetTaskReport(m_OperationManager.CurrentConstructInfo.ID);

            // Shared Config Properties
            txtName.Text = trigger.Name;
            // The combo items must match the CompletionState order from zero, since UnbindData
            // casts the index back.
            cboCompletionState.SelectedIndex = (int)trigger.CompletionState;
            lblCreatedByValue.Text = m_OperationManager.GetUsernameFromID(trigger.CreatedBy);
            // An unspecified-kind DateTime is treated as UTC by ToLocalTime.
            lblCreatedOnValue.Text = trigger.CreatedOn.ToLocalTime().ToString("G");
            lblModifiedOnValue.Text = trigger.ModifiedOn.ToLocalTime().ToString("G");
            lblVersionDateValue.Text = trigger.VersionDate.ToLocalTime().ToString("G");
            txtID.Text = trigger.ID;
            chkGloballyEnabled.IsChecked = trigger.Enabled;
            chkGloballyEnabled.Visibility = Visibility.Visible;

            if (String.IsNullOrWhiteSpace(trigger.LockedBy))
            {
                chkLockedBy.Content = R.PropertyUCsDetailsUcLockedBy;
                chkLockedBy.IsEnabled = true;
                chkLockedBy.IsChecked = false;
            }
            else if (m_OperationManager.ActiveUser.ID == "{6AD627E8-373B-4104-81B7-9670A9D2F430}")
            {
                if (trigger.LockedBy == m_OperationManager.ActiveUser.ID)
                {
                    chkLockedBy.Content = R.PropertyUCsDetailsUcLockedBy;
                }
                else
                {
                    string user = m_OperationManager.GetUsernameFromID(trigger.LockedBy);
                    chkLockedBy.Content = String.Format(R.PropertyUCsDetailsUcLockedByUser, user);
                }
                chkLockedBy.IsEnabled = true;
                chkLockedBy.IsChecked = true;
            }
            else if (trigger.LockedBy == m_OperationManager.ActiveUser.ID)
            {
                chkLockedBy.Content = R.PropertyUCsDetailsUcLockedBy;
                chkLockedBy.IsEnabled = true;
                chkLockedBy.IsChecked = true;
            }
            else
            {
                // A lock held by someone else disables the box, so UnbindData does not touch
                // LockedBy.
                string user = m_OperationManager.GetUsernameFromID(trigger.LockedBy);
                chkLockedBy.Content = String.Format(R.PropertyUCsDetailsUcLockedByUser, user);
                chkLockedBy.IsEnabled = false;
                chkLockedBy.IsChecked = true;
            }

            // Only show Completion State if it is valid to do so
            if (m_OperationManager.EnableFeature(LicensedFeature.Adapters))
            {
                // License is valid for Completion State changes
                cboCompletionState.IsEnabled = true;
            }
            else
            {
                // The stored state is still shown and written back unchanged.
                cboCompletionState.IsEnabled = false;
            }

            // Trigger Summary Info
            ExecutionEventConstruct lastExecutionEvent = (ExecutionEventConstruct)report[2];
            AutomationObjectInfoConstruct agent = (AutomationObjectInfoConstruct)report[3];
            if (lastExecutionEvent != null)
            {
                lblLastRunOnValue.Text = lastExecutionEvent.EndDateTime.ToLocalTime().ToString("G");
                // ResultCode must be a valid ConstructRunResultType value for its localized name
                // to be found.
                lblResultValue.Text = LocalizedEnumConverter.GetLocalizedFieldName((ConstructRunResultType)lastExecutionEvent.ResultCode);
                if (agent != null)
                    lblAgentRunOnValue.Text = agent.Name;
                else
                    lblAgentRunOnValue.Text = lastExecutionEvent.AgentID;
            }
            else
            {
                lblLastRunOnValue.Text = string.Empty;
                // All three labels are cleared so a previous item's run details do not remain.
                lblResultValue.Text = string.Empty;
                lblAgentRunOnValue.Text = string.Empty;
            }

            // Workflow Membership Info
            workflowCollection.Clear();
            foreach (AutomationObjectInfoConstruct workflow in (List<AutomationObjectInfoConstruct>)report[4])
            {
                workflowCollection.Add(workflow);
            }

            // Agent Collection Info
            agentCollection.Clear();
            // Tasks always show agents. Slot 5 items come before slot 6 items.
            foreach (AutomationObjectInfoConstruct agentGroup in (List<AutomationObjectInfoConstruct>)report[5])
            {
                agentCollection.Add(agentGroup);
            }

            foreach (AutomationObjectInfoConstruct agent1 in (List<AutomationObjectInfoConstruct>)report[6])
            {
                agentCollection.Add(agent1);
            }
        }

        /// <summary>
        /// Provides customized unbinding functionality for the controls that are
        /// bound to the Automation Construct.  This allows custom property pages
        /// to be created that map less closely to the underlying Automation
        /// Construct.
        /// </summary>
        public override void UnbindData()
        {
            // Bind the UI to the Automation Construct
            AutomationConstruct automationConstruct = (AutomationConstruct)m_OperationManager.CurrentConstruct;
            AutomationConstruct trigger = m_OperationManager.CurrentConstructInfo;

            // The name is trimmed, so " Backup " becomes "Backup".
            automationConstruct.Name = txtName.Text.Trim();
            automationConstruct.CompletionState = (CompletionState)cboCompletionState.SelectedIndex;
            automationConstruct.Enabled = chkGloballyEnabled.IsChecked.Value;
            trigger.Name = txtName.Text.Trim();

            // Only an enabled box changes the lock. Checked sets it to the active user, even over
            // another owner's lock, and unchecked clears it.
            if (chkLockedBy.IsEnabled)
            {
                // Only modify if this is an administrator
                // or this is the user that has the trigger locked
                // or if the trigger is not currently locked
                if (chkLockedBy.IsChecked.Value == true)
                {
                    // Checkbox is now checked to lock the trigger
                    // so set the LockedBy to the current user
                    automationConstruct.LockedBy = m_OperationManager.ActiveUser.ID;
                }
                else
                {
                    // Checkbox is now unlocked so clear the LockedBy to unlock it
                    automationConstruct.LockedBy = string.Empty;
                }
            }
        }

        /// <summary>
        /// Validates the data within the UserControl to determine whether or
        /// not the data is valid for update to the Server Object Database.
        /// </summary>
        /// <returns>
        /// True if the data is valid for database update, false if the data is not valid for update.
        /// </returns>
        public override bool ValidateData()
        {
            // A name made only of spaces fails as empty, and focus returns to the box.
            if (String.IsNullOrEmpty(txtName.Text.Trim()))
            {
                MessageBox.Show(R.PropertiesDetailValidationName, R.PropertiesDetailsTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                txtName.Focus();
                return false;
            }

            return true;
        }
    }
}
