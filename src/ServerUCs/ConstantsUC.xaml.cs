/*
 * Shows a server's constants in a list sorted by name and lets the user add, modify, remove or
 * enable each one. BindData fetches a fresh ServerPropertiesConstruct and wraps each of its
 * constants in a ConstantViewModel held in constantsCollection, which the ListView sees through a
 * sorting CollectionViewSource. New and Modify open one shared ConstantsEditUC on a view model,
 * and its Update or Cancel runs BindData again. Remove and the row check box change
 * constantsCollection, then CommitChanges copies it into the construct BindData last fetched,
 * through UnbindData, and sends it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.ServerUCs
{
    public partial class ConstantsUC : PropertyDetailUCBase
    {
        /// <summary>
        /// Backing list of the rows; the ListView never binds to it directly but to
        /// constantsSource, so the sort applies to every change.
        /// </summary>
        private readonly System.Collections.ObjectModel.ObservableCollection<ConstantViewModel> constantsCollection =
            new System.Collections.ObjectModel.ObservableCollection<ConstantViewModel>();

        /// <summary>
        /// View over constantsCollection; the Name sort description added in the constructor keeps
        /// rows in ascending order as items are added.
        /// </summary>
        private readonly CollectionViewSource constantsSource = new CollectionViewSource();
        /// <summary>
        /// Created on first use by ShowEditPanel and reused afterwards, so its two event handlers
        /// are attached only once.
        /// </summary>
        private ConstantsEditUC m_ConstantsEditPanel;

        private void ShowEditPanel(ConstantViewModel constantViewModel)
        {
            if (m_ConstantsEditPanel == null)
            {
                m_ConstantsEditPanel = new ConstantsEditUC { OperationManager = m_OperationManager };
                // The edit page saves the server's constants, or its Cancel leaves its edits in
                // this list's view models; the list is read again after either.
                m_ConstantsEditPanel.UpdateClicked += BindData;
                m_ConstantsEditPanel.CancelClicked += BindData;
            }

            // The panel edits whatever view model it is handed; for New this view model is not in
            // constantsCollection.
            m_ConstantsEditPanel.DataContext = constantViewModel;
            m_OperationManager.ShowPropertyPanel(m_ConstantsEditPanel);
        }

        public ConstantsUC()
        {
            InitializeComponent();
            m_HelpTopic = HelpTopics.Constants;

            try
            {
                // On the listed Windows versions the XP-style grid view replaces the default view
                // and each column header gets the sortable header template from the FilterListView
                // theme; the other cases keep the view from the XAML, and any exception thrown
                // here is discarded by the empty catch.
                OSType osType = InfoManager.GetOSVersion();
                switch (osType)
                {
                    case OSType.WinXP:
                    case OSType.Win2003:
                    case OSType.Vista:
                    case OSType.Win2008:
                    case OSType.Win7:
                    case OSType.Win2008R2:
                    case OSType.Win2012:
                    case OSType.Win2012R2:
                    case OSType.Win2016:
                        GridView gridView2 = (GridView)this.FindResource("ConstantsViewXP");
                        listConstants.View = gridView2;

                        ResourceDictionary resources = Application.LoadComponent(new Uri("/BelveNex.SMC.GUI;component/Themes/FilterListView.xaml", UriKind.Relative)) as ResourceDictionary;
                        foreach (GridViewColumn column in gridView2.Columns)
                        {
                            column.HeaderTemplate = (DataTemplate)resources["SortableGridHeaderTemplate"];
                        }
                        break;
                    case OSType.Win2016Core:
                        break;
                    case OSType.Vista64:
                        break;
                    case OSType.Unknown:
                        break;
                }
            }
            catch
            { }


            //setup the source
            constantsSource.Source = constantsCollection;

            // Binding ItemsSource to the CollectionViewSource yields its view, so the sort added
            // below applies to the list.
            Binding b = new Binding
            {
                Source = constantsSource
            };
            BindingOperations.SetBinding(listConstants, ItemsControl.ItemsSourceProperty, b);

            constantsSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }

        public override void BindData()
        {
            //This will force retrieval as opposed to return cache
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstruct(ConstructType.ServerPropertiesConstruct,
                ((ObjectConstruct)m_OperationManager.CurrentConstructInfo).ID);
            // The fetch leaves its result in CurrentConstruct, which is cast here and later reused
            // by UnbindData.
            ServerPropertiesConstruct spc = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;

            // The rows are rebuilt from scratch, so the old view models and any unsaved changes in
            // them are dropped.
            constantsCollection.Clear();
            foreach (ConstantConstruct c in spc.Constants)
            {
                ConstantViewModel cvm = new ConstantViewModel(c, true);
                constantsCollection.Add(cvm);
            }
        }

        public override void UnbindData()
        {
            ServerPropertiesConstruct spc = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;

            // Replaces the construct's constants with the current rows in list order, each stamped
            // with the fixed parent ID and AutomationObject usage before it is added.
            spc.Constants.Clear();
            foreach (ConstantViewModel c in constantsCollection)
            {
                c.ConstantConstruct.ParentID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}";
                c.ConstantConstruct.ConstantUsage = ConstantUsageType.AutomationObject;
                spc.Constants.Add(c.ConstantConstruct);
            }
        }

        private void CommitChanges()
        {
            try
            {
                // UnbindData must run first so the accepted and sent construct holds the current
                // rows; a failure in any of the three steps goes to ExceptionManager instead of
                // reaching the click handler.
                UnbindData();
                m_OperationManager.AcceptChangesToCurrentConstruct();
                m_OperationManager.SendCurrentConstructsChanges();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            ShowEditPanel(new ConstantViewModel(new ConstantConstruct
            {
                ConstantUsage = ConstantUsageType.AutomationObject
            }, true));
        }

        private void btnModify_Click(object sender, RoutedEventArgs e)
        {
            // Modify acts only on a single selection, although the button is also enabled when
            // several rows are selected.
            if (listConstants.SelectedItems.Count == 1)
            {
                ShowEditPanel(listConstants.SelectedItem as ConstantViewModel);
            }
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            if (listConstants.SelectedItems.Count > 0)
            {
                // Selected items are copied first because removing them from the collection
                // changes SelectedItems while it is being enumerated.
                List<ConstantViewModel> toRemove = new List<ConstantViewModel>();
                foreach (ConstantViewModel c in listConstants.SelectedItems)
                {
                    toRemove.Add(c);
                }
                foreach (ConstantViewModel c in toRemove)
                {
                    constantsCollection.Remove(c);
                }
                // Removal is sent to the server at once, without the edit panel.
                CommitChanges();
            }
        }

        private void listConstants_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //Only Handle one Selected
            if (listConstants.SelectedItems.Count == 1)
            {
                //Get click Hit Test Location
                IInputElement element = e.MouseDevice.DirectlyOver;

                //Only get the ListViewItem itself
                ListViewItem selectedItem = (ListViewItem)listConstants.ItemContainerGenerator.ContainerFromIndex(listConstants.SelectedIndex);

                //Hit Test if in the Container, else no selection
                if (selectedItem != null && ((UIElement)element).IsDescendantOf(selectedItem))
                {
                    // Reuses the Modify path, so double-clicking a row behaves like the Modify
                    // button.
                    btnModify_Click(sender, e);
                }
            }
        }

        private void listConstants_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listConstants.SelectedItems.Count > 0)
            {
                btnModify.IsEnabled = true;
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
            // The check box sits inside a row template, so its row is found by walking up the
            // visual tree and the row content gives the view model.
            ListViewItem lvi = (ListViewItem)Helpers.GetParentDependencyObjectFromVisualTree((DependencyObject)sender, typeof(ListViewItem));
            ConstantViewModel c = (ConstantViewModel)lvi.Content;
            // Selecting the row makes the clicked constant the current selection before saving.
            listConstants.SelectedItem = c;
            c.IsEnabled = ((CheckBox)sender).IsChecked.Value;
            // Both the view model and its construct are set, since UnbindData sends the construct
            // rather than the view model.
            c.ConstantConstruct.Enabled = c.IsEnabled;
            CommitChanges();
        }
    }
}
