/*
 * Shows and edits the general details of the repository construct selected in the operation
 * manager. BindData fetches the construct afresh and fills in its name, completion state, audit
 * fields, ID and global enabled flag. It then hides or disables controls by construct type and
 * licence. ValidateData rejects a blank name. UnbindData writes the name, completion state and
 * enabled flag back to the construct BindData fetched, and copies the name onto the construct
 * info, so BindData must have run first.
 */
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC.GUI;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace BelveNex.SMC.GUI.RepositoryUCs
{
    /// <summary>
    /// Interaction logic for DetailsUC.xaml
    /// </summary>
    public partial class DetailsUC : PropertyDetailUCBase
    {
        public DetailsUC()
        {
            InitializeComponent();
            m_HelpTopic = BelveNex.Utilities.v11.HelpTopics.MDI_ObjectRepositoryDetails;
        }

        public override void BindData()
        {
            UCScrollViewer.ScrollToHome();
            // Cleared before the fetch so that the cast below does not pick up a construct left
            // over from an earlier bind.
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstruct(m_OperationManager.CurrentConstructInfo);
            AutomationConstruct ac = (AutomationConstruct)m_OperationManager.CurrentConstruct;

            //Name and Completion State
            txtName.Text = (ac).Name;
            // The enum's integer value is used as the list index, so the combo box items must
            // follow the CompletionState order.
            cboCompletionState.SelectedIndex = (int)ac.CompletionState;            

            lblCreatedByValue.Text = m_OperationManager.GetUsernameFromID(ac.CreatedBy);
            // Stored times are converted to local time and shown in the culture's general date and
            // long time pattern.
            lblCreatedOnValue.Text = ac.CreatedOn.ToLocalTime().ToString("G");
            lblModifiedOnValue.Text = ac.ModifiedOn.ToLocalTime().ToString("G");
            lblVersionDateValue.Text = ac.VersionDate.ToLocalTime().ToString("G");
            txtID.Text = (ac).ID;
            
            chkGloballyEnabled.IsChecked = ac.Enabled;
            // Shown and enabled again on every bind, since the checks below hide or disable them.
            chkGloballyEnabled.Visibility = Visibility.Visible;
            txtName.IsEnabled = true;
            pnlCompletionState.Visibility = Visibility.Visible;

            // Only Task, Group and Agent change the defaults set above; every other type keeps all
            // controls editable.
            switch ((ac).Type)
            {
                case ConstructType.Task:
                    chkGloballyEnabled.Visibility = Visibility.Collapsed;
                    break;
                case ConstructType.Group:
                    txtName.IsEnabled = false;
                    break;
                case ConstructType.Agent:
                    AgentConstruct acAgent = (AgentConstruct)ac;
                    if (acAgent.AgentType == AgentType.Fileless)
                    {
                        txtName.IsEnabled = false;
                    }
                    break;
            }

            if (m_OperationManager.EnableFeature(LicensedFeature.StatusViewer))
            {
                cboCompletionState.IsEnabled = true;
            }
            else
            {
                cboCompletionState.IsEnabled = false;
            }

            // The negated chain is true for Agent, Group, Macro and Script, and the second test
            // adds Task. The panel is therefore hidden for those five types and stays visible for
            // any other type.
            if (!(ac.Type != ConstructType.Agent && ac.Type != ConstructType.Group && ac.Type != ConstructType.Macro && ac.Type != ConstructType.Script) || ac.Type == ConstructType.Task)
            {
                pnlCompletionState.Visibility = Visibility.Collapsed;
            }
        }

        public override void UnbindData()
        {
            AutomationConstruct ac = (AutomationConstruct)m_OperationManager.CurrentConstruct;
            AutomationConstruct acInfo = m_OperationManager.CurrentConstructInfo;

            ac.Name = txtName.Text.Trim();
            // This is the reverse of the index mapping in BindData.
            ac.CompletionState = (CompletionState)cboCompletionState.SelectedIndex;
            // IsChecked is a nullable bool, and reading Value needs it to hold true or false.
            ac.Enabled = chkGloballyEnabled.IsChecked.Value;

            //Need to update the construct info for immediate name update
            acInfo.Name = txtName.Text.Trim();
        }

        public override bool ValidateData()
        {
            // Trimming first means a name made only of spaces also counts as missing.
            if (String.IsNullOrEmpty(txtName.Text.Trim()))
            {
                MessageBox.Show(R.PropertiesDetailValidationName, R.PropertiesDetailsTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                txtName.Focus();
                return false;
            }
            return true;
        }
    }
}
