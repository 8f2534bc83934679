/*
 * Shows the server's vault connections in a sortable list and lets the user add, edit, remove,
 * enable and disable them through the operation manager. BindData clears the list, reloads users
 * and groups, attaches a one-shot handler and asks the server for the connections; the reply
 * arrives through the VaultConnectionsReceived event and its rows are added on the dispatcher
 * thread. Edits open a shared edit panel whose CancelClicked reloads the list. Removal counts the
 * replies it expects and reloads once they have all arrived. Each change first checks the
 * ModifyServerCredentials permission and shows a stop message when it is missing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Threading;

using BelveNex.Notifications;
using AU = BelveNex.Utilities.v11;
using AC = BelveNex.Constructs.v11;
using R = BelveNex.Resources.SMC;

namespace BelveNex.SMC.GUI.ServerUCs 
{
	/// <summary>
	/// Interaction logic for VaultConnectionsUC.xaml
	/// </summary>
	public partial class VaultConnectionsUC : PropertyDetailUCBase 
	{
		#region Member vars

		/// <summary>
		/// Created on the first edit and reused afterwards, so its CancelClicked handler is
		/// attached only once.
		/// </summary>
		VaultConnectionsEditUC m_VaultConnectionsEditPanel;
		/// <summary>
		/// Users and groups are copied from the operation manager on each BindData and handed to
		/// every view model built from a server reply.
		/// </summary>
		readonly List<AC.UserConstruct> m_users = new List<AC.UserConstruct> ();
		readonly List<AC.UserGroupConstruct> m_usergroups = new List<AC.UserGroupConstruct> ();

		/// <summary>
		/// Backing rows for the list, shown through vaultConnectionsSource so the sort applies
		/// without reordering this collection.
		/// </summary>
		readonly ObservableCollection<VaultConnectionsViewModel> vaultConnectionsCollection = new ObservableCollection<VaultConnectionsViewModel> ();
		readonly CollectionViewSource vaultConnectionsSource = new CollectionViewSource ();
		/// <summary>
		/// Number of delete replies still awaited; btnRemove_Click sets it and
		/// OperationManager_VaultConnectionsRemoveReplied counts it down.
		/// </summary>
		int counter = 0;

		#endregion //Member vars

		/// <summary>
		/// Default c'tor
		/// </summary>
		public VaultConnectionsUC ()
		{
			InitializeComponent ();
			m_HelpTopic = AU.HelpTopics.ServerOptionsVaultConnections;

			// Any failure in finding or loading these resources is caught, which leaves the
			// default view in place.
			try
			{
				// On the listed Windows versions the list switches to the VaultConnectionsViewXP
				// grid, and each column gets the sortable header template from the FilterListView
				// theme; other versions keep the view declared in XAML.
				AU.OSType operatingSystem = AU.InfoManager.GetOSVersion ();
				switch(operatingSystem)
				{
					case AU.OSType.Win7:
					case AU.OSType.WinXP:
					case AU.OSType.Win81:
					case AU.OSType.Win2K:
					case AU.OSType.Win95:
					case AU.OSType.Win98:
					case AU.OSType.WinVista:
					case AU.OSType.WinME:
					case AU.OSType.WinNT:
						GridView grid = (GridView) FindResource ("VaultConnectionsViewXP");
						listVaultConnections.View = grid;

						Uri resourceLocater = new Uri ("/BelveNex.SMC.GUI;component/Themes/FilterListView.xaml", UriKind.Relative);
						ResourceDictionary resourceDictionary = Application.LoadComponent (resourceLocater) as ResourceDictionary;

						foreach(GridViewColumn column in grid.Columns)
							column.HeaderTemplate = (DataTemplate) resourceDictionary ["SortableGridHeaderTemplate"];
						break;
				}
			}
			catch
			{
			}

			// ItemsSource is bound to the CollectionViewSource rather than to the collection, so
			// rows follow the ascending Name sort added below, whatever order replies arrive in.
			vaultConnectionsSource.Source = vaultConnectionsCollection;
			Binding binding = new Binding ()
			{
				Source = vaultConnectionsSource
			};

			BindingOperations.SetBinding (listVaultConnections, ListView.ItemsSourceProperty, binding);
			vaultConnectionsSource.SortDescriptions.Add (new SortDescription ("Name", ListSortDirection.Ascending));
		}

		#region Overrides

		/// <summary>
		/// Override method to bind data for page.
		/// </summary>
		public override void BindData ()
		{
			// Clearing first means each call rebuilds the list from the new reply instead of
			// appending to earlier rows.
			vaultConnectionsCollection.Clear ();
			m_users.Clear ();
			m_users.AddRange (m_OperationManager.Users);
			m_usergroups.Clear ();
			m_usergroups.AddRange (m_OperationManager.FetchUserGroups ());

			//Populate form with latest data
			m_OperationManager.VaultConnectionsReceived += new EventHandler (OperationManager_VaultConnectionsReceived);
			// A null construct with Retrieve asks for the whole list; the handler removes itself
			// on the first reply, so each BindData fills the list once.
			m_OperationManager.ModifyVaultConnections (null, AC.ActionType.Retrieve);
		}

		#endregion //Overrides

		#region Methods

		/// <summary>
		/// Helper method to show vault connection edit panel.
		/// </summary>
		/// <param name="vaultConnectionsViewModel"> Edited vault connection.</param>
		private void ShowEditPanel (VaultConnectionsViewModel vaultConnectionsViewModel)
		{
			if(m_VaultConnectionsEditPanel == null)
			{
				m_VaultConnectionsEditPanel = new VaultConnectionsEditUC ()
				{
					OperationManager = m_OperationManager
				};
				// The edit page goes back (raising CancelClicked) once the server has the
				// connection, so the list is asked for again.
				m_VaultConnectionsEditPanel.CancelClicked += BindData;
			}

			// The panel instance is reused, so only its DataContext changes between edits.
			m_VaultConnectionsEditPanel.DataContext = vaultConnectionsViewModel;
			m_OperationManager.ShowPropertyPanel (m_VaultConnectionsEditPanel);
		}

		/// <summary>
		/// Save any changes to the server.
		/// </summary>
		/// <param name="vaultConnectionConstruct">Vault connection to be modified.</param>
		private void CommitChanges (AC.VaultConnectionConstruct vaultConnectionConstruct, AC.ActionType action)
		{
			try
			{
				// Errors go to ExceptionManager rather than being rethrown, so in btnRemove_Click
				// one failing delete does not stop the loop over the remaining selections.
				m_OperationManager.ModifyVaultConnections (vaultConnectionConstruct, action);
			}
			catch (Exception ex)
			{
				AU.ExceptionManager.HandleException ("Belvenex Management Console 2022", ex);
			}
		}

		#endregion //Methods

		#region Events

		/// <summary>
		/// Creates a new vault connection.
		/// </summary>
		private void btnNew_Click (object sender, RoutedEventArgs e)
		{
			if(!m_OperationManager.ValidateSystemOperation (AC.SystemPermissionType.ModifyServerCredentials))
			{
				MessageBox.Show (R.R.VaultConnectionsRestrictedEditMessage, R.R.MainWindowCodeRestrictedAccessTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
				return;
			}

			// A new construct gets a fixed ParentID and is wrapped without the user and group
			// lists, unlike rows built from server replies.
			AC.VaultConnectionConstruct vaultConnectionConstruct = new AC.VaultConnectionConstruct ();
			vaultConnectionConstruct.ParentID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}";

			ShowEditPanel (new VaultConnectionsViewModel (vaultConnectionConstruct));
		}

		/// <summary>
		/// Modifies existing vault connections.
		/// </summary>
		private void btnModify_Click (object sender, RoutedEventArgs e)
		{
			if(!m_OperationManager.ValidateSystemOperation (AC.SystemPermissionType.ModifyServerCredentials))
			{
				MessageBox.Show (R.R.VaultConnectionsRestrictedEditMessage, R.R.MainWindowCodeRestrictedAccessTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
				return;
			}

			// Editing needs exactly one selected row; with several selected, the click does
			// nothing after the permission check.
			if(listVaultConnections.SelectedItems.Count == 1)
			{
				VaultConnectionsViewModel vaultConnectionsViewModel = listVaultConnections.SelectedItem as VaultConnectionsViewModel;
				ShowEditPanel (vaultConnectionsViewModel);
			}
		}

		/// <summary>
		/// Removes multiple vault connections.
		/// </summary>
		private void btnRemove_Click (object sender, RoutedEventArgs e)
		{
			if (!m_OperationManager.ValidateSystemOperation (AC.SystemPermissionType.ModifyServerCredentials))
			{
				MessageBox.Show (R.R.VaultConnectionsRestrictedEditMessage, R.R.MainWindowCodeRestrictedAccessTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
				return;
			}

			if (listVaultConnections.SelectedItems.Count > 0)
			{
				// Example: three selected rows set counter to 3. The handler is attached before
				// any delete is sent, so no reply is missed, and the third reply brings counter to
				// 0 and reloads the list.
				counter = listVaultConnections.SelectedItems.Count;
				m_OperationManager.VaultConnectionsReceived += new EventHandler (OperationManager_VaultConnectionsRemoveReplied);

				foreach (VaultConnectionsViewModel vaultConnectionsViewModel in listVaultConnections.SelectedItems)
				{
					CommitChanges (vaultConnectionsViewModel.VaultConnectionConstruct, AC.ActionType.Delete);
				}
			}
		}

		/// <summary>
		/// Edits vault connection when double-clicked.
		/// </summary>
		private void listVaultConnections_MouseDoubleClick (object sender, MouseButtonEventArgs e)
		{
			if (listVaultConnections.SelectedItems.Count == 1)
			{
				UIElement originalElement;

				// Text inside a cell reports a Run, which is not a UIElement, so its parent
				// element is used instead.
				if (e.OriginalSource is Run)
					originalElement = (UIElement) ((Run) e.OriginalSource).Parent;
				else
					originalElement = (UIElement) e.MouseDevice.DirectlyOver;

				// The editor opens only when the click landed inside the selected row's container,
				// so double-clicks on headers or blank space are ignored.
				if (originalElement.IsDescendantOf ((ListViewItem) listVaultConnections.ItemContainerGenerator.ContainerFromIndex (listVaultConnections.SelectedIndex)))
					btnModify_Click (sender, e);
			}
		}

		/// <summary>
		/// Enabled/disables buttons based on selections.
		/// </summary>
		private void listVaultConnections_SelectionChanged (object sender, SelectionChangedEventArgs e)
		{
			// Modify needs exactly one selection and Remove at least one; with nothing selected
			// both are disabled.
			if (listVaultConnections.SelectedItems.Count > 0)
			{
				btnModify.IsEnabled = listVaultConnections.SelectedItems.Count == 1;
				btnRemove.IsEnabled = true;
			}
			else
			{
				btnModify.IsEnabled = false;
				btnRemove.IsEnabled = false;
			}
		}

		/// <summary>
		/// Default receiver when checked: the connection's new state is sent at once.
		/// </summary>
		private void CheckBox_Click (object sender, RoutedEventArgs e)
		{
			// Without permission the click has already toggled the box, so it is flipped back.
			if (!m_OperationManager.ValidateSystemOperation (AC.SystemPermissionType.ModifyServerCredentials))
			{
				((CheckBox) sender).IsChecked = !((CheckBox) sender).IsChecked;
				MessageBox.Show (R.R.VaultConnectionsRestrictedEditMessage, R.R.MainWindowCodeRestrictedAccessTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
				return;
			}

			// The check box binding is OneWay, so the new state is copied to the view model and
			// the construct that is sent.
			ListViewItem item = (ListViewItem) Utilities.Helpers.GetParentDependencyObjectFromVisualTree ((DependencyObject) sender, typeof (ListViewItem));
			VaultConnectionsViewModel vaultConnectionsViewModel = (VaultConnectionsViewModel) item.Content;
			listVaultConnections.SelectedItem = vaultConnectionsViewModel;
			vaultConnectionsViewModel.IsEnabled = ((CheckBox) sender).IsChecked.Value;
			vaultConnectionsViewModel.VaultConnectionConstruct.Enabled = vaultConnectionsViewModel.IsEnabled;
			CommitChanges (vaultConnectionsViewModel.VaultConnectionConstruct, AC.ActionType.AMModify);
		}

		/// <summary>
		/// Recieves vault connections items.
		/// </summary>
		private void OperationManager_VaultConnectionsReceived (object sender, EventArgs e)
		{
			// Removed on the first reply, so later VaultConnectionsReceived events, such as delete
			// replies, do not add the rows again.
			m_OperationManager.VaultConnectionsReceived -= new EventHandler (OperationManager_VaultConnectionsReceived);
			VaultConnectionsEventArgs args = e as VaultConnectionsEventArgs;

			if (args != null)
			{
				// Rows are added on the control's dispatcher thread, which owns the bound
				// collection; a reply that is not VaultConnectionsEventArgs adds nothing and
				// leaves the list empty.
				this.Dispatcher.Invoke ((Action) (() =>
				{
					foreach (AC.VaultConnectionConstruct vaultConnectionConstruct in args.List)
					{
						VaultConnectionsViewModel vaultConnectionsViewModel = new VaultConnectionsViewModel (vaultConnectionConstruct, m_users, m_usergroups);
						vaultConnectionsCollection.Add (vaultConnectionsViewModel);
					}
				}), DispatcherPriority.Normal);
			}
		}

		/// <summary>
		/// Recieves message from server if one or more items were successfully removed.
		/// </summary>
		private void OperationManager_VaultConnectionsRemoveReplied (object sender, EventArgs e)
		{
			// Every VaultConnectionsReceived event counts as one delete reply.
			--counter;

			if (counter < 1)
			{
				// When the last expected reply arrives, the handler detaches and BindData runs on
				// the dispatcher thread to reload the list.
				m_OperationManager.VaultConnectionsReceived -= new EventHandler (OperationManager_VaultConnectionsRemoveReplied);

				this.Dispatcher.Invoke ((Action) (() =>
				{
					BindData ();
				}), DispatcherPriority.Normal);
			}
		}

		#endregion //Events
	}
}
