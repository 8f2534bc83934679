/*
 * Builds the property list shown for the selected trigger and opens the matching detail panel when
 * an entry is activated. BindData first checks that the current construct still exists. If it
 * does, BindData fills a collection of entries, groups them by their Group property and binds them
 * to listProperties; if not, it asks to navigate back. A double-click on one entry passes that
 * entry's detail-property value to ShowDetailProperty. ShowDetailProperty checks view permission,
 * then either raises an edit request or shows a panel that is created on first use and kept in a
 * field. All construct data, permissions and panel display go through m_OperationManager.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using BelveNex.Constructs.v11;

using BelveNex.SMC.GUI.TriggerUCs;
using BelveNex.SMC.GUI.RepositoryUCs;

using BelvenexR = BelveNex.Resources.SMC.GUI.R;

namespace BelveNex.SMC.GUI
{
	/// <summary>
	/// Interaction logic for TriggerPropertiesUC.xaml
	/// </summary>
	public partial class TriggerPropertiesUC : PropertyListUCBase
	{
        /// <summary>
        /// Detail panels are created on their first request in ShowDetailProperty and cached here.
        /// Later requests for the same entry reuse the same instance, and whatever state it holds,
        /// for as long as this control lives.
        /// </summary>
        protected TriggerUCs.DetailsUC m_DetailsPanel;
        protected NotesUC m_NotesPanel;
        protected SecurityUC m_SecurityPanel;
        protected ExculsionsUC m_ExclusionsPanel;
        protected VersionsUC m_VersionsPanel;



		public TriggerPropertiesUC()
		{
			this.InitializeComponent();
		}

        /// <summary>
        /// The list is rebuilt from scratch on each call. When the current construct no longer
        /// exists, the existing binding is left as it is and back navigation is requested instead.
        /// </summary>
        public override void BindData()
        {
            if (m_OperationManager.DoesObjectExist(m_OperationManager.CurrentConstructInfo))
            {
                // Picks the icon name for the edit entry from the trigger type. Any type without
                // its own case below falls back to the workflow edit icon.
                string launchImage = string.Empty;

                switch (m_OperationManager.CurrentConstructInfo.TriggerType)
                {
                    case TriggerType.EventLog:
                        launchImage = "EditEventLog";
                        break;
                    case TriggerType.FileSystemMonitor:
                        launchImage = "EditFileSystem";
                        break;
                    case TriggerType.Idle:
                        launchImage = "EditIdle";
                        break;
                    case TriggerType.Keyboard:
                        launchImage = "EditKeyboard";
                        break;
                    case TriggerType.Performance:
						// check for elevation rights 
						if (m_OperationManager.DoesProcessHaveElevatedRights())
						{
							launchImage = "EditPerformance";
						}
						else
						{
                        launchImage = "EditPerformance";
						}
                        break;
                    case TriggerType.Process:
                        launchImage = "EditProcessTrigger";
						break;
                    case TriggerType.Schedule:
                        launchImage = "EditSchedule";
                        break;
                    case TriggerType.Service:                    
                        launchImage = "EditService";
                        break;
                    case TriggerType.SNMP:
                        launchImage = "EditSNMP";
                        break;
                    case TriggerType.Startup:
                        launchImage = "EditStartup";
                        break;
                    case TriggerType.Window:
                        launchImage = "EditWindow";
                        break;
                    case TriggerType.WMI:
                        launchImage = "EditWMI";
                        break;
                    case TriggerType.Database:
                        launchImage = "EditDatabase";
                        break;
                    case TriggerType.SharePoint:
                        launchImage = "EditSharePoint";
                        break;
                    case TriggerType.Email:
                        launchImage = "EditEmail";
                        break;
                    default:
                        launchImage = "EditWorkflow";
                        break;
                }

                // Entries are added in the order they appear within their group. The second
                // argument of each entry is a grouping resource string, and the list is grouped on
                // the entries' Group property further down.
                ObservableCollection<PropertyGUIConstruct> props = new ObservableCollection<PropertyGUIConstruct>();
                string name = m_OperationManager.CurrentConstructInfo.Name;

                // The edit entry uses the constructor without a tooltip argument, unlike every
                // entry added after it.
                props.Add(new PropertyGUIConstruct(
                    string.Format(BelvenexR.CommonEditItemStringFormat, name),
                    BelvenexR.PropertiesGroupingOperations,
                    launchImage,
                    BelvenexDetailProperties.LaunchEdit));
                props.Add(new PropertyGUIConstruct(
                    BelvenexR.PropertiesDetailsTitle,
                    BelvenexR.PropertiesGroupingGeneralProperties,
                    "Details",
                    string.Format(BelvenexR.CommonPropertiesTooltipsTextFormatDetails, name),
                    BelvenexDetailProperties.Details));
                props.Add(new PropertyGUIConstruct(
                    BelvenexR.PropertiesNotesTitle,
                    BelvenexR.PropertiesGroupingGeneralProperties,
                    "Notes",
                    string.Format(BelvenexR.CommonPropertiesTooltipsTextFormatNotes, name),
                    BelvenexDetailProperties.Notes));

                // The versions entry and the security entry are added only when their licensed
                // feature is enabled. The other entries are present whenever the construct exists.
                if (m_OperationManager.EnableFeature(LicensedFeature.VersionHistory))
                {
                    props.Add(new PropertyGUIConstruct(
                        BelvenexR.PropertiesVersionsTitle,
                        BelvenexR.PropertiesGroupingGeneralProperties,
                        "WorkflowPreviousVersions",

                        string.Format(BelvenexR.CommonPropertiesTooltipsTextFormatVersions, name),
                        BelvenexDetailProperties.Versions));
                }

                if (m_OperationManager.EnableFeature(LicensedFeature.SecurityPrivileges))
                {
                    props.Add(new PropertyGUIConstruct(
                        BelvenexR.PropertiesSecurityTitle,
                        BelvenexR.PropertiesGroupingGeneralProperties,
                        "Security",
                        string.Format(BelvenexR.CommonPropertiesTooltipsTextFormatSecurity, name),
                        BelvenexDetailProperties.Security));
                }

                // Exclusions use the condition grouping rather than the general one, so they
                // appear under a heading of their own.
                props.Add(new PropertyGUIConstruct(
                    BelvenexR.PropertiesExclusionsTitle,
                    BelvenexR.PropertiesGroupingConditionProperties,

                    "ConditionExclusions",
                    string.Format(BelvenexR.CommonPropertiesTooltipsTextFormatExclusions, name),
                    BelvenexDetailProperties.TriggerExclusions));

                // Wrapping the collection in a CollectionViewSource with a
                // PropertyGroupDescription on "Group" lets the ListBox show entries under group
                // headers. Using the view source as the Binding source makes WPF hand its default
                // view to ItemsSource.
                CollectionViewSource collection = new CollectionViewSource();
                collection.Source = props;
                collection.GroupDescriptions.Add(new PropertyGroupDescription("Group"));

                Binding b = new Binding();
                b.Source = collection;

                BindingOperations.SetBinding(
                    listProperties,
                    ListBox.ItemsSourceProperty,
                    b);
            }
            else
            {
                RaiseBackNavigationRequested();
            }
        }


		/// <summary>
		/// Acts only when exactly one entry is selected; with none or several selected, a
		/// double-click does nothing.
		/// </summary>
		protected override void HandleDoubleClick()
		{
			if (listProperties.SelectedItems.Count == 1)
			{
				// The cast relies on every list item being a PropertyGUIConstruct, which holds for
				// the items bound in BindData.
				PropertyGUIConstruct selectedProperty = (PropertyGUIConstruct)listProperties.SelectedItems[0];
                ShowDetailProperty(selectedProperty.BelvenexDetailProperty);
			}
		}


        /// <summary>
        /// View permission on the current construct is checked before anything else. A denied user
        /// gets the restricted-access message and no panel or edit request, even for LaunchEdit.
        /// </summary>
        public override void ShowDetailProperty(BelvenexDetailProperties DetailProperty)
        {
            if (!m_OperationManager.ValidateItemOperation(m_OperationManager.CurrentConstructInfo.ID, ItemPermissionType.View))
            {
                MessageBox.Show(
                    BelvenexR.CommonRestrictedAccessMessage,
                    BelvenexR.CommonRestrictedAccessTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);

                return;
            }

            // A value with no case here matches nothing in the switch, so nothing is shown.
            switch (DetailProperty)
            {
                case BelvenexDetailProperties.LaunchEdit:
                    RaiseConstructEditRequested();
                break;

                case BelvenexDetailProperties.Details:
                    // The panel is created once and given the operation manager. Later calls skip
                    // this block and reuse the cached panel, so OperationManager is assigned only
                    // at creation.
                    if (m_DetailsPanel == null)
                    {
                        m_DetailsPanel = new TriggerUCs.DetailsUC();
                        m_DetailsPanel.OperationManager = m_OperationManager;
                    }

                    m_OperationManager.ShowPropertyPanel(m_DetailsPanel);
                break;

                case BelvenexDetailProperties.Notes:
                    if (m_NotesPanel == null)
                    {
                        m_NotesPanel = new NotesUC();
                        m_NotesPanel.OperationManager = m_OperationManager;
                    }

                    m_OperationManager.ShowPropertyPanel(m_NotesPanel);
                break;

                 case BelvenexDetailProperties.Versions:
                    if (m_VersionsPanel == null)
                    {
                        m_VersionsPanel = new VersionsUC();
                        m_VersionsPanel.OperationManager = m_OperationManager;
                    }

                    m_OperationManager.ShowPropertyPanel(m_VersionsPanel);
                break;

                case BelvenexDetailProperties.Security:
                    if (m_SecurityPanel == null)
                    {
                        m_SecurityPanel = new SecurityUC();
                        m_SecurityPanel.OperationManager = m_OperationManager;
                    }

                    m_OperationManager.ShowPropertyPanel(m_SecurityPanel);
                    break;

                case BelvenexDetailProperties.TriggerExclusions:
                    if (m_ExclusionsPanel == null)
                        {
                        m_ExclusionsPanel = new ExculsionsUC();
                        m_ExclusionsPanel.OperationManager = m_OperationManager;
                        // SourceType tells the exclusions panel it works on a trigger. Like
                        // OperationManager, it is set only when the panel is first created.
                        m_ExclusionsPanel.SourceType = ConstructType.Trigger;
                    }
                    
                    m_OperationManager.ShowPropertyPanel(m_ExclusionsPanel);
                break;
            }
        }
	}
}
