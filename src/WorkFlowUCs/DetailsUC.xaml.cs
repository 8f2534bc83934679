/*
 * Shows and edits a workflow's general details: name, completion state, audit dates, global enable
 * flag, lock, last run result and its child items. BindData fetches the current workflow through
 * the shared operation manager and fills the controls. It also reads a workflow report list, where
 * index 2 holds the last execution event and index 3 the child items. UnbindData writes the edits
 * back to the fetched workflow and to the tree node info, and ValidateData rejects a blank name.
 * Child items go into an observable collection that a CollectionViewSource feeds to the list view,
 * so refilling the collection refreshes the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;
using System.Collections.ObjectModel;
using BelveNex.SMC.GUI.Utilities;
using R = BelveNex.Resources.SMC.GUI.R;

namespace BelveNex.SMC.GUI.WorkFlowUCs
{
    /// <summary>
    /// Interaction logic for DetailsUC.xaml
    /// </summary>
    public partial class DetailsUC : BelveNex.SMC.GUI.PropertyDetailUCBase
    {
        /// <summary>
        /// Backing store for the child item list; it lives as long as the control and is refilled
        /// on each bind.
        /// </summary>
        readonly ObservableCollection<AutomationObjectInfoConstruct> workflowCollection = new ObservableCollection<AutomationObjectInfoConstruct>();
        readonly CollectionViewSource workflowSource = new CollectionViewSource();

        public DetailsUC()
        {
            this.InitializeComponent();
            this.m_HelpTopic = HelpTopics.UsingWorkflowProperties;
            this.workflowSource.Source = this.workflowCollection;
            Binding bSource = new Binding { Source = this.workflowSource };
            // The list is bound to the view source rather than to the collection directly, so
            // additions and clears in the collection show up in listWorkflows.
            BindingOperations.SetBinding(this.listWorkflows, ListView.ItemsSourceProperty, bSource);
        }

        #region IPropertyUCBase Members

        public override void BindData()
        {
            this.UCScrollViewer.ScrollToHome(); //Scroll to top of UC

            // CurrentConstruct is cleared before the fetch, and the cast below then takes
            // CurrentConstruct as the fetched workflow.
            this.m_OperationManager.CurrentConstruct = null;
            this.m_OperationManager.FetchConstruct(this.m_OperationManager.CurrentConstructInfo);
            AutomationConstruct theWorkflow = (AutomationConstruct)this.m_OperationManager.CurrentConstruct;
            ArrayList executionResults = this.m_OperationManager.GetWorkflowReport(this.m_OperationManager.CurrentConstructInfo.ID); //returns historical information about executed workflow
            this.txtName.Text = theWorkflow.Name;
            // Relies on the combo box items being in the same order as the CompletionState values;
            // UnbindData casts SelectedIndex back the same way.
            this.cboCompletionState.SelectedIndex = (int)theWorkflow.CompletionState;
            this.lblCreatedByValue.Text = this.m_OperationManager.GetUsernameFromID(theWorkflow.CreatedBy);
            // Dates are shown in local time with the "G" format, that is, short date plus long
            // time in the current culture.
            this.lblCreatedOnValue.Text = theWorkflow.CreatedOn.ToLocalTime().ToString("G");
            this.lblModifiedOnValue.Text = theWorkflow.ModifiedOn.ToLocalTime().ToString("G");
            this.lblVersionDateValue.Text = theWorkflow.VersionDate.ToLocalTime().ToString("G");
            this.txtID.Text = theWorkflow.ID; 
            this.chkGloballyEnabled.IsChecked = theWorkflow.Enabled;
            this.chkGloballyEnabled.Visibility = Visibility.Visible;
            // No lock: the box is editable and unchecked. A user whose ID matches the fixed ID
            // below always gets an editable, checked box, labelled with the lock owner's name when
            // someone else holds the lock. Any other user can edit only their own lock; another
            // user's lock shows as checked and disabled.
            if (string.IsNullOrWhiteSpace(theWorkflow.LockedBy))
            {
                this.chkLockedBy.Content = R.PropertyUCsDetailsUcLockedBy;
                this.chkLockedBy.IsEnabled = true;
                this.chkLockedBy.IsChecked = false;
            }
            else if (this.m_OperationManager.ActiveUser.ID == "{6AD627E8-373B-4104-81B7-9670A9D2F430}")
            {
                if (theWorkflow.LockedBy == this.m_OperationManager.ActiveUser.ID)
                    this.chkLockedBy.Content = R.PropertyUCsDetailsUcLockedBy; //just elevated - SuperAdmin, but lock was original
                else
                {
                    string username = this.m_OperationManager.GetUsernameFromID(theWorkflow.LockedBy);
                    this.chkLockedBy.Content = string.Format(R.PropertyUCsDetailsUcLockedByUser, username);
                }
                this.chkLockedBy.IsEnabled = true;
                this.chkLockedBy.IsChecked = true;
            }
            else
            {
                if (theWorkflow.LockedBy == this.m_OperationManager.ActiveUser.ID)
                {
                    this.chkLockedBy.Content = R.PropertyUCsDetailsUcLockedBy;
                    this.chkLockedBy.IsEnabled = true;
                    this.chkLockedBy.IsChecked = true; //lock from this user
                }
                else
                {
                    string username = m_OperationManager.GetUsernameFromID(theWorkflow.LockedBy);
                    this.chkLockedBy.Content = string.Format(R.PropertyUCsDetailsUcLockedByUser, username);
                    this.chkLockedBy.IsEnabled = false;
                    this.chkLockedBy.IsChecked = true; //belongs to another user
                }
            }

            // Changing the completion state is allowed only when the licensed feature is enabled.
            if (m_OperationManager.EnableFeature(LicensedFeature.ChangeCompletionState))
                cboCompletionState.IsEnabled = true;
            else
                cboCompletionState.IsEnabled = false;

            // Element 2 of the report is the last execution event; a null entry means no run is
            // recorded.
            ExecutionEventConstruct result = (ExecutionEventConstruct)executionResults[2];
            // With no run recorded, the last-run and result labels are cleared.
            if (result != null)
            {
                this.lblLastRunOnValue.Text = result.EndDateTime.ToLocalTime().ToString("G");
                this.lblResultValue.Text = BelveNex.Resources.SMC.LocalizedEnumConverter.GetLocalizedFieldName((ConstructRunResultType)result.ResultCode);
            }
            else
            {
                this.lblLastRunOnValue.Text = string.Empty;
                this.lblResultValue.Text = string.Empty;
            }

            // Clearing first keeps repeated binds from stacking duplicate child items.
            this.workflowCollection.Clear();
            var childItems = (List<AutomationObjectInfoConstruct>)executionResults[3];
            foreach (AutomationObjectInfoConstruct info in childItems)
            {
                this.workflowCollection.Add(info);
            }
        }

        public override void UnbindData()
        {
            AutomationConstruct theWorkflow = (AutomationConstruct)this.m_OperationManager.CurrentConstruct;
            AutomationConstruct treeNodeInfo = this.m_OperationManager.CurrentConstructInfo;
            theWorkflow.Name = this.txtName.Text.Trim();
            theWorkflow.CompletionState = (CompletionState)this.cboCompletionState.SelectedIndex;
            // Only the name, completion state and enabled flag are copied back; the dates and the
            // ID are display only.
            theWorkflow.Enabled = chkGloballyEnabled.IsChecked.Value;
            treeNodeInfo.Name = txtName.Text.Trim(); //update name in main tree
            // A disabled lock box, meaning another user's lock, leaves LockedBy untouched. When
            // the box is enabled, checked stores the active user's ID and unchecked clears it. So
            // the fixed-ID user saving with the box checked replaces another user's lock with
            // their own ID.
            if (chkLockedBy.IsEnabled)
            {
                if (chkLockedBy.IsChecked.Value)
                    theWorkflow.LockedBy = this.m_OperationManager.ActiveUser.ID;
                else
                    theWorkflow.LockedBy = string.Empty;
            }
        }

        public override bool ValidateData()
        {
            // Trimming first means a name made only of spaces is rejected like an empty one; focus
            // returns to the name box.
            if (string.IsNullOrEmpty(this.txtName.Text.Trim()))
            {
                MessageBox.Show(R.PropertiesDetailValidationName, R.PropertiesDetailsTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                this.txtName.Focus();
                return false;
            }
            else
                return true;
        }
        #endregion
    }
}
