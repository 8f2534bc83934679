/*
 * Shows an agent's constants in a sortable list and writes edits back to the agent's property
 * construct. BindData fetches the agent properties into the operation manager and fills an
 * observable collection of view models. The list binds to that collection through a view sorted by
 * Name. Adding, modifying, removing and enabling constants change the view models. CommitChanges
 * then calls UnbindData to rebuild the construct's Constants from the list, accepts the changes
 * and sends them. Rows owned by the server are shown but cannot be modified or removed, and they
 * are not written back.
 */
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC.GUI;
using BelveNex.SMC.GUI.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.ObjectModel;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.TaskAgentUCs
{
	/// <summary>
	/// Interaction logic for ConstantsUC.xaml
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public partial class ConstantsUC : PropertyDetailUCBase
	{
		/// <summary>
		/// Parent ID that marks a constant, or the agent's property set, as owned by the server;
		/// BindDataPart2 and UnbindData compare ParentID against it.
		/// </summary>
		private const string ServerConstantParentID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}";

	    /// <summary>
	    /// Working copy of the rows: BindDataPart2 fills it, removals and check box clicks change
	    /// it, and UnbindData reads it back into the construct.
	    /// </summary>
	    private ObservableCollection<ConstantViewModel> constantsCollection = new ObservableCollection<ConstantViewModel>();
		/// <summary>
		/// The list binds to this view, not to the collection directly, so the Name sort added in
		/// the constructor applies to every row.
		/// </summary>
		private CollectionViewSource constantsSource = new CollectionViewSource();

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public ConstantsUC()
		{
			InitializeComponent();

			// Attempt to style the List view
			try
			{
				// Only the OS versions listed together here get the XAML resource grid view with
				// sortable headers. The three versions with empty cases, and any unlisted version,
				// keep the view set in XAML. An exception while loading either resource is
				// swallowed, with the same result.
				OSType osType = InfoManager.GetOSVersion();
				switch (osType)
				{
					case OSType.WindowsXP:
					case OSType.Windows2003Server:
					case OSType.Windows2003R2Server:
					case OSType.WindowsLonghorn:
					case OSType.WindowsVista:
					case OSType.Windows7:
					case OSType.Windows8:
					case OSType.Windows8Pointy:
					case OSType.Windows2012Server:
						GridView gridView = (GridView)FindResource("ConstantsViewXP");
						listConstants.View = gridView;

						Uri viewArchived = new Uri("/BelveNex.SMC.GUI;component/Themes/FilterListView.xaml", UriKind.Relative);
						ResourceDictionary rdViewArchived = Application.LoadComponent(viewArchived) as ResourceDictionary;

						foreach (GridViewColumn column in gridView.Columns)
						{
							column.HeaderTemplate = (DataTemplate)rdViewArchived["SortableGridHeaderTemplate"];
						}
						break;

					case OSType.Windowsxp64:
						break;

					case OSType.WindowsXpMediaCenter:
						break;

					case OSType.Windows81Pointy:
						break;
				}
			}
			catch
			{
			}

			constantsSource.Source = constantsCollection;
			Binding binding = new Binding
			{
				Source = constantsSource
			};

			BindingOperations.SetBinding(listConstants, ListView.ItemsSourceProperty, binding);

			// Sorting is done by the view, so rows come out in Name order whatever order they are
			// added in.
			constantsSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
		}

		#region Overrides
		/// <summary>
		/// Stores the current object's ID as the agent ID before fetching, so BindDataPart1 and
		/// UnbindData fetch that agent's properties.
		/// </summary>
		public override void BindData()
		{
			m_AgentID = m_OperationManager.CurrentConstructInfo.ID;
			BindDataPart1();
		}

		private void BindDataPart1()
		{
			// CurrentConstruct is cleared first so that the cast in BindDataPart2 reads the result
			// of this fetch and not a construct left from before.
			m_OperationManager.CurrentConstruct = null;
			m_OperationManager.FetchConstructProperties(ConstructType.Agent,
														m_ServerID,
														m_WorkflowID,
														m_AgentID,
														m_TaskID, null);

			BindDataPart2();
		}

		private void BindDataPart2()
		{
            // This is a hard cast, so it throws InvalidCastException if the fetch leaves anything
            // other than agent properties.
            AgentPropertiesConstruct currentAgent = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
		    m_InheritancePath = currentAgent.DefaultUserPropertiesInheritancePath;

            constantsCollection.Clear();

			foreach (ConstantConstruct constant in currentAgent.Constants)
			{
                // A constant whose ParentID equals ServerConstantParentID becomes a server value.
                // Such a row cannot be modified or removed, and UnbindData leaves it out.
                ConstantViewModel constantViewModel = new ConstantViewModel(constant, 
                                              (constant.ParentID == ServerConstantParentID));
                constantsCollection.Add(constantViewModel);
			}
		}

		/// <summary>
		/// Fetches the agent properties again and replaces their Constants with the agent's own
		/// rows from the list. It is used by CommitChanges before the construct is accepted and
		/// sent.
		/// </summary>
		public override void UnbindData()
		{
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstructProperties(ConstructType.Agent,
                                                        m_ServerID,
                                                        m_WorkflowID,
                                                        m_AgentID,
                                                        m_TaskID, null);
            AgentPropertiesConstruct currentAgent = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;

            //If the properties are owned by the Server, this will be a new copy on the Agent,
            //so assign it a new ID and assign its Parent to be the Agent.
            if (currentAgent.ParentID == ServerConstantParentID)
            {
                // A fresh GUID string is used as the ID, and the owner becomes the selected
                // object. Constants copied below take this new ID as their parent.
                currentAgent.ID = System.Guid.NewGuid().ToString();
                currentAgent.ParentID = m_OperationManager.CurrentConstructInfo.ID;
            }

            currentAgent.Constants.Clear();

            foreach (ConstantViewModel constantViewModel in constantsCollection)
            {
                // Both checks must pass, so a server row is skipped even if its IsServerValue flag
                // was changed.
                if (!constantViewModel.IsServerValue)
                {
                    if (constantViewModel.ConstantConstruct.ParentID != ServerConstantParentID)
                    {
                        constantViewModel.ConstantConstruct.ParentID = currentAgent.ID;
                        currentAgent.Constants.Add(constantViewModel.ConstantConstruct);
                    }
                }
            }
		}

		#endregion

		#region Event Handlers

		private ConstantsEditUC m_ConstantsEditPanel = null;

		/// <summary>
		/// One edit panel is created on first use and reused afterwards. The null check keeps the
		/// UpdateClicked handler attached only once.
		/// </summary>
		private void ShowEditPanel(ConstantViewModel constantViewModel)
		{
			if (m_ConstantsEditPanel == null)
			{
				m_ConstantsEditPanel = new ConstantsEditUC { OperationManager = m_OperationManager };
				// The edit page saves the agent's constants; this list is read again after it.
				m_ConstantsEditPanel.UpdateClicked += BindData;
			}

			m_ConstantsEditPanel.DataContext = constantViewModel;
			m_OperationManager.ShowPropertyPanel(m_ConstantsEditPanel);
		}

        /// <summary>
        /// UnbindData must run first so that the construct holds the list's current rows when it is
        /// accepted and sent. Any exception goes to the exception manager with a fixed caption.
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

        private void btnNew_Click(object sender, RoutedEventArgs e)
		{
			// A new row starts as a non-server constant with DefaultLogin usage. It exists only in
			// the edit panel until that panel's update causes BindData to read the list again.
			ShowEditPanel(new ConstantViewModel(new ConstantConstruct {ConstantUsage = ConstantUsageType.DefaultLogin}, false));
		}

		private void btnModify_Click(object sender, RoutedEventArgs e)
		{
			// Modify acts only on a single selection; with zero or several rows selected the click
			// does nothing.
			if (listConstants.SelectedItems.Count == 1)
			{
				this.ShowEditPanel(listConstants.SelectedItem as ConstantViewModel);
			}
		}

		private void btnRemove_Click(object sender, RoutedEventArgs e)
		{
			if (listConstants.SelectedItems.Count > 0)
			{
                //we need to create a copy of the collection or else our foreach loop will be invalid once we modify our selection
                List<ConstantViewModel> referenceCollection = new List<ConstantViewModel>();
                foreach (ConstantViewModel constant in listConstants.SelectedItems)
                {
                    referenceCollection.Add(constant);
                }

                foreach (ConstantViewModel constant in referenceCollection)
                {
                    constantsCollection.Remove(constant);
                }

                // Removal is saved at once, because the removed rows are missing from the rebuilt
                // Constants list.
                CommitChanges();
			}
		}

		private void listConstants_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (listConstants.SelectedItems.Count == 1)
			{
				// Opens the editor only when the pointer is over the selected row's container. A
				// double-click on a header or empty space does nothing, and so does one on a
				// server row.
				UIElement element = (UIElement)e.MouseDevice.DirectlyOver;
				ListViewItem selectedContainer = (ListViewItem)listConstants.ItemContainerGenerator.ContainerFromIndex(listConstants.SelectedIndex);
				if (selectedContainer != null && element.IsDescendantOf(selectedContainer))
				{
                    ConstantViewModel constantViewModel = listConstants.SelectedItem as ConstantViewModel;
				    if (constantViewModel != null && !constantViewModel.IsServerValue)
					{
						btnModify_Click(sender, e);
					}
				}
			}
		}
		private void listConstants_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (listConstants.SelectedItems.Count > 0)
			{
				// For example, one local row enables Modify. Two local rows disable Modify but
				// enable Remove. Any server row in the selection disables Remove.
				if (listConstants.SelectedItems.Count == 1 && !((ConstantViewModel)listConstants.SelectedItem).IsServerValue)
				{
					btnModify.IsEnabled = true;
				}
				else
				{
					btnModify.IsEnabled = false;
				}

				btnRemove.IsEnabled = true;

				foreach (ConstantViewModel constant in listConstants.SelectedItems)
				{
					if (constant.IsServerValue)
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
		#endregion

        /// <summary>
        /// Toggling a row's check box selects that row, copies the checked state into both the view
        /// model and the construct, and saves immediately.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The list view item will be the parent of the check box
            ListViewItem listViewItem = (ListViewItem)Helpers.GetParentDependencyObjectFromVisualTree((DependencyObject) sender, typeof (ListViewItem));
            ConstantViewModel constantViewModel = (ConstantViewModel)listViewItem.Content;

            listConstants.SelectedItem = constantViewModel;
            constantViewModel.IsEnabled = ((CheckBox) sender).IsChecked.Value;
            constantViewModel.ConstantConstruct.Enabled = constantViewModel.IsEnabled;

            CommitChanges();
        }
	}
}
