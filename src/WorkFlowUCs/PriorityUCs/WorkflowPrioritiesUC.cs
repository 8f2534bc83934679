/*
 * Lets the user choose how a workflow reacts to priority conflicts through a group of radio
 * buttons. It exposes that choice, the maximum instance count and two child settings as internal
 * properties. One PriorityWaitUC and one WorkflowFailureUC are created in the constructor and kept
 * for the control's life, and RadioButton_Checked moves them into whichever option panel needs
 * them. WorkflowFailureAction and PriorityWaitTimeOut read and write those children whether or not
 * they are shown. PriorityAction maps between the enum and the radio buttons in both directions.
 */
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Utilities;
using System.Windows.Controls;

namespace BelveNex.SMC.GUI.WorkFlowUCs.PriorityUCs
{
    /// <summary>
    /// Interaction logic for WorkflowPrioritiesUC.xaml
    /// </summary>
    public partial class WorkflowPrioritiesUC : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// These are single shared instances. A WPF element can have only one parent panel at a
        /// time, which is why RadioButton_Checked detaches them before placing them again.
        /// </summary>
        PriorityWaitUC m_PriorityWaitUC;
        WorkflowFailureUC m_WorkflowFailureUC;

        #region Public Properties

        /// <summary>
        /// Gets or sets the workflow failure action.
        /// </summary>
        /// <value>The workflow failure action.</value>
        internal WorkflowFailureAction WorkflowFailureAction
        {
            get
            {
                // Forwards to the child, which holds the value even when it is not currently in
                // any panel.
                return m_WorkflowFailureUC.WorkflowFailureAction;
            }
            set
            {
                m_WorkflowFailureUC.WorkflowFailureAction = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the maximum workflow instances panel is visible or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the maximum workflow instances panel is visible; otherwise, <c>false</c>.
        /// </value>
        internal bool IsMaxWorkflowInstancesVisible
        {
            get
            {
                // Only Visible counts as shown; Hidden and Collapsed both read as false.
                if (pnlMaxWorkflowInstances.Visibility == System.Windows.Visibility.Visible)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value == true)
                {
                    pnlMaxWorkflowInstances.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    // Collapsed rather than Hidden, so the panel takes no layout space while not
                    // shown.
                    pnlMaxWorkflowInstances.Visibility = System.Windows.Visibility.Collapsed;

                }
            }
        }
        /// <summary>
        /// Gets or sets the selected priority action.
        /// </summary>
        /// <value>The selected priority action.</value>
        internal PriorityAction PriorityAction
        {
            get
            {
                return GetPriorityAction();
            }
            set
            {
                SetPriorityAction(value);
            }
        }

        /// <summary>
        /// Gets or sets the maximum workflow instances.
        /// </summary>
        /// <value>The maximum workflow instances.</value>
        internal int MaxWorkflowInstances
        {
            get
            {
                return (int)numMaxWorkflowInstances.Value;
            }
            set
            {
                numMaxWorkflowInstances.Value = value;
            }
        }
        /// <summary>
        /// Gets or sets the max value of Wait time out.
        /// </summary>
        /// <value>The max value of Wait time out.</value>
        internal int PriorityWaitTimeOut
        {
            get
            {
                // Forwards to the shared wait control's Value, the same instance that appears
                // under the HoldAbort or HoldInterruptRun options.
                return m_PriorityWaitUC.Value;
            }
            set
            {
                m_PriorityWaitUC.Value = value;
            }
        }
        #endregion

        #region Constructors

        public WorkflowPrioritiesUC()
        {
            InitializeComponent();
            // Created after InitializeComponent but not placed in any panel; they are attached
            // only when a radio button whose option uses them is checked.
            m_PriorityWaitUC = new PriorityWaitUC();
            m_WorkflowFailureUC = new WorkflowFailureUC();
        }
        #endregion Constructors

        #region Private Methods

        /// <summary>
        /// Sets the priority action option state.
        /// </summary>
        /// <param name="m_PriorityAction">The state to set.</param>
        private void SetPriorityAction(PriorityAction m_PriorityAction)
        {
            // Checks the radio button matching the enum value; a value not listed here leaves the
            // current selection as it is.
            switch (m_PriorityAction)
            {
                case PriorityAction.Abort:
                    radAbort.IsChecked = true;
                    break;
                case PriorityAction.HoldTillReady:
                    radHoldTillReady.IsChecked = true;
                    break;
                case PriorityAction.HoldAbort:
                    radHoldAbort.IsChecked = true;
                    break;
                case PriorityAction.HoldInstanceRun:
                    radHoldInterruptRun.IsChecked = true;
                    break;
                case PriorityAction.InterruptInstances:
                    radInterruptInstances.IsChecked = true;
                    break;
                case PriorityAction.InterruptWorkflows:
                    radInterruptWorkflows.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Gets the state of the priority action options.
        /// </summary>
        /// <returns>The selected priority action.</returns>
        private PriorityAction GetPriorityAction()
        {
            // The buttons are tested in a fixed order and the first checked one wins; a
            // three-state null counts as unchecked. With nothing checked, as on a fresh control,
            // the method falls through and reports Abort, the same as an explicit Abort selection.
            if (radHoldTillReady.IsChecked.HasValue && radHoldTillReady.IsChecked.Value == true)
            {
                return PriorityAction.HoldTillReady;
            }
            else if (radHoldAbort.IsChecked.HasValue && radHoldAbort.IsChecked.Value == true)
            {
                return PriorityAction.HoldAbort;
            }
            else if (radHoldInterruptRun.IsChecked.HasValue && radHoldInterruptRun.IsChecked.Value == true)
            {
                return PriorityAction.HoldInstanceRun;
            }
            else if (radInterruptInstances.IsChecked.HasValue && radInterruptInstances.IsChecked.Value == true)
            {
                return PriorityAction.InterruptInstances;
            }
            else if (radInterruptWorkflows.IsChecked.HasValue && radInterruptWorkflows.IsChecked.Value == true)
            {
                return PriorityAction.InterruptWorkflows;
            }
            else if (radAbort.IsChecked.HasValue && radAbort.IsChecked.Value == true)
            {
                return PriorityAction.Abort;
            }
            return PriorityAction.Abort;
        }

        private void RadioButton_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // All three panels are emptied first so each shared child is detached before being
            // added again. Adding one that is still inside another panel would throw.
            pnlHoldAbort.Children.Clear();
            pnlHoldInterruptRun.Children.Clear();
            pnlAbort.Children.Clear();
            if (radHoldAbort.IsChecked.HasValue && radHoldAbort.IsChecked.Value == true)
            {
                // HoldAbort shows both the wait and the failure settings.
                pnlHoldAbort.Children.Add(m_PriorityWaitUC);
                pnlHoldAbort.Children.Add(m_WorkflowFailureUC);
            }
            else if (radHoldInterruptRun.IsChecked.HasValue && radHoldInterruptRun.IsChecked.Value == true)
            {
                // HoldInterruptRun shows only the wait setting.
                pnlHoldInterruptRun.Children.Add(m_PriorityWaitUC);
            }
            else if (radAbort.IsChecked.HasValue && radAbort.IsChecked.Value == true)
            {
                // Abort shows only the failure setting, while HoldTillReady and both interrupt
                // options leave all three panels empty.
                pnlAbort.Children.Add(m_WorkflowFailureUC);
            }
        }
        #endregion
    }
}
