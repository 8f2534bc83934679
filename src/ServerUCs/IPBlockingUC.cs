using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC.GUI;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;


namespace BelveNex.SMC.GUI.ServerUCs
{
    /// <summary>
    ///     Interaction logic for IPBlockingUC.xaml
    /// </summary>
    public partial class IPBlockingUC
        : PropertyDetailUCBase
    {
        #region Data Members

        /// <summary>
        ///     The current item being updated
        /// </summary>
        private IPGUIConstruct theItem;

        #endregion

        #region Constructors

        /// <summary>
        ///     Constructs an instance of the IP Blocking UC
        /// </summary>
        public IPBlockingUC()
        {
            InitializeComponent();
            m_HelpTopic = HelpTopics.AdvConfigIpBlockingDlg;
        }

        #endregion

        #region Overrides

        /// <summary>
        ///     Called to bind data to the UI elements
        /// </summary>
        public override void BindData()
        {
            UCScrollViewer.ScrollToHome();

            // Get the server properties that are in the store
            m_OperationManager.CurrentConstruct = null;

            // The current construct is cleared first so the cast below sees what this fetch
            // loaded, not a construct left by another page.
            m_OperationManager.FetchConstruct(
                ConstructType.ServerPropertiesConstructType,
                m_OperationManager.CurrentConstructInfo.ID);

            var theConstruct = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;

            // Show each checkbox and its  value
            chkEnableIPFilter.IsChecked = theConstruct.UseIPFilters;
            // Index 0 is the deny item and index 1 the accept item, matching the XAML order.
            // UnbindData uses the same mapping, so reordering the combo items breaks both. Any
            // other filter type leaves the current selection as it was.
            switch (theConstruct.BlockListType)
            {
                case IPFilterType.Accepting:
                    cboAcceptDeny.SelectedIndex = 1;
                    break;

                case IPFilterType.Denying:
                    cboAcceptDeny.SelectedIndex = 0;
                    break;
            }

            IPFiltersView.Items.Clear();

            foreach (IPBlockEntry IP in theConstruct.BlockedIPList)
            {
                IPFiltersView.Items.Add(
                    new IPGUIConstruct(IP.IPAddressString, IP.IPSubnetString));
            }
        }

        /// <summary>
        ///     Called when the user hits the Apply Button
        ///     and we need to get all the data from the UI
        ///     and move it to the construct for storage
        /// </summary>
        public override void UnbindData()
        {
            // This writes into the construct that BindData fetched, so BindData must have run
            // first.
            var theConstruct = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;

            // Get each checkbox and copy its info
            theConstruct.UseIPFilters = chkEnableIPFilter.IsChecked.Value;

            // With no selection (-1), both the default and the list type keep their previous
            // values.
            switch (cboAcceptDeny.SelectedIndex)
            {
                case 0:
                    // A deny list means unlisted addresses are allowed by default; an accept list
                    // means they are refused.
                    theConstruct.DefaultIPFiltersAllow = true;
                    theConstruct.BlockListType = IPFilterType.Denying;
                    break;

                case 1:
                    theConstruct.DefaultIPFiltersAllow = false;
                    theConstruct.BlockListType = IPFilterType.Accepting;
                    break;
            }

            // The stored list is rebuilt from the rows on every Apply, so rows removed in the view
            // are dropped from the construct.
            theConstruct.BlockedIPList.Clear();

            foreach (IPGUIConstruct IPCon in IPFiltersView.Items)
            {
                var newEntry = new IPBlockEntry { IPAddressString = IPCon.IPAddress, IPSubnetString = IPCon.Subnet };

                theConstruct.BlockedIPList.Add(newEntry);
            }
        }

        #endregion

        #region Validation

        /// <summary>
        ///     Validates adding and modifying
        /// </summary>
        /// <returns></returns>
        private bool ValidateAddModify()
        {
            // For new items let's make sure the IP is valid 
            IPAddress tempIP;

            // Accepts IPv4 or IPv6 text. The subnet box is parsed the same way, so a mask must be
            // written as an address.
            if (
                !System.Net.IPAddress.TryParse(
                    txtIP.Text,
                    out tempIP))
            {
                MessageBox.Show(
                    R.PropertiesIPBlockingValidationInvalidIP,
                    R.PropertiesIPBlockingTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);

                txtIP.Focus();

                return false;
            }

            // Make sure it is not a duplicate
            foreach (IPGUIConstruct IPCon in IPFiltersView.Items)
            {
                // The row being modified is skipped by reference, so saving it with its own
                // address is not reported as a duplicate. The comparison uses the parsed address's
                // own text form.
                if (IPCon != theItem && IPCon.IPAddress == tempIP.ToString())
                {
                    MessageBox.Show(
                        R.PropertiesIPBlockingValidationDuplicateIP,
                        R.PropertiesIPBlockingTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);

                    txtIP.Focus();

                    return false;
                }
            }

            // And the subnet is Valid
            IPAddress tempSubnet;

            // The subnet text is validated even when Single computer is chosen, although OK then
            // stores the all-ones mask instead.
            if (
                !System.Net.IPAddress.TryParse(
                    txtSubnet.Text,
                    out tempSubnet))
            {
                MessageBox.Show(
                    R.PropertiesIPBlockingValidationInvalidSubnet,
                    R.PropertiesIPBlockingTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);

                txtSubnet.Focus();

                return false;
            }

            return true;
        }

        #endregion

        #region UI Events

        /// <summary>
        ///     When adding a new IP
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            // Update our Temporary Item
            UCScrollViewer.ScrollToBottom();

            radSingle.IsChecked = true;

            txtIP.Text = string.Empty;

            // Clear the IP Subnet
            radSingle.IsChecked = true;
            // The all-ones mask marks a single host. Modify and OK use this same text to tell
            // single entries from groups.
            txtSubnet.Text = "255.255.255.255";

            // Clear hostname
            txtHostname.Text = string.Empty;

            // Show that we are editing
            pnlMain.IsEnabled = false;
        }

        /// <summary>
        ///     When modify an IP
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnModify_Click(object sender, RoutedEventArgs e)
        {
            // Modify needs exactly one row. Double-click also routes here, so it does nothing
            // unless exactly one row is selected.
            if (IPFiltersView.SelectedItems.Count != 1)
            {
                return;
            }

            // Show the Edit Panel
            UCScrollViewer.ScrollToBottom();

            // Store the selected item
            theItem = (IPGUIConstruct)IPFiltersView.SelectedItem;

            // Put the data in the items
            txtIP.Text = theItem.IPAddress;
            txtSubnet.Text = theItem.Subnet;
            // This is an exact text match; any other mask text selects Group of computers.
            if (theItem.Subnet == "255.255.255.255")
            {
                radSingle.IsChecked = true;
            }
            else
            {
                radSubnet.IsChecked = true;
            }

            // Clear hostname
            txtHostname.Text = string.Empty;

            // Show that we are editing
            pnlMain.IsEnabled = false;
        }

        /// <summary>
        ///     When removing an IP
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IPFiltersView.SelectedItems.Count < 1) return;

                // Selected rows are copied first because removing rows changes SelectedItems while
                // it is being enumerated.
                var itemsToRemove = new List<IPGUIConstruct>();

                foreach (IPGUIConstruct curComponent in IPFiltersView.SelectedItems)
                {
                    itemsToRemove.Add(curComponent);
                }

                foreach (IPGUIConstruct curItem in itemsToRemove)
                {
                    IPFiltersView.Items.Remove(curItem);
                }
            }
            catch (Exception exc)
            {
                ExceptionManager.HandleException(
                    "Belvenex Management Console 2022",
                    exc);
            }
        }

        /// <summary>
        ///     When abort is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAbort_Click(object sender, RoutedEventArgs e)
        {
            // Clearing theItem puts the next OK back in add mode and discards the edit.
            theItem = null;
            pnlMain.IsEnabled = true;
        }

        /// <summary>
        ///     When ok is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // On failure the edit panel stays open with focus on the field that was rejected.
                if (!ValidateAddModify())
                {
                    return;
                }

                // If Temp Item is null this means we are adding an IP
                if (theItem == null)
                {
                    // Single computer always stores the all-ones mask, whatever the subnet box
                    // holds.
                    if (radSingle.IsChecked.Value)
                    {
                        IPFiltersView.Items.Add(new IPGUIConstruct(txtIP.Text, "255.255.255.255"));
                    }
                    else
                    {
                        IPFiltersView.Items.Add(new IPGUIConstruct(txtIP.Text, txtSubnet.Text));
                    }
                }
                // We are modifying the IP
                else
                {
                    //set the values from the edit controls
                    theItem.IPAddress = txtIP.Text;
                    if (radSingle.IsChecked.Value)
                    {
                        theItem.Subnet = "255.255.255.255";
                    }
                    else
                    {
                        theItem.Subnet = txtSubnet.Text;
                    }

                    IPFiltersView.SelectedItem = theItem;
                }

                // Resetting theItem makes the next OK after New add a row instead of overwriting
                // this one.
                theItem = null;
                pnlMain.IsEnabled = true;
            }
            catch (Exception exc)
            {
                ExceptionManager.HandleException(
                    "Belvenex Management Console 2022",
                    exc);
            }
        }

        /// <summary>
        ///     When a double click is performed on the list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IPFiltersView_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            btnModify_Click(
                sender,
                e);
        }

        /// <summary>
        ///     Get the IP
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GetIP_Click(object sender, RoutedEventArgs e)
        {
            // A blank or whitespace-only host name does nothing.
            if (
                !string.IsNullOrEmpty(
                    txtHostname.Text.Trim()))
            {
                try
                {
                    // The lookup runs on the UI thread, and the page waits until DNS answers or
                    // fails.
                    IPHostEntry IPHost = System.Net.Dns.GetHostEntry(
                        txtHostname.Text.Trim());

                    // An empty address list leaves txtIP unchanged.
                    if (IPHost.AddressList.Length > 0)
                    {
                        // Only the first resolved address is used, and it may be an IPv6 address.
                        txtIP.Text = IPHost.AddressList[0].ToString();
                    }
                }
                catch
                {
                    // Any failure, including an unknown host, shows a message and leaves txtIP
                    // unchanged.
                    MessageBox.Show(
                        R.PropertiesIPBlockingCodeDNSFailure);
                }
            }
        }

        /// <summary>
        ///     Anything that changes with the selection of items
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IPFiltersView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Modify needs exactly one row and Remove needs at least one, which matches the
                // checks in their handlers.
                if (IPFiltersView.SelectedItems.Count == 0)
                {
                    btnModify.IsEnabled = false;
                    btnRemove.IsEnabled = false;
                }
                else if (IPFiltersView.SelectedItems.Count == 1)
                {
                    btnModify.IsEnabled = true;
                    btnRemove.IsEnabled = true;
                }
                else
                {
                    btnModify.IsEnabled = false;
                    btnRemove.IsEnabled = true;
                }
            }
            catch (Exception exc)
            {
                ExceptionManager.HandleException(
                    "Belvenex Management Console 2022",
                    exc);
            }
        }

        #endregion
    }
}
