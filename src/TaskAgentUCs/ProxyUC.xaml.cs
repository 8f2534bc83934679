/*
 * Edits a task agent's proxy settings: proxy type, host, port and optional credentials. BindData
 * records the agent ID, BindDataPart1 clears and refetches the current construct, and
 * BindDataPart2 fills the controls. ValidateData checks the port text before UnbindData parses it
 * and writes everything back. The inherit and override links refetch through BindDataPart1, the
 * inherit one with ProxyPropertiesSpecified cleared and the construct as prototype. Choosing the
 * first proxy type blanks and disables the proxy panel through the combo's SelectionChanged
 * handler.
 */
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;
using System;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Resources.SMC.GUI;

namespace BelveNex.SMC.GUI.TaskAgentUCs
{
    /// <summary>
    /// Interaction logic for ProxyUC.xaml
    /// </summary>
    public partial class ProxyUC : PropertyDetailUCBase
    {
        public ProxyUC()
        {
            this.InitializeComponent();

            this.m_HelpTopic = HelpTopics.PropertiesProxy;
        }

        public override void BindData()
        {
            // This ID is reused by each later refetch in BindDataPart1.
            this.m_AgentID = this.m_OperationManager.CurrentConstructInfo.ID;

            this.BindDataPart1(null);
        }

        private void BindDataPart1(AgentPropertiesConstruct theAgentPrototype)
        {
            // Clearing CurrentConstruct first means the cast in BindDataPart2 reads the construct
            // this fetch left, built from the given prototype or from none when it is null.
            this.m_OperationManager.CurrentConstruct = null;
            this.m_OperationManager.FetchConstructProperties(ConstructType.TaskAgent, this.m_ServerID, this.m_WorkflowID, this.m_AgentID, this.m_TaskID, theAgentPrototype);
            this.BindDataPart2();
        }

        private void BindDataPart2()
        {
            this.UCScrollViewer.ScrollToHome();

            // retrieve the construct object manager
            AgentPropertiesConstruct AgentConstruct = (AgentPropertiesConstruct)this.m_OperationManager.CurrentConstruct;
            this.m_InheritancePath = AgentConstruct.ProxyPropertiesInheritancePath;

            // False keeps these calls to the panel toggle only; true would refetch and re-enter
            // this method.
            if (AgentConstruct.ProxyPropertiesSpecified)
                this.OverrideProperties(false);
            else
                this.InheritProperties(false);

            // Maps SocksType to combo positions 0–4 (Version4, Version4a, Version5, Wingate,
            // HttpConnect); UnbindData uses the inverse. Changing the index here can raise
            // cboType_SelectionChanged, which for index 0 blanks the host and sets the port text.
            switch (AgentConstruct.SocksType)
            {
                case SocksType.Version4:
                    this.cboType.SelectedIndex = 0;
                    break;

                case SocksType.Version4a:
                    this.cboType.SelectedIndex = 1;
                    break;

                case SocksType.Version5:
                    this.cboType.SelectedIndex = 2;
                    break;

                case SocksType.Wingate:
                    this.cboType.SelectedIndex = 3;
                    break;

                case SocksType.HttpConnect:
                    this.cboType.SelectedIndex = 4;
                    break;
            }

            // Host and port are set after the combo, so values blanked by cboType_SelectionChanged
            // are replaced by the construct's own.
            this.txtHost.Text = AgentConstruct.ProxyHost;
            this.txtPort.Text = AgentConstruct.ProxyPort.ToString();

            // The authentication box shows as on whenever ProxyUserID differs from the empty
            // string; a null ID would also count as set.
            if (AgentConstruct.ProxyUserID != string.Empty)
                this.chkAuthentication.IsChecked = true;
            else
                this.chkAuthentication.IsChecked = false;

            this.txtId.Text = AgentConstruct.ProxyUserID;
            this.txtPassword.Password = AgentConstruct.ProxyPassword;
        }

        /// <summary>
        /// Accepts only port text that parses as an unsigned 16-bit value after trimming: " 8080 "
        /// passes, while "70000", "-1" or an empty box fail and show an error box. The host and
        /// credentials are not checked.
        /// </summary>
        public override bool ValidateData()
        {
            ushort port;
            if (!ushort.TryParse(this.txtPort.Text.Trim(), out port))
            {
                MessageBox.Show(R.PropertiesProxyValidationInvalidPort, R.PropertiesProxyTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            return true;
        }

        public override void UnbindData()     // pass GUI data into construct objectmanagers
        {
            // retrieve the construct object manager
            var AgentConstruct = (AgentPropertiesConstruct)this.m_OperationManager.CurrentConstruct;
            // pnlMain being enabled marks the proxy settings as specified; disabled marks them as
            // inherited.
            AgentConstruct.ProxyPropertiesSpecified = this.pnlMain.IsEnabled;

            // When ParentID equals this fixed GUID string, a new ID is generated and the construct
            // is re-parented under the current construct info's ID.
            if (AgentConstruct.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
            {
                AgentConstruct.ID = Guid.NewGuid().ToString();
                AgentConstruct.ParentID = this.m_OperationManager.CurrentConstructInfo.ID;
            }

            // A SelectedIndex outside 0–4 leaves SocksType at its fetched value.
            switch (this.cboType.SelectedIndex)
            {
                case 0:
                    AgentConstruct.SocksType = SocksType.Version4;
                    break;

                case 1:
                    AgentConstruct.SocksType = SocksType.Version4a;
                    break;

                case 2:
                    AgentConstruct.SocksType = SocksType.Version5;
                    break;

                case 3:
                    AgentConstruct.SocksType = SocksType.Wingate;
                    break;

                case 4:
                    AgentConstruct.SocksType = SocksType.HttpConnect;
                    break;
            }

            AgentConstruct.ProxyHost = this.txtHost.Text;
            // Once ValidateData has accepted the same text, int.Parse succeeds, since every ushort
            // value fits in an int.
            AgentConstruct.ProxyPort = int.Parse(this.txtPort.Text.Trim());

            // With authentication unchecked, both credentials are saved as empty, so the next
            // BindDataPart2 shows the box unchecked again.
            if (this.chkAuthentication.IsChecked == true)
            {
                AgentConstruct.ProxyUserID = this.txtId.Text;
                AgentConstruct.ProxyPassword = this.txtPassword.Password;
            }
            else
            {
                AgentConstruct.ProxyUserID = String.Empty;
                AgentConstruct.ProxyPassword = String.Empty;
            }
        }

        public override void HideInheritanceLinks()
        {
            // Forcing pnlMain on makes UnbindData save these settings as specified; the first two
            // grid rows get zero height.
            this.pnlMain.IsEnabled = true;
            this.gridRow0.Height = new GridLength(0);
            this.gridRow1.Height = new GridLength(0);
        }

        protected override void InheritProperties(bool CalledFromEventHandler)
        {
            // From a link click, ProxyPropertiesSpecified is cleared on the live construct and
            // that construct is refetched as prototype; otherwise only inheritedPanel is shown.
            if (CalledFromEventHandler)
            {
                // reset construct override attribute, reload default properties
                var AgentConstruct = (AgentPropertiesConstruct)this.m_OperationManager.CurrentConstruct;
                AgentConstruct.ProxyPropertiesSpecified = false;
                this.BindDataPart1(AgentConstruct);
            }

            this.inheritedPanel.Visibility = Visibility.Visible;
        }

        protected override void OverrideProperties(bool CalledFromEventHandler)
        {
            // From a link click, the construct is refetched with a null prototype; the specified
            // flag is left for UnbindData to derive from pnlMain.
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

        private void cboType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The first entry (Version4 in the mapping) clears the host, sets the port text to
            // "1028" and disables pnlProxy. Any other entry only re-enables pnlProxy and keeps the
            // host and port already shown.
            if (this.cboType.SelectedIndex == 0)
            {
                this.txtHost.Text = string.Empty;
                this.txtPort.Text = "1028";
                this.pnlProxy.IsEnabled = false;
            }
            else
            {
                this.pnlProxy.IsEnabled = true;
            }
        }
    }
}
