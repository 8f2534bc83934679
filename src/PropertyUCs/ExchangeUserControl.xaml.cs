/*
 * Edits the mail server settings of an email server construct held as the control's DataContext,
 * and can find the server by automatic discovery. The discover button validates the email address,
 * raises Discovery(true) so the host can block navigation, and runs the lookup on a
 * BackgroundWorker with a copy of the address and credentials. On completion it raises
 * Discovery(false) and copies protocol, version, server host and domain back to the construct,
 * retrying once with the address's domain if the first try found neither URL nor domain. Validate
 * checks the fields the selected protocol needs, and CleanUp blanks those it does not use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Constructs.v11;
using BelveNex.Notifications.Exchange;
using BelveNex.Resources.SMC.GUI;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.PropertyUCs
{
	/// <summary>
	/// Interaction logic for ExchangeUserControl.xaml
	/// </summary>
	public partial class ExchangeUserControl : UserControl
	{
		#region -- Member Variables --

		/// <summary>
		/// Replaced on each discovery; StopDiscovery acts on the latest one.
		/// </summary>
		private BackgroundWorker backgroundWorker;
		/// <summary>
		/// Records whether the running discovery already supplied the domain, which limits the
		/// completed handler to a single retry.
		/// </summary>
		private Boolean discoveryIncludedDomain;

		#endregion -- Member Variables --

		#region -- Constructor --

		public ExchangeUserControl()
		{
			InitializeComponent();
		}

		#endregion -- Constructor --

		#region -- Properties --

		/// <summary>
		/// A new list on each read; the first entry is the default chosen when switching to
		/// ExchangeWebDav.
		/// </summary>
		public ICollection<String> AuthenticationTypes => new List<String> { "Basic", "Form" };

		#endregion -- Properties --

		#region -- Events/Delegates --

		public delegate void DiscoveryDelegate(Boolean started);

		public event DiscoveryDelegate Discovery;
    
		/// <summary>
		/// Tells subscribers that discovery started (true) or ended (false); with no subscriber
		/// nothing happens.
		/// </summary>
		protected void RaiseDiscovery(Boolean started)
		{
			if (Discovery != null)
				Discovery(started);
		}

		#endregion -- Events/Delegates --

		#region Bindings

		/// <summary>
		/// Reading returns null when the DataContext is unset and throws NotSupportedException when
		/// it holds any other type; setting replaces the DataContext.
		/// </summary>
		public EmailServerConstruct EmailServer
		{
			get
			{
				if (DataContext == null)
				{
					return null;
				}

                if (!(DataContext is EmailServerConstruct emailServerConstruct))
                {
                    throw new NotSupportedException("EmailServerConstruct is not supported.");
                }

                return emailServerConstruct;
            }
			set => DataContext = value;
		}

		#endregion Bindings

        #region -- Events --

        #region Controls

        private void BtnDiscover_Click(object sender, RoutedEventArgs e)
        {
            AutoDiscover();
        }


		#endregion Controls

		#endregion -- Events --

		#region -- Private Functions --

		private Boolean ValidateDiscoveryData()
        {
            if (EmailServer == null)
            {
                return false;
            }

			String[] result = EmailServer.EmailAddress.Trim().Split('@');
			if (result.Length != 2)
			{
				MessageBox.Show(R.PropertiesNotificationsValidationBadEmail, R.PropertiesNotificationsTitle, MessageBoxButton.OK, MessageBoxImage.Error);
				TxtExchangeEmail.Focus();

				return false;
			}

			return true;
		}

		private void AutoDiscover(Boolean includeDomain = false)
        {
			if (ValidateDiscoveryData())
			{
				// Can't go back while discovering.
				RaiseDiscovery(true);
            
				// Perform Discovery
				backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
				// Stored before the worker starts so the completed handler knows which attempt
				// finished.
				discoveryIncludedDomain = includeDomain;
				backgroundWorker.DoWork += BackgroundWorker_DoWork;
				backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;

				try
				{
					// Do discovery.
					EmailServerConstruct parameters = new EmailServerConstruct();

					parameters.EmailAddress = EmailServer?.EmailAddress.Trim();
					parameters.UserName = EmailServer?.UserName?.Trim();
					parameters.Password = EmailServer?.Password;
					parameters.DomainName = string.Empty;

					if (includeDomain)
					{
						String[] result = EmailServer?.EmailAddress.Trim().Split('@');

						if (result != null && result.Length >= 2)
						{
							parameters.DomainName = result[1];
						}
					}

					parameters.AuthenticationType = string.Empty;
					parameters.UseAutoDiscovery = true;
					parameters.IgnoreServerCertificate = EmailServer?.IgnoreServerCertificate ?? false;

					// If starting the worker throws, the catch re-enables navigation and shows the
					// error so the host is not left blocked.
					backgroundWorker.RunWorkerAsync(parameters);
				}
				catch (Exception ex)
				{
					// Enable navigation controls.
					RaiseDiscovery(false);

					// Show the exception to the user.
					ExceptionManager.HandleException(ex);
				}
			}
		}

		#endregion -- Private Functions --

		#region -- Public Accessors --

		/// <summary>
		/// Checks the email address first, then, for MicrosoftGraph, the tenant ID, client ID and
		/// client secret in that order, and for any other protocol the server name; it stops at the
		/// first gap, shows a message and focuses that box.
		/// </summary>
		public Boolean Validate()
        {
            if (!ValidateDiscoveryData())
            {
                return false;
            }

			if (EmailServer.EmailProtocol != SendEmailProtocol.MicrosoftGraph)
			{
				if (String.IsNullOrEmpty(EmailServer?.Server.Trim()))
				{
					MessageBox.Show(R.PropertiesNotificationsValidationNoURL, R.PropertiesNotificationsTitle, MessageBoxButton.OK, MessageBoxImage.Error);
					TxtExchangeServer.Focus();

					return false;
				}
			}
			else
			{
				if (String.IsNullOrEmpty(EmailServer.TenantID.Trim()))
				{
					MessageBox.Show(R.PropertiesNotificationsValidationNoTenantID, R.PropertiesNotificationsTitle, MessageBoxButton.OK, MessageBoxImage.Error);
					TxtTenantID.Focus();

					return false;
				}

				if (String.IsNullOrEmpty(EmailServer.ClientID.Trim()))
				{
					MessageBox.Show(R.PropertiesNotificationsValidationNoClientID, R.PropertiesNotificationsTitle, MessageBoxButton.OK, MessageBoxImage.Error);
					TxtClientID.Focus();

					return false;
				}

				if (String.IsNullOrEmpty(EmailServer.ClientSecret.Trim()))
				{
					MessageBox.Show(R.PropertiesNotificationsValidationNoClientSecret, R.PropertiesNotificationsTitle, MessageBoxButton.OK, MessageBoxImage.Error);
					TxtClientSecret.Focus();

					return false;
				}
			}

			return true;
        }

		/// <summary>
		/// Blanks the fields the chosen protocol does not use: Smtp returns at once and keeps
		/// everything; ExchangeWebDav and any unlisted protocol drop the tenant, client and secret;
		/// MicrosoftGraph drops server, domain, URL, version and user credentials. All but Smtp
		/// then reset security, certificate and passphrase and set the port to 25.
		/// </summary>
		public void CleanUp()
		{
            switch (EmailServer.EmailProtocol)
            {
                case SendEmailProtocol.Smtp:
                    return;
                case SendEmailProtocol.ExchangeWebDav:
                    EmailServer.TenantID = String.Empty;
                    EmailServer.ClientID = String.Empty;
                    EmailServer.ClientSecret = String.Empty;
                    EmailServer.IgnoreServerCertificate = false;
                    break;
                case SendEmailProtocol.MicrosoftGraph:
                    EmailServer.Server = String.Empty;
                    EmailServer.DomainName = String.Empty;
                    EmailServer.Url = String.Empty;
                    EmailServer.Version = 0;
                    EmailServer.UserName = String.Empty;
                    EmailServer.Password = String.Empty;
                    EmailServer.IgnoreServerCertificate = false;
                    break;
                default:
                    EmailServer.TenantID = String.Empty;
                    EmailServer.ClientID = String.Empty;
                    EmailServer.ClientSecret = String.Empty;
                    break;
            }
            EmailServer.Security = Security.None;
            EmailServer.Certificate = String.Empty;
			EmailServer.Passphrase = String.Empty;
            EmailServer.Port = 25;
		}

		/// <summary>
		/// Requests cancellation and unhooks the completion handler, so a lookup still running
		/// produces no later update, then re-enables navigation at once.
		/// </summary>
		public void StopDiscovery()
		{
			backgroundWorker.CancelAsync();
			backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;

            RaiseDiscovery(false);
		}

		/// <summary>
		/// The mail server tells its bindings nothing when its fields are set in code, so the
		/// control is bound to it again to show them.
		/// </summary>
		public void RefreshBindings()
		{
			EmailServerConstruct emailServer = EmailServer;
			EmailServer = null;
			EmailServer = emailServer;
		}

		#endregion -- Public Accessors --

        #region -- Events --

        #region Background Worker

        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Discovery has finished, enable the view now.
            RaiseDiscovery(false);

			if (e.Error != null)
			{
				ExceptionManager.HandleException(e.Error);
				return;
			}

            EmailServerConstruct result = e.Result as EmailServerConstruct;
            
			if (!String.IsNullOrWhiteSpace(result?.Url))
			{
                // Set it in the UI!
                EmailServer.Protocol = result.Protocol;
				EmailServer.Version = result.Version;
                EmailServer.EmailProtocol = SendEmailProtocol.Exchange;
				String[] split = result.Url.Split(new[] { ':', '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (split.Length > 1)
                {
                    EmailServer.Server = split[1];
                }
                EmailServer.DomainName = result.DomainName;
                // Rebinding makes the boxes show the values set above.
                RefreshBindings();

				return;
			}

            // With neither URL nor domain after the first try, discovery runs once more with the
            // domain from the address; otherwise a message is shown and focus goes to the server
            // box.
            if (String.IsNullOrWhiteSpace(result?.DomainName) && !discoveryIncludedDomain)
            {
                AutoDiscover(true);
            }
            else
            {
                MessageBox.Show(R.PropertiesNotificationsValidationAutoDiscovery, R.PropertiesNotificationsTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                TxtExchangeServer.Focus();
            }
        }

		/// <summary>
		/// AutoDiscoverEWSUrl is given the copied construct and the same object is returned as the
		/// result, so whatever it fills in reaches the completed handler.
		/// </summary>
		private void BackgroundWorker_DoWork(Object sender, DoWorkEventArgs e)
		{
			EmailServerConstruct emailServerConstruct = e.Argument as EmailServerConstruct;

            Discover.AutoDiscoverEWSUrl(emailServerConstruct);

            e.Result = emailServerConstruct;
		}

		#endregion Background Worker

		#region Controls
        // Adjust authentication type when picking protocol
		void CboExchangeProtocol_OnSelectionChanged(Object sender, SelectionChangedEventArgs e)
		{
			// When ExchangeWebDav is selected and the current authentication type is neither Basic
			// nor Form, it is set to Basic.
			if (EmailServer != null
				&& EmailServer.EmailProtocol == SendEmailProtocol.ExchangeWebDav
				&& AuthenticationTypes.All(x => x != EmailServer.AuthenticationType))
			{
				EmailServer.AuthenticationType = AuthenticationTypes.First();
			}
		}

		// A PasswordBox cannot be bound, so what is typed is copied to the mail server here.
		void TxtExchangePassword_PasswordChanged(Object sender, RoutedEventArgs e)
		{
			if (EmailServer != null)
			{
				EmailServer.Password = TxtExchangePassword.Password;
			}
		}

		#endregion Controls

		#endregion -- Events --
	}
}
