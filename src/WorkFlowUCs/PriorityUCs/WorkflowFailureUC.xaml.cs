/*
 * Lets the user pick a WorkflowFailureAction with three radio buttons; the WorkflowFailureAction
 * property passes its reads and writes to the private get and set methods, which map between enum
 * values and buttons.
 */
using System.Windows.Controls;
using BelveNex.Constructs.v11;

namespace BelveNex.SMC.GUI.WorkFlowUCs.PriorityUCs
{
    /// <summary>
    /// Interaction logic for WorkflowFailureUC.xaml
    /// </summary>
    public partial class WorkflowFailureUC : System.Windows.Controls.UserControl
    {
        #region Properties
        internal WorkflowFailureAction WorkflowFailureAction
        {
            get { return this.GetWorkflowFailureAction(); }
            set { this.SetWorkflowFailureAction(value); }
        }
        #endregion

        #region Constructor
        public WorkflowFailureUC()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// ReturnResult is tested first, then Succeeded; if neither is checked, whether radFail is
        /// checked or no button is, the result is Fail.
        /// </summary>
        private WorkflowFailureAction GetWorkflowFailureAction()
        {
            if (this.radReturnResult.IsChecked.HasValue && this.radReturnResult.IsChecked.Value)
                return WorkflowFailureAction.ReturnResult;
            else if (this.radSucceed.IsChecked.HasValue && this.radSucceed.IsChecked.Value)
                return WorkflowFailureAction.Succeeded;
            else
                return WorkflowFailureAction.Fail;
        }

        /// <summary>
        /// Only the matching button is set to checked; a value outside the three handled cases
        /// leaves every button as it was.
        /// </summary>
        private void SetWorkflowFailureAction(WorkflowFailureAction m_WorkflowFailureAction)
        {
            switch (m_WorkflowFailureAction)
            {
                case WorkflowFailureAction.Fail:
                    this.radFail.IsChecked = true;
                    break;
                case WorkflowFailureAction.ReturnResult:
                    this.radReturnResult.IsChecked = true;
                    break;
                case WorkflowFailureAction.Succeeded:
                    this.radSucceed.IsChecked = true;
                    break;
            }
        }
        #endregion
    }
}
