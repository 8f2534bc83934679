/*
 * A form for editing one credential: its name, its secret value, and which users and groups may
 * use it. BindData splits the operation manager's user groups and users into a selectable list and
 * a selected list, based on whether each ID appears in the credential's AllowedUsers string. For
 * an existing credential, BindData also requests the full record and installs a new view model
 * when CredentialsReceived fires. The selection and double-click handlers set isAdd, and moveItem
 * uses it to shift entries between the two observable collections. Apply runs ValidateData and
 * then UnbindData, sends the construct, and a second CredentialsReceived handler goes back once
 * the save succeeds.
 */
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using StringManager = BelveNex.Utilities.v11.StringManager;
using R = BelveNex.Resources.SMC.GUI.R;


namespace BelveNex.SMC.GUI.ServerUCs
{
    /// <summary>
    /// Interaction logic for CredentialsEditUC.xaml
    /// </summary>
    public partial class CredentialsEditUC : PropertyDetailUCBase
    {
        /// <summary>
        /// BindData adds each user and group construct to one of these lists as it splits them.
        /// moveItem changes only the observable collections below, not these lists.
        /// </summary>
        List<UserConstruct> m_SelectableUsers;
        List<UserGroupConstruct> m_SelectableGroups;
        List<UserConstruct> m_SelectedUsers;
        List<UserGroupConstruct> m_SelectedGroups;

        /// <summary>
        /// Both collections hold user entries as well as group entries. Each one is wrapped in a
        /// BelveNexGUIConstruct whose type is "Group" or "User".
        /// </summary>
        ObservableCollection<BelveNexGUIConstruct> selectedGroupsCollection = new ObservableCollection<BelveNexGUIConstruct>();
        ObservableCollection<BelveNexGUIConstruct> selectableGroupsCollection = new ObservableCollection<BelveNexGUIConstruct>();
        CollectionViewSource selectableGroupsSource = new CollectionViewSource();
        CollectionViewSource selectedGroupsSource = new CollectionViewSource();

        /// <summary>
        /// Sets moveItem's direction: true moves an entry from selectable to selected, false moves
        /// it back. The selection-changed and double-click handlers set it.
        /// </summary>
        bool isAdd;
        /// <summary>
        /// Chooses Add or Modify when applying, and which title ValidateData puts on its message
        /// boxes. BindData sets it from whether the view model has a name.
        /// </summary>
        bool isNew = true;



        public CredentialsEditUC()
        {
            InitializeComponent();

            m_HelpTopic = HelpTopics.Credentials___OlderVersions;

            // The list views bind to the CollectionViewSource views rather than to the
            // collections. Sort descriptions then affect only the display, while Add and Remove on
            // the collections still update the lists.
            selectedGroupsSource.Source = selectedGroupsCollection;
            var b = new Binding() { Source = selectedGroupsSource };
            BindingOperations.SetBinding(listSelectedGroups, ItemsControl.ItemsSourceProperty, b);

            selectableGroupsSource.Source = selectableGroupsCollection;
            var r = new Binding() { Source = selectableGroupsSource };
            BindingOperations.SetBinding(listSelectableGroups, ItemsControl.ItemsSourceProperty, r);


            m_SelectableUsers = new List<UserConstruct>();
            m_SelectableGroups = new List<UserGroupConstruct>();
            m_SelectedUsers = new List<UserConstruct>();
            m_SelectedGroups = new List<UserGroupConstruct>();
        }




        public override void BindData()
        {
            UCScrollViewer.ScrollToHome();

            // The move button starts disabled with a neutral label, until a selection in either
            // list gives it a direction.
            btnMove.IsEnabled = false;
            btnMove.Content = string.Format("<< {0} >>", R.CommonMove);

            CredentialViewModel credentialVM = DataContext as CredentialViewModel;

            // An empty Name marks a new credential. Any other name is treated as an existing
            // record whose full details must be fetched.
            if (String.IsNullOrEmpty(credentialVM.Name))
            {
                // new credential
                isNew = true;

                txtTitle.Text = R.PropertyUCsEditCredentialsUCAddTitle;
                txtDescription.Text = R.PropertyUCsEditCredentialsUCAddDescription;
                // PasswordBox.Password cannot be data-bound, so the secret is set in code: here,
                // and again in OperationManager_CredentialRecordFetched.
                txtConfirmValue.Password = txtValue.Password = string.Empty;
            
                radAllUsers.IsChecked = true;
            }
            else
            {
                // modified credential --> hydrate the object with full details

                // DataContext stays empty until the hydrated record arrives. Until then the bound
                // fields show nothing, and OperationManager_CredentialRecordFetched sets a new view
                // model. It is cleared before the request, so a reply that arrives during the
                // call is not wiped.
                DataContext = null;
                
                m_OperationManager.CredentialsReceived += OperationManager_CredentialRecordFetched;                  
                // The handler is attached before the Select request is sent, so a reply raised
                // during the call is not missed. The full record arrives later in
                // OperationManager_CredentialRecordFetched.
                m_OperationManager.ModifyCredentials(credentialVM.CredentialConstruct, ActionType.Select);

                // credentialVM still points to the view model read before DataContext was cleared.
                // The code below uses it for the radio choice and the list split.
                isNew = false;

                txtTitle.Text = R.PropertyUCsEditCredentialsUCModifyTitle;
                txtDescription.Text = R.PropertyUCsEditCredentialsUCModifyDescription;
              
                // AllowedUsers equal to this fixed marker selects the all-users radio; any other
                // value selects the limited radio. UnbindData writes the same marker back when all
                // users is checked.
                if (credentialVM.CredentialConstruct.AllowedUsers.Equals("{CF0A8EFD-08A7-47b1-9A2A-335B743D284A}"))
                    radAllUsers.IsChecked = true;
                else
                    radLimitedUser.IsChecked = true;
            }
           
            // Clearing both collections keeps a second BindData from listing every entry twice.
            selectedGroupsCollection.Clear();
            selectableGroupsCollection.Clear();

            List<UserGroupConstruct> aList = m_OperationManager.FetchUserGroups();

            BelveNexGUIConstruct tempConstruct;

            foreach (UserGroupConstruct ugc in aList)
            {
                tempConstruct = new BelveNexGUIConstruct(ugc.Name, "Group", ugc.ID);

                // if this is a modification, we need to start in the selected list and then go to selectable list
                if ((!isNew) && (credentialVM.CredentialConstruct.AllowedUsers.IndexOf(ugc.ID) > -1))
                {
                    // existing group
                    m_SelectedGroups.Add(ugc);
                    // Membership is a substring test on the comma-joined AllowedUsers. For
                    // example, AllowedUsers "A,B" and a group ID "B" puts that group in the
                    // selected list. For a new credential, every entry goes to the selectable
                    // list.
                    selectedGroupsCollection.Add(tempConstruct);
                }
                else
                {
                    // new group or existing group
                    m_SelectableGroups.Add(ugc);
                    selectableGroupsCollection.Add(tempConstruct);
                }
            }

            BindingList<UserConstruct> userList = m_OperationManager.Users;


            foreach (UserConstruct user in userList)
            {
                // A user with this ID is added to neither list, so GetUserIDs can never include
                // that account.
                if (user.ID == "{6AD627E8-373B-4104-81B7-9670A9D2F430}")
                {
                    // hide GUEST account
                }
                else
                {
                    tempConstruct = new BelveNexGUIConstruct(user.Name, "User", user.ID);

                    if ((!isNew) && (credentialVM.CredentialConstruct.AllowedUsers.IndexOf(user.ID) > -1))
                    {
                        // existing user
                        m_SelectedUsers.Add(user);
                        // Selected users go into the same collection as selected groups.
                        // GetUserIDs therefore returns user and group IDs mixed in one string.
                        selectedGroupsCollection.Add(tempConstruct);
                    }
                    else
                    {
                        // new user or existing user
                        m_SelectableUsers.Add(user);
                        selectableGroupsCollection.Add(tempConstruct);
                    }
                }
            }
                    

            // A Name sort is added only when the list already shows items.
            if (listSelectedGroups.Items.Count > 0)
            {
                selectedGroupsSource.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));
            }

            if (listSelectableGroups.Items.Count > 0)
            {
                selectableGroupsSource.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));
            }

        }


        /// <summary>
        /// Copies the form into the view model's construct and makes that construct the operation
        /// manager's CurrentConstruct, which btnApply_Click then sends. It runs only after
        /// ValidateData passes.
        /// </summary>
        public override void UnbindData()
        {
            CredentialViewModel credentialVM = DataContext as CredentialViewModel;

            // The view model is synced first. AllowedUsers, Value and ParentID are assigned after
            // the sync, so those three fields always come from the form or from fixed values.
            credentialVM.SyncCredentialConstruct();

           
            if (radAllUsers.IsChecked == true)
                credentialVM.CredentialConstruct.AllowedUsers = "{CF0A8EFD-08A7-47b1-9A2A-335B743D284A}";
            else
                credentialVM.CredentialConstruct.AllowedUsers = GetUserIDs();

            // The secret comes from the password box because it has no binding.
            credentialVM.CredentialConstruct.Value = txtValue.Password;
            
            credentialVM.CredentialConstruct.ParentID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}";

            m_OperationManager.CurrentConstruct = credentialVM.CredentialConstruct;
        }

        /// <summary>
        /// The checks run in order and stop at the first failure. Each failure shows a message
        /// titled like the screen and focuses the field at fault. The value may be whitespace but
        /// not empty, and must equal the confirmation exactly, including case.
        /// </summary>
        public override bool ValidateData()
        {
            string title = isNew ? R.PropertyUCsEditCredentialsUCAddTitle : R.PropertyUCsEditCredentialsUCModifyTitle;

            // title for message box is the same as the title on the screen

            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                MessageBox.Show(R.CommonValidationNoName, title, MessageBoxButton.OK, MessageBoxImage.Hand);
                txtName.Focus();
                return false;
            }
            else if (!StringManager.IsValidVariableName(txtName.Text, false))
            {
                MessageBox.Show(R.PropertiesDetailValidationNameInvalid, title, MessageBoxButton.OK, MessageBoxImage.Hand);
                txtName.Focus();
                return false;
            }
            else if (string.IsNullOrEmpty(txtValue.Password))
            {
                MessageBox.Show(R.CommonValidationNoValue, title, MessageBoxButton.OK, MessageBoxImage.Hand);
                txtValue.Focus();
                return false;
            }
            else if (!txtValue.Password.Equals(txtConfirmValue.Password))
            {
                MessageBox.Show(R.CommonValidationDoesNotMatchDescription, title, MessageBoxButton.OK, MessageBoxImage.Hand);
                txtConfirmValue.Focus();
                return false;
            }
            

            return true;
        }

      


        /// <summary>
        /// Joins the trimmed IDs of the selected collection with commas, with no comma before the
        /// first. For example, " A" and "B" give "A,B", and an empty collection gives an empty
        /// string. The order is insertion order, not the sorted display order.
        /// </summary>
        private string GetUserIDs()
        {
            string ids = string.Empty;

            foreach (BelveNexGUIConstruct aConstruct in selectedGroupsCollection)
            {
                if (!string.IsNullOrEmpty(ids)) ids += ",";
                ids += aConstruct.ID.Trim();
            }

            return ids;
        }

        /// <summary>
        /// Moves the single SelectedItem between the collections, adding a fresh copy and selecting
        /// it in the destination list. That selection raises the destination list's
        /// SelectionChanged, which flips isAdd and relabels the button for the reverse move.
        /// </summary>
        void moveItem()
        {
            try
            {
                if (isAdd)
                {
                    // With nothing selected in the source list, the method returns without
                    // changing either collection.
                    if (listSelectableGroups.SelectedItems.Count == 0)
                    {
                        return;
                    }

                    // Only SelectedItem is moved, even if several rows are selected.
                    BelveNexGUIConstruct selectedConstruct = (BelveNexGUIConstruct)listSelectableGroups.SelectedItem;
                    selectableGroupsCollection.Remove(selectedConstruct);

                    BelveNexGUIConstruct newConstruct = new BelveNexGUIConstruct(selectedConstruct.Name, selectedConstruct.Type, selectedConstruct.ID);
                    selectedGroupsCollection.Add(newConstruct);
                    listSelectedGroups.SelectedItem = newConstruct;
                }
                else
                {
                    if (listSelectedGroups.SelectedItems.Count == 0)
                    {
                        return;
                    }

                    BelveNexGUIConstruct selectedConstruct = (BelveNexGUIConstruct)listSelectedGroups.SelectedItem;
                    selectedGroupsCollection.Remove(selectedConstruct);

                    BelveNexGUIConstruct newConstruct = new BelveNexGUIConstruct(selectedConstruct.Name, selectedConstruct.Type, selectedConstruct.ID);
                    selectableGroupsCollection.Add(newConstruct);
                    listSelectableGroups.SelectedItem = newConstruct;
                }


            }
            catch (Exception e)
            {
                // Exceptions are passed to ExceptionManager instead of escaping the WPF event
                // handler.
                ExceptionManager.HandleException("Belvenex Management Console 2022", e);
            }
        }

        #region Base overrides


        /// <summary>
        /// Validates, writes the form back, attaches the reply handler, then sends Add or Modify
        /// depending on isNew. Nothing is sent when validation fails.
        /// </summary>
        protected override void btnApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ValidateData())
                {
                    UnbindData();

                    m_OperationManager.CredentialsReceived += OperationManager_CredentialsReceived;
                    m_OperationManager.ModifyCredentials(m_OperationManager.CurrentConstruct as CredentialConstruct, isNew ? ActionType.Add : ActionType.Modify);                      
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        void OperationManager_CredentialsReceived(object sender, EventArgs e)
        {
            // The handler detaches itself first, so it runs once per apply.
            m_OperationManager.CredentialsReceived -= OperationManager_CredentialsReceived;

            // On an error reply the form stays open, so the user can correct it and apply again.
            CredentialsEventArgs cea = e as CredentialsEventArgs;

            // Leaving the screen goes through the Dispatcher, as the reply may come on another
            // thread.
            if (!cea.IsError)
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => btnBack_Click(this, null)));
        }

        private void OperationManager_CredentialRecordFetched(object sender, EventArgs e)
        {
            // Detaching first means a later apply reply, raised on the same event, does not reach
            // this handler again.
            m_OperationManager.CredentialsReceived -= OperationManager_CredentialRecordFetched;

            CredentialsEventArgs cea = e as CredentialsEventArgs;

            Dispatcher.Invoke(DispatcherPriority.Normal,

                new Action(
                    () =>
                    {
                         // A missing args object, an empty list or a null first entry counts as
                         // the credential not being found. The panel then goes back and shows a
                         // message.
                         if ((cea != null) && (cea.List.Count > 0) && (cea.List[0] != null))
                         {
                            // A new view model built from the fetched record replaces the one
                            // BindData read.
                            CredentialViewModel credentialVM = new CredentialViewModel(cea.List[0]);

                            // reset current construct, now that it has been hydrated.
                            m_OperationManager.CurrentConstruct = credentialVM.CredentialConstruct;
                           
                            // Both boxes get the stored secret, so ValidateData's match check
                            // passes unless the user edits only one of them.
                            txtConfirmValue.Password = txtValue.Password = credentialVM.Value;
                                                      
                            // Setting DataContext last refreshes every bound field from the
                            // fetched record at once.
                            DataContext = credentialVM;
                        }
                        else
                        {
                            btnBack_Click(this, null);
                            MessageBox.Show(R.PropertiesCredentialsErrorNoSuchCredential, R.PropertiesCredentialsTitle);
                        }
                    }
                )
            );
        }





        #endregion // Base overrides

        #region Event Handlers


        private void ListSelectableGroups_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (listSelectableGroups.SelectedItems.Count > 0)
            {
                UIElement originalTarget = (UIElement)e.MouseDevice.DirectlyOver;
                ListViewItem selectedContainer = listSelectableGroups.ItemContainerGenerator.ContainerFromIndex(listSelectableGroups.SelectedIndex) as ListViewItem;
                // The move happens only when the pointer is over the selected row's container.
                // ContainerFromIndex returns null for rows not generated, and a double-click on
                // empty space with an old selection does nothing.
                if (selectedContainer != null && originalTarget.IsDescendantOf(selectedContainer))
                {
                    isAdd = true;
                    moveItem();
                }
            }
        }

        private void ListSelectableGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listSelectableGroups.SelectedItems.Count > 0)
            {
                // Clearing the other list first raises its SelectionChanged with no selection,
                // which disables the button. The next lines then enable it again as an add.
                // Reversing these steps would leave the button disabled.
                listSelectedGroups.SelectedIndex = -1;
                isAdd = true;
                btnMove.IsEnabled = true;
                btnMove.Content = string.Format("{0} >>", R.CommonAdd);
            }
            // Marking the event handled stops this SelectionChanged from bubbling to parent
            // elements.
            e.Handled = true;
        }


        private void ListSelectedGroups_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (listSelectedGroups.SelectedItems.Count > 0)
            {
                UIElement originalTarget = (UIElement)e.MouseDevice.DirectlyOver;
                // Same container test as the selectable list, so only a double-click on the
                // selected row removes it.
                ListViewItem selectedContainer = listSelectedGroups.ItemContainerGenerator.ContainerFromIndex(listSelectedGroups.SelectedIndex) as ListViewItem;
                if (selectedContainer != null && originalTarget.IsDescendantOf(selectedContainer))
                {
                    isAdd = false;
                    moveItem();
                }
            }
        }

        private void ListSelectedGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listSelectedGroups.SelectedItems.Count > 0)
            {
                isAdd = false;
                btnMove.IsEnabled = true;
                btnMove.Content = string.Format("<< {0}", R.CommonRemove);
                // Clearing the selectable list afterwards raises its handler with a count of zero.
                // That handler changes nothing, so the Remove label stays.
                listSelectableGroups.SelectedIndex = -1;
            }
            else
            {
                // When the selected list loses its selection, the button goes back to disabled
                // with the neutral label.
                btnMove.IsEnabled = false;
                btnMove.Content = string.Format("<< {0} >>", R.CommonMove);
            }
        }


        private void BtnMove_Click(object sender, RoutedEventArgs e)
        {
            // The direction comes from the isAdd value left by the most recent selection or
            // double-click.
            moveItem();
        }
        #endregion // Event Handlers



    }
}
