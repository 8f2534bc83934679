/*
 * Edits the server's Web API setting and which users and groups hold API permissions. BindData
 * fetches the server properties and the permission list, then fills three lists: selectable users
 * and groups on the left, those holding a permission in the middle, and the selected entry's
 * individual allow/deny rows on the right. Moving entries between the left and middle lists
 * creates permissions or marks them for deletion, and changing a radio marks them as edited.
 * Selecting a different middle entry writes the right-hand values back into the previous
 * permission by reflection. Apply sends the server properties and, once the server responds, may
 * send the permission list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;
using BelveNex.SMC.GUI.Utilities;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BelveNex.Resources.SMC.GUI;
using System.Windows.Data;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Navigation;

namespace BelveNex.SMC.GUI.ServerUCs
{
    public partial class APISecurityUC : PropertyDetailUCBase
    {
        #region Constants

        /// <summary>
        /// The {0} placeholder takes a name, and the '&amp;' marks the access key in WPF label
        /// text.
        /// </summary>
        private const string PERMISSIONS_WITH = "&Permissions for '{0}'";
        private const string PERMISSIONS_WITHOUT = "&Permissions";

        #endregion

        #region Members

        private BindingList<UserConstruct> m_Users;
        private List<UserGroupConstruct> m_Groups;
        private List<ApiPermissionsConstruct> m_SystemApiPermissions;

        private List<UserConstruct> m_SelectableUsers;
        private List<UserGroupConstruct> m_SelectableGroups;
        private List<UserConstruct> m_SelectedUsers;
        private List<UserGroupConstruct> m_SelectedGroups;

        /// <summary>
        /// Item1 is the text shown in a permission row and Item2 is the name of the matching public
        /// bool property on ApiPermissionsConstruct, which is read and written by reflection.
        /// </summary>
        private List<Tuple<string, string>> m_PermissionMap;

        /// <summary>
        /// The permission whose values the right list shows. It is null when no middle entry is
        /// selected.
        /// </summary>
        private ApiPermissionsConstruct m_CurrentSystemApiPermissions;

        /// <summary>
        /// Sets which way moveItem goes: true moves the left selection into the middle list, false
        /// moves the middle selection back.
        /// </summary>
        private bool isAdd;
        /// <summary>
        /// Set only while radDeny_Checked clears the Full Control row itself, so a Deny on that row
        /// raised by the change does not deny every permission.
        /// </summary>
        private bool isDenyAllChecked;
        /// <summary>
        /// While true, the radio handlers skip MarkAsModify, so loading stored values into the rows
        /// is not recorded as an edit.
        /// </summary>
        private bool isManualRadioCheck;

        private const string Keyword = "restdoc";

        ObservableCollection<BooleanGUIConstruct> permissionsCollection = new ObservableCollection<BooleanGUIConstruct>();          // collection bound with right list box, displays all valid permissions
        ObservableCollection<SecurityGUIConstruct> selectedGroupsCollection = new ObservableCollection<SecurityGUIConstruct>();     // collection bound with middle list box, displays selected groups
        ObservableCollection<SecurityGUIConstruct> selectableGroupsCollection = new ObservableCollection<SecurityGUIConstruct>();   // collection bound with the left list box, displays selectable groups

        /// <summary>
        /// The lists bind to views over the collections, so sort descriptions added in BindData
        /// order the display without reordering the collections.
        /// </summary>
        CollectionViewSource selectableGroupsSource = new CollectionViewSource();
        CollectionViewSource selectedGroupsSource = new CollectionViewSource();
        CollectionViewSource permissionSource = new CollectionViewSource();

        #endregion

        public APISecurityUC()
        {
            InitializeComponent();

            m_HelpTopic = HelpTopics.WebAPISecurity;

            DocHyperlink.NavigateUri = new Uri(InfoManager.GetBaseRedirectionUrl() + Keyword);

            // Prepare RIGHT list control
            permissionSource.Source = permissionsCollection;
            Binding permissionsBinding = new Binding
            {
                Source = permissionSource
            };
            BindingOperations.SetBinding(listPermissions, ItemsControl.ItemsSourceProperty, permissionsBinding);

            // Prepare MIDDLE list control
            selectedGroupsSource.Source = selectedGroupsCollection;
            Binding selectedGroupsBinding = new Binding
            {
                Source = selectedGroupsSource
            };
            BindingOperations.SetBinding(listSelectedGroups, ItemsControl.ItemsSourceProperty, selectedGroupsBinding);

            // Prepare LEFT list control
            selectableGroupsSource.Source = selectableGroupsCollection;
            Binding selectableGroupsBinding = new Binding
            {
                Source = selectableGroupsSource
            };
            BindingOperations.SetBinding(listSelectableGroups, ItemsControl.ItemsSourceProperty, selectableGroupsBinding);

            m_SelectableUsers = new List<UserConstruct>();
            m_SelectableGroups = new List<UserGroupConstruct>();
            m_SelectedUsers = new List<UserConstruct>();
            m_SelectedGroups = new List<UserGroupConstruct>();

            // Column header clicks bubble up as ButtonBase clicks, so this catches clicks on the
            // right list's Allow and Deny headers.
            listPermissions.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(GridViewColumnHeaderClickedHandler));
        }

        public override void BindData()
        {
            if (m_OperationManager.EnableFeature(LicensedFeature.OpenAPI))
            {
                txtDescription.Text = R.PropertyUCsServerUCsAPISecurityUCDescription;
            }
            else
            {
                txtDescription.Text = R.PropertyUCsServerUCsAPISecurityUCDescriptionStandard;
            }

            // get construct to fill
            m_OperationManager.CurrentConstruct = null;
            // FetchConstruct is expected to place the fetched construct in CurrentConstruct, which
            // was cleared first, and the next line casts it.
            m_OperationManager.FetchConstruct(ConstructType.ServerProperties, m_OperationManager.CurrentConstructInfo.ID);
            ServerPropertiesConstruct securityConstruct = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;

            chkApi.IsChecked = securityConstruct.EnableAPI;

            UCScrollViewer.ScrollToHome();

            if (m_OperationManager.EnableFeature(LicensedFeature.OpenAPI))
            {
                UCScrollViewer.Visibility = Visibility.Visible;
                btnMove.IsEnabled = false;
                btnMove.Content = string.Format("<< {0} >>", R.CommonMove);

                // Set up categories/permissions
                permissionsCollection.Clear();

                // Row 0 is the Full Control row, so each mapped permission's row sits one index
                // after its pair in m_PermissionMap. With three pairs there are four rows, and
                // pair 0 maps to row 1.
                permissionsCollection.Add(new BooleanGUIConstruct(R.PropertyUCsServerUCsSecurityUCFullControl, true));

                m_PermissionMap = ApiPermissionsConstruct.MapTypeToDisplayAndValuePair(ConstructType.ApiPermissions);

                foreach (var pair in m_PermissionMap)
                {
                    permissionsCollection.Add(new BooleanGUIConstruct(pair.Item1, true));
                }

                // Get the api permissions list 
                m_OperationManager.GetSystemApiPermissions(ref m_SystemApiPermissions, ref m_Users, ref m_Groups);
                selectedGroupsCollection.Clear();

                // Each permission's GroupID is matched against group IDs first and then user IDs,
                // ignoring case. A permission with no match stays in m_SystemApiPermissions but is
                // not shown.
                foreach (ApiPermissionsConstruct constPermission in m_SystemApiPermissions)
                {
                    bool bFound = false;
                    foreach (UserGroupConstruct group in m_Groups)
                    {
                        if (group.ID.ToLower() == constPermission.GroupID.ToLower())
                        {
                            SecurityGUIConstruct gui = new SecurityGUIConstruct(group.Name);
                            gui.Permission = constPermission;
                            gui.Construct = group;
                            m_SelectedGroups.Add(group);
                            selectedGroupsCollection.Add(gui);
                            bFound = true;
                            break;
                        }
                    }

                    if (bFound == false)
                    {
                        foreach (UserConstruct usr in m_Users)
                        {
                            if (usr.ID.ToLower() == constPermission.GroupID.ToLower())
                            {
                                SecurityGUIConstruct gui = new SecurityGUIConstruct(usr.Name);
                                gui.Permission = constPermission;
                                gui.Construct = usr;
                                m_SelectedUsers.Add(usr);
                                selectedGroupsCollection.Add(gui);
                                break;
                            }
                        }
                    }
                }

                selectableGroupsCollection.Clear();
                // Users and groups without a permission go to the left list, tested by reference
                // against the lists filled above.
                foreach (UserGroupConstruct group in m_Groups)
                {
                    if (!m_SelectedGroups.Contains(group))
                    {
                        m_SelectableGroups.Add(group);
                        SecurityGUIConstruct gui = new SecurityGUIConstruct(group.Name);
                        gui.Construct = group;
                        selectableGroupsCollection.Add(gui);
                    }
                }

                foreach (UserConstruct user in m_Users)
                {
                    if (!m_SelectedUsers.Contains(user))
                    {
                        m_SelectableUsers.Add(user);
                        // A user with this fixed ID is kept in m_SelectableUsers but never shown
                        // in the left list.
                        if (user.ID != "{6AD627E8-373B-4104-81B7-9670A9D2F430}")
                        {
                            SecurityGUIConstruct gui = new SecurityGUIConstruct(user.Name);
                            gui.Construct = user;
                            selectableGroupsCollection.Add(gui);
                        }
                    }
                }

                // The right list stays disabled until a middle entry is selected.
                listPermissions.IsEnabled = false;

                if (listSelectedGroups.Items.Count > 0)
                {
                    selectedGroupsSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                }

                if (listSelectableGroups.Items.Count > 0)
                {
                    selectableGroupsSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                }
            }
            else
            {
                UCScrollViewer.Visibility = Visibility.Collapsed;
            }
        }

        public override void UnbindData()
        {
            ServerPropertiesConstruct securityConstruct = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;

            // When the checkbox is indeterminate, the stored EnableAPI value is left as it is.
            if (chkApi.IsChecked != null)
            {
                securityConstruct.EnableAPI = chkApi.IsChecked.Value;
            }
        }

        public override bool ValidateData()
        {
            ServerPropertiesConstruct securityConstruct = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;
            // Returns true when the checkbox matches the stored EnableAPI value, with
            // indeterminate counting as false. btnApply_Click calls this before UnbindData copies
            // the checkbox into the construct.
            return (chkApi.IsChecked.HasValue && chkApi.IsChecked.Value) == securityConstruct.EnableAPI;
        }

        private void moveItem()
        {
            try
            {
                // The add branch creates a new permission with action Add and shows it in the
                // middle list as a new GUI item. The old left item is removed.
                if (isAdd)
                {
                    SecurityGUIConstruct gui = (SecurityGUIConstruct)(listSelectableGroups.SelectedItem);

                    selectableGroupsCollection.Remove(gui);
                    ObjectConstruct construct = gui.Construct;

                    ApiPermissionsConstruct permission = new ApiPermissionsConstruct
                    {
                        GroupID = construct.ID,
                        ConstructAction = ActionType.Add
                    };

                    // The permission joins the list later sent by SetPermissions. Its other values
                    // are those a new ApiPermissionsConstruct starts with.
                    m_SystemApiPermissions.Add(permission);

                    switch (construct.Type)
                    {
                        case ConstructType.User:
                            UserConstruct user = (UserConstruct)construct;
                            m_SelectableUsers.Remove(user);
                            m_SelectedUsers.Add(user);
                            break;
                        case ConstructType.UserGroup:
                            UserGroupConstruct group = (UserGroupConstruct)construct;
                            m_SelectableGroups.Remove(group);
                            m_SelectedGroups.Add(group);
                            break;
                    }

                    SecurityGUIConstruct selectedGui = new SecurityGUIConstruct(gui.Name);
                    selectedGui.Permission = permission;
                    selectedGui.Construct = gui.Construct;
                    selectedGroupsCollection.Add(selectedGui);

                    // Selecting the new entry raises the middle list's SelectionChanged, which
                    // loads the permission's values into the right list.
                    listSelectedGroups.SelectedItem = selectedGui;
                }
                else
                {
                    if (listSelectedGroups.SelectedItems.Count == 0)
                        return;

                    SecurityGUIConstruct gui = (SecurityGUIConstruct)(listSelectedGroups.SelectedItem);

                    ApiPermissionsConstruct permission = (ApiPermissionsConstruct)gui.Permission;
                    // The permission is only marked Delete and stays in m_SystemApiPermissions, so
                    // the deletion is sent with the rest of the list.
                    permission.ConstructAction = ActionType.Delete;

                    selectedGroupsCollection.Remove(gui);

                    bool bFound = false;
                    // The same GUI item, which still carries its Permission, goes back to the left
                    // list. Its owner is found the same way as in BindData, groups first and then
                    // users.
                    foreach (UserGroupConstruct group in m_Groups)
                    {
                        if (group.ID.ToLower() == permission.GroupID.ToLower())
                        {
                            gui.Construct = group;
                            selectableGroupsCollection.Add(gui);
                            bFound = true;
                            break;
                        }
                    }

                    if (bFound == false)
                    {
                        foreach (UserConstruct usr in m_Users)
                        {
                            if (usr.ID.ToLower() == permission.GroupID.ToLower())
                            {
                                gui.Construct = usr;
                                selectableGroupsCollection.Add(gui);
                                break;
                            }
                        }
                    }

                    // Selecting the item in the left list switches the button to Add through
                    // listSelectableGroups_SelectionChanged.
                    listPermissions.IsEnabled = false;
                    listSelectableGroups.SelectedItem = gui;
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        private void SetAllPermissions(bool boolValue)
        {
            // Starts at 1 so the Full Control row is never changed here.
            for (int i = 1; i < permissionsCollection.Count; i++)
            {
                permissionsCollection[i].IsChecked = boolValue;
            }
        }

        private void MarkAsModify()
        {
            if (listSelectedGroups.SelectedItems.Count > 0)
            {
                SecurityGUIConstruct gui = (SecurityGUIConstruct)(listSelectedGroups.SelectedItem);
                ApiPermissionsConstruct permission = (ApiPermissionsConstruct)gui.Permission;
                // A permission that is still Add stays Add, so it is sent as new rather than as an
                // edit. Any other action becomes Edit.
                if (permission.ConstructAction != ActionType.Add)
                {
                    permission.ConstructAction = ActionType.Edit;
                }
            }
        }

        private void SetPermissions()
        {
            m_OperationManager.SetSystemApiPermissions(m_SystemApiPermissions);
        }

        // middle list selection
        private void listSelectedGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Echo permissions back
            if (m_CurrentSystemApiPermissions != null)
            {
                int count = 0;
                foreach (var pair in m_PermissionMap)
                {
                    var prop = m_CurrentSystemApiPermissions.GetType().GetProperty(pair.Item2, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
                    prop.SetValue(m_CurrentSystemApiPermissions, permissionsCollection[++count].IsChecked, null);
                }
            }


            isManualRadioCheck = true;
            if (listSelectedGroups.SelectedItems.Count > 0)
            {
                SecurityGUIConstruct gui = (SecurityGUIConstruct)(listSelectedGroups.SelectedItem);
                m_CurrentSystemApiPermissions = (ApiPermissionsConstruct)gui.Permission;

                listPermissions.IsEnabled = true;
                int count = 0;
                foreach (Tuple<string, string> pair in m_PermissionMap)
                {
                    // The property is cast to bool, so each property named in the map must be a
                    // bool.
                    permissionsCollection[++count].IsChecked = (bool)m_CurrentSystemApiPermissions.GetType().GetProperty(pair.Item2).GetValue(m_CurrentSystemApiPermissions, null);
                }
                // isManualRadioCheck is reset only after all rows are loaded, so loading triggers
                // no MarkAsModify.
                isManualRadioCheck = false;

                isAdd = false;
                btnMove.IsEnabled = true;
                btnMove.Content = string.Format("<< {0}", R.CommonRemove);
                listSelectableGroups.SelectedIndex = -1;

            }
            else
            {
                listPermissions.IsEnabled = false;
                // isManualRadioCheck is still true on this path, so resetting the rows to Allow
                // marks nothing as edited.
                SetAllPermissions(true);
                m_CurrentSystemApiPermissions = null;
                btnMove.IsEnabled = false;
                btnMove.Content = string.Format("<< {0} >>", R.CommonMove);
            }
        }

        protected void btnApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing the selection runs listSelectedGroups_SelectionChanged, which writes
                // the right list's pending values back into the selected permission before
                // anything is sent.
                if (listSelectedGroups.SelectedItems.Count > 0)
                    listSelectedGroups.SelectedIndex = -1;

                if (m_OperationManager.EnableFeature(LicensedFeature.OpenAPI) && ValidateData())
                {
                    // The handler is attached only when OpenAPI is licensed and the checkbox still
                    // matches the stored EnableAPI value. It is attached before the server
                    // properties are sent.
                    m_OperationManager.SignalResponseReceived += new EventHandler(OperationManager_SignalResponseReceived);
                }

                UnbindData();
                m_OperationManager.AcceptChangesToCurrentConstruct();
                m_OperationManager.SendCurrentConstructsChanges();

                RaiseBackNavigationRequested();
                RaiseUpdateClicked();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        // left list selection
        private void listSelectableGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listSelectableGroups.SelectedItems.Count > 0)
            {
                // This must come before the button update below. Clearing the middle selection
                // runs its handler, which disables the button and sets it to Move.
                listSelectedGroups.SelectedIndex = -1;
                isAdd = true;
                btnMove.IsEnabled = true;
                btnMove.Content = string.Format("{0} >>", R.CommonAdd);
            }
            // Marked handled so this SelectionChanged does not bubble further up the tree.
            e.Handled = true;
        }

        private void btnMove_Click(object sender, RoutedEventArgs e)
        {
            moveItem();
        }

        // left list double click
        private void listSelectableGroups_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (listSelectableGroups.SelectedItems.Count > 0)
            {
                UIElement element = (UIElement)e.MouseDevice.DirectlyOver;

                ListViewItem selectedContainer = listSelectableGroups.ItemContainerGenerator.ContainerFromIndex(listSelectableGroups.SelectedIndex) as ListViewItem;
                // The move happens only when the pointer is over the selected item's container, so
                // double-clicking empty space or a header does nothing.
                if (selectedContainer != null && element.IsDescendantOf(selectedContainer))
                {
                    isAdd = true;
                    moveItem();
                }
            }
        }

        // middle list double click
        private void listSelectedGroups_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (listSelectedGroups.SelectedItems.Count > 0)
            {
                UIElement element = (UIElement)e.MouseDevice.DirectlyOver;

                ListViewItem selectedContainer = listSelectedGroups.ItemContainerGenerator.ContainerFromIndex(listSelectedGroups.SelectedIndex) as ListViewItem;
                if (selectedContainer != null && element.IsDescendantOf(selectedContainer))
                {
                    isAdd = false;
                    moveItem();
                }
            }
        }

        // right list column header
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
            // Padding is the filler header to the right of the last column. Only the Allow and
            // Deny headers act, matched by their trimmed text.
            if (header != null && header.Role != GridViewColumnHeaderRole.Padding)
            {
                if (header.Column.Header.ToString().Trim() == R.PropertyUCsServerUCsSecurityUCAllowHeader)
                {
                    // Checking Full Control is expected to check its Allow radio through binding,
                    // and radAllow_Checked then sets every row.
                    permissionsCollection[0].IsChecked = true;
                }
                else if (header.Column.Header.ToString().Trim() == R.PropertyUCsServerUCsSecurityUCDenyHeader)
                {
                    permissionsCollection[0].IsChecked = false;
                }
            }
        }

        // allow is checked
        private void radAllow_Checked(object sender, RoutedEventArgs e)
        {
            ListViewItem lvi = (ListViewItem)BelveNex.SMC.GUI.Utilities.Helpers.GetParentDependencyObjectFromVisualTree((DependencyObject)sender, typeof(ListViewItem));
            // Allow on the Full Control row sets every other row to Allow. Allow on any row counts
            // as an edit unless values are being loaded.
            if (lvi.Content == listPermissions.Items[0])
            {
                SetAllPermissions(true);
            }
            if (isManualRadioCheck == false)
                MarkAsModify();
        }

        // deny is checked
        private void radDeny_Checked(object sender, RoutedEventArgs e)
        {
            ListViewItem lvi = (ListViewItem)BelveNex.SMC.GUI.Utilities.Helpers.GetParentDependencyObjectFromVisualTree((DependencyObject)sender, typeof(ListViewItem));
            // Deny on the Full Control row denies every other row. Deny on any other row while
            // Full Control is allowed clears Full Control instead, with isDenyAllChecked set so
            // that change does not deny all rows.
            if ((lvi.Content == permissionsCollection[0]) && !isDenyAllChecked)
            {
                SetAllPermissions(false);
            }
            else if (permissionsCollection[0].IsChecked == true)
            {
                isDenyAllChecked = true;
                permissionsCollection[0].IsChecked = false;
                isDenyAllChecked = false;
            }
            if (isManualRadioCheck == false)
                MarkAsModify();
        }

        private void OperationManager_SignalResponseReceived(object sender, EventArgs e)
        {
            // The handler removes itself, so one Apply sends the permission list at most once.
            m_OperationManager.SignalResponseReceived -= OperationManager_SignalResponseReceived;
            // The permission list is sent only when the response carries event data.
            if (e != null)
            {
                SetPermissions();
            }
        }
        private void DocHyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            if (!string.IsNullOrEmpty(Keyword))
            {
                // Opens the same address as DocHyperlink.NavigateUri through the shell, so the
                // system's default handler for the URL opens it.
                Process.Start(new ProcessStartInfo
                {
                    FileName = InfoManager.GetBaseRedirectionUrl() + Keyword,
                    UseShellExecute = true
                });
            }
        }
    }
}
