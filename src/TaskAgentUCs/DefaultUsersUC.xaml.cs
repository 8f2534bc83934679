/*
 * Edits the default run-as user settings of a task agent: username, password, domain, logon and
 * unlock scripts, keystroke delay and the SAS flag. BindData takes the agent ID from the operation
 * manager's current construct info. BindDataPart1 clears the current construct and refetches it,
 * and BindDataPart2 copies its fields into the controls; UnbindData later copies the controls back
 * into the same construct. The inherit and override links both refetch through BindDataPart1, and
 * the inherit path first clears DefaultUserPropertiesSpecified and passes the construct in as a
 * prototype. Whether the values are saved as overridden follows the enabled state of pnlMain.
 */
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BelveNex.SMC.GUI.TaskAgentUCs
{
    /// <summary>
    /// Interaction logic for DefaultUsersUC.xaml
    /// </summary>
    public partial class DefaultUsersUC : PropertyDetailUCBase
    {
        public DefaultUsersUC()
        {
            this.InitializeComponent();

            this.m_HelpTopic = HelpTopics.PropertiesDefaultUser;
        }

        public override void BindData()
        {
            // The agent ID is captured once here and reused by every later refetch in
            // BindDataPart1, including refetches started by the inherit and override links.
            this.m_AgentID = this.m_OperationManager.CurrentConstructInfo.ID;

            this.BindDataPart1(null);
        }

        /// <summary>
        /// Clearing CurrentConstruct before the fetch means BindDataPart2 reads only what
        /// FetchConstructProperties leaves there. A plain reload passes a null prototype;
        /// InheritProperties passes the current construct with its DefaultUserPropertiesSpecified
        /// flag already cleared.
        /// </summary>
        private void BindDataPart1(AgentPropertiesConstruct theAgentPrototype)
        {
            this.m_OperationManager.CurrentConstruct = null;
            this.m_OperationManager.FetchConstructProperties(ConstructType.TaskAgent, this.m_ServerID, this.m_WorkflowID, this.m_AgentID, this.m_TaskID, theAgentPrototype);
            this.BindDataPart2();
        }

        private void BindDataPart2()
        {
            this.UCScrollViewer.ScrollToHome();

            // retrieve the construct object manager
            AgentPropertiesConstruct AgentConstruct = (AgentPropertiesConstruct)this.m_OperationManager.CurrentConstruct;
            this.m_InheritancePath = AgentConstruct.DefaultUserPropertiesInheritancePath;

            // Both calls pass false, so they only toggle inheritedPanel; passing true would call
            // BindDataPart1 again and loop back into this method.
            if (AgentConstruct.DefaultUserPropertiesSpecified)
                this.OverrideProperties(false);
            else
                this.InheritProperties(false);

            this.txtUsername.Text = AgentConstruct.DefaultRunAsUserName;
            this.txtPassword.Password = AgentConstruct.DefaultRunAsPassword;
            this.txtDomain.Text = AgentConstruct.DefaultRunAsDomain;
            this.txtLogon.Text = AgentConstruct.LogonScript;
            this.txtUnlock.Text = AgentConstruct.UnlockScript;
            this.numDelay.Value = AgentConstruct.LogonScriptKeystrokeDelay;
            this.chkEnableSAS.IsChecked = AgentConstruct.EnableSAS;
        }

        /// <summary>
        /// Writes the controls into the construct fetched by the last BindDataPart1, so it must run
        /// after BindData.
        /// </summary>
        public override void UnbindData()     // pass GUI data into construct objectmanagers
        {
            // retrieve the construct object manager
            var AgentConstruct = (AgentPropertiesConstruct)this.m_OperationManager.CurrentConstruct;
            // The enabled state of pnlMain, not the visibility of inheritedPanel, decides whether
            // these settings are stored as specified (enabled) or inherited (disabled).
            AgentConstruct.DefaultUserPropertiesSpecified = this.pnlMain.IsEnabled;

            // When ParentID equals this fixed GUID string, the construct gets a freshly generated
            // ID and is re-parented under the current construct info's ID before the field values
            // are copied.
            if (AgentConstruct.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
            {
                AgentConstruct.ID = Guid.NewGuid().ToString();
                AgentConstruct.ParentID = this.m_OperationManager.CurrentConstructInfo.ID;
            }

            AgentConstruct.DefaultRunAsUserName = this.txtUsername.Text;
            AgentConstruct.DefaultRunAsPassword = this.txtPassword.Password;
            AgentConstruct.DefaultRunAsDomain = this.txtDomain.Text;
            AgentConstruct.LogonScript = this.txtLogon.Text;
            AgentConstruct.UnlockScript = this.txtUnlock.Text;
            AgentConstruct.LogonScriptKeystrokeDelay = (int)this.numDelay.Value;
            AgentConstruct.EnableSAS = this.chkEnableSAS.IsChecked.Value;
        }

        public override void HideInheritanceLinks()
        {
            // Forcing pnlMain on means the next UnbindData records these settings as specified;
            // the two grid rows with zero height no longer show.
            this.pnlMain.IsEnabled = true;

            this.gridRow0.Height = new System.Windows.GridLength(0);
            this.gridRow1.Height = new System.Windows.GridLength(0);
        }

        protected override void InheritProperties(bool CalledFromEventHandler)
        {
            // From a link click, the flag is cleared on the live construct and that construct
            // becomes the prototype for the refetch. With false, only the panel visibility
            // changes.
            if (CalledFromEventHandler)
            {
                // reset construct override attribute, reload default properties
                var AgentConstruct = (AgentPropertiesConstruct)this.m_OperationManager.CurrentConstruct;
                AgentConstruct.DefaultUserPropertiesSpecified = false;
                this.BindDataPart1(AgentConstruct);
            }

            this.inheritedPanel.Visibility = Visibility.Visible;
        }

        protected override void OverrideProperties(bool CalledFromEventHandler)
        {
            // From a link click, this is a plain reload with a null prototype.
            // DefaultUserPropertiesSpecified is not set here; UnbindData takes it from pnlMain.
            if (CalledFromEventHandler)
            {
                // reload current properties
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

        private void logonLink_Click(object sender, RoutedEventArgs e)
        {
            // Fills the logon box with a preset keystroke template that uses the {USERNAME} and
            // {PASSWORD} placeholders. The unlock link writes the same template into its own box.
            this.txtLogon.Text = "{ALT}u{USERNAME}{ALT}p{PASSWORD}{ENTER}";
        }

        private void unlockLink_Click(object sender, RoutedEventArgs e)
        {
            this.txtUnlock.Text = "{ALT}u{USERNAME}{ALT}p{PASSWORD}{ENTER}";
        }

        private void txtUsername_TextChanged(object sender, RoutedEventArgs e)
        {
            // A username containing '@', such as name@dom, disables the domain box, and removing
            // the '@' enables it again. The domain text is kept and is still saved by UnbindData.
            this.txtDomain.IsEnabled = !this.txtUsername.Text.Contains("@");
        }
    }
}
