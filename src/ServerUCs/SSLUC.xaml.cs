/*
 * Shows and edits the server's SSL settings: whether SSL is used, which certificate store is
 * searched, how the certificate is found, and the search text. BindData fetches a fresh
 * server-properties construct through the shared operation manager and turns its enum values into
 * fixed combo-box indexes. UnbindData turns those indexes back into the same construct, so it
 * relies on BindData having run first. The assign-certificate button checks for elevated rights,
 * warns if they are missing, and passes any exception to the exception manager.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;

using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;
using R = BelveNex.Resources.SMC.GUI.R;

namespace BelveNex.SMC.GUI.ServerUCs
{
	/// <summary>
	/// Interaction logic for SSLUC.xaml
	/// </summary>
	public partial class SSLUC : PropertyDetailUCBase
	{
		public SSLUC()
		{
            System.Windows.Forms.Application.EnableVisualStyles();
			InitializeComponent();
			m_HelpTopic = HelpTopics.SMC_Properties_WebServer_SSL;
        }

		/// <summary>
		/// Scrolls the page back to the top, then reloads the settings from the server so the
		/// controls never show values left over from an earlier visit.
		/// </summary>
		public override void BindData()
		{
            UCScrollViewer.ScrollToHome();
            // The construct is read back from CurrentConstruct after the fetch, so it is cleared
            // first; otherwise a construct left by another page could be cast here.
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstruct(ConstructType.SERVERPROPERTIES, m_OperationManager.CurrentConstructInfo.ID);
			ServerPropertiesConstruct serverProperties = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;

			chkUseSSL.IsChecked = serverProperties.UseSSL;
            // The store combo is assumed to list stores in this fixed order, from AddressBook at
            // index 0 to TrustedPublisher at index 7; for example, StoreName.My selects index 4. A
            // store name outside these eight cases leaves the current selection unchanged.
            switch (serverProperties.CertStoreName)
            {
                case StoreName.AddressBook:
                    cboNames.SelectedIndex = 0;
                    break;
                case StoreName.AuthRoot:
                    cboNames.SelectedIndex = 1;
                    break;
                case StoreName.CertificateAuthority:
                    cboNames.SelectedIndex = 2;
                    break;
                case StoreName.Disallowed:
                    cboNames.SelectedIndex = 3;
                    break;
                case StoreName.My:
                    cboNames.SelectedIndex = 4;
                    break;
                case StoreName.Root:
                    cboNames.SelectedIndex = 5;
                    break;
                case StoreName.TrustedPeople:
                    cboNames.SelectedIndex = 6;
                    break;
                case StoreName.TrustedPublisher:
                    cboNames.SelectedIndex = 7;
                    break;
            }
            // Only three find types have combo entries: serial number is 0, subject name is 1 and
            // thumbprint is 2. Any other X509FindType leaves cboFind as it was.
            switch (serverProperties.CertSearchType)
            {
                case X509FindType.FindBySerialNumber:
                    cboFind.SelectedIndex = 0;
                    break;
                case X509FindType.FindBySubjectName:
                    cboFind.SelectedIndex = 1;
                    break;
                case X509FindType.FindByThumbprint:
                    cboFind.SelectedIndex = 2;
                    break;
            }
            txtSearch.Text = serverProperties.CertSearchValue;
        }

		/// <summary>
		/// Writes the controls back into the construct that BindData left in CurrentConstruct,
		/// using the reverse of BindData's index mapping.
		/// </summary>
		public override void UnbindData()
		{
			ServerPropertiesConstruct serverProperties = (ServerPropertiesConstruct) m_OperationManager.CurrentConstruct;

			// IsChecked.Value needs the box to hold true or false; a null (indeterminate) state
			// would throw here.
			serverProperties.UseSSL = chkUseSSL.IsChecked.Value;
            // An index of -1 (nothing selected) matches no case, so the construct keeps the store
            // name it was fetched with; cboFind below follows the same rule.
            switch (cboNames.SelectedIndex)
            {
                case 0:
                    serverProperties.CertStoreName = StoreName.AddressBook;
                    break;
                case 1:
                    serverProperties.CertStoreName = StoreName.AuthRoot;
                    break;
                case 2:
                    serverProperties.CertStoreName = StoreName.CertificateAuthority;
                    break;
                case 3:
                    serverProperties.CertStoreName = StoreName.Disallowed;
                    break;
                case 4:
                    serverProperties.CertStoreName = StoreName.My;
                    break;
                case 5:
                    serverProperties.CertStoreName = StoreName.Root;
                    break;
                case 6:
                    serverProperties.CertStoreName = StoreName.TrustedPeople;
                    break;
                case 7:
                    serverProperties.CertStoreName = StoreName.TrustedPublisher;
                    break;
            }
            switch (cboFind.SelectedIndex)
            {
                case 0:
                    serverProperties.CertSearchType = X509FindType.FindBySerialNumber;
                    break;
                case 1:
                    serverProperties.CertSearchType = X509FindType.FindBySubjectName;
                    break;
                case 2:
                    serverProperties.CertSearchType = X509FindType.FindByThumbprint;
                    break;
            }
			serverProperties.CertSearchValue = txtSearch.Text;

            // The message box appears on every unbind, whether or not any value changed.
            MessageBox.Show(R.PropertiesSSLCodeRestartMessage);
		}

        /// <summary>
        /// This page does no checks of its own; every state of the controls is accepted.
        /// </summary>
        public override bool ValidateData()
        {
            return true;
        }
		
        /// <summary>
        /// Stops with a warning when the process lacks elevated rights; any exception from the
        /// rights check is passed to the exception manager.
        /// </summary>
        private void btnAssignCertificate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!m_OperationManager.DoesProcessHaveElevatedRights())
                {
                    MessageBox.Show(R.CommonAdminRightsRestartTitle, R.CommonAdministratorRightsRequired, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }
    }
}
