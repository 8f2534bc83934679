/*
 * Edits a server's email notification settings, either as SMTP fields on this page or through an
 * embedded Exchange control. BindData stores the server ID, fetches its properties and then the
 * ServerPropertiesConstruct, and binds the Exchange control to its EmailServer. It fills the SMTP
 * fields only when the stored protocol is SMTP. ValidateData checks the active mode, and
 * UnbindData then writes the SMTP fields back into that same EmailServer object held in
 * CurrentConstruct. The Exchange control's Discovery event drives a progress overlay, and the stop
 * button can cancel discovery.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.PropertyUCs;
using BelveNex.SMC.GUI.Properties;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;
using R = BelveNex.Resources.SMC.GUI.R;

namespace BelveNex.SMC.GUI.ServerUCs
{
	public partial class NotificationsUC : PropertyDetailUCBase
	{
		#region Constructor

		/// <summary>
		/// Hooks the Exchange control's Discovery event so that its start and end show and hide the
		/// progress overlay.
		/// </summary>
		public NotificationsUC()
		{
			InitializeComponent();

			m_HelpTopic = HelpTopics.Properties_ServerConstructUCs_Notifications;
			exchangeUserControl.Discovery += exchangeUserControl_Discovery;
		}

		~NotificationsUC()
		{
			exchangeUserControl.Discovery -= exchangeUserControl_Discovery;
		}

		#endregion

		#region Public Method

		/// <summary>
		/// CurrentConstructInfo is cast to ObjectConstruct, so it must describe the selected
		/// server; its ID is kept in m_ServerID for the properties fetch.
		/// </summary>
		public override void BindData()
		{
			m_ServerID = ((ObjectConstruct) m_OperationManager.CurrentConstructInfo).ID;
			BindDataPart1();
		}

		#endregion

		#region Private Method

		/// <summary>
		/// Clears CurrentConstruct, asks for the server's properties with m_TaskID passed in three
		/// argument positions, then hands over to BindDataPart2.
		/// </summary>
		private void BindDataPart1()
		{
			// Get the parent construct
			m_OperationManager.CurrentConstruct = null;
			m_OperationManager.FetchConstructProperties(ConstructType.ServerPropertiesConstruct, m_ServerID, m_TaskID, m_TaskID, m_TaskID, null);

			BindDataPart2();
		}

		private void BindDataPart2()
		{
			UCScrollViewer.ScrollToHome();
			// Get the parent construct
			m_OperationManager.CurrentConstruct = null;
			// CurrentConstruct is nulled first so the cast below reads only what this fetch sets;
			// the ID is read from CurrentConstructInfo again rather than from m_ServerID.
			m_OperationManager.FetchConstruct(ConstructType.ServerPropertiesConstruct, ((ObjectConstruct)m_OperationManager.CurrentConstructInfo).ID);
			ServerPropertiesConstruct parentConstruct = (ServerPropertiesConstruct) m_OperationManager.CurrentConstruct;

			// The Exchange control and UnbindData's SMTP branch both edit this one EmailServer
			// instance.
			exchangeUserControl.DataContext = parentConstruct.ConfigurationConstruct.EmailServer;

			// Exchange, Exchange365 and Graph check the Exchange button and return with the SMTP
			// controls untouched; SMTP, or any value not listed, falls through to fill them.
			switch (parentConstruct.ConfigurationConstruct.EmailServer.EmailProtocol)
			{
				case SendEmailProtocol.SMTP:
					break;
				case SendEmailProtocol.Exchange:
				case SendEmailProtocol.Exchange365:
				case SendEmailProtocol.Graph:
					rdoExchange.IsChecked = true;
					return;
			}

			rdoSMTP.IsChecked = true;

			// SMTP configuration
			txtSMTPServer.Text = parentConstruct.ConfigurationConstruct.EmailServer.Server;
			// When implemented server error, do not save this.
			parentConstruct.ConfigurationConstruct.EmailServer.Server = string.Empty;
			txtSMTPUsername.Text = parentConstruct.ConfigurationConstruct.EmailServer.UserName;
			txtSMTPPassword.Password = parentConstruct.ConfigurationConstruct.EmailServer.Password;

			// Lower-casing makes the match case-insensitive: "DigestMD5", as UnbindData writes it,
			// becomes "digestmd5" and selects index 3. Null, empty or an unknown name selects
			// index 0 (None).
			string authenticationType = string.Empty;
			if (!string.IsNullOrEmpty(parentConstruct.ConfigurationConstruct.EmailServer.AuthenticationType))
			{
				authenticationType = parentConstruct.ConfigurationConstruct.EmailServer.AuthenticationType.ToLower();
			}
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
				case "none":
				default:
					cboSMTPAuthentication.SelectedIndex = 0;
					break;
			}

			// Only the two SSL/TLS modes load the certificate path, passphrase and
			// ignore-certificate flag; with None those controls keep what they held.
			switch (parentConstruct.ConfigurationConstruct.EmailServer.Security)
			{
				case Security.SslTls_Explicit:
					cboSMTPSecurity.SelectedIndex = 1;
					txtSMTPCertificate.Text = parentConstruct.ConfigurationConstruct.EmailServer.Certificate;
					txtSMTPCertPassphrase.Password = parentConstruct.ConfigurationConstruct.EmailServer.Passphrase;
					chkSMTPServerCert.IsChecked = parentConstruct.ConfigurationConstruct.EmailServer.IgnoreServerCertificate;
					break;
				case Security.SslTls_Implicit:
					cboSMTPSecurity.SelectedIndex = 2;
					txtSMTPCertificate.Text = parentConstruct.ConfigurationConstruct.EmailServer.Certificate;
					txtSMTPCertPassphrase.Password = parentConstruct.ConfigurationConstruct.EmailServer.Passphrase;
					chkSMTPServerCert.IsChecked = parentConstruct.ConfigurationConstruct.EmailServer.IgnoreServerCertificate;
					break;
				case Security.None:
				default:
					cboSMTPSecurity.SelectedIndex = 0;
					break;
			}

			// The port is shown as text. ValidateData must accept it as a ushort before UnbindData
			// parses it back. It is filled in after the security choice, whose SelectionChanged
			// handler puts the protocol's usual port in the box.
			txtSMTPPort.Text = parentConstruct.ConfigurationConstruct.EmailServer.Port.ToString();
		}

		#endregion

		#region Overrides from PropertyDetailUCBase

		/// <summary>
		/// Assumes ValidateData has passed, since int.Parse on the port throws on text that is not
		/// a number. NotificationType and DisableChunkingandPipelining are set whichever mode is
		/// chosen.
		/// </summary>
		public override void UnbindData()
		{
			ServerPropertiesConstruct parentConstruct = (ServerPropertiesConstruct) m_OperationManager.CurrentConstruct;
			parentConstruct.ConfigurationConstruct.NotificationType = NotificationType.Email;
			parentConstruct.ConfigurationConstruct.EmailServer.DisableChunkingandPipelining = false;

			// Before the SMTP values are copied, Version is reset to Exchange2007_SP1 along with
			// the Exchange fields being blanked.
			if (rdoSMTP.IsChecked.HasValue && rdoSMTP.IsChecked.Value)
			{
				// Remove Exchange related login info
				parentConstruct.ConfigurationConstruct.EmailServer.TenantID = string.Empty;
				parentConstruct.ConfigurationConstruct.EmailServer.ClientID = string.Empty;
				parentConstruct.ConfigurationConstruct.EmailServer.ClientSecret = string.Empty;
				parentConstruct.ConfigurationConstruct.EmailServer.EmailAddress = string.Empty;
				parentConstruct.ConfigurationConstruct.EmailServer.Url = string.Empty;
				parentConstruct.ConfigurationConstruct.EmailServer.DomainName = string.Empty;
				parentConstruct.ConfigurationConstruct.EmailServer.IgnoreServerCertificate = false;
				parentConstruct.ConfigurationConstruct.EmailServer.Version = ExchangeVersion.Exchange2007_SP1;

				// Set the email protocol to SMTP
				parentConstruct.ConfigurationConstruct.EmailServer.EmailProtocol = SendEmailProtocol.SMTP;

				// SMTP Server
				parentConstruct.ConfigurationConstruct.EmailServer.Server = txtSMTPServer.Text.Trim();

				// SMTP Port
				parentConstruct.ConfigurationConstruct.EmailServer.Port = int.Parse(txtSMTPPort.Text.Trim());

				// SMTP Username
				parentConstruct.ConfigurationConstruct.EmailServer.UserName = txtSMTPUsername.Text.Trim();

				// SMTP Password
				parentConstruct.ConfigurationConstruct.EmailServer.Password = txtSMTPPassword.Password;

				// SMTP Authentication
				switch (cboSMTPAuthentication.SelectedIndex)
				{
					// Index to name is the reverse of BindDataPart2's mapping, and each name
					// lower-cases to one of its case labels.
					case 1:
						parentConstruct.ConfigurationConstruct.EmailServer.AuthenticationType = "Auto";
						break;
					case 2:
						parentConstruct.ConfigurationConstruct.EmailServer.AuthenticationType = "Plain";
						break;
					case 3:
						parentConstruct.ConfigurationConstruct.EmailServer.AuthenticationType = "DigestMD5";
						break;
					case 4:
						parentConstruct.ConfigurationConstruct.EmailServer.AuthenticationType = "CramMD5";
						break;
					case 5:
						parentConstruct.ConfigurationConstruct.EmailServer.AuthenticationType = "Login";
						break;
					case 6:
						parentConstruct.ConfigurationConstruct.EmailServer.AuthenticationType = "Ntlm";
						break;
					case 7:
						parentConstruct.ConfigurationConstruct.EmailServer.AuthenticationType = "GssApi";
						break;
					// With no authentication, the UserName and Password copied just above are
					// blanked again, so no credentials are saved.
					case 0:	// None
					default:
						parentConstruct.ConfigurationConstruct.EmailServer.AuthenticationType = "None";
						parentConstruct.ConfigurationConstruct.EmailServer.UserName = string.Empty;
						parentConstruct.ConfigurationConstruct.EmailServer.Password = string.Empty;
						break;
				}

				// Get the security settings
				parentConstruct.ConfigurationConstruct.EmailServer.Security = (Security) cboSMTPSecurity.SelectedIndex;

				// Get the certificate (if appropriate)
				switch (parentConstruct.ConfigurationConstruct.EmailServer.Security)
				{
					// The cast above assumes each security combo index equals the Security enum
					// value (0 None, 1 explicit, 2 implicit, as BindDataPart2 maps them).
					case Security.SslTls_Explicit:
					case Security.SslTls_Implicit:
						parentConstruct.ConfigurationConstruct.EmailServer.Certificate = txtSMTPCertificate.Text.Trim();
						parentConstruct.ConfigurationConstruct.EmailServer.Passphrase = txtSMTPCertPassphrase.Password;
						parentConstruct.ConfigurationConstruct.EmailServer.IgnoreServerCertificate = chkSMTPServerCert.IsChecked.Value;
						break;
					// IgnoreServerCertificate was already set false above, so only certificate and
					// passphrase are blanked here.
					case Security.None:
					default:
						parentConstruct.ConfigurationConstruct.EmailServer.Certificate = string.Empty;
						parentConstruct.ConfigurationConstruct.EmailServer.Passphrase = string.Empty;
						break;
				}
			}
			else
			{
				// In Exchange mode the EmailServer fields are left to the embedded control's
				// CleanUp.
				exchangeUserControl.CleanUp();
			}
		}

		/// <summary>
		/// Checks only the active mode. The port must parse as a ushort: "25" passes, while
		/// "70000", "-1" or blank fail. Any authentication except None (index 0) needs a non-blank
		/// username. The first failure shows a message, focuses the field and returns false.
		/// </summary>
		public override bool ValidateData()
		{
			if (rdoSMTP.IsChecked.HasValue && rdoSMTP.IsChecked.Value)
			{
				ushort tempPort;
				if (ushort.TryParse(txtSMTPPort.Text.Trim(), out tempPort) == false)
				{
					MessageBox.Show(R.PropertiesNotificationsValidationBadPort, R.PropertiesNotificationsTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
					txtSMTPPort.Focus();
					return false;
				}

				if (cboSMTPAuthentication.SelectedIndex != 0)
				{
					if (String.IsNullOrEmpty(txtSMTPUsername.Text.Trim()))
					{
						MessageBox.Show(R.PropertiesNotificationsValidationNoUsername, R.PropertiesNotificationsTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
						txtSMTPUsername.Focus();
						return false;
					}
				}
			}
			else if (exchangeUserControl.Validate() == false)
			{
				return false;
			}

			return true;
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Relays discovery start (true) and end (false) to the overlay.
		/// </summary>
		private void exchangeUserControl_Discovery(bool started)
		{
			ProgressCircleShowing(started);
		}

		/// <summary>
		/// Opens a single .pfx picker starting at the current path; the box changes only when the
		/// dialog returns true, and exceptions go to ExceptionManager.
		/// </summary>
		private void btnCertificate_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				OpenFileDialog dlg = new OpenFileDialog()
				{
					FileName = txtSMTPCertificate.Text,
					Filter = "Certificate File (*.pfx)|*.pfx",
					Multiselect = false
				};
				var result = dlg.ShowDialog();
				if (result != null && result.Value)
				{
					txtSMTPCertificate.Text = dlg.FileName;
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.HandleException(ex);
			}
		}

		/// <summary>
		/// Index 2 (implicit SSL/TLS) sets 465 and any other index sets 25, replacing whatever port
		/// was typed.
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

		/// <summary>
		/// Changes the protocol only while it is still SMTP, so a stored Exchange365 or Graph
		/// choice survives re-checking, then calls RefreshBindings on the Exchange control.
		/// </summary>
		private void RdoExchange_OnChecked(object sender, RoutedEventArgs e)
		{
			// Set the email protocol to Exchange
			ServerPropertiesConstruct parentConstruct = (ServerPropertiesConstruct) m_OperationManager.CurrentConstruct;
			if (parentConstruct.ConfigurationConstruct.EmailServer.EmailProtocol == SendEmailProtocol.SMTP)
			{
				parentConstruct.ConfigurationConstruct.EmailServer.EmailProtocol = SendEmailProtocol.Exchange;
				exchangeUserControl.RefreshBindings();
			}
		}

		private void RdoSMTP_OnChecked(object sender, RoutedEventArgs e)
		{
		}

		#endregion

		#region Discover Control

		/// <summary>
		/// Asks the Exchange control to stop a running discovery.
		/// </summary>
		private void btnStopDiscovery_Click(object sender, RoutedEventArgs e)
		{
			exchangeUserControl.StopDiscovery();
		}

		/// <summary>
		/// The circle bitmap is loaded again each time the overlay is shown; hiding collapses the
		/// layer and stops the animation.
		/// </summary>
		private void ProgressCircleShowing(bool show)
        {
            if (show)
			{
                progressCircle.LoadAnimatedBitmap(Properties.Resources.circle);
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


	}
}
