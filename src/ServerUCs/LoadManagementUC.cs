using System.Windows;
using System.Windows.Controls;
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;


namespace BelveNex.SMC.GUI.ServerUCs
{
    /// <summary>
    ///     Interaction logic for LoadManagementUC.xaml
    /// </summary>
    public partial class LoadManagementUC
        : PropertyDetailUCBase
    {
        #region Constructors

        /// <summary>
        ///     Constructs an instance of the Load Management UC
        /// </summary>
        public LoadManagementUC()
        {
            InitializeComponent();
            m_HelpTopic = HelpTopics.AdvConfigLoadMgmtDlg;
        }

        #endregion

        #region Overrides

        /// <summary>
        ///     Called to bind data to the UI elements
        /// </summary>
        public override void BindData()
        {
            UCScrollViewer.ScrollToHome();

            // Get the server properties that are in the store
            m_OperationManager.CurrentConstruct = null;

            m_OperationManager.FetchConstruct(
                ConstructType.ServerPropertiesConstructType,
                m_OperationManager.CurrentConstructInfo.ID);

            var theConstruct = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;

            // If the value is zero then uncheck the checkbox
            if (theConstruct.MaximumRunningWorkflows == 0)
            {
                // A stored zero means no limit. The up-down keeps whatever value it already held.
                chkLimitWorkflows.IsChecked = false;
            }
            else
            {
                chkLimitWorkflows.IsChecked = true;
                numLimitWorkflows.Value = theConstruct.MaximumRunningWorkflows;
            }

            // If the value is zero then uncheck the checkbox
            if (theConstruct.WorkflowDelayAfterStartup == 0)
            {
                // Zero means no delay. The up-down is left as it was.
                chkStartupDelay.IsChecked = false;
            }
            else
            {
                chkStartupDelay.IsChecked = true;
                numStartupDelay.Value = theConstruct.WorkflowDelayAfterStartup;
            }
        }

        /// <summary>
        ///     Called when the user hits the Apply Button
        ///     and we need to get all the data from the UI
        ///     and move it to the construct for storage
        /// </summary>
        public override void UnbindData()
        {
            // This uses the construct fetched in BindData, so BindData must have run first.
            var theConstruct = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;

            // Get each checkbox and copy its info
            if (chkLimitWorkflows.IsChecked == true) theConstruct.MaximumRunningWorkflows = (int)numLimitWorkflows.Value;
            else theConstruct.MaximumRunningWorkflows = 0;

            // Unchecked stores 0, the same value BindData reads as off. Checked with a value of 0
            // also stores 0, so it reloads unchecked. The delay is in seconds, per the check box
            // label.
            if (chkStartupDelay.IsChecked == true) theConstruct.WorkflowDelayAfterStartup = (int)numStartupDelay.Value;
            else theConstruct.WorkflowDelayAfterStartup = 0;
        }

        #endregion
    }
}
