/*
 * Presents the three task-failure choices as radio buttons behind a single TaskFailureAction
 * property. The getter reads which button is checked, and the setter checks the button that
 * matches the value.
 */
using System.Windows.Controls;
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.TaskUCs.PriorityUCs
{
	/// <summary>
	/// Interaction logic for TaskFailureUC.xaml
	/// </summary>
    public partial class TaskFailureUC : UserControl
	{
        #region Internal Properties

        internal TaskFailureAction TaskFailureAction
        {
            get { return GetTaskFailureAction(); }
            set { SetTaskFailureAction(value); }
        }

        #endregion


        #region Constructors

        public TaskFailureUC()
		{
			// Required to initialize variables
			InitializeComponent();
		}

        #endregion

        #region Private Methods

        private TaskFailureAction GetTaskFailureAction()
        {
            // Return-result is tested first, then succeed. Everything else gives MarkAsFailure,
            // including radFail being checked, no button being checked, or an indeterminate null
            // state.
            if (this.radReturnResult.IsChecked.HasValue && this.radReturnResult.IsChecked.Value)
                return TaskFailureAction.ReturnResultFail;
            else if (this.radSucceed.IsChecked.HasValue && this.radSucceed.IsChecked.Value)
                return TaskFailureAction.MarkAsSuccess;
            else
                return TaskFailureAction.MarkAsFailure;
        }

        private void SetTaskFailureAction(TaskFailureAction m_TaskFailureAction)
        {
            // A value outside these three cases checks no button, so the previous selection stays.
            switch (m_TaskFailureAction)
            {
                case TaskFailureAction.MarkAsFailure:
                    this.radFail.IsChecked = true;
                    break;

                case TaskFailureAction.ReturnResultFail:
                    this.radReturnResult.IsChecked = true;
                    break;

                case TaskFailureAction.MarkAsSuccess:
                    this.radSucceed.IsChecked = true;
                    break;
            }

        }
		#endregion

    }
}
