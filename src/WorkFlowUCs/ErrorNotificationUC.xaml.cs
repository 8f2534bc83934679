/*
 * Edits a workflow's error-handling settings: notification email addresses, resume, disable and
 * retry on failure, and the retry delay and count. BindData records the workflow ID, BindDataPart1
 * fetches the workflow properties through the operation manager, and BindDataPart2 fills the
 * controls from CurrentConstruct. UnbindData writes the control values back, taking the
 * "specified" flag from whether pnlMain is enabled, and ValidateData limits the retry values. The
 * inherit and override links refetch the properties and switch inheritedPanel's visibility.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;
using R = BelveNex.Resources.SMC.GUI.R;

namespace BelveNex.SMC.GUI.WorkFlowUCs
{
    /// <summary>
    /// Interaction logic for ErrorNotificationUC.xaml
    /// </summary>
    public partial class ErrorNotificationUC : BelveNex.SMC.GUI.PropertyDetailUCBase
    {
        #region Constructor
        public ErrorNotificationUC()
        {
            this.InitializeComponent();
            this.m_HelpTopic = HelpTopics.ErrorNotificationPropertiesWorkflow;
            this.txtNoteStart.Text = string.Format(R.PropertyUCsErrorNotificationUCNoteStart, R.PropertyUCsServerUCsNotificationsUC);
        }
        #endregion

        #region IPropertyUCBase Members
        public override void BindData()
        {
            // The ID has to be stored before the fetch, because BindDataPart1 reads m_WorkflowID.
            this.m_WorkflowID = this.m_OperationManager.CurrentConstructInfo.ID; 
            BindDataPart1(null);
        }

        private void BindDataPart1(WorkflowPropertiesConstruct theWorkflowPrototype)
        {
            this.m_OperationManager.CurrentConstruct = null;
            // The workflow ID is passed in both ID positions, along with the server and task IDs
            // held by the base class. The prototype is null for a plain load.
            this.m_OperationManager.FetchConstructProperties(ConstructType.WorkflowProperties, this.m_ServerID, this.m_WorkflowID, this.m_WorkflowID, this.m_TaskID, theWorkflowPrototype);

            this.BindDataPart2();
        }

        public void BindDataPart2()
        {
            this.UCScrollViewer.ScrollToHome(); //Scroll to top of UC

            WorkflowPropertiesConstruct theWorkflow = (WorkflowPropertiesConstruct)this.m_OperationManager.CurrentConstruct; //fetched above
            this.m_InheritancePath = theWorkflow.ErrorNotificationPropertiesInheritancePath;

            // Called with false, so these calls only set the inherited panel's visibility and do
            // not refetch.
            if (theWorkflow.ErrorNotificationPropertiesSpecified)
                this.OverrideProperties(false);
            else
                this.InheritProperties(false);

            // An empty To address means email notification is off; UnbindData stores empty strings
            // when the box is unchecked, so this round trip holds.
            if (theWorkflow.ErrorNotifyEmailToAddress == "")
                this.chkEmail.IsChecked = false;
            else
                this.chkEmail.IsChecked = true;
            this.txtTo.Text = theWorkflow.ErrorNotifyEmailToAddress;
            this.txtFrom.Text = theWorkflow.ErrorNotifyEmailFromAddress;
            this.chkResume.IsChecked = theWorkflow.ResumeFromFailure;
            this.chkDisable.IsChecked = theWorkflow.DisableOnFailure;
            this.chkRetry.IsChecked = theWorkflow.RetryOnFailure;
            this.numRetryDelay.Value = theWorkflow.RetryDelay;
            this.numRetryTimes.Value = theWorkflow.RetryCount;
        }

        public override void UnbindData()
        {
            WorkflowPropertiesConstruct theWorkflow = (WorkflowPropertiesConstruct)this.m_OperationManager.CurrentConstruct;

            theWorkflow.ErrorNotificationPropertiesSpecified = this.pnlMain.IsEnabled;
            // A construct whose ParentID is this fixed marker is given a new GUID, and its parent
            // becomes the current tree node.
            if (theWorkflow.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}") //new workflow
            {
                theWorkflow.ID = Guid.NewGuid().ToString();
                theWorkflow.ParentID = this.m_OperationManager.CurrentConstructInfo.ID;
            }
            // A null check state counts as unchecked, which clears both addresses.
            if (this.chkEmail.IsChecked.HasValue && this.chkEmail.IsChecked.Value)
            {
                theWorkflow.ErrorNotifyEmailToAddress = this.txtTo.Text;
                theWorkflow.ErrorNotifyEmailFromAddress = this.txtFrom.Text;
            }
            else
            {
                theWorkflow.ErrorNotifyEmailToAddress = string.Empty;
                theWorkflow.ErrorNotifyEmailFromAddress = string.Empty;
            }


            theWorkflow.ResumeFromFailure = this.chkResume.IsChecked.Value;
            theWorkflow.DisableOnFailure = this.chkDisable.IsChecked.Value;
            theWorkflow.RetryOnFailure = this.chkRetry.IsChecked.Value;
            theWorkflow.RetryDelay = (int)this.numRetryDelay.Value;
            theWorkflow.RetryCount = (int)this.numRetryTimes.Value;
        }

        public override bool ValidateData()
        {
            if (this.chkRetry.IsChecked.HasValue && this.chkRetry.IsChecked.Value)
            {
                // Limits apply only when retry is checked: 10000 passes, 10001 fails. The count is
                // checked before the delay, so the count box gets focus when both are too large.
                if (this.numRetryTimes.Value > 10000)
                {
                    MessageBox.Show(R.PropertiesErrorValidationMaxValue, R.PropertyUCsWorkFlowUcsErrorNotificationUC, MessageBoxButton.OK, MessageBoxImage.Error);
                    this.numRetryTimes.Focus();
                    return false;
                }

                if (this.numRetryDelay.Value > 10000)
                {
                    MessageBox.Show(R.PropertiesErrorValidationMaxValue, R.PropertyUCsWorkFlowUcsErrorNotificationUC, MessageBoxButton.OK, MessageBoxImage.Error);
                    this.numRetryDelay.Focus();
                    return false;
                }
            }

            return true;
        }
        #region Inheritance Controls
        /// <summary>
        /// Enables the editing panel and collapses the two top grid rows that hold the inheritance
        /// links.
        /// </summary>
        public override void HideInheritanceLinks()
        {
            this.pnlMain.IsEnabled = true;
            this.gridRow0.Height = new GridLength(0);
            this.gridRow1.Height = new GridLength(0);
        }

        /// <summary>
        /// From a link click, the current construct is marked as not specified and passed as the
        /// prototype for the refetch; BindDataPart2 then calls back here with false, and only the
        /// visibility is set again.
        /// </summary>
        protected override void InheritProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler)
            {
                var myConstruct = (WorkflowPropertiesConstruct)this.m_OperationManager.CurrentConstruct;
                myConstruct.ErrorNotificationPropertiesSpecified = false;
                this.BindDataPart1(myConstruct);
            }

            this.inheritedPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// From a link click, properties are refetched with no prototype before the inherited panel
        /// is hidden.
        /// </summary>
        protected override void OverrideProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler)
            {
                this.BindDataPart1(null);
            }

            this.inheritedPanel.Visibility = Visibility.Collapsed;
        }

        private void overrideLink_Click(object sender, RoutedEventArgs e)
        {
            this.OverrideProperties(true);
        }

        private void inheritLink_Click(object sender, RoutedEventArgs e)
        {
            this.InheritProperties(true);
        }
        #endregion
        #endregion
    }
}
