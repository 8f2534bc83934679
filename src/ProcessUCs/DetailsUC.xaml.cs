/*
 * Shows and edits the properties of one process in a WPF details panel. BindData fetches the
 * current construct and a process report through the shared operation manager, then fills the text
 * fields, the completion-state combo, the lock checkbox, the last-run labels and two list views.
 * UnbindData writes the editable fields back to the fetched construct and its info object, and
 * ValidateData rejects a blank name. UnbindData reads the construct that BindData fetched, so
 * BindData must run first. The two lists are bound once in the constructor, so refilling their
 * collections updates the views without rebinding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC;
using BelveNex.Resources.SMC.GUI;
using R = BelveNex.Resources.SMC.GUI.R;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.ProcessUCs
{
    public partial class DetailsUC
    {
        #region -- Member Variables --

        /// <summary>
        /// These collections stay the same instances for the control's life because the list
        /// bindings point at them; BindData clears and refills them rather than replacing them.
        /// </summary>
        private readonly ObservableCollection<AutomationObjectInfoConstruct> workflowCollection = new ObservableCollection<AutomationObjectInfoConstruct>();
        private readonly ObservableCollection<AutomationObjectInfoConstruct> agentCollection = new ObservableCollection<AutomationObjectInfoConstruct>();

        private readonly CollectionViewSource workflowSource = new CollectionViewSource();
        private readonly CollectionViewSource agentSource = new CollectionViewSource();
        #endregion

        public DetailsUC()
        {
            InitializeComponent();

            m_HelpTopic = HelpTopics.QP_PropertiesProcess;

            // Handle data binding for ListViews with ObservableCollection.
            workflowSource.Source = workflowCollection;

            // A Binding with no Path whose Source is a CollectionViewSource resolves to that
            // source's view, so the list shows the collection's items and follows its changes.
            Binding wfBinding = new Binding { Source = workflowSource };

            BindingOperations.SetBinding(listWorkflows, ItemsControl.ItemsSourceProperty, wfBinding);

            agentSource.Source = agentCollection;

            Binding agBinding = new Binding { Source = agentSource };

            BindingOperations.SetBinding(listAgents, ItemsControl.ItemsSourceProperty, agBinding);
        }

        #region -- PropertyDetailUCBase Override --

        /// <summary>
        /// Every value is read from a freshly fetched construct, so unsaved edits in the controls
        /// are overwritten. CurrentConstruct is nulled before FetchConstruct so the cast below
        /// reads this fetch's result rather than a construct left from an earlier binding.
        /// </summary>
        public override void BindData()
        {
            // Reset scroll for every new binding.
            UCScrollViewer.ScrollToHome();

            // Reset the current construct.
            m_OperationManager.CurrentConstruct = null;

            // Bind the Process/template.
            m_OperationManager.FetchConstruct(m_OperationManager.CurrentConstructInfo);

            AutomationConstruct aProcess = (AutomationConstruct)m_OperationManager.CurrentConstruct;

            // Get detail info.
            ArrayList Detail = m_OperationManager.GetProcessReport(m_OperationManager.CurrentConstructInfo.ID);

            // Bind general process properties.
            txtName.Text = aProcess.Name;
            // The combo's item order must match the CompletionState values, since the index is the
            // enum cast to int and UnbindData casts it back.
            cboCompletionState.SelectedIndex = (int)aProcess.CompletionState;
            lblCreatedByValue.Text = m_OperationManager.GetUsernameFromID(aProcess.CreatedBy);
            // Times are converted to local time and shown with the culture's general "G" pattern
            // (short date plus long time).
            lblCreatedOnValue.Text = aProcess.CreatedOn.ToLocalTime().ToString("G");
            lblModifiedOnValue.Text = aProcess.ModifiedOn.ToLocalTime().ToString("G");
            lblVersionDateValue.Text = aProcess.VersionDate.ToLocalTime().ToString("G");
            txtID.Text = aProcess.ID;

            // Bind general process properties.
            chkGloballyEnabled.IsChecked = aProcess.Enabled;
            chkGloballyEnabled.Visibility = Visibility.Visible;

            // Bind lock state.
            if (String.IsNullOrWhiteSpace(aProcess.LockedBy))
            {
                // Unlocked: the box is enabled and unchecked, so checking it lets UnbindData lock
                // the process to the active user.
                chkLockedBy.Content = R.PropertyUCsDetailsUcLockedBy;
                chkLockedBy.IsEnabled = true;
                chkLockedBy.IsChecked = false;
            }
            else if (m_OperationManager.ActiveUser.ID == "{6AD627E8-373B-4104-81B7-9670A9D2F430}")
            {
                // When the active user's ID equals the fixed ID tested above, the box stays
                // enabled and checked whoever holds the lock, so unchecking it clears even another
                // user's lock in UnbindData; the label names the holder only when it is someone
                // else.
                if (aProcess.LockedBy == m_OperationManager.ActiveUser.ID)
                {
                    chkLockedBy.Content = R.PropertyUCsDetailsUcLockedBy;
                }
                else
                {
                    String lockedByUser = m_OperationManager.GetUsernameFromID(aProcess.LockedBy);
                    chkLockedBy.Content = String.Format(R.PropertyUCsDetailsUcLockedByUser, lockedByUser);
                }
                // Allow administrators to force unlock from a different user
                chkLockedBy.IsEnabled = true;
                chkLockedBy.IsChecked = true;
            }
            else if (aProcess.LockedBy == m_OperationManager.ActiveUser.ID)
            {
                // The active user holds the lock and may release it by unchecking the box.
                chkLockedBy.Content = R.PropertyUCsDetailsUcLockedBy;
                chkLockedBy.IsEnabled = true;
                chkLockedBy.IsChecked = true;
            }
            else
            {
                // Another user holds the lock: the box is disabled, so UnbindData leaves LockedBy
                // unchanged.
                String lockedByUser = m_OperationManager.GetUsernameFromID(aProcess.LockedBy);
                chkLockedBy.Content = String.Format(R.PropertyUCsDetailsUcLockedByUser, lockedByUser);
                chkLockedBy.IsEnabled = false;
                chkLockedBy.IsChecked = true;
            }

            // The combo is editable only when the WorkflowRetention feature is enabled; UnbindData
            // writes its value back either way.
            if (m_OperationManager.EnableFeature(LicensedFeature.WorkflowRetention))
            {
                cboCompletionState.IsEnabled = true;
            }
            else
            {
                cboCompletionState.IsEnabled = false;
            }

            // The report is read by position: entry 2 is the last execution, 3 the info construct
            // whose name is shown as where it ran, 4 the dependent workflows, 5 agents and 6 agent
            // groups; entries 0 and 1 are not used here.
            ExecutionEventConstruct execution = (ExecutionEventConstruct)Detail[2];
            AutomationObjectInfoConstruct constructInfo = (AutomationObjectInfoConstruct)Detail[3];

            // Bind last run info and result if exists.
            if (execution != null)
            {
                lblLastRunOnValue.Text = execution.EndDateTime.ToLocalTime().ToString("G");
                // ResultCode is cast to ConstructRunResultType so its localized field name can be
                // shown.
                lblResultValue.Text = LocalizedEnumConverter.GetLocalizedFieldName((ConstructRunResultType)execution.ResultCode);
                // Falls back to the raw agent ID when the report has no info construct for the
                // run.
                if (constructInfo != null)
                    lblAgentRunOnValue.Text = constructInfo.Name;
                else
                    lblAgentRunOnValue.Text = execution.AgentID;
            }
            else
            {
                // Cleared so a previous process's run details do not remain.
                lblLastRunOnValue.Text = string.Empty;
                lblResultValue.Text = string.Empty;
                lblAgentRunOnValue.Text = string.Empty;
            }

            // Bind the dependent links.
            workflowCollection.Clear();
            List<AutomationObjectInfoConstruct> aList = (List<AutomationObjectInfoConstruct>)Detail[4];
            foreach (AutomationObjectInfoConstruct anInfo in aList)
            {
                workflowCollection.Add(anInfo);
            }
            
            // Agents and agent groups share one list: agents are added first, then groups, each in
            // report order.
            agentCollection.Clear();
            List<AutomationObjectInfoConstruct> AgentList = (List<AutomationObjectInfoConstruct>)Detail[5];
            foreach (AutomationObjectInfoConstruct anAgent in AgentList)
            {
                agentCollection.Add(anAgent);
            }

            List<AutomationObjectInfoConstruct> AgentGroupList = (List<AutomationObjectInfoConstruct>)Detail[6];
            foreach (AutomationObjectInfoConstruct anAgentGroup in AgentGroupList)
            {
                agentCollection.Add(anAgentGroup);
            }
        }

        /// <summary>
        /// Writes the controls back into the construct fetched by BindData and the current info
        /// object; the name is trimmed for both so they stay equal. Nothing is saved here.
        /// </summary>
        public override void UnbindData()
        {
            AutomationConstruct aProcess = (AutomationConstruct)m_OperationManager.CurrentConstruct;
            AutomationConstruct anInfo = m_OperationManager.CurrentConstructInfo;

            // Unbind the general process properties.
            aProcess.Name = txtName.Text.Trim();
            aProcess.CompletionState = (CompletionState)cboCompletionState.SelectedIndex;
            aProcess.Enabled = chkGloballyEnabled.IsChecked.Value;

            anInfo.Name = txtName.Text.Trim();

            // Unbind the lock state.
            if (chkLockedBy.IsEnabled)
            {
                // Only an enabled box changes the lock: checked takes it for the active user,
                // unchecked sets an empty string, which BindData treats as unlocked.
                if (chkLockedBy.IsChecked.Value == true)
                {
                    aProcess.LockedBy = m_OperationManager.ActiveUser.ID;
                }
                else
                {
                    aProcess.LockedBy = String.Empty;
                }
            }
        }

        /// <summary>
        /// Rejects a name that is empty or only white space, shows a message and moves focus to the
        /// name box.
        /// </summary>
        public override bool ValidateData()
        {
            if (String.IsNullOrEmpty(txtName.Text.Trim()))
            {
                MessageBox.Show(R.PropertiesDetailValidationName, R.PropertiesDetailsTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                txtName.Focus();

                return false;
            }

            return true;
        }

        #endregion

    }
}
