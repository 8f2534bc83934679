/*
 * Shows the server's credentials in a list sorted by name and lets the user create, edit, enable
 * or disable, and remove them. BindData takes copies of the users and user groups, subscribes a
 * handler that runs once to CredentialsReceived, and asks the server for the list. That handler
 * then builds one view model per credential on the UI thread. Editing goes through an edit panel
 * that is created once, and its CancelClicked event runs BindData again. Removal sets counter to
 * the number of requests sent and rebinds once that many replies have come back. Every change path
 * first checks the AdministrateSecurity permission.
 */
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Resources.SMC;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace BelveNex.SMC.GUI.ServerUCs
{
    public partial class CredentialsUC : PropertyDetailUCBase
    {
        /// <summary>
        /// Edit panel holds CredentialsEditUC
        /// </summary>
        private CredentialsEditUC m_CredentialsEditPanel;
        /// <summary>
        /// List of users
        /// </summary>
        private readonly List<UserConstruct> m_users = new List<UserConstruct>();
        /// <summary>
        /// Snapshot of the user groups, refilled by each BindData and passed with m_users to every
        /// view model built from the server reply.
        /// </summary>
        private readonly List<UserGroupConstruct> m_usergroups = new List<UserGroupConstruct>();
        /// <summary>
        /// Backing store for the list. Items are only appended here, and the ordering comes from
        /// credentialsSource.
        /// </summary>
        private readonly ObservableCollection<CredentialViewModel> credentialsCollection = new ObservableCollection<CredentialViewModel>();
        /// <summary>
        /// Wraps credentialsCollection so the list shows it sorted by Name without reordering the
        /// collection itself.
        /// </summary>
        private readonly CollectionViewSource credentialsSource = new CollectionViewSource();
        /// <summary>
        /// Number of remove replies still awaited. btnRemove_Click sets it and
        /// OperationManager_CredentialsRemoveReplied counts it down.
        /// </summary>
        private int counter = 0;

        /// <summary>
        /// Constructor
        /// </summary>
        public CredentialsUC()
        {
            InitializeComponent();

            m_HelpTopic = BelveNex.Utilities.v11.HelpTopics.Credentials;
            try
            {
                // On the listed OS versions the XAML default view is swapped for the
                // CredentialsViewXP grid with sortable headers. Windows8Server, Windows10,
                // Windows10Server and any version not listed keep the default view. Any exception
                // here is caught and ignored, so the binding below is still set up.
                switch (BelveNex.Utilities.v11.InfoManager.GetOSVersion())
                {
                    case BelveNex.Utilities.v11.OSType.WindowsXP:
                    case BelveNex.Utilities.v11.OSType.WindowsVista:
                    case BelveNex.Utilities.v11.OSType.Windows2003:
                    case BelveNex.Utilities.v11.OSType.Windows7:
                    case BelveNex.Utilities.v11.OSType.Windows8:
                    case BelveNex.Utilities.v11.OSType.Windows2008R2:
                    case BelveNex.Utilities.v11.OSType.Windows2012:
                    case BelveNex.Utilities.v11.OSType.Windows81:
                    case BelveNex.Utilities.v11.OSType.Windows2012R2:
                        {
                            GridView listView = (GridView)FindResource("CredentialsViewXP");
                            listCredentials.View = listView;
                            // apply new default resources
                            ResourceDictionary themeResource = Application.LoadComponent(new Uri("/BelveNex.SMC.GUI;component/Themes/FilterListView.xaml", UriKind.Relative)) as ResourceDictionary;
                            foreach (GridViewColumn column in listView.Columns)
                            {
                                // Every column of the swapped-in view gets the same header
                                // template from the loaded dictionary.
                                column.HeaderTemplate = (DataTemplate)themeResource["SortableGridHeaderTemplate"];
                            }
                            break;
                        }
                    case BelveNex.Utilities.v11.OSType.Windows8Server:
                        break;
                    case BelveNex.Utilities.v11.OSType.Windows10:
                        break;
                    case BelveNex.Utilities.v11.OSType.Windows10Server:
                        break;
                }
            }
            catch (Exception ex)
            {
            }
            // The list binds to the view source rather than to the collection, so the Name sort
            // added next applies to what is shown.
            credentialsSource.Source = credentialsCollection;
            Binding bind = new Binding { Source = credentialsSource };
            BindingOperations.SetBinding(listCredentials, ItemsControl.ItemsSourceProperty, bind);
            credentialsSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Bind To Object
        /// </summary>
        public override void BindData()
        {
            // The reply handler only appends, so the collection must be emptied first or each
            // rebind would show every credential twice.
            credentialsCollection.Clear();
            m_users.Clear();
            m_users.AddRange(m_OperationManager.Users);
            m_usergroups.Clear();
            m_usergroups.AddRange(m_OperationManager.FetchUserGroups());
            // The handler is attached before the request is sent so the reply cannot be missed. It
            // detaches itself on its first call, which gives one reply per BindData.
            m_OperationManager.CredentialsReceived += OperationManager_CredentialsReceived;
            // A null construct with ActionType.List asks the server for the full credential list.
            m_OperationManager.ModifyCredentials(null, ActionType.List);
        }

        /// <summary>
        /// Displays the selected operation on the edit panel
        /// </summary>
        private void ShowEditPanel(CredentialViewModel credentialViewModel)
        {
            // The panel is created once and reused. CancelClicked is hooked only here, so repeated
            // edits don't attach BindData several times.
            if (m_CredentialsEditPanel == null)
            {
                m_CredentialsEditPanel = new CredentialsEditUC { OperationManager = m_OperationManager };
                // The edit page goes back (raising CancelClicked) once the server has the
                // credential, so the list is asked for again.
                m_CredentialsEditPanel.CancelClicked += BindData;
            }

            // The shared panel is pointed at the credential being edited each time it is shown.
            m_CredentialsEditPanel.DataContext = credentialViewModel;

            m_OperationManager.ShowPropertyPanel(m_CredentialsEditPanel);
        }

        /// <summary>
        /// Sends one change to the server and passes any exception to ExceptionManager rather than
        /// to the calling event handler. The list is refreshed only through the reply handlers, not
        /// here.
        /// </summary>
        private void CommitChanges(CredentialConstruct credentialConstruct, ActionType action)
        {
            try
            {
                // send the modification to the server
                m_OperationManager.ModifyCredentials(credentialConstruct, action);
            }
            catch (Exception ex)
            {
                BelveNex.Utilities.v11.ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }
        #region user interface events

        /// <summary>
        /// Opens the edit panel on a new credential that carries a fixed ParentID. Its view model
        /// is built without the user and group lists.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            if (!m_OperationManager.ValidateSystemOperation(SystemPermissionType.AdministrateSecurity))
            {
                MessageBox.Show(
                        BelveNex.Resources.SMC.R.CredentialsRestrictedEditMessage,
                        BelveNex.Resources.SMC.R.MainWindowCodeRestrictedAccessTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
            }
            else
            {
                CredentialConstruct credentialConstruct = new CredentialConstruct { ParentID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}" };
                ShowEditPanel(new CredentialViewModel(credentialConstruct));
            }
        }

        /// <summary>
        /// Edits only when exactly one credential is selected; a multiple selection does nothing.
        /// </summary>
        private void btnModify_Click(object sender, RoutedEventArgs e)
        {
            if (!m_OperationManager.ValidateSystemOperation(SystemPermissionType.AdministrateSecurity))
            {
                MessageBox.Show(
                        BelveNex.Resources.SMC.R.CredentialsRestrictedEditMessage,
                        BelveNex.Resources.SMC.R.MainWindowCodeRestrictedAccessTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
            }
            else if (listCredentials.SelectedItems.Count == 1)
            {
                ShowEditPanel(listCredentials.SelectedItem as CredentialViewModel);
            }
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            if (!m_OperationManager.ValidateSystemOperation(SystemPermissionType.AdministrateSecurity))
            {
                MessageBox.Show(
                        BelveNex.Resources.SMC.R.CredentialsRestrictedEditMessage,
                        BelveNex.Resources.SMC.R.MainWindowCodeRestrictedAccessTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
            }
            else if (listCredentials.SelectedItems.Count > 0)
            {
                // counter is set before any request goes out so the reply handler knows how many
                // answers to wait for. For example, with 3 selected it counts 3, then 2, 1, 0 and
                // rebinds at 0.
                counter = listCredentials.SelectedItems.Count;
                m_OperationManager.CredentialsReceived += OperationManager_CredentialsRemoveReplied;
                foreach (CredentialViewModel credential in listCredentials.SelectedItems)
                    CommitChanges(credential.CredentialConstruct, ActionType.Remove);
            }
        }

        /// <summary>
        /// Opens the editor only when the pointer is over the selected row's container.
        /// Double-clicks on the header or on empty space are ignored, and so is a row whose
        /// container has not been generated (null).
        /// </summary>
        private void listCredentials_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (listCredentials.SelectedItems.Count == 1)
            {
                // are you over a selection
                UIElement source = (UIElement)e.MouseDevice.DirectlyOver;
                ListViewItem selectedContainer = (ListViewItem)listCredentials.ItemContainerGenerator.ContainerFromIndex(listCredentials.SelectedIndex);
                if (selectedContainer != null && source.IsDescendantOf(selectedContainer))
                {
                    btnModify_Click(sender, e);
                }
            }
        }

        private void listCredentials_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Modify needs exactly one selected credential, while Remove works on any non-empty
            // selection.
            if (listCredentials.SelectedItems.Count > 0)
            {
                btnModify.IsEnabled = listCredentials.SelectedItems.Count == 1;
                btnRemove.IsEnabled = true;
            }
            else
            {
                btnModify.IsEnabled = false;
                btnRemove.IsEnabled = false;
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The click has already toggled the box, so without permission it is flipped back. A
            // null state stays null.
            if (!m_OperationManager.ValidateSystemOperation(SystemPermissionType.AdministrateSecurity))
            {
                ((CheckBox)e.Source).IsChecked = ((CheckBox)e.Source).IsChecked == null ? default(bool?) : !((CheckBox)e.Source).IsChecked;
                MessageBox.Show(
                        BelveNex.Resources.SMC.R.CredentialsRestrictedEditMessage,
                        BelveNex.Resources.SMC.R.MainWindowCodeRestrictedAccessTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
            }
            else
            {
                // Finds the row that holds the clicked checkbox and selects it. It then copies the
                // new checked state to the view model and the construct and sends an Update.
                ListViewItem currentListViewItem = (ListViewItem)Helpers.GetParentDependencyObjectFromVisualTree((DependencyObject)sender, typeof(ListViewItem));
                CredentialViewModel objectToDisable = (CredentialViewModel)currentListViewItem.Content;
                listCredentials.SelectedItem = objectToDisable;
                objectToDisable.IsEnabled = ((CheckBox)sender).IsChecked.Value;
                objectToDisable.CredentialConstruct.Enabled = objectToDisable.IsEnabled;
                CommitChanges(objectToDisable.CredentialConstruct, ActionType.Update);
            }
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Detaches itself first, even when the event args are not CredentialsEventArgs. The event
        /// may arrive off the UI thread, so the additions to the bound collection are marshalled
        /// through Dispatcher.Invoke.
        /// </summary>
        private void OperationManager_CredentialsReceived(object sender, EventArgs e)
        {
            m_OperationManager.CredentialsReceived -= OperationManager_CredentialsReceived;
            if (e is CredentialsEventArgs credentialsEA)
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate
                    {
                        foreach (CredentialConstruct cred in credentialsEA.List)
                        {
                            CredentialViewModel credentialVM = new CredentialViewModel(cred, m_users,
                                m_usergroups);
                            credentialsCollection.Add(credentialVM);
                        }
                    }));
            }

        }

        /// <summary>
        /// Any CredentialsReceived event counts as one reply. Once counter drops below 1 the
        /// handler detaches and BindData runs on the UI thread to reload the list.
        /// </summary>
        private void OperationManager_CredentialsRemoveReplied(object sender, EventArgs e)
        {
            counter--;
            if (counter < 1)
            {
                m_OperationManager.CredentialsReceived -= OperationManager_CredentialsRemoveReplied;
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(BindData));
            }
        }

        #endregion
    }
}
