/*
 * Lists the server's SQL connection constants in a sortable list view and lets the user add,
 * modify, remove and enable them. BindData rebuilds an observable collection of view models from a
 * freshly fetched server-properties construct. The list view is bound to that collection through a
 * CollectionViewSource sorted by Name. New and modified entries go to an edit panel, created once,
 * that calls BindData again on update or cancel. Removals and checkbox toggles call CommitChanges,
 * which copies the list back into the construct and sends it through the operation manager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;
using R = BelveNex.Resources.SMC.GUI.R;

namespace BelveNex.SMC.GUI.ServerUCs
{
	/// <summary>
	/// Interaction logic for SqlConnectionsUC.xaml
	/// </summary>
	public partial class SqlConnectionsUC : PropertyDetailUCBase
    {
        /// <summary>
        /// Created on the first edit and then reused, so its Update and Cancel handlers are
        /// attached only once.
        /// </summary>
        private SqlConnectionsEditUC m_SqlConnectionsEditPanel;
        /// <summary>
        /// Holds the view models; the list shows them through sqlConnectionsSource, so the
        /// displayed order is the sorted view, not the order they were added.
        /// </summary>
        private ObservableCollection<ConstantViewModel> sqlConnectionsCollection = new ObservableCollection<ConstantViewModel>();
        CollectionViewSource sqlConnectionsSource = new CollectionViewSource();

		public SqlConnectionsUC()
		{
			this.InitializeComponent();
			m_HelpTopic = HelpTopics.SMC_Properties_WebServer_SQLConnections;

            // On the listed older OS versions, the list switches to the SqlConnectionsViewXP grid
            // view and gives each column the sortable header template from FilterListView.xaml.
            // Other versions keep the view set in XAML. Any exception here is swallowed, so the
            // page still loads with its default view.
            try
            {
                OSType osType = InfoManager.GetOSVersion();

                switch (osType)
                {
                    case OSType.Windows_98:
                    case OSType.Windows_NT:
                    case OSType.Windows_2000:
                    case OSType.Windows_XP:
                    case OSType.Windows_Server_2003:
                    case OSType.Windows_Vista:
                    case OSType.Windows_2008:
                    case OSType.Windows_2012:
                    case OSType.Windows_7:
                        GridView gv = (GridView) this.FindResource("SqlConnectionsViewXP");
                        this.listSqlConnections.View = gv;
                        ResourceDictionary rd = Application.LoadComponent(new Uri("/BelveNex.SMC.GUI;component/Themes/FilterListView.xaml", UriKind.Relative)) as ResourceDictionary;
                        foreach (GridViewColumn gvc in gv.Columns)
                        {
                            gvc.HeaderTemplate = (DataTemplate)rd["SortableGridHeaderTemplate"];
                        }
                        break;
                    case OSType.Windows_10:
                        break;
                    case OSType.Windows_8:
                        break;
                    case OSType.Windows_Unix:
                        break;
                }
            }
            catch
            {
            }

            // Binding ItemsSource to the CollectionViewSource rather than to the collection gives
            // the list the sorted view, so it also follows every Clear and Add made to the
            // collection.
            sqlConnectionsSource.Source = sqlConnectionsCollection;
            Binding newBind = new Binding
            {
                Source = sqlConnectionsSource
            };
            BindingOperations.SetBinding(listSqlConnections, ListView.ItemsSourceProperty, newBind);

            // The sort applies to the view, so view models added later are also placed in Name
            // order.
            sqlConnectionsSource.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));
		}

        public override void BindData()
        {
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstruct(ConstructType.SERVERPROPERTIES, m_OperationManager.CurrentConstructInfo.ID);
            ServerPropertiesConstruct serverProperties = (ServerPropertiesConstruct) m_OperationManager.CurrentConstruct;

            // Clearing first stops repeated calls, such as those made after the edit panel closes,
            // from adding the same constants twice.
            sqlConnectionsCollection.Clear();
            foreach (ConstantConstruct c in serverProperties.SqlConnectionConstants)
            {
                // The view model's second argument is true only when the constant's ParentID
                // equals this fixed GUID string, which is the same value UnbindData stamps on
                // every constant it writes back.
                ConstantViewModel cm = new ConstantViewModel(c, c.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}");

                sqlConnectionsCollection.Add(cm);
            }	
        }

        public override void UnbindData()
        {
            ServerPropertiesConstruct serverProperties = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;

            // Replaces the construct's list with the list view's items in their displayed order,
            // which is ascending by Name.
            serverProperties.SqlConnectionConstants.Clear();
            foreach (ConstantViewModel cm in listSqlConnections.Items)
            {
                // Every constant written back gets this parent ID, including any that had a
                // different parent when loaded.
                cm.ConstantConstruct.ParentID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}";

                serverProperties.SqlConnectionConstants.Add(cm.ConstantConstruct);
            }
        }

        private void ShowEditPanel(ConstantViewModel constantViewModel)
        {
            if (m_SqlConnectionsEditPanel == null)
            {
                m_SqlConnectionsEditPanel = new SqlConnectionsEditUC() { OperationManager = m_OperationManager };
                // The edit page saves the server's SQL connections, or its Cancel leaves its edits
                // in this list's view models; the list is read again after either.
                m_SqlConnectionsEditPanel.UpdateClicked += BindData;
                m_SqlConnectionsEditPanel.CancelClicked += BindData;
            }

            // The edit panel works on this view model; for a new connection it is a fresh model
            // that is not yet in the collection.
            m_SqlConnectionsEditPanel.DataContext = constantViewModel;
            m_OperationManager.ShowPropertyPanel(m_SqlConnectionsEditPanel);
        }

        /// <summary>
        /// Order matters: UnbindData copies the list into the construct, the construct's changes
        /// are accepted, and only then are they sent. Any exception goes to the exception manager,
        /// and the list stays as it is on screen.
        /// </summary>
        private void CommitChanges()
        {
            try
            {
                UnbindData();
                m_OperationManager.AcceptChangesToCurrentConstruct();
                m_OperationManager.SendCurrentConstructsChanges();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        #region UI Events

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            // A new connection starts as a hidden string constant, flagged true like the constants
            // BindData loads under the fixed parent ID.
            ShowEditPanel(new ConstantViewModel(new ConstantConstruct { ConstantUsage = ConstantUsageType.String, Hidden = true }, true));
        }

        private void btnModify_Click(object sender, RoutedEventArgs e)
        {
            if (listSqlConnections.SelectedItems.Count == 1)
            {
                ShowEditPanel(listSqlConnections.SelectedItem as ConstantViewModel);
            }
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            if (listSqlConnections.SelectedItems.Count > 0)
            {
                // Selected items are copied first, because removing from the collection changes
                // SelectedItems and would break an enumeration still running over it.
                List<ConstantViewModel> cmList = new List<ConstantViewModel>();
                foreach (ConstantViewModel cm in listSqlConnections.SelectedItems)
                {
                    cmList.Add(cm);
                }

                foreach (ConstantViewModel cm in cmList)
                {
                    sqlConnectionsCollection.Remove(cm);
                }

                // A removal is sent to the server at once, with no separate save step.
                CommitChanges();
            }
        }

        private void listSqlConnections_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only allow edit when one item is selected.
            if (listSqlConnections.SelectedItems.Count == 1)
            {
                // Make sure that the source of the double click was an item in the connections list.
                UIElement ue = e.MouseDevice.DirectlyOver as UIElement;
                // ContainerFromIndex returns null if no row container has been generated for the
                // selected index; that case is skipped.
                ListViewItem selectedContainer = listSqlConnections.ItemContainerGenerator.ContainerFromIndex(listSqlConnections.SelectedIndex) as ListViewItem;
                if (selectedContainer != null && ue.IsDescendantOf(selectedContainer))
                {
                    // A double click on the selected row behaves exactly like the Modify button.
                    btnModify_Click(sender, e);
                }
            }
        }

        private void listSqlConnections_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only allow modify when one item is selected.
            if (listSqlConnections.SelectedItems.Count > 0)
            {
                if (listSqlConnections.SelectedItems.Count > 1)
                {
                    btnModify.IsEnabled = false;
                }
                else
                {
                    btnModify.IsEnabled = true;
                }

                btnRemove.IsEnabled = true;
            }
            else
            {
                btnModify.IsEnabled = false;
                btnRemove.IsEnabled = false;
            }
        }

        /// <summary>
        /// The checkbox sits inside a row, so the visual tree is walked up to its ListViewItem to
        /// find the view model. That row is selected, and the checked state is copied to both the
        /// view model and its construct. The change is then committed at once.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            ListViewItem item = (ListViewItem)Helpers.GetParentDependencyObjectFromVisualTree((DependencyObject)sender, typeof(ListViewItem));
            ConstantViewModel constantViewModel = (ConstantViewModel)item.Content;

            listSqlConnections.SelectedItem = constantViewModel;
            
            constantViewModel.IsEnabled = ((CheckBox)sender).IsChecked.Value;
            constantViewModel.ConstantConstruct.Enabled = constantViewModel.IsEnabled;

            CommitChanges();
        }
        #endregion
    }
}
