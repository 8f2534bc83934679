/*
 * Lists the exclusion periods applied for one construct type and lets the user add, modify and
 * remove them through a modal ExclusionDetailUC dialog. SourceType must be set before BindData,
 * because it selects the help topic, the title and which exclusions are fetched. Each row is a
 * TagGUIConstruct that holds a description, the localized source type and the ExclusionPeriod in
 * its Tag. The button handlers read that Tag, send the change through the operation manager and
 * then update the observable collection, so the list follows without a reload.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC;
using BelveNex.Utilities.v11;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.SMC.GUI.RepositoryUCs;
using System.Windows.Data;

namespace BelveNex.SMC.GUI.DefaultUCs
{
	/// <summary>
	/// Interaction logic for ExculsionsUC.xaml
	/// </summary>
	public partial class ExculsionsUC : PropertyDetailUCBase
	{
		#region Private Properties

		/// <summary>
		/// The ListView is bound to this instance, so it is only cleared and refilled, never
		/// replaced.
		/// </summary>
		private ObservableCollection<TagGUIConstruct> exclusionCollection = new ObservableCollection<TagGUIConstruct>();
		private ConstructType m_SourceType = ConstructType.None;
		/// <summary>
		/// The property is write-only, and setting it also updates the help topic at once.
		/// </summary>
		public ConstructType SourceType
		{
			set
			{
				m_SourceType = value;
				SetHelpTopic();
			}
		}
		private PresentationWindow thePresentationWindow;

		#endregion

		#region Constructors
		public ExculsionsUC()
		{
			InitializeComponent();

			CollectionViewSource collectionSource = new CollectionViewSource();
			collectionSource.Source = exclusionCollection;

			Binding binding = new Binding();
			binding.Source = collectionSource;
			BindingOperations.SetBinding(listAppliedExclusions, ListView.ItemsSourceProperty, binding);

			try
			{
				// Windows 7, 8, Vista and Server 2008/2012 keep the GridView declared in XAML,
				// while XP and any other value get the exclusionsGridviewXP resource. An exception
				// from the OS check or FindResource is caught and discarded, which leaves the XAML
				// view in place.
				OSType type = InfoManager.GetOSVersion();

                // Apply the appropriate Operating System GridView columns template to each ListView bound to a collection
                switch (type)
                {
                    case OSType.Windows_7:
                    case OSType.Windows_8:
                    case OSType.Windows_Server_2008:
                    case OSType.Windows_Vista:
                    case OSType.Windows_Server_2012:
                        break;
                    case OSType.Windows_XP:
                    default:
                        GridView gridViewXP = (GridView)this.FindResource("exclusionsGridviewXP");
                        listAppliedExclusions.View = gridViewXP;
                        break;
                }
			}
			catch
			{
			}
		}

		/// <summary>
		/// Agent, AgentGroup, Trigger or Condition, TriggerOrganization, and Task or Workflow each
		/// map to a help topic, while Folder, InclusionExclusionSet, LicenseFile and any other type
		/// leave m_HelpTopic unchanged.
		/// </summary>
		private void SetHelpTopic()
		{
			switch (m_SourceType)
			{
				case ConstructType.Agent:
					m_HelpTopic = HelpTopics.t_SMC_Repository_State_Exclusions;
					break;
				case ConstructType.AgentGroup:
					m_HelpTopic = HelpTopics.t_SMC_AgentGroups_State_Exclusions;
					break;
				case ConstructType.Trigger:
				case ConstructType.Condition:
					m_HelpTopic = HelpTopics.t_SMC_Triggers_State_Exclusions;
					break;
				case ConstructType.TriggerOrganization:
					m_HelpTopic = HelpTopics.t_SMC_Organizations_State_Exclusions;
					break;
				case ConstructType.Task:
				case ConstructType.Workflow:
					m_HelpTopic = HelpTopics.t_SMC_Actions_State_Exclusions;
					break;
				case ConstructType.Folder:
					break;
				case ConstructType.InclusionExclusionSet:
					break;
				case ConstructType.LicenseFile:
					break;
				default:
					break;
			}
		}
		#endregion

		#region Public Overrides

		public override void BindData()
		{
			// The title joins the localized source-type name and the exclusions caption with one
			// space.
			txtTitle.Text = string.Format("{0} {1}", LocalizedEnumConverter.GetLocalizedFieldName(m_SourceType), BelveNex.Resources.SMC.GUI.R.PropertyUCsRepositoryUCsExclusionUC);

			// Only m_SourceType varies in this query, and the collection is cleared before
			// refilling so a rebind does not duplicate rows.
			List<ExclusionPeriod> appliedItemExclusions = m_OperationManager.GetItemExclusions(string.Empty, string.Empty, m_SourceType);
			exclusionCollection.Clear();
			foreach(ExclusionPeriod period in appliedItemExclusions)
			{
				TagGUIConstruct construct = new TagGUIConstruct(Utility.GenerateDescriptionExcludeScheduleText(period), LocalizedEnumConverter.GetLocalizedFieldName(period.SourceType), period);
				exclusionCollection.Add(construct);
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// The new exclusion is kept only when the dialog returns true; false, or null when the
		/// dialog is closed without a result, discards it.
		/// </summary>
		private void btnNew_Click(object sender, RoutedEventArgs e)
		{
			ExclusionDetailUC details = new ExclusionDetailUC();
			details.OperationManager = this.m_OperationManager;

			thePresentationWindow = new PresentationWindow(details);
			thePresentationWindow.Title = BelveNex.Resources.SMC.GUI.R.TriggersScheduleWatcherDetailWindowTitle;
			thePresentationWindow.Owner = Helpers.GetParentDependencyObjectFromVisualTree(this, typeof(Window)) as Window;

			bool? closeResult = thePresentationWindow.ShowDialog();
			if (closeResult != null && (bool)closeResult)
			{
				ExclusionPeriod exclusion = details.Exclusion;

				// Every new exclusion gets the same fixed ConstructID literal and the current
				// source type before it is sent as a one-item Create request.
				exclusion.ConstructID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}";
				exclusion.SourceType = m_SourceType;
				List<ExclusionPeriod> exclusions = new List<ExclusionPeriod>();
				exclusions.Add(exclusion);
				m_OperationManager.ModifyItemExclusions(exclusions, ActionType.Create);

				// The row is added locally after the create call, so the list shows the new period
				// without BindData running again.
				exclusionCollection.Add(new TagGUIConstruct(Utility.GenerateDescriptionExcludeScheduleText(exclusion), LocalizedEnumConverter.GetLocalizedFieldName(exclusion.SourceType), exclusion));
			}
		}

		private void btnModify_Click(object sender, RoutedEventArgs e)
		{
			// Modify acts only on a single selection, so with two or more rows selected the click
			// does nothing.
			if (listAppliedExclusions.SelectedItems.Count == 1)
			{
				TagGUIConstruct exclusionListItem = (TagGUIConstruct)listAppliedExclusions.SelectedItem;

				ExclusionDetailUC details = new ExclusionDetailUC();
				details.Exclusion = exclusionListItem.Tag as ExclusionPeriod;
				details.OperationManager = this.m_OperationManager;
				thePresentationWindow = new PresentationWindow(details);
				thePresentationWindow.Title = BelveNex.Resources.SMC.GUI.R.TriggersScheduleWatcherDetailWindowTitle;
				thePresentationWindow.Owner = Helpers.GetParentDependencyObjectFromVisualTree(this, typeof(Window)) as Window;

				bool? closeResult = thePresentationWindow.ShowDialog();
				if (closeResult != null && (bool)closeResult)
				{
					ExclusionPeriod exclusion = details.Exclusion;
					List<ExclusionPeriod> modifyExclusions = new List<ExclusionPeriod>();
					modifyExclusions.Add(exclusion);
					// After the Modify call, the row's Label and Tag are replaced in place instead
					// of the collection being rebuilt, and the source-type column keeps its old
					// text.
					m_OperationManager.ModifyItemExclusions(modifyExclusions, ActionType.Modify);

					// Update the collection
					exclusionListItem.Label = Utility.GenerateDescriptionExcludeScheduleText(exclusion);
					exclusionListItem.Tag = exclusion;
				}
			}
		}

		private void btnRemove_Click(object sender, RoutedEventArgs e)
		{
			if (listAppliedExclusions.SelectedItems.Count > 0)
			{
				List<TagGUIConstruct> removedItems = new List<TagGUIConstruct>();
				List<ExclusionPeriod> exclusions = new List<ExclusionPeriod>();

				// Selected rows are copied into lists first, because removing them from the bound
				// collection also changes SelectedItems, which would break this enumeration.
				foreach (TagGUIConstruct selectedConstruct in listAppliedExclusions.SelectedItems)
				{
					removedItems.Add(selectedConstruct);
					exclusions.Add((ExclusionPeriod)selectedConstruct.Tag);
				}

				// Rows leave the list before the Delete request is sent, and all selected periods
				// go in one call.
				foreach (TagGUIConstruct removedItem in removedItems)
				{
					exclusionCollection.Remove(removedItem);
				}

				if (exclusions.Count > 0)
				{
					m_OperationManager.ModifyItemExclusions(exclusions, ActionType.Delete);
				}
			}
		}

		private void listAppliedExclusions_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Based on the count of associations selected, enable/disable the remove button
			btnModify.IsEnabled = false;
			btnRemove.IsEnabled = false;

			// If you are allowed to remove the items
			if (listAppliedExclusions.SelectedItems.Count > 0)
			{
				// Remove is enabled for any selection and Modify only for exactly one; for
				// example, three selected rows enable Remove alone.
				btnRemove.IsEnabled = true;
				if (listAppliedExclusions.SelectedItems.Count == 1)
				{
					btnModify.IsEnabled = true;
				}
			}
		}

		#region BaseClass Overrides

		protected override void btnBack_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Back navigation is raised before the cancel event, and an exception from either
				// goes to ExceptionManager instead of propagating.
				RaiseBackNavigationRequested();
				RaiseCancelClicked();
			}
			catch (Exception ex)
			{
				ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
			}
		}

		#endregion
		#endregion
	}
}
