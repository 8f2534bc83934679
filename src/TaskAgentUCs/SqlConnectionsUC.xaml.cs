/*
 * Lists an agent's SQL connection constants, sorted by name, and lets the user add, modify, remove
 * and enable or disable them. BindData rebuilds a ConstantViewModel collection from freshly
 * fetched agent properties. Removals and checkbox changes write the collection back through
 * UnbindData and send it at once via CommitChanges. Adding and modifying open one shared
 * SqlConnectionsEditUC, which saves on its own and then triggers BindData through UpdateClicked.
 * Entries flagged IsServerValue cannot be modified or removed from this page, and UnbindData does
 * not write them back.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.TaskAgentUCs
{
    /// <summary>
    /// Interaction logic for SqlConnectionsUC.xaml
    /// </summary>
    public partial class SqlConnectionsUC : PropertyDetailUCBase
    {
        #region Fields
        /// <summary>
        /// Same value as in SqlConnectionsEditUC; compared against ParentID values of the agent and
        /// its entries.
        /// </summary>
        const string NULL_CONSTRUCT_ID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}";

        /// <summary>
        /// Created on first use and reused for every add and modify.
        /// </summary>
        private SqlConnectionsEditUC m_SqlConnectionsEditPanel;

        /// <summary>
        /// Holds every row; the list reads it through sqlConnectionsSource, so the view sorts the
        /// rows without reordering this collection.
        /// </summary>
        ObservableCollection<ConstantViewModel> sqlConnectionsCollection = new ObservableCollection<ConstantViewModel>();
        CollectionViewSource sqlConnectionsSource = new CollectionViewSource();
        #endregion

        #region Construction
        public SqlConnectionsUC()
        {
            InitializeComponent();

            try
            {
                // On the listed older OS types the list uses the SqlConnectionsViewXP grid view
                // with sortable header templates; Win7, Win7x64, Windows10 and all others keep the
                // default view. Any failure here is swallowed and leaves the default view in
                // place.
                OSType currentOSType = InfoManager.GetOSVersion();
                switch (currentOSType)
                {
                    case OSType.Win2K:
                    case OSType.WinXP:
                    case OSType.WinXPPro64:
                    case OSType.WinXPHome:
                    case OSType.WinXPPro86:
                    case OSType.WinXPMCE:
                    case OSType.WinServer2003:
                    case OSType.WinServer2008:
                    case OSType.Vista:
                    {
                        GridView gview = (GridView)this.FindResource("SqlConnectionsViewXP");
                        listSqlConnections.View = gview;

                        Uri gridHeaderTemplateUri = new Uri("/BelveNex.SMC.GUI;component/Themes/FilterListView.xaml", UriKind.Relative);
                        var _gridHeaderResourceDictionary = Application.LoadComponent(gridHeaderTemplateUri) as ResourceDictionary;

                        foreach (GridViewColumn column in gview.Columns)
                        {
                            column.HeaderTemplate = (DataTemplate)_gridHeaderResourceDictionary["SortableGridHeaderTemplate"];
                        }

                        break;
                        }

                    case OSType.Win7:
                    case OSType.Win7x64:
                    case OSType.Windows10:
                        break;

                    default:
                        break;
                }
            }
            catch
            {
            }

            sqlConnectionsSource.Source = sqlConnectionsCollection;
            Binding sqlConnectionsBinding = new Binding();
            sqlConnectionsBinding.Source = sqlConnectionsSource;
            BindingOperations.SetBinding(listSqlConnections, ListView.ItemsSourceProperty, sqlConnectionsBinding);
            // Rows are sorted by Name ascending, both the ones present now and any added later.
            sqlConnectionsSource.SortDescriptions.Add(new SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));
        }

        #endregion

        #region Command Methods
        public override void BindData()
        {
            // init
            m_AgentID = m_OperationManager.CurrentConstructInfo.ID;
            // BindDataPart1 fetches the agent properties for this agent ID, then BindDataPart2
            // fills the list from them.
            BindDataPart1();
        }

        private void BindDataPart1()
        {
            // Clearing CurrentConstruct first makes the cast in BindDataPart2 read the newly
            // fetched agent.
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstructProperties(ConstructType.AgentProperties, m_ServerID, m_WorkflowID, m_AgentID, m_TaskID, null);
            BindDataPart2();
        }

        private void BindDataPart2()
        {

            AgentPropertiesConstruct agentProperties = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
            m_InheritancePath = agentProperties.DefaultUserPropertiesInheritancePath;

            // Cleared first so a rebind after an edit does not duplicate rows.
            sqlConnectionsCollection.Clear();
            foreach (ConstantConstruct sqlConn in agentProperties.SqlConnectionConstants)
            {
                // The second argument is true only for entries whose ParentID is
                // NULL_CONSTRUCT_ID.
                ConstantViewModel sqlConnModel = new ConstantViewModel(sqlConn, sqlConn.ParentID == NULL_CONSTRUCT_ID);
                sqlConnectionsCollection.Add(sqlConnModel);
            }
        }

        public override void UnbindData()
        {
            // Starts from a fresh fetch so the SQL connection list is replaced on the current
            // agent, not on a copy held from an earlier fetch.
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstructProperties(ConstructType.AgentProperties, m_ServerID, m_WorkflowID, m_AgentID, m_TaskID, null);
            AgentPropertiesConstruct agent = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
            // The new agent ID is assigned before the loop, so every saved entry is reparented to
            // it.
            if (agent.ParentID == NULL_CONSTRUCT_ID)
            {
                agent.ID = Guid.NewGuid().ToString();
                agent.ParentID = m_OperationManager.CurrentConstructInfo.ID;
            }
            
            // The list is rebuilt from the collection: removed rows disappear, and rows flagged
            // IsServerValue or with ParentID NULL_CONSTRUCT_ID are left out.
            agent.SqlConnectionConstants.Clear();
            foreach (ConstantViewModel sqlConn in sqlConnectionsCollection)
            {
                if (sqlConn.IsServerValue == false && sqlConn.ConstantConstruct.ParentID != NULL_CONSTRUCT_ID)
                {
                    sqlConn.ConstantConstruct.ParentID = agent.ID;
                    agent.SqlConnectionConstants.Add(sqlConn.ConstantConstruct);
                }
            }
        }

        private void ShowEditPanel(ConstantViewModel constantViewModel)
        {
            // The UpdateClicked subscription is made once, together with the panel; subscribing on
            // each call would run BindData several times per save.
            if (m_SqlConnectionsEditPanel == null)
            {
                m_SqlConnectionsEditPanel = new SqlConnectionsEditUC();
                m_SqlConnectionsEditPanel.OperationManager = m_OperationManager;
                // The edit page saves the agent's SQL connections; this list is read again after it.
                m_SqlConnectionsEditPanel.UpdateClicked += BindData;
            }
            // The panel's BindData reads this view model to decide between adding and modifying.
            m_SqlConnectionsEditPanel.DataContext = constantViewModel;
            m_OperationManager.ShowPropertyPanel(m_SqlConnectionsEditPanel);
        }

        private void CommitChanges()
        {
            try
            {
                UnbindData();
                m_OperationManager.AcceptChangesToCurrentConstruct();
                // Unlike the edit page, this does not wait for the server's response signal.
                m_OperationManager.SendCurrentConstructsChanges();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }
        #endregion

        #region Event Handlers
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            // Opens the editor on an unsaved construct; it reaches the agent only when the
            // editor's Apply succeeds.
            ShowEditPanel(new ConstantViewModel(new ConstantConstruct(){ConstantUsage = ConstantUsageType.UseToEstablishConnectionToDatabase, Hidden = true}, false));
        }

        private void btnModify_Click(object sender, RoutedEventArgs e)
        {
            // Modify acts only when exactly one row is selected.
            if (listSqlConnections.SelectedItems.Count == 1)
            {
                ShowEditPanel(listSqlConnections.SelectedItem as ConstantViewModel);
            }
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            if (listSqlConnections.SelectedItems.Count > 0)
            {
                // Selected items are copied first because removing rows from the bound collection
                // changes SelectedItems, which must not change while it is enumerated.
                List<ConstantViewModel> itemsToRemove = new List<ConstantViewModel>();
                foreach (ConstantViewModel item in listSqlConnections.SelectedItems)
                {
                    itemsToRemove.Add(item);
                }
                foreach (ConstantViewModel item in itemsToRemove)
                {
                    sqlConnectionsCollection.Remove(item);
                }
                // The removal is sent right away, with no confirmation.
                CommitChanges();
            }
        }
		
        private void listSqlConnections_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (listSqlConnections.SelectedItems.Count == 1)
            {
                // The editor opens only when the pointer is over the selected row, so
                // double-clicks on headers or empty space do nothing; rows flagged IsServerValue
                // are not opened either.
                UIElement depObj = (UIElement)e.MouseDevice.DirectlyOver;
                DependencyObject selectedContainer = listSqlConnections.ItemContainerGenerator.ContainerFromIndex(listSqlConnections.SelectedIndex);
                if (selectedContainer != null && depObj.IsDescendantOf(selectedContainer))
                {
                    ConstantViewModel constVM = listSqlConnections.SelectedItem as ConstantViewModel;
                    if (constVM != null && !constVM.IsServerValue)
                    {
                        btnModify_Click(sender, e);
                    }
                }
            }
        }

        private void listSqlConnections_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listSqlConnections.SelectedItems.Count > 0)
            {
                // Example: two selected rows disable Modify, and one selected row with
                // IsServerValue disables both Modify and Remove.
                if (listSqlConnections.SelectedItems.Count == 1 && ((ConstantViewModel)listSqlConnections.SelectedItem).IsServerValue == false)
                    btnModify.IsEnabled = true;
                else
                    btnModify.IsEnabled = false;
                
                btnRemove.IsEnabled = true;
                foreach (ConstantViewModel vm in listSqlConnections.SelectedItems)
                {
                    if (vm.IsServerValue)
                    {
                        btnRemove.IsEnabled = false;
                        break;
                    }
                }
            }
            else
            {
                btnModify.IsEnabled = false;
                btnRemove.IsEnabled = false;
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox sits inside a row template, so its row is found by walking up the
            // visual tree and then selected so the click acts on that entry.
            ListViewItem element = (ListViewItem)Helpers.GetParentDependencyObjectFromVisualTree((DependencyObject)sender, typeof(ListViewItem));

            ConstantViewModel viewModel = (ConstantViewModel)element.Content;
            listSqlConnections.SelectedItem = viewModel;
            
            // The new state goes to both the view model and its construct, because UnbindData
            // saves the construct, and is then sent at once.
            viewModel.IsEnabled = ((CheckBox)sender).IsChecked.Value;
            viewModel.ConstantConstruct.Enabled = viewModel.IsEnabled;
            CommitChanges();
        }

        #endregion
    }
}
