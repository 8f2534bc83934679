/*
 * Edits one vault connection in a WPF form, either creating a new one or changing an existing one.
 * BindData fills the controls. For an existing record it clears the DataContext and asks the
 * operation manager to fetch the stored copy, and the reply handler installs a fresh view model.
 * BindData also sorts every user group and user into an allowed list and an available list, and
 * the user moves rows between them with the move button or a double-click. On Apply, ValidateData
 * checks the fields, UnbindData copies control values into the view model and construct, and the
 * construct is sent as an add or a modify. A successful reply returns to the previous page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;

using R = BelveNex.Resources.SMC.GUI.R;

namespace BelveNex.SMC.GUI.ServerUCs
{
    /// <summary>
    /// This UC allows a user to Add or Modify a VaultConnection construct.
    /// </summary>
    public partial class VaultConnectionsEditUC : PropertyDetailUCBase
    {

        #region Data Members
        /// <summary>
        /// Constructs that BindData sorts into the allowed (selected) and available (selectable)
        /// sides; saving reads selectedGroupsCollection instead.
        /// </summary>
        private List<UserConstruct> m_SelectableUsers;
        private List<UserGroupConstruct> m_SelectableGroups;
        private List<UserConstruct> m_SelectedUsers;
        private List<UserGroupConstruct> m_SelectedGroups;
        /// <summary>
        /// Direction of the next move: true moves a row from available to allowed, false the
        /// reverse.
        /// </summary>
        private bool isAdd;

        /// <summary>
        /// Row collections behind the two list views. Each holds both group and user rows, and
        /// selectedGroupsCollection is what GetUserIDs joins when saving.
        /// </summary>
        private ObservableCollection<BelveNexGUIConstruct> selectedGroupsCollection = new ObservableCollection<BelveNexGUIConstruct>();
        private ObservableCollection<BelveNexGUIConstruct> selectableGroupsCollection = new ObservableCollection<BelveNexGUIConstruct>();

        /// <summary>
        /// View wrappers over the row collections, so that a name sort can be applied without
        /// reordering the collections themselves.
        /// </summary>
        private CollectionViewSource selectableGroupsSource = new CollectionViewSource();
        private CollectionViewSource selectedGroupsSource = new CollectionViewSource();
        #endregion //Data Members


        /// <summary>
        /// True while adding a new connection. BindData sets it from whether the view model's Name
        /// is empty, and Apply uses it to choose add or modify.
        /// </summary>
        private bool isNew = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="VaultConnectionsEditUC"/> class.
        /// </summary>
        public VaultConnectionsEditUC()
        {
            InitializeComponent();
            this.m_HelpTopic = HelpTopics.VAULT_CONNECTION_EDIT;

            // The list views bind to the CollectionViewSource wrappers rather than the raw
            // collections, so BindData can add a name sort to the view while rows are added to and
            // removed from the collections underneath.
            selectedGroupsSource.Source = selectedGroupsCollection;
            Binding selectedGroupsBinding = new Binding() { Source = selectedGroupsSource };
            BindingOperations.SetBinding(this.listSelectedGroups, ListView.ItemsSourceProperty, selectedGroupsBinding);

            selectableGroupsSource.Source = selectableGroupsCollection;
            Binding selectableGroupsBinding = new Binding() { Source = selectableGroupsSource };
            BindingOperations.SetBinding(this.listSelectableGroups, ListView.ItemsSourceProperty, selectableGroupsBinding);

            this.m_SelectableUsers = new List<UserConstruct>();
            this.m_SelectableGroups = new List<UserGroupConstruct>();
            this.m_SelectedUsers = new List<UserConstruct>();
            this.m_SelectedGroups = new List<UserGroupConstruct>();
            // Only one VaultType value is offered, although the enum may hold more. Its aliases
            // are the same value, listed once.
            this.cmbVaultType.ItemsSource = Enum.GetValues(typeof(VaultType)).Cast<VaultType>().Where(x => x == VaultType.Cyberark).Distinct();
           
        }

        /// <summary>
        /// Override of BindData. Data in this UC will be populated here.
        /// </summary>
        public override void BindData()
        {
            // Resets the move button to its neutral, disabled state; the SelectionChanged handlers
            // enable it and relabel it once a row is picked.
            this.UCScrollViewer.ScrollToHome();
            this.btnMove.IsEnabled = false;
            this.btnMove.Content = string.Format("<< {0} >>", R.CommonMove);

            // DataContext must be a VaultConnectionsViewModel here. An empty Name marks a new
            // connection; any other value marks an existing one to modify.
            VaultConnectionsViewModel vaultConstruct = this.DataContext as VaultConnectionsViewModel;
            if (string.IsNullOrEmpty(vaultConstruct.Name))
            {
                this.isNew = true;
                this.txtTitle.Text = R.PropertyUCsEditVaultConnectionsUCAddTitle;
                this.txtDescription.Text = R.PropertyUCsEditVaultConnectionsUCAddDescription;
                // A new connection starts out allowing all users, with both password boxes
                // emptied.
                this.radAllUsers.IsChecked = true;
                this.txtPassword.Clear();
                this.txtConfirmPassword.Clear();
            }
            else
            {
                // The fetched copy becomes the new DataContext in
                // OperationManager_VaultConnectionRecordFetched. It is cleared before the fetch, so a
                // reply that arrives during the call is not wiped. The certificate and allowed-user
                // code below still reads the local vaultConstruct taken before this line.
                this.DataContext = null;
                this.m_OperationManager.VaultConnectionsReceived += OperationManager_VaultConnectionRecordFetched;
                // The fetched record arrives through VaultConnectionsReceived, and the handler
                // hooked just above unhooks itself on the first reply.
                this.m_OperationManager.ModifyVaultConnections(vaultConstruct.VaultConnectionConstruct, ActionType.AMFetch);

                this.isNew = false;
                this.txtTitle.Text = R.PropertyUCsEditVaultConnectionUCModifyTitle;
                this.txtDescription.Text = R.PropertyUCsEditVaultConnectionUCModifyDescription;
                // AllowedUsers holds either this fixed marker string, which UnbindData writes when
                // all users are allowed, or a comma-joined list of IDs.
                if (vaultConstruct.VaultConnectionConstruct.AllowedUsers.Equals("{CF0A8EFD-08A7-47b1-9A2A-335B743D284A}"))
                    radAllUsers.IsChecked = true; 
                else
                    radLimitedUser.IsChecked = true;
            }

            this.chkUseCertificate.IsChecked = vaultConstruct.UseCertificate;

            // Each certificate combo index here must match the one UnbindData maps back, or a
            // saved value would change on the next load. LocalMachine and any other location map
            // to index 0.
            switch (vaultConstruct.CertStoreLocation)
            {
                case System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser:
                    this.cboLocations.SelectedIndex = 1;
                    break;

                case System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine:
                default:
                    this.cboLocations.SelectedIndex = 0;
                    break;
            }

            // Store names other than these eight leave cboNames at its current index.
            switch(vaultConstruct.CertStoreName)
            {
                case System.Security.Cryptography.X509Certificates.StoreName.AddressBook:
                    this.cboNames.SelectedIndex = 0;
                    break;

                case System.Security.Cryptography.X509Certificates.StoreName.AuthRoot:
                    this.cboNames.SelectedIndex = 1;
                    break;

                case System.Security.Cryptography.X509Certificates.StoreName.CertificateAuthority:
                    this.cboNames.SelectedIndex = 2;
                    break;

                case System.Security.Cryptography.X509Certificates.StoreName.Disallowed:
                    this.cboNames.SelectedIndex = 3;
                    break;

                case System.Security.Cryptography.X509Certificates.StoreName.My:
                    this.cboNames.SelectedIndex = 4;
                    break;

                case System.Security.Cryptography.X509Certificates.StoreName.Root:
                    this.cboNames.SelectedIndex = 5;
                    break;

                case System.Security.Cryptography.X509Certificates.StoreName.TrustedPeople:
                    this.cboNames.SelectedIndex = 6;
                    break;

                case System.Security.Cryptography.X509Certificates.StoreName.TrustedPublisher:
                    this.cboNames.SelectedIndex = 7;
                    break;
            }

            // Only three search types are offered; any other value leaves cboFind unchanged.
            switch( vaultConstruct.CertSearchType )
            { 
                case System.Security.Cryptography.X509Certificates.X509FindType.FindBySerialNumber:
                    this.cboFind.SelectedIndex = 0;
                    break;

                case System.Security.Cryptography.X509Certificates.X509FindType.FindBySubjectName:
                    this.cboFind.SelectedIndex = 1;
                    break;

                case System.Security.Cryptography.X509Certificates.X509FindType.FindByThumbprint:
                    this.cboFind.SelectedIndex = 2;
                    break;
            }
            this.txtSearch.Text = vaultConstruct.CertSearchValue;

            // Both row collections are emptied and refilled on every bind, from the fetched groups
            // and then the manager's users.
            selectedGroupsCollection.Clear();
            selectableGroupsCollection.Clear();
            List<UserGroupConstruct> ugcs = this.m_OperationManager.FetchUserGroups();
            foreach (UserGroupConstruct ug in ugcs)
            {
                BelveNexGUIConstruct groupRow = new BelveNexGUIConstruct(ug.Name, "Group", ug.ID);
                // For an existing connection, a group counts as allowed when its ID occurs
                // anywhere in the AllowedUsers string, which is a substring test. For a new
                // connection every group starts as available.
                if (!this.isNew && vaultConstruct.VaultConnectionConstruct.AllowedUsers.IndexOf(ug.ID) > -1)
                {
                    m_SelectedGroups.Add(ug);
                    selectedGroupsCollection.Add(groupRow);
                }
                else
                {
                    m_SelectableGroups.Add(ug);
                    selectableGroupsCollection.Add(groupRow);
                }
            }

            // Users go into the same two collections as groups, told apart by the "User" type
            // label, so GetUserIDs later joins group and user IDs together.
            BindingList<UserConstruct> ucs = this.m_OperationManager.Users;
            foreach (UserConstruct uc in ucs)
            {
                // One fixed user ID is left out of both lists.
                if (uc.ID == "{6AD627E8-373B-4104-81B7-9670A9D2F430}")
                    continue;

                BelveNexGUIConstruct userRow = new BelveNexGUIConstruct(uc.Name, "User", uc.ID);
                if (!this.isNew && vaultConstruct.VaultConnectionConstruct.AllowedUsers.IndexOf(uc.ID) > -1)
                {
                    m_SelectedUsers.Add(uc);
                    selectedGroupsCollection.Add(userRow);
                }
                else
                {
                    m_SelectableUsers.Add(uc);
                    selectableGroupsCollection.Add(userRow);
                }
            }

            // A name sort is added to each view only if its list already holds rows after the
            // fill.
            if (this.listSelectedGroups.Items.Count > 0)
            {
                selectedGroupsSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            }
            if (this.listSelectableGroups.Items.Count > 0)
            {
                selectableGroupsSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            }
        }

        /// <summary>
        /// Override of UnbindData. DataContext is finalized here.
        /// </summary>
        public override void UnbindData()
        {
            // For a modify, this is the view model installed by
            // OperationManager_VaultConnectionRecordFetched, not the one BindData started with.
            VaultConnectionsViewModel vaultConstruct = this.DataContext as VaultConnectionsViewModel;
            // PasswordBox.Password is not a dependency property and cannot be bound, so the value
            // is copied by hand here and in OperationManager_VaultConnectionRecordFetched.
            vaultConstruct.Password = this.txtPassword.Password;
            // IsChecked.Value reads the checkbox as a definite true or false.
            vaultConstruct.UseCertificate = this.chkUseCertificate.IsChecked.Value;
            if(vaultConstruct.UseCertificate)
            { 
                // Index 1 gives CurrentUser, and every other index gives LocalMachine, mirroring
                // BindData's mapping.
                switch (cboLocations.SelectedIndex)
                {
                    case 1:
                        vaultConstruct.CertStoreLocation = System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser;
                        break;

                    case 0:
                    default:
                        vaultConstruct.CertStoreLocation = System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine;
                        break;
                }

                // Indices 0 to 7 follow the same order BindData uses; any other index leaves
                // CertStoreName as it was.
                switch (cboNames.SelectedIndex)
                {
                    case 0:
                        vaultConstruct.CertStoreName = System.Security.Cryptography.X509Certificates.StoreName.AddressBook;
                        break;

                    case 1:
                        vaultConstruct.CertStoreName = System.Security.Cryptography.X509Certificates.StoreName.AuthRoot;
                        break;

                    case 2:
                        vaultConstruct.CertStoreName = System.Security.Cryptography.X509Certificates.StoreName.CertificateAuthority;
                        break;

                    case 3:
                        vaultConstruct.CertStoreName = System.Security.Cryptography.X509Certificates.StoreName.Disallowed;
                        break;

                    case 4:
                        vaultConstruct.CertStoreName = System.Security.Cryptography.X509Certificates.StoreName.My;
                        break;

                    case 5:
                        vaultConstruct.CertStoreName = System.Security.Cryptography.X509Certificates.StoreName.Root;
                        break;

                    case 6:
                        vaultConstruct.CertStoreName = System.Security.Cryptography.X509Certificates.StoreName.TrustedPeople;
                        break;

                    case 7:
                        vaultConstruct.CertStoreName = System.Security.Cryptography.X509Certificates.StoreName.TrustedPublisher;
                        break;
                }

                switch (cboFind.SelectedIndex)
                {
                    case 0:
                        vaultConstruct.CertSearchType = System.Security.Cryptography.X509Certificates.X509FindType.FindBySerialNumber;
                        break;

                    case 1:
                        vaultConstruct.CertSearchType = System.Security.Cryptography.X509Certificates.X509FindType.FindBySubjectName;
                        break;

                    case 2:
                        vaultConstruct.CertSearchType = System.Security.Cryptography.X509Certificates.X509FindType.FindByThumbprint;
                        break;
                }

                vaultConstruct.CertSearchValue = this.txtSearch.Text;
            }
            else
            {
                // Without a certificate, the fields are reset to fixed defaults (LocalMachine, My,
                // serial-number search, empty value), so an earlier search value is not kept.
                vaultConstruct.CertStoreLocation = System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine;
                vaultConstruct.CertStoreName = System.Security.Cryptography.X509Certificates.StoreName.My;
                vaultConstruct.CertSearchType = System.Security.Cryptography.X509Certificates.X509FindType.FindBySerialNumber;
                vaultConstruct.CertSearchValue = string.Empty;
            }
            // AllowedUsers and ParentID are written on the construct directly, after
            // SyncVaultConnectionConstruct has run.
            vaultConstruct.SyncVaultConnectionConstruct();
            // All users writes the marker string that BindData checks for. Otherwise every row in
            // the allowed list, groups and users alike, is joined by GetUserIDs.
            if (this.radAllUsers.IsChecked.Value == true)
                vaultConstruct.VaultConnectionConstruct.AllowedUsers = "{CF0A8EFD-08A7-47b1-9A2A-335B743D284A}";
            else
                vaultConstruct.VaultConnectionConstruct.AllowedUsers = this.GetUserIDs();

            vaultConstruct.VaultConnectionConstruct.ParentID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}";
            // btnApply_Click sends CurrentConstruct, so this assignment decides what gets added or
            // modified.
            this.m_OperationManager.CurrentConstruct = vaultConstruct.VaultConnectionConstruct;
        }

        private bool ValidateUrl(string url)
        {
            Uri result;
            if (Uri.TryCreate(url, UriKind.Absolute, out result))
                return result.Scheme == Uri.UriSchemeHttp || result.Scheme == Uri.UriSchemeHttps;
            else
                return false;
        }
        /// <summary>
        /// Checks the fields in a fixed order and stops at the first failure. It shows an error box
        /// titled for add or modify, focuses the offending control, and returns true only if every
        /// check passes.
        /// </summary>
        public override bool ValidateData()
        {
            string title = this.isNew ? R.PropertyUCsEditVaultConnectionsUCAddTitle : R.PropertyUCsEditVaultConnectionUCModifyTitle;

            if (string.IsNullOrWhiteSpace(this.txtName.Text))	
            {
                MessageBox.Show(R.CommonValidationNoName
                    , title
                    , MessageBoxButton.OK
                    , MessageBoxImage.Error);
                this.txtName.Focus();
                return false;
            }

            // Beyond being non-blank, the name must pass StringManager.IsValidVariableName.
            if (!StringManager.IsValidVariableName(this.txtName.Text, false))
            {
                MessageBox.Show(R.PropertiesDetailValidationNameInvalid
                    , title
                    , MessageBoxButton.OK
                    , MessageBoxImage.Error);
                this.txtName.Focus();
                return false;
            }

            if (string.IsNullOrWhiteSpace(this.txtBaseURL.Text) || !ValidateUrl(this.txtBaseURL.Text))
            {
                MessageBox.Show(R.PropertyUCsEditVaultConnectionsUCValidateEndpoint
                    , title
                    , MessageBoxButton.OK
                    , MessageBoxImage.Error);
                this.txtBaseURL.Focus();
                return false;
            }

            ushort verux = 0;
            // The port must parse as an unsigned 16-bit value after trimming, so 0 to 65535 pass
            // while "70000" or "-1" fail. The parsed value is not used further.
            if (!ushort.TryParse(this.txtPortNumber.Text.Trim(), out verux))
            {
                MessageBox.Show(R.PropertiesMiscellaneousValidationInvalidAgentPort
                               , title
                               , MessageBoxButton.OK
                               , MessageBoxImage.Error);
                this.txtPortNumber.Focus();
                return false;
            }

            if (string.IsNullOrWhiteSpace(this.txtUserName.Text))
            {
                MessageBox.Show(R.CommonValidationNoUsername
                              , title
                              , MessageBoxButton.OK
                              , MessageBoxImage.Error);
                this.txtUserName.Focus();
                return false;
            }

            // The password only needs to be non-empty, so whitespace counts, unlike the text
            // fields checked with IsNullOrWhiteSpace.
            if (string.IsNullOrEmpty(this.txtPassword.Password))
            {
                MessageBox.Show(R.PropertyUCsEditVaultConnectionsUCValidatePassword
                                , title
                                , MessageBoxButton.OK
                                , MessageBoxImage.Error);
                this.txtPassword.Focus();
                return false;
            }

            // The two passwords must match exactly, including case.
            if (!this.txtPassword.Password.Equals(this.txtConfirmPassword.Password))
            {
                MessageBox.Show(R.CommonValidationDoesNotMatchDescription 
                    , title
                    , MessageBoxButton.OK
                    , MessageBoxImage.Error);
                this.txtConfirmPassword.Focus();
                return false;
            }

            if (string.IsNullOrWhiteSpace(this.txtApplicationID.Text))
            {
                MessageBox.Show(R.PropertyUCsEditVaultConnectionsUCValidateApplicationID
                                , title
                                , MessageBoxButton.OK
                                , MessageBoxImage.Error);
                this.txtApplicationID.Focus();
                return false;
            }

            // A search string is required only when a certificate is used.
            if (this.chkUseCertificate.IsChecked == true && string.IsNullOrWhiteSpace(this.txtSearch.Text) == true)
            {
                MessageBox.Show(R.PropertyUCsEditVaultConnectionsUCValidateSearchString
                    , title
                    , MessageBoxButton.OK
                    , MessageBoxImage.Error);
                this.txtSearch.Focus();
                return false;
            }

            // The timeout must parse as an int and then lie in 1 to 300. For example, "45" passes,
            // "0" and "301" fail the range check, and "abc" fails the parse.
            int vers = 0;
            if (!int.TryParse(this.txtTimeOut.Text.Trim(), out vers))
            {
                MessageBox.Show(R.PropertiesMiscellaneousValidationInvalidTimeOut
                                , title
                                , MessageBoxButton.OK
                                , MessageBoxImage.Error);
                this.txtTimeOut.Focus();
                return false;
            }

            if (vers > 300 || vers <= 0)
            {
                MessageBox.Show(R.PropertiesMiscellaneousValidationInvalidTimeOutRange
                                , title
                                , MessageBoxButton.OK
                                , MessageBoxImage.Error);
                this.txtTimeOut.Focus();
                return false;
            }

            return true;
        }

        //Builds the list of user IDs based on the selected groups
        private string GetUserIDs()
        {
            // Joins the trimmed IDs of every row in the allowed collection with commas, in
            // collection order rather than the sorted view order. Rows with IDs " A" and "B" give
            // "A,B", and an empty list gives an empty string.
            string retVal = string.Empty;
            foreach (BelveNexGUIConstruct agc in selectedGroupsCollection)
            {
                if (!string.IsNullOrEmpty(retVal))
                    retVal += ",";

                retVal += agc.ID.Trim();
            }
            return retVal;
        }

        private void moveItem()
        {
            try
            {
                // Moves the selected row in the direction given by isAdd, which the
                // SelectionChanged and double-click handlers set just before. Nothing happens if
                // the source list has no selection.
                if (isAdd)
                {
                    if (this.listSelectableGroups.SelectedItems.Count == 0)
                        return;

                    BelveNexGUIConstruct currentItem = (BelveNexGUIConstruct)listSelectableGroups.SelectedItem;
                    selectableGroupsCollection.Remove(currentItem);
                    // A fresh copy goes into the other collection rather than the removed
                    // instance. Selecting it there raises that list's SelectionChanged, which
                    // flips isAdd and relabels the move button for the opposite direction.
                    BelveNexGUIConstruct newItem = new BelveNexGUIConstruct(currentItem.Name, currentItem.Type, currentItem.ID);
                    selectedGroupsCollection.Add(newItem);
                    listSelectedGroups.SelectedItem = newItem;
                }
                else
                {
                    if (this.listSelectedGroups.SelectedItems.Count == 0)
                        return;

                    BelveNexGUIConstruct currentItem = (BelveNexGUIConstruct)listSelectedGroups.SelectedItem;
                    selectedGroupsCollection.Remove(currentItem);
                    BelveNexGUIConstruct newItem = new BelveNexGUIConstruct(currentItem.Name, currentItem.Type, currentItem.ID);
                    selectableGroupsCollection.Add(newItem);
                    listSelectableGroups.SelectedItem = newItem;
                }
            }
            catch (Exception ex)
            {
                // Any error is passed to ExceptionManager rather than rethrown.
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }


        protected override void btnApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ValidateData())
                {
                    // UnbindData must run first, because it fills CurrentConstruct, which the next
                    // call sends as an add when isNew is set and as a modify otherwise. The reply
                    // handler is hooked before the request so that a reply raised during the call
                    // is still caught.
                    this.UnbindData();
                    this.m_OperationManager.VaultConnectionsReceived += OperationManager_VaultConnectionsReceived;
                    this.m_OperationManager.ModifyVaultConnections((VaultConnectionConstruct)this.m_OperationManager.CurrentConstruct, isNew ? ActionType.AMAdd : ActionType.AMModify);
                }
            }

            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        private void OperationManager_VaultConnectionsReceived(object sender, EventArgs e)
        {
            // One-shot reply handler for Apply. It unhooks itself first, so later
            // VaultConnectionsReceived events, such as another fetch, do not reach it.
            this.m_OperationManager.VaultConnectionsReceived -= OperationManager_VaultConnectionsReceived;
            VaultConnectionsEventArgs args = e as VaultConnectionsEventArgs;
            //if an error occurred, keep the user on this page until they cancel out. Leaving it goes
            // through the Dispatcher, as the reply may come on another thread.
            if (!args.IsError)
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.btnBack_Click(this, null)));
        }

        private void OperationManager_VaultConnectionRecordFetched(object sender, EventArgs e)
        {
            // Reply handler for the fetch started in BindData. It unhooks itself, then on the UI
            // thread replaces the DataContext with a view model built from the first returned
            // record and makes that record's construct the current one.
            this.m_OperationManager.VaultConnectionsReceived -= OperationManager_VaultConnectionRecordFetched;
            VaultConnectionsEventArgs vcea = e as VaultConnectionsEventArgs;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                if (vcea != null && vcea.List.Count > 0 && vcea.List[0] != null)
                {
                    VaultConnectionsViewModel vaultConstruct = new VaultConnectionsViewModel(vcea.List[0]);
                    m_OperationManager.CurrentConstruct = vaultConstruct.VaultConnectionConstruct;
                    this.DataContext = vaultConstruct;
                    // Both boxes get the stored password, so ValidateData's match check passes
                    // unless the user edits one of them.
                    this.txtPassword.Password = this.txtConfirmPassword.Password = vaultConstruct.Password;
                }
                else
                {
                    // An empty or missing reply returns to the previous page and then tells the
                    // user the connection was not found.
                    this.btnBack_Click(this, null);
                    MessageBox.Show(R.PropertiesVaultConnectionErrorNoSuchConnection, R.PropertiesVaultConnectionsTitle);
                }
            }));
        }
        private void ListSelectableGroups_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.listSelectableGroups.SelectedItems.Count > 0)
            {
                // A double-click moves the row only if the element under the mouse lies inside the
                // container of the selected row, so clicks on empty space elsewhere in the list do
                // nothing.
                UIElement source = e.MouseDevice.DirectlyOver as UIElement;
                ListViewItem selectedContainer = this.listSelectableGroups.ItemContainerGenerator.ContainerFromIndex(this.listSelectableGroups.SelectedIndex) as ListViewItem;
                if (selectedContainer != null && source.IsDescendantOf(selectedContainer))
                {
                    isAdd = true;
                    this.moveItem();
                }
            }
        }

        private void ListSelectableGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.listSelectableGroups.SelectedItems.Count > 0)
            {
                // Clearing the other list first matters. It raises
                // ListSelectedGroups_SelectionChanged, whose empty-selection branch disables the
                // button, and the lines after this one re-enable it for adding. The event is then
                // marked handled.
                this.listSelectedGroups.SelectedIndex = -1;
                this.isAdd = true;
                this.btnMove.IsEnabled = true;
                this.btnMove.Content = string.Format("{0} >>", R.CommonAdd);
            }
            e.Handled = true;
        }

        private void ListSelectedGroups_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.listSelectedGroups.SelectedItems.Count > 0)
            {
                // Same container check as the available list, here moving the row back to
                // available.
                UIElement source = e.MouseDevice.DirectlyOver as UIElement;
                ListViewItem selectedContainer = this.listSelectedGroups.ItemContainerGenerator.ContainerFromIndex(this.listSelectedGroups.SelectedIndex) as ListViewItem;
                if (selectedContainer != null && source.IsDescendantOf(selectedContainer))
                {
                    this.isAdd = false;
                    this.moveItem();
                }
            }
        }

        private void ListSelectedGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Picking an allowed row arms the button to remove and then clears the available
            // list's selection. That clear leaves the button as set, because
            // ListSelectableGroups_SelectionChanged does nothing for an empty selection. An empty
            // selection here disables the button.
            if (this.listSelectedGroups.SelectedItems.Count > 0)
            {
                this.isAdd = false;
                this.btnMove.IsEnabled = true;
                this.btnMove.Content = string.Format("<< {0}", R.CommonRemove);
                this.listSelectableGroups.SelectedIndex = -1;
            }
            else
            {
                this.btnMove.IsEnabled = false;
                this.btnMove.Content = string.Format("<< {0} >>", R.CommonMove);
            }
        }

        private void BtnMove_Click(object sender, RoutedEventArgs e)
        {
            // Moves in whichever direction the last SelectionChanged handler stored in isAdd.
            this.moveItem();
        }
    }
}
