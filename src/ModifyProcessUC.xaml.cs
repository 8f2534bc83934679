/*
 * Edits the command line, working directory, environment variables and run-as account of the
 * current process object. BindData copies those values into the controls, and UnbindData writes
 * the trimmed values back. The Apply handler validates, unbinds, accepts and sends the changes,
 * pauses for m_WaitPeriod, then navigates back and raises the update event. The constructor sets
 * the help topic and attaches a one-time hook that focuses and selects the command text once
 * layout has run.
 */
using System;
using System.Windows;
using System.Windows.Controls;

// Belvenex Namespaces
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI
{
    public partial class ModifyProcessUC : PropertyDetailUCBase
    {
        public ModifyProcessUC()
            : base()
        {
            InitializeComponent();
            m_HelpTopic = HelpTopics.EditProcessExecute;

            // hook up last layout update
            txtProcessCommand.LayoutUpdated += txtProcessCommand_LayoutUpdated;
        }
        
        public override void BindData()
        {
            // The current object must be a ProcessConstruct, otherwise the cast throws.
            ProcessConstruct _ProcessConstruct = (ProcessConstruct)m_OperationManager.CurrentConstruct;
            txtProcessCommand.Text = _ProcessConstruct.CommandLine;
            txtWorkingDirectory.Text = _ProcessConstruct.WorkingDirectory;
            txtEnvironmentVariables.Text = _ProcessConstruct.EnvironmentVariables;

            // Indices 0 to 2 must follow the order of the items in the combo box, matching
            // UnbindData; an unrecognised value selects index 0.
            switch (_ProcessConstruct.RunProcessAs)
            {
                case RunProcessAs.RunAsLoggedOnUser: cboRunningContext.SelectedIndex = 0; break;
                case RunProcessAs.RunAsMSAccount: cboRunningContext.SelectedIndex = 1; break;
                case RunProcessAs.RunAsSystemAccount: cboRunningContext.SelectedIndex = 2; break;
                default: cboRunningContext.SelectedIndex = 0; break;
            }
        }

        public override void UnbindData()
        {
            ProcessConstruct _ProcessConstruct = (ProcessConstruct)m_OperationManager.CurrentConstruct;
            _ProcessConstruct.CommandLine = txtProcessCommand.Text.Trim();
            _ProcessConstruct.WorkingDirectory = txtWorkingDirectory.Text.Trim();
            _ProcessConstruct.EnvironmentVariables = txtEnvironmentVariables.Text.Trim();

            // Any other index, including -1 when nothing is selected, saves as running under the
            // logged-on user.
            switch (cboRunningContext.SelectedIndex)
            {
                case 0: _ProcessConstruct.RunProcessAs = RunProcessAs.RunAsLoggedOnUser; break;
                case 1: _ProcessConstruct.RunProcessAs = RunProcessAs.RunAsMSAccount; break;
                case 2: _ProcessConstruct.RunProcessAs = RunProcessAs.RunAsSystemAccount; break;
                default: _ProcessConstruct.RunProcessAs = RunProcessAs.RunAsLoggedOnUser; break;
            }
        }

        public override bool ValidateData()
        {
            // validate the process command
            if (string.IsNullOrEmpty(txtProcessCommand.Text.Trim()))
            {
                System.Windows.MessageBox.Show(BelveNex.Resources.SMC.GUI.R.ModifyProcessUCValidationMessage, BelveNex.Resources.SMC.GUI.R.ModifyProcessUCValidationTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                txtProcessCommand.Focus();
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Hook up the last layout to select all the text after rendering is complete
        /// </summary>
        private void txtProcessCommand_LayoutUpdated(object sender, EventArgs e)
        {
            txtProcessCommand.Focus();
            txtProcessCommand.SelectAll();
            // Detaching limits this to the first layout pass; LayoutUpdated fires after every
            // layout, so staying attached would keep taking focus and resetting the selection.
            txtProcessCommand.LayoutUpdated -= txtProcessCommand_LayoutUpdated;
        }

        protected override void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // A failure in any step goes to the exception manager and skips the remaining steps,
            // so the view stays open.
            try
            {
                if (ValidateData())
                {
                    UnbindData();
                    m_OperationManager.AcceptChangesToCurrentConstruct();
                    m_OperationManager.SendCurrentConstructsChanges();
                    // Give the remote service a moment to refresh
                    System.Threading.Thread.Sleep(m_WaitPeriod);
                    RaiseBackNavigationRequested();
                    RaiseUpdateClicked();
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }
    }
}
