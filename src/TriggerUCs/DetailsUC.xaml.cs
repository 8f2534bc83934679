using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Utilities;

using R = BelveNex.Resources.SMC.GUI.R;

namespace BelveNex.SMC.GUI.TriggerUCs
{
    public partial class DetailsUC
    {
        #region Private Instance Fields

        /// <summary>
        /// These collections are created once and reused. BindData clears and refills them rather
        /// than replacing them, because the bindings set in the constructor keep hold of these
        /// instances.
        /// </summary>
        private readonly ObservableCollection<AutomationObjectInfoConstruct> workflowCollection = new ObservableCollection<AutomationObjectInfoConstruct>();
        private readonly ObservableCollection<AutomationObjectInfoConstruct> agentCollection = new ObservableCollection<AutomationObjectInfoConstruct>();
        private readonly CollectionViewSource workflowSource = new CollectionViewSource();
        private readonly CollectionViewSource agentSource = new CollectionViewSource();

        #endregion Private Instance Fields

        #region Constructors

        public DetailsUC()
        {
            InitializeComponent();
            
            // Tie the help topic to the "Add Trigger" help topic for now
            m_HelpTopic = BelveNex.Utilities.v11.HelpTopics.TaskAddNewTrigger;

            // Initialize the CollectionViewSource for the list of Hosted-By Workflows
            workflowSource.Source = workflowCollection;
            var workflowBinding = new Binding { Source = workflowSource };
            // The list picks up additions and removals through the collection's change
            // notifications, so it needs no rebinding after each refill.
            BindingOperations.SetBinding(listWorkflows, ItemsControl.ItemsSourceProperty, workflowBinding);

            // Initialize the CollectionViewSource for the list of Agents
            agentSource.Source = agentCollection;
            var agentBinding = new Binding { Source = agentSource };
            BindingOperations.SetBinding(listAgents, ItemsControl.ItemsSourceProperty, agentBinding);
        }
        
        #endregion Constructors

        #region Overridden PropertyDetailUCBase Methods

        /// <summary>
        /// Binds the data as it arrived from the Server Object Database request to the
        /// controls on the UserControl when the UserControl is instantiated.
        /// </summary>
        public override void BindData()
        {
            // Scroll to the top of the UserControl in case we are editing more than
            // one item and need to scroll back to the top before applying changes
            UCScrollViewer.ScrollToHome();

            // Clearing first means a construct from an earlier item is never read below. If the
            // fetch stores nothing, the cast yields null and the first property read throws.
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstruct(m_OperationManager.CurrentConstructInfo);

            AutomationConstruct trigger = (AutomationConstruct)m_OperationManager.CurrentConstruct;

            // The report is positional: slot 2 is the last execution event, slot 3 its agent, and
            // slots 4 to 6 are lists of info constructs. A different type in any of these slots
            // throws InvalidCastException.
            ArrayList report = m_OperationManager.GetTriggerReport(m_OperationManager.CurrentConstructInfo.ID);

            // Shared Config Properties
            txtName.Text = trigger.Name;
            // The combo items must follow the CompletionState values in order, starting at zero,
            // because UnbindData casts the index back the same way.
            cboCompletionState.SelectedIndex = (int)trigger.CompletionState;
            lblCreatedByValue.Text = m_OperationManager.GetUsernameFromID(trigger.CreatedBy);
            // ToLocalTime treats a DateTime of unspecified kind as UTC, and "G" gives the current
            // culture's short date with long time.
            lblCreatedOnValue.Text = trigger.CreatedOn.ToLocalTime().ToString("G");
            lblModifiedOnValue.Text = trigger.ModifiedOn.ToLocalTime().ToString("G");
            lblVersionDateValue.Text = trigger.VersionDate.ToLocalTime().ToString("G");
            txtID.Text = trigger.ID;
            chkGloballyEnabled.IsChecked = trigger.Enabled;
            chkGloballyEnabled.Visibility = Visibility.Visible;

            if (String.IsNullOrWhiteSpace(trigger.LockedBy))
            {
                // Nobody holds the lock, so any user may take it.
                chkLockedBy.Content = R.PropertyUCsDetailsUcLockedBy;
                chkLockedBy.IsEnabled = true;
                chkLockedBy.IsChecked = false;
            }
            else if (m_OperationManager.ActiveUser.ID == "{6AD627E8-373B-4104-81B7-9670A9D2F430}")
            {
                // This one fixed user ID may keep or clear any lock. The owner's name is shown
                // only when the lock belongs to someone else.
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
                // The active user holds the lock and may release it.
                chkLockedBy.Content = R.PropertyUCsDetailsUcLockedBy;
                chkLockedBy.IsEnabled = true;
                chkLockedBy.IsChecked = true;
            }
            else
            {
                // Another user holds the lock, so the box is disabled and UnbindData leaves
                // LockedBy untouched.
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
                // The combo still shows the stored state, and UnbindData writes that same index
                // back, so the value does not change.
                cboCompletionState.IsEnabled = false;
            }

            // Trigger Summary Info
            ExecutionEventConstruct lastExecutionEvent = (ExecutionEventConstruct)report[2];
            AutomationObjectInfoConstruct agent = (AutomationObjectInfoConstruct)report[3];
            if (lastExecutionEvent != null)
            {
                lblLastRunOnValue.Text = lastExecutionEvent.EndDateTime.ToLocalTime().ToString("G");
                // Without agent info, the raw AgentID is shown in place of a name.
                if (agent != null)
                    lblAgentRunOnValue.Text = agent.Name;
                else
                    lblAgentRunOnValue.Text = lastExecutionEvent.AgentID;
            }
            else
            {
                // With no run recorded, both labels are blanked so values from a previously bound
                // item do not remain.
                lblLastRunOnValue.Text = string.Empty;
                lblAgentRunOnValue.Text = string.Empty;
            }

            // Workflow Membership Info
            workflowCollection.Clear();
            foreach (AutomationObjectInfoConstruct workflow in (List<AutomationObjectInfoConstruct>)report[4])
            {
                workflowCollection.Add(workflow);
            }

            // For manual triggers the agent list is hidden and slots 5 and 6 are not read.
            if (m_OperationManager.CurrentConstructInfo.TriggerType == TriggerType.Manual)
            {
                listAgents.Visibility = Visibility.Collapsed;
            }
            else
            {
                listAgents.Visibility = Visibility.Visible;

                // Trigger Runs On Info
                agentCollection.Clear();
                // Slot 5 items are listed ahead of slot 6 items.
                foreach (AutomationObjectInfoConstruct agentGroup in (List<AutomationObjectInfoConstruct>)report[5])
                {
                    agentCollection.Add(agentGroup);
                }

                foreach (AutomationObjectInfoConstruct agent1 in (List<AutomationObjectInfoConstruct>)report[6])
                {
                    agentCollection.Add(agent1);
                }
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

            // The name is trimmed, so "  Nightly " is stored as "Nightly".
            automationConstruct.Name = txtName.Text.Trim();
            automationConstruct.CompletionState = (CompletionState)cboCompletionState.SelectedIndex;
            automationConstruct.Enabled = chkGloballyEnabled.IsChecked.Value;
            trigger.Name = txtName.Text.Trim();

            // A disabled box means another user holds the lock, which must stay as it is. When the
            // box is enabled and checked, the lock is set to the active user even if someone else
            // held it.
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
            // Whitespace-only names are rejected as well as empty ones. Focus returns to the name
            // box so it can be corrected.
            if (String.IsNullOrEmpty(txtName.Text.Trim()))
            {
                MessageBox.Show(R.PropertiesDetailValidationName, R.PropertiesDetailsTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                txtName.Focus();
                return false;
            }

            return true;
        }

        #endregion Overridden PropertyDetailUCBase Methods
    }
}
