/*
 * Edits a task's priority settings: one of six priority actions chosen by radio buttons, a maximum
 * instance count whose panel can be shown or collapsed, a wait time-out and a failure action. The
 * time-out and failure action live in two child controls created once in the constructor. Each
 * time a radio button is checked, RadioButton_Checked moves those children into the panel that
 * belongs to the checked action. The properties read and write the child controls directly, so
 * their values persist even while a child is in no panel.
 */
using System.Windows;
using System.Windows.Controls;
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;
using BelveNex.SMC.GUI.Utilities;

namespace BelveNex.SMC.GUI.TaskUCs.PriorityUCs
{
	public partial class TaskPrioritiesUC : UserControl
	{
        #region Private Member Variables

        /// <summary>
        /// Created once and reused, so their values survive being moved from one panel to another.
        /// </summary>
        PriorityWaitUC m_PriorityWaitUC;
        TaskFailureUC m_TaskFailureUC;

        #endregion
		
        #region Internal Properties

        internal TaskFailureAction TaskFailureAction
        {
            get { return m_TaskFailureUC.TaskFailureAction; }
            set { m_TaskFailureUC.TaskFailureAction = value; }
        }

        internal bool IsMaxTaskInstancesVisible
        {
            get
            {
                // Only Visible counts; Hidden and Collapsed both read as false.
                if (this.pnlMaxTaskInstances.Visibility == Visibility.Visible)
                    return true;
                return false;
            }
            set
            {
                // false collapses the panel, so it takes no layout space at all.
                if (value)
                    this.pnlMaxTaskInstances.Visibility = Visibility.Visible;
                else
                    this.pnlMaxTaskInstances.Visibility = Visibility.Collapsed;
            }
        }

        internal PriorityAction PriorityAction
        {
            get { return GetPriorityAction(); }
            set { SetPriorityAction(value); }
        }

        internal int MaxTaskInstances
        {
            // The explicit cast drops any fractional part of the control's value.
            get { return (int) this.numMaxTaskInstances.Value; }
            set { this.numMaxTaskInstances.Value = value; }
        }

        internal int PriorityWaitTimeOut
        {
            get { return m_PriorityWaitUC.Value; }
            set { m_PriorityWaitUC.Value = value; }
        }
        
        #endregion
        
        #region Constructors

        public TaskPrioritiesUC()
		{
			// Required to initialize variables
			InitializeComponent();
            
            // Built in code, not in the markup, so they appear only once RadioButton_Checked
            // places them in a panel.
            m_PriorityWaitUC = new PriorityWaitUC();
            m_TaskFailureUC = new TaskFailureUC();

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A value outside these six cases checks no button and leaves the previous selection.
        /// </summary>
        private void SetPriorityAction(PriorityAction m_PriorityAction)
        {
            switch (m_PriorityAction)
            {
                case PriorityAction.Abort:
                    this.radAbort.IsChecked = true;
                    break;

                case PriorityAction.HoldTillReady:
                    this.radHoldTillReady.IsChecked = true;
                    break;
                    
                case PriorityAction.HoldAbort:
                    this.radHoldAbort.IsChecked = true;
                    break;

                case PriorityAction.HoldInterruptRun:
                    this.radHoldInterruptRun.IsChecked = true;
                    break;

                case PriorityAction.InterruptInstances:
                    this.radInterruptInstances.IsChecked = true;
                    break;

                case PriorityAction.InterruptTasks:
                    this.radInterruptTasks.IsChecked = true;
                    break;
            }
        }

        private PriorityAction GetPriorityAction()
        {
            // Abort is the fallback when none of the five other buttons is checked, including when
            // no button is checked at all.
            if (this.radHoldTillReady.IsChecked.HasValue && this.radHoldTillReady.IsChecked.Value)
                return PriorityAction.HoldTillReady;
            else if (this.radHoldAbort.IsChecked.HasValue && this.radHoldAbort.IsChecked.Value)
                return PriorityAction.HoldAbort;
            else if (this.radHoldInterruptRun.IsChecked.HasValue && this.radHoldInterruptRun.IsChecked.Value)
                return PriorityAction.HoldInterruptRun;
            else if (this.radInterruptInstances.IsChecked.HasValue && this.radInterruptInstances.IsChecked.Value)
                return PriorityAction.InterruptInstances;
            else if (this.radInterruptTasks.IsChecked.HasValue && this.radInterruptTasks.IsChecked.Value)
                return PriorityAction.InterruptTasks;
            else
                return PriorityAction.Abort;
        }
		#endregion
        #region Events

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // A WPF element can have only one visual parent, and adding a child that still sits in
            // another panel throws InvalidOperationException. That is why all three panels are
            // cleared before any child is added.
            this.pnlHoldAbort.Children.Clear();
            this.pnlHoldInterruptRun.Children.Clear();
            this.pnlAbort.Children.Clear();
                     
            // HoldAbort shows both the wait and failure controls, HoldInterruptRun shows only the
            // wait control, and Abort shows only the failure control. HoldTillReady,
            // InterruptInstances and InterruptTasks leave all three panels empty.
            if (this.radHoldAbort.IsChecked.HasValue && this.radHoldAbort.IsChecked.Value)
            {
                this.pnlHoldAbort.Children.Add(m_PriorityWaitUC);
                this.pnlHoldAbort.Children.Add(m_TaskFailureUC);
            }
            else if (this.radHoldInterruptRun.IsChecked.HasValue && this.radHoldInterruptRun.IsChecked.Value)
            {
                this.pnlHoldInterruptRun.Children.Add(m_PriorityWaitUC);
            }
            else if (this.radAbort.IsChecked.HasValue && this.radAbort.IsChecked.Value)
            {
                this.pnlAbort.Children.Add(m_TaskFailureUC);
            }
        }
        #endregion
    }
}
