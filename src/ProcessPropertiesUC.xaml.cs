/*
 * Fills the process property list with one row per available panel and opens the matching panel
 * when a row is activated. BindData builds PropertyGUIConstruct rows, each tagged with a
 * BelvenexDetailProperties value, groups them by their Group property and binds them to
 * listProperties. If the current object no longer exists, it asks to navigate back instead.
 * Activating a row through the base class's double-click or Enter handling reaches
 * HandleDoubleClick, which passes the row's tag to ShowDetailProperty. ShowDetailProperty checks
 * Inspect permission, creates the target panel on first use, keeps it in a field and hands it to
 * the operation manager to display.
 */
#region Using Directives

using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using BelveNex.Resources.SMC.GUI;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.RepositoryUCs;
using BelveNex.SMC.GUI.ProcessUCs;

#endregion

namespace BelveNex.SMC.GUI
{
	/// <summary>
	/// Interaction logic for ProcessPropertiesUC.xaml
	/// </summary>
	public partial class ProcessPropertiesUC : PropertyListUCBase
	{
		#region SMC Panels

		/// <summary>
		/// Each panel is created in ShowDetailProperty on its first request and reused after that,
		/// so it keeps the operation manager it was given when it was created.
		/// </summary>
		protected ProcessUCs.DetailsUC m_DetailsPanel;
		protected NotesUC m_NotesPanel;
		protected SecurityUC m_SecurityPanel;
		protected ModifyProcessUC m_ModifyProcessPanel;
		protected ExculsionsUC m_ExclusionsPanel;
		protected VersionsUC m_VersionsPanel;

		#endregion

		#region Ctor

		public ProcessPropertiesUC()
		{
			InitializeComponent();
		}

		#endregion

		#region Overrides

		public override void BindData()
		{
			// Rows are built only while the current construct still exists; otherwise the else
			// branch requests back navigation and the list keeps whatever binding it already had.
			if( m_OperationManager.DoesObjectExist( m_OperationManager.CurrentConstructInfo ) )
			{
				ObservableCollection<PropertyGUIConstruct> PropertyReportData = new ObservableCollection<PropertyGUIConstruct>();
				// The cast assumes CurrentConstructInfo is an ObjectConstruct; its Name fills the
				// edit caption and every tooltip below.
				var ConstructName = ((ObjectConstruct)m_OperationManager.CurrentConstructInfo).Name;

				// The edit row uses the shorter constructor with no tooltip and is the only row in
				// the operations group.
				PropertyReportData.Add( 
					new PropertyGUIConstruct( 
						String.Format( R.CommonEditItemStringFormat, ConstructName ), 
						R.PropertiesGroupingOperations, "EditProcess", BelvenexDetailProperties.LaunchEdit ) );

				PropertyReportData.Add(
					new PropertyGUIConstruct( 
						R.PropertiesDetailsTitle, 
						R.PropertiesGroupingGeneralProperties, "Details", 
						String.Format( R.CommonPropertiesTooltipsTextFormatDetails, ConstructName ), 
						BelvenexDetailProperties.Details ) );

				PropertyReportData.Add(
					new PropertyGUIConstruct( 
						R.PropertiesNotesTitle, 
						R.PropertiesGroupingGeneralProperties, "Notes", 
						String.Format( R.CommonPropertiesTooltipsTextFormatNotes, ConstructName ), 
						BelvenexDetailProperties.Notes ) );

				// Versions and Security rows appear only when their licensed feature is enabled,
				// so the list holds four to six rows.
				if( m_OperationManager.EnableFeature( LicensedFeature.VersionSupport ) )
				{
					PropertyReportData.Add(
						new PropertyGUIConstruct( 
							R.PropertiesVersionsTitle,
							R.PropertiesGroupingGeneralProperties, 
							"WorkflowPreviousVersions",
							String.Format( R.CommonPropertiesTooltipsTextFormatVersions, ConstructName ),
							BelvenexDetailProperties.Versions ) );
				}

				if( m_OperationManager.EnableFeature( LicensedFeature.RoleSecurity ) )
				{
					PropertyReportData.Add(
						new PropertyGUIConstruct( 
							R.PropertiesSecurityTitle, 
							R.PropertiesGroupingGeneralProperties, "Security", 
							String.Format( R.CommonPropertiesTooltipsTextFormatSecurity, ConstructName ), 
							BelvenexDetailProperties.Security ) );				
				}

				// Exclusions go into the process-properties group, so they show in a section apart
				// from the general rows.
				PropertyReportData.Add(
					new PropertyGUIConstruct( 
						R.PropertiesProcessExclusionTitle, 
						R.PropertiesGroupingProcessProperties, 
						"ProcessExclusions",
						String.Format( R.CommonPropertiesTooltipsTextFormatExclusions, ConstructName ),
						BelvenexDetailProperties.ProcessExclusions ) );


				// Get the data for the ReportData
				CollectionViewSource OCV = new CollectionViewSource() { Source = PropertyReportData };

				// Separate by categories.
				OCV.GroupDescriptions.Add( 
					new PropertyGroupDescription( "Group" ) );

				// Bind our ListView to the ObservableCollection
				Binding myBinding = new Binding() { Source = OCV };

				// The ListView is bound to the CollectionViewSource rather than to the raw
				// collection, which is what makes the group description take effect.
				BindingOperations.SetBinding( listProperties, ListView.ItemsSourceProperty, myBinding );
			}
			else
			{
				RaiseBackNavigationRequested();
			}
		}

		protected override void HandleDoubleClick()
		{
			// No selection or a multiple selection does nothing; the cast assumes every item is a
			// PropertyGUIConstruct, which holds for the list bound by BindData.
			if( listProperties.SelectedItems.Count == 1 )
			{
				//Get the selected property
				var temp = (PropertyGUIConstruct)listProperties.SelectedItems[0];

				ShowDetailProperty( temp.BelvenexDetailProperty );
			}
		}
        
        public override void ShowDetailProperty( BelvenexDetailProperties DetailProperty )
        {
			// Inspect permission is checked on every call, before any panel is created or shown; a
			// refusal shows the restricted-access message instead.
			if( m_OperationManager.ValidateItemOperation( ((ObjectConstruct)m_OperationManager.CurrentConstructInfo).ID, ItemPermissionType.Inspect ) )
			{
				// Values without a case fall through the switch and show nothing.
				switch( DetailProperty )
				{
					case BelvenexDetailProperties.LaunchEdit:
						if( m_ModifyProcessPanel == null )
							m_ModifyProcessPanel = new ModifyProcessUC() { OperationManager = m_OperationManager };

						//need to make sure the current complete construct is cleared so that we get a fresh copy from SMC
						m_OperationManager.CurrentConstruct = null; 
						
						// The fetch comes after the reset and before ShowPropertyPanel, so a fresh
						// construct is requested before the edit panel is displayed.
						m_OperationManager.FetchConstruct( m_OperationManager.CurrentConstructInfo );
											
						m_OperationManager.ShowPropertyPanel( m_ModifyProcessPanel );
						break;
					case BelvenexDetailProperties.Details:
						if( m_DetailsPanel == null )
							m_DetailsPanel = new ProcessUCs.DetailsUC() { OperationManager = m_OperationManager };

						m_OperationManager.ShowPropertyPanel( m_DetailsPanel  );
						break;
					case BelvenexDetailProperties.Notes:
						if( m_NotesPanel == null )
							m_NotesPanel = new NotesUC() { OperationManager = m_OperationManager };

						m_OperationManager.ShowPropertyPanel( m_NotesPanel );
						break;
					case BelvenexDetailProperties.Versions:
						if( m_VersionsPanel == null )
							m_VersionsPanel = new VersionsUC() { OperationManager = m_OperationManager };
						
						m_OperationManager.ShowPropertyPanel( m_VersionsPanel );
						break;
					case BelvenexDetailProperties.Security:
						if( m_SecurityPanel == null )
							m_SecurityPanel = new SecurityUC() { OperationManager = m_OperationManager };

						m_OperationManager.ShowPropertyPanel( m_SecurityPanel );
						break;

					case BelvenexDetailProperties.ProcessExclusions:
						// The exclusions panel gets ConstructType.WorkflowEngine as its source
						// type only once, when it is created.
						if( m_ExclusionsPanel == null )
						{
							m_ExclusionsPanel = new ExculsionsUC() { 
								OperationManager = m_OperationManager, 
								SourceType = ConstructType.WorkflowEngine };
						}

						m_OperationManager.ShowPropertyPanel( m_ExclusionsPanel );
						break;

				}
			}
			else
			{
				System.Windows.MessageBox.Show( R.CommonRestrictedAccessMessage, R.CommonRestrictedAccessTitle, MessageBoxButton.OK, MessageBoxImage.Hand );
			}
        }        
		#endregion
	}
}
