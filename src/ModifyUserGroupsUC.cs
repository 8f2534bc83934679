/*
 * Edits which users belong to one user group through two list views, one for the group's members
 * and one for the remaining users. BindData splits the shared user list between the two views. The
 * selection and double-click handlers move users between the views, and UnbindData writes the
 * member view back into the group's UserIDs. The isAdd field is set by whichever view was selected
 * or double-clicked last, and tells moveItem which way to move. BindData must run before
 * UnbindData, because UnbindData reads only what the two views hold.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC.GUI;
using BelveNex.Utilities.v11;
using System.Linq;
using System.ComponentModel;

namespace BelveNex.SMC.GUI
{
    /// <summary>
    /// Interaction logic for ModifyUserGroupsUC.xaml.
    /// </summary>
    public partial class ModifyUserGroupsUC : PropertyDetailUCBase
    {
        /// <summary>
        /// Variables.
        /// </summary>
        private BindingList<UserConstruct> m_Users;
        /// <summary>
        /// Group being edited; UnbindData changes its UserIDs collection in place.
        /// </summary>
        private UserGroupConstruct m_UserGroup;
        /// <summary>
        /// True when the move button or a double click should move users from the available view
        /// into the group, false for the reverse.
        /// </summary>
        private bool isAdd;

        /// <summary>
        /// Constructor with parameters.
        /// </summary>
        /// <param name="users">Set of Users.</param>
        /// <param name="userGroup">User group to modify.</param>
        public ModifyUserGroupsUC(BindingList<UserConstruct> users, UserGroupConstruct userGroup)
        {
            InitializeComponent();
            m_Users = users;
            m_UserGroup = userGroup;
            m_HelpTopic = HelpTopics.ModifyUserGroups;
        }

        /// <summary>
        /// Bind data to UserGroup object.
        /// </summary>
        public override void BindData()
        {
            UCScrollViewer.ScrollToHome();
            List<UserConstruct> availableUsers = new List<UserConstruct>();
            List<UserConstruct> groupUsers = new List<UserConstruct>();
            // Both views are emptied first, so a repeated BindData call rebuilds them instead of
            // adding duplicates.
            listGroupUsers.Items.Clear();
            listAvailableUsers.Items.Clear();
            // Each user goes into exactly one of the two lists: groupUsers when any of the group's
            // IDs matches its ID ignoring case, else availableUsers. For example, a stored ID
            // "ab12" matches a user whose ID is "AB12".
            foreach (UserConstruct user in m_Users)
            {
                bool bAvailable = false;
                foreach (string userID in m_UserGroup.UserIDs)
                {
                    if (user.ID.ToLower() == userID.ToLower())
                    {
                        groupUsers.Add(user);
                        bAvailable = true;
                        // One match is enough, so the remaining IDs are not checked for this user.
                        break;
                    }
                }
                if (!bAvailable)
                {
                    availableUsers.Add(user);
                }
            }
            // Both views are filled sorted by Username, and the user with the fixed ID below is
            // left out of both, so it cannot be moved on this page.
            foreach (UserConstruct user in groupUsers.OrderBy(c => c.Username))
            {
                if (user.ID != "{6AD627E8-373B-4104-81B7-9670A9D2F430}")
                    listGroupUsers.Items.Add(user);
            }
            foreach (UserConstruct user in availableUsers.OrderBy(c => c.Username))
            {
                if (user.ID != "{6AD627E8-373B-4104-81B7-9670A9D2F430}")
                    listAvailableUsers.Items.Add(user);
            }
        }

        /// <summary>
        /// Unbind data to UserGroup object.
        /// </summary>
        public override void UnbindData()
        {
            // Listed IDs are rebuilt from what the group list shows. Group IDs that were never
            // listed are kept, including the fixed ID skipped in BindData and IDs that match no
            // user in m_Users. Stored IDs take each user's own ID casing.
            List<string> keptIDs = new List<string>();
            // An ID is kept only when no user shown in either view has it, compared ignoring case.
            foreach (string userID in m_UserGroup.UserIDs)
            {
                if (!listGroupUsers.Items.Cast<UserConstruct>().Concat(listAvailableUsers.Items.Cast<UserConstruct>()).Any(u => u.ID.ToLower() == userID.ToLower()))
                    keptIDs.Add(userID);
            }
            // The collection is cleared and refilled: kept IDs first, then one ID for each user
            // now in the group view, in that view's order.
            m_UserGroup.UserIDs.Clear();
            foreach (string userID in keptIDs)
            {
                m_UserGroup.UserIDs.Add(userID);
            }
            foreach (UserConstruct user in listGroupUsers.Items)
            {
                m_UserGroup.UserIDs.Add(user.ID);
            }
        }
        #region event handler
        /// <summary>
        /// Moves the selected users of one view to the other, as chosen by isAdd. The moved users
        /// stay selected in the target view, which is then sorted by Username. Any exception goes
        /// to the shared exception handler instead of escaping the event.
        /// </summary>
        private void moveItem()
        {
            try
            {
                if (isAdd)
                {
                    // The selection is copied first because removing an item from Items also
                    // removes it from SelectedItems, which would change that collection while it
                    // is being read.
                    List<UserConstruct> selectedItems = new List<UserConstruct>();
                    foreach (UserConstruct user in listAvailableUsers.SelectedItems)
                    {
                        selectedItems.Add(user);
                    }
                    // Clearing the target's selection first means only the users just moved end up
                    // selected there.
                    listGroupUsers.SelectedItems.Clear();
                    for (int i = 0; i < selectedItems.Count; i++)
                    {
                        listAvailableUsers.Items.Remove(selectedItems[i]);
                        listGroupUsers.Items.Add(selectedItems[i]);
                        listGroupUsers.SelectedItems.Add(selectedItems[i]);
                    }
                    listGroupUsers.Items.SortDescriptions.Add(new SortDescription("Username", ListSortDirection.Ascending));
                }
                else
                {
                    List<UserConstruct> selectedItems = new List<UserConstruct>();
                    foreach (UserConstruct user in listGroupUsers.SelectedItems)
                    {
                        selectedItems.Add(user);
                    }
                    listAvailableUsers.SelectedItems.Clear();
                    for (int i = 0; i < selectedItems.Count; i++)
                    {
                        listGroupUsers.Items.Remove(selectedItems[i]);
                        listAvailableUsers.Items.Add(selectedItems[i]);
                        listAvailableUsers.SelectedItems.Add(selectedItems[i]);
                    }
                    listAvailableUsers.Items.SortDescriptions.Add(new SortDescription("Username", ListSortDirection.Ascending));
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        /// <summary>
        /// Selecting in this view sets the move direction, relabels the button and clears the other
        /// view's selection, so only one view has a selection at a time. Clearing it raises the
        /// other view's handler, which does nothing because its count is then zero.
        /// </summary>
        private void listAvailableUsers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listAvailableUsers.SelectedItems.Count > 0)
            {
                isAdd = true;
                btnMove.IsEnabled = true;
                btnMove.Content = R.CommonMove + " >>";
                listGroupUsers.SelectedIndex = -1;
            }
        }

        private void listGroupUsers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listGroupUsers.SelectedItems.Count > 0)
            {
                isAdd = false;
                btnMove.IsEnabled = true;
                btnMove.Content = "<< " + R.CommonRemove;
                listAvailableUsers.SelectedIndex = -1;
            }
        }
        private void btnMove_Click(object sender, RoutedEventArgs e)
        {
            moveItem();
        }

        /// <summary>
        /// Moves a single selected user, but only when the element under the mouse lies inside that
        /// user's row. A double click on blank space, or away from the selected row, does nothing.
        /// </summary>
        private void listAvailableUsers_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (listAvailableUsers.SelectedItems.Count == 1)
            {
                UIElement source = (UIElement)e.MouseDevice.DirectlyOver;
                ListViewItem selectedContainer = listAvailableUsers.ItemContainerGenerator.ContainerFromIndex(listAvailableUsers.SelectedIndex) as ListViewItem;
                if (selectedContainer != null && source.IsDescendantOf(selectedContainer))
                {
                    isAdd = true;
                    moveItem();
                }
            }
        }

        /// <summary>
        /// Same check as the available-list double click, but it moves the one selected member out
        /// of the group.
        /// </summary>
        private void listGroupUsers_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (listGroupUsers.SelectedItems.Count == 1)
            {
                UIElement source = (UIElement)e.MouseDevice.DirectlyOver;
                ListViewItem selectedContainer = listGroupUsers.ItemContainerGenerator.ContainerFromIndex(listGroupUsers.SelectedIndex) as ListViewItem;
                if (selectedContainer != null && source.IsDescendantOf(selectedContainer))
                {
                    isAdd = false;
                    moveItem();
                }
            }
        }
        #endregion
    }
}
