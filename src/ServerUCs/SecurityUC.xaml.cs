using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC.GUI;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.ServerUCs
{
    /// <summary>
    /// Interaction logic for SecurityUC.xaml
    /// </summary>
    public partial class SecurityUC : PropertyDetailUCBase
    {
        #region Constants
        private const string
            PERMISSIONS_WITH = "&Permissions for '{0}'",
            PERMISSIONS_WITHOUT = "&Permissions";
        #endregion
        #region Members

        private ObservableCollection<BooleanGUIConstruct> permissionsCollection
            = new ObservableCollection<BooleanGUIConstruct>();

        private ObservableCollection<SecurityGUIConstruct> selectedGroupsCollection
            = new ObservableCollection<SecurityGUIConstruct>();

        private ObservableCollection<SecurityGUIConstruct> selectableGroupsCollection
            = new ObservableCollection<SecurityGUIConstruct>();

        /// <summary>
        /// The lists bind through CollectionViewSource so sort descriptions only change the view,
        /// not the order of the collections underneath.
        /// </summary>
        private CollectionViewSource selectableGroupsSource = 
            new CollectionViewSource();

        private CollectionViewSource selectedGroupsSource = 
            new CollectionViewSource();

        private CollectionViewSource permissionSource = 
            new CollectionViewSource();

        private BindingList<UserConstruct>
            m_Users = null;

        private List<UserGroupConstruct>
            m_Groups = null;

        private List<SystemPermissionsConstruct>
            m_SystemPermissions = null;

        /// <summary>
        /// These lists track the raw constructs alongside the GUI lists, so an item is in only one
        /// of each Selectable and Selected pair.
        /// </summary>
        private List<UserConstruct>
            m_SelectableUsers = null,
            m_SelectedUsers = null;

        private List<UserGroupConstruct>
            m_SelectableGroups = null,
            m_SelectedGroups = null;

        private List<Tuple<string, string>>
            m_PermissionMap = null;

        /// <summary>
        /// This is the permissions object whose values the radios currently show. It is written
        /// back when the selection changes.
        /// </summary>
        private SystemPermissionsConstruct
            m_CurrentSystemPermissions = null;

        /// <summary>
        /// isAdd sets the direction moveItem moves in. isDenyAllChecked guards the Full Control
        /// cascade against re-entry. isManualRadioCheck suppresses MarkAsModify while the rows are
        /// filled in from code.
        /// </summary>
        private bool isAdd = false,
            isDenyAllChecked = false,
            isManualRadioCheck = false;

        #endregion
        #region Constructor

        public SecurityUC()
        {
            this.InitializeComponent();

            m_HelpTopic = HelpTopics.PermissionsID0;

            // load all permissions
            permissionSource.Source = this.permissionsCollection;

            // bind it to our UI list for the permissions
            Binding myBinding2 = new Binding();
            myBinding2.Source = this.permissionSource;
            BindingOperations.SetBinding(listPermissions, ListView.ItemsSourceProperty, myBinding2);

            // items selected for our permission list
            selectedGroupsSource.Source = this.selectedGroupsCollection;

            // bind it to our UI list for the selected items
            Binding myBinding3 = new Binding();
            myBinding3.Source = this.selectedGroupsSource;
            BindingOperations.SetBinding(listSelectedGroups, ListView.ItemsSourceProperty, myBinding3);

            // items selectable for our permission list
            selectableGroupsSource.Source = this.selectableGroupsCollection;

            // bind it to our UI list for the selectable items
            Binding myBinding4 = new Binding();
            myBinding4.Source = this.selectableGroupsSource;
            BindingOperations.SetBinding(listSelectableGroups, ListView.ItemsSourceProperty, myBinding4);

            this.m_SelectableUsers = new List<UserConstruct>();
            this.m_SelectableGroups = new List<UserGroupConstruct>();
            this.m_SelectedUsers = new List<UserConstruct>();
            this.m_SelectedGroups = new List<UserGroupConstruct>();

            // Column headers are buttons, so their clicks reach the list as ButtonBase.Click
            // events.
            listPermissions.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(GridViewColumnHeaderClickedHandler));
        }
        /// <summary>
        /// Binds the data to the UI
        /// </summary>
        public override void BindData()
        {
            UCScrollViewer.ScrollToHome();
            btnMove.IsEnabled = false;
            btnMove.Content = String.Format("<< {0} >>", R.CommonMove);
            permissionsCollection.Clear();
            // Row 0 must be Full Control. SetAllPermissions, the header click handler and the
            // radio handlers all treat index 0 as the master row.
            permissionsCollection.Add(new BooleanGUIConstruct(R.PropertyUCsServerUCsSecurityUCFullControl, true));

            // The set of rows depends on the licensed feature, so the row count is not fixed.
            // Item1 is the caption and Item2 is the property name read and written by reflection.
            m_PermissionMap = SystemPermissionsConstruct.GetDisplayAndValuePairs(m_OperationManager.EnableFeature(LicensedFeature.EnterpriseServerManagement));
            foreach (Tuple<string, string> item in m_PermissionMap)
            {
                permissionsCollection.Add(new BooleanGUIConstruct(item.Item1, true));
            }

            // get our system permissions
            m_OperationManager.GetSystemPermissions(ref m_SystemPermissions, ref m_Users, ref m_Groups);

            // fill our selected items collection
            selectedGroupsCollection.Clear();

            // Each permission's GroupID is matched against groups first and then users, ignoring
            // case. If it matches neither, it is not listed but stays in m_SystemPermissions and
            // is saved with the rest.
            foreach (SystemPermissionsConstruct perm in m_SystemPermissions)
            {
                bool found = false;

                foreach (UserGroupConstruct userGrp in m_Groups)
                {
                    if (userGrp.ID.ToLower() == perm.GroupID.ToLower())
                    {
                        // we found our group ID in our group list, so add the security group construct
                        SecurityGUIConstruct temp = 
                            new SecurityGUIConstruct(userGrp.Name)

                        {
                            Permission = perm,
                            Construct = userGrp
                        };
                        m_SelectedGroups.Add(userGrp);
                        selectedGroupsCollection.Add(temp);
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    // we didn't find our group ID in our previous list, so it's a user
                    foreach (UserConstruct user in m_Users)
                    {
                        if (user.ID.ToLower() == perm.GroupID.ToLower())
                        {
                            // we found our user ID in our user list, so add the security group construct
                            SecurityGUIConstruct temp =
                                new SecurityGUIConstruct(user.Name)
                            {
                                Permission = perm,
                                Construct = user
                            };
                            m_SelectedUsers.Add(user);
                            selectedGroupsCollection.Add(temp);
                            break;
                        }
                    }
                }
            }
            
            // fill our selectable items catalog
            selectableGroupsCollection.Clear();
            foreach (UserGroupConstruct userGrp in m_Groups)
            {
                // Contains works here because m_SelectedGroups holds the same instances taken from
                // m_Groups above.
                if (!this.m_SelectedGroups.Contains(userGrp))
                {
                    m_SelectableGroups.Add(userGrp);
                    var temp = 
                        new SecurityGUIConstruct(userGrp.Name)
                    {
                        Construct = userGrp
                    };
                    selectableGroupsCollection.Add(temp);
                }
            }

            foreach (UserConstruct user in m_Users)
            {
                if (!this.m_SelectedUsers.Contains(user))
                {
                    m_SelectableUsers.Add(user);
                    // A user with this ID still goes into m_SelectableUsers but is never shown in
                    // the selectable list.
                    if (user.ID != "{6AD627E8-373B-4104-81B7-9670A9D2F430}")
                    {
                        var temp = 
                            new SecurityGUIConstruct(user.Name)
                        {
                            Construct = user
                        };
                        selectableGroupsCollection.Add(temp);
                    }
                }
            }

            // disable the permissions list
            listPermissions.IsEnabled = false;

            // sort our lists
            if (listSelectedGroups.Items.Count > 0)
            {
                selectedGroupsSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            }
            if (listSelectableGroups.Items.Count > 0)
            {
                selectableGroupsSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            }
        }

        private void moveItem()
        {
            try
            {
                // now persist our security items
                if (this.isAdd)
                {
                    // get our object construct from the selected item
                    SecurityGUIConstruct selected = 
                        (SecurityGUIConstruct)this.listSelectableGroups.SelectedItem;

                    selectableGroupsCollection.Remove(selected);

                    var obj = selected.Construct;

                    // Every add creates a new Insert construct, even for an account that was
                    // removed earlier in the same session.
                    SystemPermissionsConstruct temp =
                        new SystemPermissionsConstruct()
                    {
                        GroupID = obj.ID,
                        ConstructAction = ActionType.Insert
                    };
                    // add the corresponding system permissions construct to our collection
                    m_SystemPermissions.Add(temp);

                    // let's get the construct to remove from our stored groups
                    switch (obj.Type)
                    {
                        case ConstructType.User:
                            UserConstruct u = (UserConstruct)(obj);

                            this.m_SelectableUsers.Remove(u);
                            this.m_SelectedUsers.Add(u);
                            break;
                        case ConstructType.UserGroup:
                            UserGroupConstruct g = (UserGroupConstruct)(obj);

                            this.m_SelectableGroups.Remove(g);
                            this.m_SelectedGroups.Add(g);
                            break;
                    }

                    // add the corresponding security item to our selected collecction
                    SecurityGUIConstruct sItem = 
                        new SecurityGUIConstruct(selected.Name)
                    {
                        Permission = temp,
                        Construct = selected.Construct
                    };
                    selectedGroupsCollection.Add(sItem);

                    // Selecting the new row runs listSelectedGroups_SelectionChanged, which loads
                    // its permissions into the radios and enables the list.
                    this.listSelectedGroups.SelectedItem = sItem;

                }
                else
                {
                    // Removing needs a selection. Without one this returns without doing anything.
                    if (this.listSelectedGroups.SelectedItems.Count == 0) return;
                    
                    // get our security construct selected item
                    SecurityGUIConstruct selected = 
                        (SecurityGUIConstruct)this.listSelectedGroups.SelectedItem;

                    // get our system permission construct
                    SystemPermissionsConstruct perm = (SystemPermissionsConstruct)selected.Permission;
                    // The construct stays in m_SystemPermissions marked Delete so that saving
                    // sends the removal. Removing the row from the selected list below also fires
                    // SelectionChanged, which first copies the radio states into this construct.
                    perm.ConstructAction =  ActionType.Delete;

                    // remove our security construct from our selected collection
                    selectedGroupsCollection.Remove(selected);

                    // add our security construct to our selectable collection
                    // check user groups first
                    bool found = false;
                    // Lookup order matches BindData: groups first, then users, ignoring case.
                    foreach (UserGroupConstruct userGrp in m_Groups)
                    {
                        if (userGrp.ID.ToLower() == perm.GroupID.ToLower())
                        {
                            // we found our group ID in our group list, so add the security group construct
                            selected.Construct = userGrp;
                            selectableGroupsCollection.Add(selected);
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        // we didn't find our group ID in our previous list, so it's a user
                        foreach (UserConstruct user in m_Users)
                        {
                            if (user.ID.ToLower() == perm.GroupID.ToLower())
                            {
                                // we found our user ID in our user list, so add the security group construct
                                selected.Construct = user;
                                selectableGroupsCollection.Add(selected);
                                break;
                            }
                        }
                    }

                    this.listPermissions.IsEnabled = false;

                    // Selecting the returned item switches the move button to Add mode through
                    // listSelectableGroups_SelectionChanged.
                    this.listSelectableGroups.SelectedItem = selected;
                }
        }
        catch (Exception ex)
        {
            BelveNex.Utilities.v11.ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
        }
    }

        private void SetAllPermissions(bool boolValue)
        {
            // Starts at 1 so the Full Control row is not changed along with the rows it controls.
            for (int i = 1; i < permissionsCollection.Count; i ++)
            {
                permissionsCollection[i].IsChecked = boolValue;
            }
        }

        private void MarkAsModify()
        {
            if (this.listSelectedGroups.SelectedItems.Count > 0)
            {
                SecurityGUIConstruct item =
                    (SecurityGUIConstruct)this.listSelectedGroups.SelectedItem;
                SystemPermissionsConstruct perm = (SystemPermissionsConstruct)item.Permission;
                // A row added in this session stays Insert, because it does not exist on the
                // server yet and cannot be updated.
                if (perm.ConstructAction != ActionType.Insert)
                {
                    perm.ConstructAction = ActionType.Update;
                }
            }
        }

        #endregion
        #region Events
        /// <summary>
        /// When a new item has been selected, let's populate our checkbox list 
        /// appropriately
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listSelectedGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.m_CurrentSystemPermissions != null)
            {
                // if we have a previous construct, set our current checkbox to it before loading another one
                int index = 0;
                // Row 0 is Full Control and has no entry in the map, so ++index starts at 1. With
                // three map entries the collection has four rows, and indices 1 to 3 pair with map
                // entries 0 to 2.
                foreach (Tuple<string, string> map in this.m_PermissionMap)
                {
                    PropertyInfo property =
                        m_CurrentSystemPermissions.GetType().GetProperty(map.Item2,
                            BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                    // Saves the radio states of the row being left into its permissions object
                    // before the next row is loaded. Each Item2 must name a public instance
                    // property on SystemPermissionsConstruct, or GetProperty returns null and
                    // SetValue throws.
                    property.SetValue(
                        m_CurrentSystemPermissions, permissionsCollection[++index].IsChecked, null);
                }
            }

            // Loading the rows raises the radio Checked events. This flag stops them from marking
            // the construct as modified.
            this.isManualRadioCheck = true;
            if (this.listSelectedGroups.SelectedItems.Count > 0)
            {
                var item =
                    (SecurityGUIConstruct)this.listSelectedGroups.SelectedItem;
                m_CurrentSystemPermissions = (SystemPermissionsConstruct)item.Permission;
                this.listPermissions.IsEnabled = true;
                int index = 0;
                foreach (Tuple<string, string> map in this.m_PermissionMap)
                {
                    this.permissionsCollection[++index].IsChecked =
                        (bool)this.m_CurrentSystemPermissions.GetType().GetProperty(map.Item2).GetValue(m_CurrentSystemPermissions, null);
                }
                this.isManualRadioCheck = false;
                this.isAdd = false;
                this.btnMove.IsEnabled = true;
                btnMove.Content = String.Format("<< {0}", R.CommonRemove);
                // Clears the left list so only one side has a selection. That side decides whether
                // the move button adds or removes.
                this.listSelectableGroups.SelectedIndex = -1;
            }
            else
            {
                // With nothing selected, the rows are reset to allow and the list is disabled.
                // m_CurrentSystemPermissions is cleared so the next selection does not write these
                // defaults back.
                this.listPermissions.IsEnabled = false;
                SetAllPermissions(true);
                this.m_CurrentSystemPermissions = null;
                this.btnMove.IsEnabled = false;
                btnMove.Content = String.Format("<< {0} >>", R.CommonMove);
            }
        } // eom

        /// <summary>
        /// When we have a user clicking the apply button, let's persist the changes in the database
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // let's check to make sure that we have no selected items in the selected list
                if(this.listSelectedGroups.SelectedItems.Count > 0) this.listSelectedGroups.SelectedIndex = -1;
                
                // persist our security info
                m_OperationManager.SetSystemPermissions(this.m_SystemPermissions);

                // now raise a request to navigate back
                RaiseBackNavigationRequested();
            }
            catch (Exception ex)
            {
                BelveNex.Utilities.v11.ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        } // eom

        /// <summary>
        /// When the user clicks the cancel button, let's go back to the previoius page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // raise a request to navigate back
                RaiseBackNavigationRequested();
            }
            catch (Exception ex)
            {
                BelveNex.Utilities.v11.ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        } // eom
        /// <summary>
        /// When an item has been preselected to add, let's sending the correct info to our UI and set an append flag
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listSelectableGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // let's make sure we didn't select one of our selected items
            if (this.listSelectableGroups.SelectedItems.Count > 0)
            {
                // Clearing the other list first runs its SelectionChanged, which disables btnMove
                // and resets its text. The lines below must come after it so the button ends up
                // enabled as Add.
                this.listSelectedGroups.SelectedIndex = -1;
                this.isAdd = true;
                this.btnMove.IsEnabled = true;
                btnMove.Content = String.Format("{0} >>", R.CommonAdd);
            }
            // Marks the event handled so it does not keep bubbling to ancestor elements.
            e.Handled = true;

        }// eom

        /// <summary>
        /// When our move button is clicked, move the item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMove_Click(object sender, RoutedEventArgs e)
        {
            moveItem();
        }
        /// <summary>
        /// When an item in the left list is double clicked, let's start the add feature
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listSelectableGroups_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.listSelectableGroups.SelectedItems.Count > 0)
            {
                UIElement element = e.MouseDevice.DirectlyOver as UIElement;

                // The move only happens when the double-click lands inside the selected item's
                // container. Double-clicks on empty space or the scrollbar are ignored.
                ListViewItem selectedContainer = (ListViewItem)(this.listSelectableGroups.ItemContainerGenerator.ContainerFromIndex(this.listSelectableGroups.SelectedIndex));
                if (selectedContainer != null && element.IsDescendantOf(selectedContainer))
                {
                    this.isAdd = true;
                    this.moveItem();
                }
            }
        }// eom

        /// <summary>
        /// When an item in the right list is double clicked, let's move it over to the left side
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listSelectedGroups_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.listSelectedGroups.SelectedItems.Count > 0)
            {
                UIElement element = e.MouseDevice.DirectlyOver as UIElement;

                ListViewItem selectedContainer = (ListViewItem)(this.listSelectedGroups.ItemContainerGenerator.ContainerFromIndex(this.listSelectedGroups.SelectedIndex));
                if (selectedContainer != null && element.IsDescendantOf(selectedContainer))
                {
                    this.isAdd = false;
                    this.moveItem();
                }
            }
        }// eom

        /// <summary>
        /// Handler for grid view column clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;

            // The Padding header is the empty filler to the right of the last column and is
            // ignored.
            if (headerClicked != null && headerClicked.Role != GridViewColumnHeaderRole.Padding)
            {
                // Clicking the Allow or Deny header only sets Full Control. The radio Checked
                // handlers then apply the same value to every row. Headers are compared with the
                // resource strings after trimming.
                if (headerClicked.Column.Header.ToString().Trim() == R.PropertyUCsServerUCsSecurityUCAllowHeader)
                {
                    permissionsCollection[0].IsChecked = true;
                }
                else if (headerClicked.Column.Header.ToString().Trim() == R.PropertyUCsServerUCsSecurityUCDenyHeader)
                {
                    permissionsCollection[0].IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Event called when the allow radio button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radAllow_Checked(object sender, RoutedEventArgs e)
        {
            ListViewItem listItem;

            // get the security item corresponding to this radio button
            listItem = (ListViewItem)Helpers.GetParentDependencyObjectFromVisualTree(sender as DependencyObject, typeof(ListViewItem));

            // Checking Allow on the Full Control row allows every permission.
            if (listItem.Content == this.listPermissions.Items[0])
            {
                SetAllPermissions(true);
            }

            if (!this.isManualRadioCheck)
            {
                MarkAsModify();
            }
        }

        /// <summary>
        /// Event called when deny radio button is called
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radDeny_Checked(object sender, RoutedEventArgs e)
        {
            ListViewItem listItem;

            // get the security item corresponding to this radio button
            listItem = (ListViewItem)Helpers.GetParentDependencyObjectFromVisualTree(sender as DependencyObject, typeof(ListViewItem));

            if (listItem.Content == this.permissionsCollection[0] && !this.isDenyAllChecked)
            {
                SetAllPermissions(false);
            }
            else if (this.permissionsCollection[0].IsChecked)
            {
                // Setting row 0 to false fires the deny trigger on the Full Control radio, which
                // calls this handler again for row 0. The flag stops that call from running
                // SetAllPermissions(false) and denying every other row.
                isDenyAllChecked = true;
                permissionsCollection[0].IsChecked = false;
                isDenyAllChecked = false;
            }

            if (!this.isManualRadioCheck)
            {
                MarkAsModify();
            }
        }

        #endregion

    }
}
