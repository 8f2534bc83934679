/*
 * Shows and edits a workflow's timeout: whether it is enabled, a whole-number amount, and a unit
 * from seconds to days, inherited or overridden like the other workflow property panels. BindData
 * fetches the workflow's properties into the operation manager's CurrentConstruct and copies the
 * three values into a checkbox, a text box and a four-entry combo box. UnbindData writes them back
 * into the same construct. ValidateData checks that the text box holds an integer, which
 * UnbindData's parse relies on. The checkbox handlers enable the value controls only while the box
 * is checked.
 */
using System;
using System.Windows;
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC.GUI;
using BelveNex.Utilities.v11;
using System.Windows.Controls;

namespace BelveNex.SMC.GUI.WorkFlowUCs
{
    public partial class TimeoutUC : PropertyDetailUCBase
    {
        public TimeoutUC()
        {
            InitializeComponent();
            m_HelpTopic = HelpTopics.PropertiesWorkflowWorkflowTimeout;
            // The value controls start disabled, and the checkbox handlers below enable them while
            // the box is checked.
            pnlControls.IsEnabled = false;
        }

        public override void BindData()
        {
            m_WorkflowID = m_OperationManager.CurrentConstructInfo.ID;
            BindDataPart1(null);
        }

        private void BindDataPart1(WorkflowPropertiesConstruct theWorkflowPrototype)
        {
            // CurrentConstruct is cleared before the fetch, and BindDataPart2 casts it right
            // after, so the fetch must fill it.
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstructProperties(ConstructType.Workflow, m_ServerID, m_WorkflowID, m_WorkflowID, m_TaskID, theWorkflowPrototype);

            BindDataPart2();
        }

        private void BindDataPart2()
        {
            UCScrollViewer.ScrollToHome();

            var theWorkflowConstruct = (WorkflowPropertiesConstruct)m_OperationManager.CurrentConstruct;
            m_InheritancePath = theWorkflowConstruct.TimeoutPropertiesInheritancePath;
            // False keeps these calls from refetching and looping back into this method.
            if (theWorkflowConstruct.TimeoutPropertiesSpecified)
                OverrideProperties(false);
            else
                InheritProperties(false);

            chkTimeoutEnabled.IsChecked = theWorkflowConstruct.TimeoutEnabled;
            // The amount is shown as plain integer text, for example 30. The unit maps to combo
            // index 0 Seconds, 1 Minutes, 2 Hours or 3 Days; a unit outside these leaves the
            // previous selection.
            txtTimeoutValue.Text = theWorkflowConstruct.Timeout.ToString();

            switch (theWorkflowConstruct.TimeoutUnit)
            {
                case TimeMeasure.Seconds:
                    cboTimeoutUnit.SelectedIndex = 0;
                    break;
                case TimeMeasure.Minutes:
                    cboTimeoutUnit.SelectedIndex = 1;
                    break;
                case TimeMeasure.Hours:
                    cboTimeoutUnit.SelectedIndex = 2;
                    break;
                case TimeMeasure.Days:
                    cboTimeoutUnit.SelectedIndex = 3;
                    break;
            }
        }

        public override void UnbindData()
        {
            var theWorkflowConstruct = (WorkflowPropertiesConstruct)m_OperationManager.CurrentConstruct;

            // An enabled pnlMain marks the timeout as specified here rather than inherited.
            theWorkflowConstruct.TimeoutPropertiesSpecified = pnlMain.IsEnabled;

            // When ParentID equals this literal GUID, the construct is given a new ID and
            // re-parented under the workflow being edited.
            if (theWorkflowConstruct.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
            {
                theWorkflowConstruct.ID = Guid.NewGuid().ToString();
                theWorkflowConstruct.ParentID = m_OperationManager.CurrentConstructInfo.ID;
            }

            theWorkflowConstruct.TimeoutEnabled = chkTimeoutEnabled.IsChecked.Value;
            // int.Parse throws FormatException on text such as "abc", so ValidateData must have
            // passed first. Surrounding spaces are accepted by both parses.
            theWorkflowConstruct.Timeout = int.Parse(txtTimeoutValue.Text);

            // An index of -1, or any index past 3, leaves TimeoutUnit at its fetched value.
            switch (cboTimeoutUnit.SelectedIndex)
            {
                case 0:
                    theWorkflowConstruct.TimeoutUnit = TimeMeasure.Seconds;
                    break;
                case 1:
                    theWorkflowConstruct.TimeoutUnit = TimeMeasure.Minutes;
                    break;
                case 2:
                    theWorkflowConstruct.TimeoutUnit = TimeMeasure.Hours;
                    break;
                case 3:
                    theWorkflowConstruct.TimeoutUnit = TimeMeasure.Days;
                    break;
            }
        }
        public override bool ValidateData()
        {
            int value = 0;
            // The text is trimmed before parsing. A value such as "12x", or one beyond the int
            // range, shows an error box, returns focus to the text box and fails validation;
            // negative numbers such as "-5" pass.
            if (!int.TryParse(txtTimeoutValue.Text.Trim(), out value))
            {
                MessageBox.Show(R.PropertiesTimeoutValidationInvalidValue, R.PropertiesWorkflowTimeoutTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                txtTimeoutValue.Focus();
                return false;
            }

            return true;
        }

        public override void HideInheritanceLinks()
        {
            pnlMain.IsEnabled = true;

            // Collapsing the first two rows hides the inherit and override links, and the enabled
            // pnlMain makes UnbindData save the timeout as specified.
            gridRow0.Height = new GridLength(0);
            gridRow1.Height = new GridLength(0);
        }

        protected override void InheritProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler)
            {
                // The construct is captured before BindDataPart1 nulls CurrentConstruct, then used
                // as the prototype with its Specified flag cleared.
                var theWorkflowPrototype = (WorkflowPropertiesConstruct)m_OperationManager.CurrentConstruct;
                theWorkflowPrototype.TimeoutPropertiesSpecified = false;
                BindDataPart1(theWorkflowPrototype);
            }

            inheritedPanel.Visibility = Visibility.Visible;
        }

        protected override void OverrideProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler)
            {
                BindDataPart1(null);
            }

            inheritedPanel.Visibility = Visibility.Collapsed;
        }

        private void overrideLink_Click(object sender, RoutedEventArgs e)
        {
            OverrideProperties(true);
        }

        private void inheritLink_Click(object sender, RoutedEventArgs e)
        {
            InheritProperties(true);
        }

        private void chkTimeoutEnabled_Checked(object sender, RoutedEventArgs e)
        {
            // Both handlers copy the box's current state, so the value controls follow it
            // whichever event fires.
            pnlControls.IsEnabled = chkTimeoutEnabled.IsChecked.Value;
        }

        private void chkTimeoutEnabled_Unchecked(object sender, RoutedEventArgs e)
        {
            pnlControls.IsEnabled = chkTimeoutEnabled.IsChecked.Value;
        }
    }
}
