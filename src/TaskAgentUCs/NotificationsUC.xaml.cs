/*
 * Edits an agent's e-mail notification settings in a WPF property panel. BindData fetches the
 * agent construct through the operation manager and copies its email-server settings into either
 * the Exchange child control or the SMTP fields, plus the proxy fields. ValidateData checks the
 * fields the chosen mode needs, and UnbindData writes the controls back into the construct held as
 * CurrentConstruct. The override and inherit links re-fetch and re-bind, and the Exchange
 * control's Discovery event drives a progress overlay. BindData must run before UnbindData or
 * RdoExchange_OnChecked, since both cast CurrentConstruct to AgentPropertiesConstruct.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using BelveNex.Constructs.v11;
using Belvenex = BelveNex.Constructs.v11;
using R = BelveNex.Resources.SMC.GUI.R;

namespace BelveNex.SMC.GUI.TaskAgentUCs
{
    /// <summary>
    /// Interaction logic for NotificationsUC.xaml
    /// </summary>
    public partial class NotificationsUC : PropertyDetailUCBase, IComponentConnector
    {
        /// <summary>
        /// Subscribing here lets the progress overlay follow the Exchange control's discovery start
        /// and stop events for the whole life of this control.
        /// </summary>
        public NotificationsUC()
        {
            InitializeComponent();

            m_HelpTopic = BelveNex.Utilities.v11.HelpTopics.HID_NOTIFICATIONS_UC;

            exchangeUserControl.Discovery += ExchangeUserControl_Discovery;
        }

        ~NotificationsUC()
        {
            exchangeUserControl.Discovery -= ExchangeUserControl_Discovery;
        }

        #region | Inherited Methods |

        /// <summary>
        /// The agent ID comes from the current construct info before fetching, and no prototype is
        /// passed, so the agent's own stored properties are loaded.
        /// </summary>
        public override void BindData()
        {
            m_AgentID = m_OperationManager.CurrentConstructInfo.ID;
            BindDataPart1();
        }

        /// <summary>
        /// CurrentConstruct is set to null before FetchConstructProperties, and BindDataPart2 then
        /// casts whatever is in CurrentConstruct after that call. theAgentPrototype is null on a
        /// normal bind and on override. On a switch to inherit it is the current construct with
        /// SMTPPropertiesSpecified cleared.
        /// </summary>
        private void BindDataPart1(Belvenex.AgentPropertiesConstruct theAgentPrototype = null)
        {
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstructProperties(Belvenex.ConstructType.Agent, m_ServerID, m_WorkflowID, m_AgentID, m_TaskID, theAgentPrototype);
            BindDataPart2();
        }

        private void BindDataPart2()
        {
            UCScrollViewer.ScrollToHome();
            Belvenex.AgentPropertiesConstruct agent = (Belvenex.AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
            // m_InheritancePath is kept on the instance; this file only assigns it.
            m_InheritancePath = agent.SMTPPropertiesInheritancePath;

            // Both calls pass false, so they only change panel visibility; passing true here would
            // call BindDataPart1 again and recurse.
            if (agent.SMTPPropertiesSpecified)
                OverrideProperties(false);
            else
                InheritProperties(false);

            //
            // Notification
            //
            exchangeUserControl.DataContext = agent.ConfigurationConstruct.EmailServer;

            // The protocol is compared as an int: values 1 through 3 select the Exchange radio,
            // and any other value, for example 0 or 4, takes the SMTP branch, which loads the SMTP
            // boxes. The Exchange fields come from the child control, whose DataContext is the
            // same EmailServer object.
            int protocol = (int)agent.ConfigurationConstruct.EmailServer.EmailProtocol;
            if (protocol >= 1 && protocol <= 3)
            {
                rdoExchange.IsChecked = true;
            }
            else
            {
                rdoSMTP.IsChecked = true;

                txtSMTPServer.Text = agent.ConfigurationConstruct.EmailServer.Server;
                agent.ConfigurationConstruct.EmailServer.Server = string.Empty;
                txtSMTPUsername.Text = agent.ConfigurationConstruct.EmailServer.UserName;
                txtSMTPPassword.Password = agent.ConfigurationConstruct.EmailServer.Password;

                // The stored text is lower-cased so matching ignores case: "DigestMD5", written by
                // UnbindData, becomes "digestmd5" and selects index 3. Null, empty or unknown text
                // selects index 0, which UnbindData saves as "None". The case order must stay in
                // step with UnbindData's index switch.
                string authenticationType = string.Empty;
                if (!string.IsNullOrEmpty(agent.ConfigurationConstruct.EmailServer.AuthenticationType))
                    authenticationType = agent.ConfigurationConstruct.EmailServer.AuthenticationType.ToLower();

                switch (authenticationType)
                {
                    case "auto":
                        cboSMTPAuthentication.SelectedIndex = 1;
                        break;
                    case "plain":
                        cboSMTPAuthentication.SelectedIndex = 2;
                        break;
                    case "digestmd5":
                        cboSMTPAuthentication.SelectedIndex = 3;
                        break;
                    case "crammd5":
                        cboSMTPAuthentication.SelectedIndex = 4;
                        break;
                    case "login":
                        cboSMTPAuthentication.SelectedIndex = 5;
                        break;
                    case "ntlm":
                        cboSMTPAuthentication.SelectedIndex = 6;
                        break;
                    case "gssapi":
                        cboSMTPAuthentication.SelectedIndex = 7;
                        break;
                    default:
                        cboSMTPAuthentication.SelectedIndex = 0;
                        break;
                }

                //
                // SMTP/SSL
                //
                switch (agent.ConfigurationConstruct.EmailServer.Security)
                {
                    case Security.STARTTLS:
                        cboSMTPSecurity.SelectedIndex = 1;
                        // Certificate, passphrase and the certificate check are loaded only for the
                        // two TLS modes. With no security the boxes keep whatever they held.
                        txtSMTPCertificate.Text = agent.ConfigurationConstruct.EmailServer.Certificate;
                        txtSMTPCertPassphrase.Password = agent.ConfigurationConstruct.EmailServer.Passphrase;
                        chkSMTPServerCert.IsChecked = agent.ConfigurationConstruct.EmailServer.IgnoreServerCertificate;
                        break;
                    case Security.ImplicitSsl:
                        cboSMTPSecurity.SelectedIndex = 2;
                        txtSMTPCertificate.Text = agent.ConfigurationConstruct.EmailServer.Certificate;
                        txtSMTPCertPassphrase.Password = agent.ConfigurationConstruct.EmailServer.Passphrase;
                        chkSMTPServerCert.IsChecked = agent.ConfigurationConstruct.EmailServer.IgnoreServerCertificate;
                        break;
                    default:
                        cboSMTPSecurity.SelectedIndex = 0;
                        break;
                }

                // Filled after the security, whose SelectionChanged puts the protocol's usual port in
                // the box.
                txtSMTPPort.Text = agent.ConfigurationConstruct.EmailServer.Port.ToString();
            }

            //
            // Proxy
            //
            cboProxy.SelectedIndex = (int)agent.ConfigurationConstruct.EmailServer.ProxyType;
            // The proxy combo index is the ProxyType value itself, the same cast UnbindData
            // reverses, and the proxy fields are loaded in both SMTP and Exchange mode.
            txtProxyServer.Text = agent.ConfigurationConstruct.EmailServer.ProxyServer;
            txtProxyPort.Text = agent.ConfigurationConstruct.EmailServer.ProxyPort.ToString();
            txtProxyUser.Text = agent.ConfigurationConstruct.EmailServer.ProxyUsername;
            txtProxyPassword.Password = agent.ConfigurationConstruct.EmailServer.ProxyPassword;
        }

        /// <summary>
        /// Writes the controls back into CurrentConstruct. It relies on ValidateData having passed,
        /// because Int32.Parse on the port boxes throws on text that is not a number.
        /// </summary>
        public override void UnbindData()
        {
            Belvenex.AgentPropertiesConstruct c = (Belvenex.AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;

            // The main panel's enabled state becomes SMTPPropertiesSpecified, which BindDataPart2
            // reads on the next bind to choose between override and inherit.
            c.SMTPPropertiesSpecified = pnlMain.IsEnabled;

            // When ParentID equals this fixed GUID, the construct gets a freshly generated ID, and
            // its parent becomes the ID of the current construct info.
            if (c.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
            {
                c.ID = Guid.NewGuid().ToString();
                c.ParentID = m_OperationManager.CurrentConstructInfo.ID;
            }

            //
            // Notifications
            //
            c.ConfigurationConstruct.NotificationType = NotificationType.SMTP;

            // The SMTP branch blanks the Exchange-only fields: tenant, client ID and secret,
            // address, URL, domain and version. It sets the protocol to Smtp and then copies the
            // SMTP boxes.
            if (rdoSMTP.IsChecked.HasValue && rdoSMTP.IsChecked.Value)
            {
                c.ConfigurationConstruct.EmailServer.TenantID = string.Empty;
                c.ConfigurationConstruct.EmailServer.ClientID = string.Empty;
                c.ConfigurationConstruct.EmailServer.ClientSecret = string.Empty;
                c.ConfigurationConstruct.EmailServer.EmailAddress = string.Empty;
                c.ConfigurationConstruct.EmailServer.Url = string.Empty;
                c.ConfigurationConstruct.EmailServer.DomainName = string.Empty;
                c.ConfigurationConstruct.EmailServer.IgnoreServerCertificate = false;
                c.ConfigurationConstruct.EmailServer.Version = 0;
                c.ConfigurationConstruct.EmailServer.EmailProtocol = SendEmailProtocol.Smtp;

                c.ConfigurationConstruct.EmailServer.Server = txtSMTPServer.Text.Trim();
                c.ConfigurationConstruct.EmailServer.Port = Int32.Parse(txtSMTPPort.Text.Trim());

                c.ConfigurationConstruct.EmailServer.UserName = txtSMTPUsername.Text.Trim();
                c.ConfigurationConstruct.EmailServer.Password = txtSMTPPassword.Password;
                // This is the inverse of the bind switch: indexes 1 to 7 store names whose lower
                // case matches the bind cases. Index 0, or any other index such as -1 with nothing
                // selected, stores "None" and blanks the credentials, so a username typed without
                // authentication is not saved.
                switch (cboSMTPAuthentication.SelectedIndex)
                {
                    case 1:
                        c.ConfigurationConstruct.EmailServer.AuthenticationType = "Auto";
                        break;
                    case 2:
                        c.ConfigurationConstruct.EmailServer.AuthenticationType = "Plain";
                        break;
                    case 3:
                        c.ConfigurationConstruct.EmailServer.AuthenticationType = "DigestMD5";
                        break;
                    case 4:
                        c.ConfigurationConstruct.EmailServer.AuthenticationType = "CramMD5";
                        break;
                    case 5:
                        c.ConfigurationConstruct.EmailServer.AuthenticationType = "Login";
                        break;
                    case 6:
                        c.ConfigurationConstruct.EmailServer.AuthenticationType = "Ntlm";
                        break;
                    case 7:
                        c.ConfigurationConstruct.EmailServer.AuthenticationType = "GssApi";
                        break;
                    default:
                        c.ConfigurationConstruct.EmailServer.AuthenticationType = "None";
                        c.ConfigurationConstruct.EmailServer.UserName = string.Empty;
                        c.ConfigurationConstruct.EmailServer.Password = string.Empty;
                        break;
                }

                // The combo index is cast straight to Security. This round-trips with
                // BindDataPart2, which puts STARTTLS at index 1 and ImplicitSsl at index 2.
                c.ConfigurationConstruct.EmailServer.Security = (Belvenex.Security)cboSMTPSecurity.SelectedIndex;
                switch (c.ConfigurationConstruct.EmailServer.Security)
                {
                    case Security.STARTTLS:
                    case Security.ImplicitSsl:
                        c.ConfigurationConstruct.EmailServer.Certificate = txtSMTPCertificate.Text.Trim();
                        c.ConfigurationConstruct.EmailServer.Passphrase = txtSMTPCertPassphrase.Password;
                        c.ConfigurationConstruct.EmailServer.IgnoreServerCertificate = chkSMTPServerCert.IsChecked.Value;
                        break;
                    // Without TLS the certificate and passphrase are blanked, and
                    // IgnoreServerCertificate stays false from the assignment above.
                    default:
                        c.ConfigurationConstruct.EmailServer.Certificate = string.Empty;
                        c.ConfigurationConstruct.EmailServer.Passphrase = string.Empty;
                        break;
                }
            }
            else
            {
                // In Exchange mode only CleanUp is called here; the Exchange fields live on the
                // EmailServer object that is the child control's DataContext.
                exchangeUserControl.CleanUp();
            }

            //
            // Proxy
            //
            c.ConfigurationConstruct.EmailServer.ProxyType = (ProxyType)cboProxy.SelectedIndex;
            // UseIeProxy and SocksV4 keep server and port but blank the credentials. Http and
            // SocksV5 also keep user and password. Any other value, such as None, blanks
            // everything and sets the port to 1028.
            switch (c.ConfigurationConstruct.EmailServer.ProxyType)
            {
                case ProxyType.UseIeProxy:
                case ProxyType.SocksV4:
                    c.ConfigurationConstruct.EmailServer.ProxyServer = txtProxyServer.Text.Trim();
                    c.ConfigurationConstruct.EmailServer.ProxyPort = Int32.Parse(txtProxyPort.Text.Trim());
                    c.ConfigurationConstruct.EmailServer.ProxyUsername = string.Empty;
                    c.ConfigurationConstruct.EmailServer.ProxyPassword = string.Empty;
                    break;
                case ProxyType.Http:
                case ProxyType.SocksV5:
                    c.ConfigurationConstruct.EmailServer.ProxyServer = txtProxyServer.Text.Trim();
                    c.ConfigurationConstruct.EmailServer.ProxyPort = Int32.Parse(txtProxyPort.Text.Trim());
                    c.ConfigurationConstruct.EmailServer.ProxyUsername = txtProxyUser.Text.Trim();
                    c.ConfigurationConstruct.EmailServer.ProxyPassword = txtProxyPassword.Password;
                    break;
                default:
                    c.ConfigurationConstruct.EmailServer.ProxyServer = string.Empty;
                    c.ConfigurationConstruct.EmailServer.ProxyPort = 1028;
                    c.ConfigurationConstruct.EmailServer.ProxyUsername = string.Empty;
                    c.ConfigurationConstruct.EmailServer.ProxyPassword = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Checks run in screen order, and the first failure shows a message, focuses the box and
        /// returns false, so each call reports one problem. Ports must parse as UInt16: "25" or
        /// "65535" pass, while "70000", "-1" or empty text fail.
        /// </summary>
        public override bool ValidateData()
        {
            if (rdoSMTP.IsChecked.HasValue && rdoSMTP.IsChecked.Value)
            {
                //
                // Validate SMTP
                //
                UInt16 port = 0;
                if (!UInt16.TryParse(txtSMTPPort.Text.Trim(), out port))
                {
                    MessageBox.Show(R.PropertiesNotificationsValidationBadPort, R.PropertiesNotificationsTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
                    txtSMTPPort.Focus();
                    return false;
                }
                // Index 0 means no authentication, so only other indexes require a username; an
                // empty password is accepted.
                if (cboSMTPAuthentication.SelectedIndex != 0)
                {
                    if (string.IsNullOrEmpty(txtSMTPUsername.Text.Trim()))
                    {
                        MessageBox.Show(R.PropertiesNotificationsValidationNoUsername, R.PropertiesNotificationsTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
                        txtSMTPUsername.Focus();
                        return false;
                    }
                }
            }
            else
            {
                //
                // Validate Exchange
                //
                if (!exchangeUserControl.Validate())
                {
                    return false;
                }
            }
            //
            // Validate Proxy
            //
            return ValidateProxy();
        }

        /// <summary>
        /// Matches UnbindData's proxy switch: any type but None needs a server and a port that
        /// parses as UInt16, because UnbindData parses that port. Http and SocksV5 also need a
        /// user, as those are the types whose credentials are saved.
        /// </summary>
        private bool ValidateProxy()
        {
            ProxyType proxyType = (ProxyType)cboProxy.SelectedIndex;
            if (proxyType != ProxyType.None)
            {
                if (string.IsNullOrEmpty(txtProxyServer.Text.Trim()))
                {
                    MessageBox.Show(R.PropertiesNotificationsValidationNoProxyServer, R.PropertiesNotificationsTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
                    txtProxyServer.Focus();
                    return false;
                }
                UInt16 port = 0;
                if (!UInt16.TryParse(txtProxyPort.Text.Trim(), out port))
                {
                    MessageBox.Show(R.PropertiesNotificationsValidationNoProxyPort, R.PropertiesNotificationsTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
                    txtProxyPort.Focus();
                    return false;
                }
                if (proxyType == ProxyType.Http || proxyType == ProxyType.SocksV5)
                {
                    if (string.IsNullOrEmpty(txtProxyUser.Text.Trim()))
                    {
                        MessageBox.Show(R.PropertiesNotificationsValidationNoProxyUser, R.PropertiesNotificationsTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
                        txtProxyUser.Focus();
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Enables the main panel and collapses the first two grid rows to zero height. Because
        /// UnbindData stores pnlMain.IsEnabled, settings edited in this state are saved as
        /// specified rather than inherited.
        /// </summary>
        public override void HideInheritanceLinks()
        {
            pnlMain.IsEnabled = true;
            gridRow0.Height = new GridLength(0);
            gridRow1.Height = new GridLength(0);
        }

        #endregion

        #region | Private Methods |

        #region | Inheritance |

        /// <summary>
        /// With false, from BindDataPart2, it only shows the inherited panel. With true, from
        /// inheritLink_Click, it re-fetches and re-binds first. The nested BindDataPart2 call
        /// passes false, so the recursion stops there.
        /// </summary>
        protected override void InheritProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler)
            {
                //
                // We need to modify the Construct BEFORE binding it (see BindData(...) since, even though
                // we're (actually) inheriting, if they navigate 'away' (i.e. select another node) then come
                // back to this portion of the ConfigurationUC then, when BindData(...) is called, we want it 
                // to still be inheriting (which the SMTPPropertiesSpecified flag ensures). We could instead have used a
                // data member on this class, but that would have been a bigger change; this is small, though
                // it's still too bad that BindData(...) can NOT be changed to not require an encompassing
                // Construct; however, fine, we'll use this method as-is
                //
                Belvenex.AgentPropertiesConstruct thePrototypeConstruct = (Belvenex.AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
                thePrototypeConstruct.SMTPPropertiesSpecified = false;
                BindDataPart1(thePrototypeConstruct);
            }
            inheritedPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// With true, the re-fetch passes no prototype, so the agent's stored settings return. The
        /// collapse runs after that bind, so the inherited panel ends collapsed even if the fetched
        /// agent had SMTPPropertiesSpecified false and BindDataPart2 showed it.
        /// </summary>
        protected override void OverrideProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler)
            {
                BindDataPart1();
            }
            inheritedPanel.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region | Exchange server discovery progress

        /// <summary>
        /// started true shows the progress overlay and false hides it.
        /// </summary>
        private void ExchangeUserControl_Discovery(bool started)
        {
            ProgressCircleShowing(started);
        }

        #endregion

        #region | Event handlers |

        /// <summary>
        /// The dialog opens at the current path with only .pfx files listed. Cancelling leaves the
        /// text unchanged, and any exception goes to ExceptionManager instead of leaving the click
        /// handler.
        /// </summary>
        private void btnCertificate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog theOpenFileDialog = new Microsoft.Win32.OpenFileDialog
                {
                    FileName = txtSMTPCertificate.Text,
                    Filter = "Certificate File (*.pfx)|*.pfx",
                    Multiselect = false
                };
                bool? showDialog = theOpenFileDialog.ShowDialog();
                if (showDialog.HasValue && showDialog.Value)
                    txtSMTPCertificate.Text = theOpenFileDialog.FileName;
            }
            catch (Exception ex)
            {
                BelveNex.Utilities.v11.ExceptionManager.HandleException(ex);
            }
        }

        /// <summary>
        /// Index 2 gets 465 and every other index gets 25. Any port typed earlier is replaced
        /// whenever the selection changes; BindData fills the stored port after the selection.
        /// </summary>
        private void cboSMTPSecurity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboSMTPSecurity.SelectedIndex == 2)
            {
                txtSMTPPort.Text = "465";
            }
            else
            {
                txtSMTPPort.Text = "25";
            }
        }

        private void overrideLink_Click(object sender, RoutedEventArgs e)
        {
            OverrideProperties(true);
        }

        private void inheritLink_Click(object sender, RoutedEventArgs e)
        {
            InheritProperties(true);
        }

        /// <summary>
        /// The protocol changes only when it is Smtp, so an Exchange protocol already stored is
        /// kept; Exchange2013 is the default for an agent moving from SMTP.
        /// </summary>
        private void RdoExchange_OnChecked(object sender, RoutedEventArgs e)
        {
            Belvenex.AgentPropertiesConstruct agent = (Belvenex.AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
            if (agent.ConfigurationConstruct.EmailServer.EmailProtocol == SendEmailProtocol.Smtp)
            {
                agent.ConfigurationConstruct.EmailServer.EmailProtocol = SendEmailProtocol.Exchange2013;
            }
        }

        private void RdoSMTP_OnChecked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// This only asks the Exchange control to stop. The overlay is hidden solely through the
        /// Discovery handler, when that control reports false.
        /// </summary>
        private void btnStopDiscovery_Click(object sender, RoutedEventArgs e)
        {
            exchangeUserControl.StopDiscovery();
        }

        /// <summary>
        /// The animated bitmap is reloaded on each show before the layer becomes visible and
        /// animation starts; hiding collapses the layer and then stops the animation.
        /// </summary>
        private void ProgressCircleShowing(bool show)
        {
            if (show)
            {
                progressCircle.LoadAnimatedBitmap(BelveNex.SMC.GUI.Properties.Resources.circle);
                progressLayer.Visibility = Visibility.Visible;
                progressCircle.StartAnimate();
            }
            else
            {
                progressLayer.Visibility = Visibility.Collapsed;
                progressCircle.StopAnimate();
            }
        }

        #endregion

        #endregion
    }
}
