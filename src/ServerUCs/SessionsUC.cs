/*
 * Edits the server's lockout, session timeout and concurrent-login settings, along with the set of
 * users the timeout applies to. BindData fetches the ServerPropertiesConstruct into
 * CurrentConstruct, fills the controls, and splits all users into two collections by whether their
 * ID is in TimeoutUserIDs. UnbindData writes the controls and the selected list back into that
 * same construct, so BindData must have run first. Users move between the lists with the move
 * button or by double-clicking, and isAdd holds the direction set by the last selection.
 */
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC;
using BelveNex.Resources.SMC.GUI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace BelveNex.SMC.GUI.ServerUCs
{
    public partial class SessionsUC : PropertyDetailUCBase
    {
        /// <summary>
        /// Direction for moveItem: true moves from selectable to selected, false the reverse. It is
        /// set by the selection-changed and double-click handlers.
        /// </summary>
        private bool isAdd;
        /// <summary>
        /// After BindData each user sits in exactly one of these two collections, and moveItem
        /// keeps it that way.
        /// </summary>
        private readonly ObservableCollection<TagGUIConstruct> m_selectedUsers = new ObservableCollection<TagGUIConstruct>();
        private readonly ObservableCollection<TagGUIConstruct> m_selectableUsers = new ObservableCollection<TagGUIConstruct>();

        public SessionsUC()
        {
            InitializeComponent();

            m_HelpTopic = BelveNex.Utilities.v11.HelpTopics.Security_Sessions;

            // Resource View
            CollectionViewSource itemSourceList2 = new CollectionViewSource { Source = m_selectedUsers };
            // Each list binds through its own CollectionViewSource over the matching collection.
            Binding bind2 = new Binding { Source = itemSourceList2 };
            BindingOperations.SetBinding(listSelected, ItemsControl.ItemsSourceProperty, bind2);

            CollectionViewSource itemSourceList1 = new CollectionViewSource { Source = m_selectableUsers };
            Binding bind1 = new Binding { Source = itemSourceList1 };
            BindingOperations.SetBinding(listSelectable, ItemsControl.ItemsSourceProperty, bind1);
        }

        public override void BindData()
        {

            // reset the scroll
            UCScrollViewer.ScrollToHome();

            // The move button stays disabled until something is selected, and its label shows both
            // arrows because no direction is chosen yet.
            btnMove.IsEnabled = false;
            btnMove.Content = string.Format("<< {0} >>", BelveNex.Resources.SMC.GUI.R.CommonMove);

            // CurrentConstruct is cleared and then read back after FetchConstruct; the cast below
            // depends on the fetch having filled it.
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstruct(ConstructType.ServerPropertiesConstruct, m_OperationManager.CurrentConstructInfo.ID);

            ServerPropertiesConstruct rulesConstruct = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;

            chkLockout.IsChecked = rulesConstruct.EnableLockout;
            numAttemptCount.Value = rulesConstruct.AttemptCount;
            numLockoutPeriod.Value = rulesConstruct.LockoutPeriod;
            numAttemptPeriod.Value = rulesConstruct.AttemptPeriod;
            chkTimeout.IsChecked = rulesConstruct.EnableTimeout;
            numTimeoutPeriod.Value = rulesConstruct.TimeoutPeriod;
            chkDisableConcurrentLogin.IsChecked = rulesConstruct.DisableConcurrentLogin;

            // get the list of users
            m_selectableUsers.Clear();
            m_selectedUsers.Clear();
            // Users is locked while it is enumerated. This only keeps out code that locks the same
            // object.
            lock (m_OperationManager.Users)
            {
                foreach (UserConstruct u in m_OperationManager.Users)
                {
                    // Users whose ID is in TimeoutUserIDs start in the selected list. UnbindData
                    // later writes back each selected item's Other as a timeout user ID.
                    if (rulesConstruct.TimeoutUserIDs.Contains(u.ID))
                    {
                        m_selectedUsers.Add(new TagGUIConstruct(u.Name, u.ID, false));
                    }
                    else
                    {
                        m_selectableUsers.Add(new TagGUIConstruct(u.Name, u.ID, false));
                    }
                }
            }
        }

        public override void UnbindData()
        {
            // Writes into the construct BindData loaded. The casts to int drop any fractional part
            // of the numeric controls.
            ServerPropertiesConstruct rulesConstruct = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;

            rulesConstruct.EnableLockout = chkLockout.IsChecked.Value;
            rulesConstruct.AttemptCount = (int)numAttemptCount.Value;
            rulesConstruct.LockoutPeriod = (int)numLockoutPeriod.Value;
            rulesConstruct.AttemptPeriod = (int)numAttemptPeriod.Value;

            rulesConstruct.EnableTimeout = chkTimeout.IsChecked.Value;
            rulesConstruct.TimeoutPeriod = (int)numTimeoutPeriod.Value;

            // TimeoutUserIDs is rebuilt from scratch from the selected list as it stands after any
            // moves.
            rulesConstruct.TimeoutUserIDs.Clear();
            foreach (TagGUIConstruct guiConstruct in listSelected.Items)
            {
                rulesConstruct.TimeoutUserIDs.Add(guiConstruct.Other);
            }

            rulesConstruct.DisableConcurrentLogin = chkDisableConcurrentLogin.IsChecked.Value;
        }

        /// <summary>
        /// The selected items are copied into a list first, because removing them from the source
        /// collection changes SelectedItems during the loop. The same objects are moved, not
        /// copies.
        /// </summary>
        private void moveItem()
        {
            if (isAdd) // moving from selectable to selected
            {
                List<TagGUIConstruct> itemsToMove = new List<TagGUIConstruct>(listSelectable.SelectedItems.Cast<TagGUIConstruct>());
                foreach (TagGUIConstruct guiConstruct in itemsToMove)
                {
                    m_selectableUsers.Remove(guiConstruct);
                    m_selectedUsers.Add(guiConstruct);
                }
            }
            else
            {
                List<TagGUIConstruct> itemsToMove = new List<TagGUIConstruct>(listSelected.SelectedItems.Cast<TagGUIConstruct>());
                foreach (TagGUIConstruct guiConstruct in itemsToMove)
                {
                    m_selectedUsers.Remove(guiConstruct);
                    m_selectableUsers.Add(guiConstruct);
                }
            }
        }

        private void btnMove_Click(object sender, RoutedEventArgs e)
        {
            moveItem();
        }

        /// <summary>
        /// Moves toward the selected list only when the double-click lands on the selected row's
        /// container.
        /// </summary>
        private void listSelectable_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (listSelectable.SelectedItems.Count > 0)
            {
                // are you over a selection
                UIElement source = (UIElement)e.MouseDevice.DirectlyOver;
                ListViewItem selectedContainer = (ListViewItem)listSelectable.ItemContainerGenerator.ContainerFromIndex(listSelectable.SelectedIndex);
                if (selectedContainer != null && source.IsDescendantOf(selectedContainer))
                {
                    isAdd = true;
                    moveItem();
                }
            }

        }

        /// <summary>
        /// The reverse of the handler above: moves back to the selectable list only when the
        /// pointer is over the selected row.
        /// </summary>
        private void listSelected_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (listSelected.SelectedItems.Count > 0)
            {
                // are you over a selection
                UIElement source = (UIElement)e.MouseDevice.DirectlyOver;
                ListViewItem selectedContainer = (ListViewItem)listSelected.ItemContainerGenerator.ContainerFromIndex(listSelected.SelectedIndex);
                if (selectedContainer != null && source.IsDescendantOf(selectedContainer))
                {
                    isAdd = false;
                    moveItem();
                }
            }
        }

        /// <summary>
        /// Selecting here clears the other list's selection so only one direction is active. The
        /// other list's handler then sees zero items selected and does nothing.
        /// </summary>
        private void listSelectable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listSelectable.SelectedItems.Count > 0)
            {
                isAdd = true;
                btnMove.IsEnabled = true;
                btnMove.Content = BelveNex.Resources.SMC.GUI.R.CommonMove + " >>";
                listSelected.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Sets the direction to removal and relabels the button to match, with the arrow pointing
        /// back toward the selectable list.
        /// </summary>
        private void listSelected_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listSelected.SelectedItems.Count > 0)
            {
                isAdd = false;
                btnMove.IsEnabled = true;
                btnMove.Content = "<< " + BelveNex.Resources.SMC.GUI.R.CommonRemove;
                listSelectable.SelectedIndex = -1;
            }
        }

    }
}
