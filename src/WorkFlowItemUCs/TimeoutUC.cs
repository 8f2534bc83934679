/*
 * Edits the timeout settings of a workflow item. BindData fetches the item's properties construct
 * into the operation manager. BindDataPart2 copies its enabled flag, value and unit into the
 * checkbox, text box and unit combo, and UnbindData writes them back. The operation manager's
 * CurrentConstruct is the shared state that every method reads or replaces. Switching between
 * inherited and overridden settings refetches the construct through BindDataPart1, passing the
 * current construct as a prototype only when inheriting, and shows or collapses inheritedPanel.
 */
using BelveNex.Constructs.v11;
using System.Windows;
using BelveNex.Resources.SMC.GUI;
using System.Windows.Controls;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.WorkFlowItemUCs
{
    /// <summary>
    /// Interaction logic for TimeoutUC.xaml
    /// </summary>
    public partial class TimeoutUC : BelveNex.SMC.GUI.PropertyDetailUCBase
    {
        /// <summary>
        /// Write-only; the stored ID is one of the keys BindDataPart1 hands to
        /// FetchConstructProperties, so it needs to be set before BindData runs.
        /// </summary>
        public string WorkflowID { set { m_WorkflowID = value; } }

        public TimeoutUC()
            : base()
        {
            InitializeComponent();

            m_HelpTopic = BelveNex.Utilities.v11.HelpTopics.WorkflowItemTimeout;
            // Starts disabled to match an unchecked checkbox, and the Checked and Unchecked
            // handlers keep it in step. Binding TimeoutEnabled = true fires Checked and enables
            // the panel, while false leaves it disabled.
            pnlControls.IsEnabled = false;
        }

        #region "Bind/Unbind"
        public override void BindData()
        {
            // The item ID is captured once here and reused by every later refetch through
            // BindDataPart1, including those from the inherit and override links.
            m_WorkflowItemID = m_OperationManager.CurrentConstructInfo.ID;
            BindDataPart1(null);
        }
        private void BindDataPart1(WorkflowItemPropertiesConstruct theWorkflowItemPrototype)
        {

            // Resetting the CurrentConstruct
            m_OperationManager.CurrentConstruct = null;

            // A null prototype comes from BindData and OverrideProperties, while InheritProperties
            // passes the current construct with TimeoutPropertiesSpecified already set to false.
            // BindDataPart2 then casts whatever construct this call leaves in CurrentConstruct.
            m_OperationManager.FetchConstructProperties(ConstructType.WorkflowItemPropertiesConstruct,
                                                m_ServerID,
                                                m_WorkflowID,
                                                m_AgentID,
                                                m_TaskID,
                                                m_WorkflowItemID,
                                                theWorkflowItemPrototype);
            BindDataPart2();
        }
        /// <summary>
        /// BindDataPart2
        /// </summary>
        public void BindDataPart2()
        {
            // Each rebind scrolls back to the top so the refreshed fields start in view.
            UCScrollViewer.ScrollToHome();

            WorkflowItemPropertiesConstruct theCurrentConstruct =
                (WorkflowItemPropertiesConstruct)m_OperationManager.CurrentConstruct;

            m_InheritancePath = theCurrentConstruct.TimeoutPropertiesInheritancePath;
            // Passing false makes these calls only show or collapse inheritedPanel; true would
            // call BindDataPart1 again, which calls back into this method.
            if (theCurrentConstruct.TimeoutPropertiesSpecified == true)
                OverrideProperties(false);
            else
                InheritProperties(false);

            chkTimeoutEnabled.IsChecked = theCurrentConstruct.TimeoutEnabled;
            txtTimeoutValue.Text = theCurrentConstruct.Timeout.ToString();
            // Maps the unit to a combo index: Seconds 0, Minutes 1, Hours 2, Days 3. UnbindData
            // applies the reverse mapping, so the combo's item order has to match; any other unit
            // leaves the selection unchanged.
            switch (theCurrentConstruct.TimeoutUnit)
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

        /// <summary>
        /// UnbindData
        /// </summary>
        public override void UnbindData()
        {
            WorkflowItemPropertiesConstruct theCurrentConstruct =
                (WorkflowItemPropertiesConstruct)m_OperationManager.CurrentConstruct;

            // The flag follows pnlMain's enabled state, so after HideInheritanceLinks has run it
            // is saved as true.
            theCurrentConstruct.TimeoutPropertiesSpecified = pnlMain.IsEnabled;
            if (theCurrentConstruct.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
            {
                // Inherited - a new construct had been created, need to specify ID and ParentID
                theCurrentConstruct.ID = System.Guid.NewGuid().ToString();
                // The new ParentID comes from the same CurrentConstructInfo.ID that BindData
                // stored as m_WorkflowItemID.
                theCurrentConstruct.ParentID = m_OperationManager.CurrentConstructInfo.ID;
            }

            theCurrentConstruct.TimeoutEnabled = chkTimeoutEnabled.IsChecked.Value;
            // int.Parse throws on text that is not a whole number in Int32 range; ValidateData is
            // the check that reports such text to the user.
            theCurrentConstruct.Timeout = int.Parse(txtTimeoutValue.Text);
            // An index outside 0 to 3, such as -1 with nothing selected, leaves TimeoutUnit as it
            // was.
            switch (cboTimeoutUnit.SelectedIndex)
            {
                case 0:
                    theCurrentConstruct.TimeoutUnit = TimeMeasure.Seconds;
                    break;
                case 1:
                    theCurrentConstruct.TimeoutUnit = TimeMeasure.Minutes;
                    break;
                case 2:
                    theCurrentConstruct.TimeoutUnit = TimeMeasure.Hours;
                    break;
                case 3:
                    theCurrentConstruct.TimeoutUnit = TimeMeasure.Days;
                    break;
            }

        }

        #endregion "Bind/Unbind"

        public override bool ValidateData()
        {
            int tempTimeout = 0;

            // Surrounding spaces are trimmed, so " 30 " passes, as do 0 and negative numbers.
            // Input such as "abc", or a value beyond Int32 range, shows the message, puts focus
            // back on the text box and returns false.
            if (!int.TryParse(txtTimeoutValue.Text.Trim(), out tempTimeout))
            {
                MessageBox.Show(R.PropertiesTimeoutValidationInvalidValue,
                    R.PropertiesTimeoutTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                txtTimeoutValue.Focus();
                return false;
            }
            return true;
        }

        public override void HideInheritanceLinks()
        {
            pnlMain.IsEnabled = true;
            // Zero-height rows hide the first two grid rows, and pnlMain is enabled so the fields
            // stay editable without the links.
            gridRow0.Height = new GridLength(0);
            gridRow1.Height = new GridLength(0);
        }

        protected override void InheritProperties(bool CalledFromEventHandler)
        {
            // Only a click refetches; the false path from BindDataPart2 just updates the panel's
            // visibility.
            if (CalledFromEventHandler == true)
            {
                WorkflowItemPropertiesConstruct theCurrentConstruct =
                (WorkflowItemPropertiesConstruct)m_OperationManager.CurrentConstruct;

                theCurrentConstruct.TimeoutPropertiesSpecified = false;

                // The current construct, with its flag cleared, goes to FetchConstructProperties
                // as the prototype, and the result is rebound.
                BindDataPart1(theCurrentConstruct);
            }

            inheritedPanel.Visibility = Visibility.Visible;
        }

        protected override void OverrideProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler == true)
            {
                // Refetching with no prototype reloads the item's construct and rebinds the
                // fields.
                BindDataPart1(null);
            }

            inheritedPanel.Visibility = Visibility.Collapsed;
        }


        void overrideLink_Click(object sender, RoutedEventArgs e)
        {
            OverrideProperties(true);
        }

        void inheritLink_Click(object sender, RoutedEventArgs e)
        {
            InheritProperties(true);
        }

        void chkTimeoutEnabled_Checked(object sender, RoutedEventArgs e)
        {
            // Both checkbox handlers do the same thing: the unit and value controls are editable
            // only while the timeout is enabled.
            pnlControls.IsEnabled = chkTimeoutEnabled.IsChecked.Value;
        }

        void chkTimeoutEnabled_Unchecked(object sender, RoutedEventArgs e)
        {
            pnlControls.IsEnabled = chkTimeoutEnabled.IsChecked.Value;
        }
    }
}
