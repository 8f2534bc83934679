/*
 * Builds the grouped list of property pages for a process agent and opens the panel behind
 * whichever entry is chosen. BindData first checks that the current object still exists and
 * navigates back if it does not. It then lists Details, Notes, Security (only when licensed) and
 * Exclusions, grouped by their Group value, and binds them to listProperties. A double click on
 * one selected entry, or a direct call, goes to ShowDetailProperty. That method checks read
 * permission and then shows a panel that is created on first use and reused afterwards.
 */
namespace BelveNex.SMC.GUI
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using BelveNex.SMC.GUI.RepositoryUCs;
    using BelveNex.Resources.SMC.GUI;
    using BelveNex.Constructs.v11;

    
    public partial class ProcessAgentPropertiesUC
    : PropertyListUCBase
    {
        /// <summary>
        /// Each panel stays null until its entry is first opened. After that the same instance is
        /// shown again, so state kept inside a panel carries over between openings.
        /// </summary>
        protected DetailsUC m_DetailsPanel;
        protected NotesUC m_NotesPanel;
        protected SecurityUC m_SecurityPanel;
        protected ExculsionsUC m_ExclusionsPanel;

        public ProcessAgentPropertiesUC()
        {
            InitializeComponent();
        }

        public override void BindData()
        {
            // If the current object no longer exists, the control asks to navigate back instead of
            // building a list for a missing object.
            if (m_OperationManager.DoesObjectExist(m_OperationManager.CurrentConstructInfo))
            {
                // Create our collection
                ObservableCollection<PropertyGUIConstruct> PGUIConstructs = new ObservableCollection<PropertyGUIConstruct>();

                // The cast assumes the current construct is an ObjectConstruct. Its Name fills the
                // tooltip format strings below.
                string sAgentName = ((ObjectConstruct)m_OperationManager.CurrentConstructInfo).Name;

                // Add the PGUIC objects to the collection
                PGUIConstructs.Add(new PropertyGUIConstruct(R.PropertiesDetailsTitle, R.PropertiesGroupingGeneralProperties, "Details", string.Format(R.CommonPropertiesTooltipsTextFormatDetails, sAgentName), BelvenexDetailProperties.Details));
                PGUIConstructs.Add(new PropertyGUIConstruct(R.PropertiesNotesTitle, R.PropertiesGroupingGeneralProperties, "Notes", string.Format(R.CommonPropertiesTooltipsTextFormatNotes, sAgentName), BelvenexDetailProperties.Notes));
                // The Security entry appears only when the secure-operation feature is enabled.
                // Without it the list has three entries.
                if (m_OperationManager.EnableFeature(LicensedFeature.ProcessAgentSecureOperation))
                {
                    PGUIConstructs.Add(new PropertyGUIConstruct(R.PropertiesSecurityTitle, R.PropertiesGroupingGeneralProperties, "Security", string.Format(R.CommonPropertiesTooltipsTextFormatSecurity, sAgentName), BelvenexDetailProperties.Security));
                }               
                // Unlike the other entries, this one uses the agent-properties group and is built
                // without a tooltip string.
                PGUIConstructs.Add(new PropertyGUIConstruct(R.PropertiesAgentExclusionTitle, R.PropertiesGroupingAgentProperties, "ProcessExclusions", BelvenexDetailProperties.ProcessAgentExclusions));

                CollectionViewSource cvs = new CollectionViewSource { Source = PGUIConstructs };
                // Grouping on the "Group" property puts Details, Notes and Security under the
                // general heading and Exclusions under the agent heading.
                cvs.GroupDescriptions.Add(new PropertyGroupDescription("Group"));

                // Bind to the list
                Binding listBinding = new Binding { Source = cvs };
                listProperties.SetBinding(ListView.ItemsSourceProperty, listBinding);
            }
            else
            {
                RaiseBackNavigationRequested();
            }
        }

        protected override void HandleDoubleClick()
        {
            // Nothing happens when zero or several items are selected, so a panel opens only for a
            // single clear choice.
            if (listProperties.SelectedItems.Count == 1)
            {
                PropertyGUIConstruct item = (PropertyGUIConstruct)listProperties.SelectedItems[0];
                ShowDetailProperty(item.BelvenexDetailProperty);
            }
        }

        public override void ShowDetailProperty(BelvenexDetailProperties detailProperty)
        {
            // Read permission on the current object's ID is checked before any panel is created or
            // shown. When it is refused, an error box appears and no panel state changes.
            if (m_OperationManager.ValidateItemOperation(((ObjectConstruct)m_OperationManager.CurrentConstructInfo).ID, ItemPermissionType.Read))
            {
				// Only the four listed values are handled. Any other value passes through without
				// showing anything.
				switch(detailProperty)
				{
					case BelvenexDetailProperties.Details:
						if (m_DetailsPanel == null)
						{
							m_DetailsPanel = new DetailsUC() { OperationManager = m_OperationManager };
						}
                        m_OperationManager.ShowPropertyPanel(m_DetailsPanel);
						break;
					case BelvenexDetailProperties.Notes:
						if (m_NotesPanel == null)
						{
							m_NotesPanel = new NotesUC() { OperationManager = m_OperationManager };
						}
                        m_OperationManager.ShowPropertyPanel(m_NotesPanel);
						break;
					case BelvenexDetailProperties.Security:
						if (m_SecurityPanel == null)
						{
							m_SecurityPanel = new SecurityUC() { OperationManager = m_OperationManager };
						}
                        m_OperationManager.ShowPropertyPanel(m_SecurityPanel);
						break;
					case BelvenexDetailProperties.ProcessAgentExclusions:
						if(m_ExclusionsPanel == null)
						{
                            // The exclusions panel is told that its source is a process agent. The
                            // source type is fixed when the panel is first created.
                            m_ExclusionsPanel = new ExculsionsUC() { OperationManager = m_OperationManager, SourceType= ConstructType.ProcessAgent };
						}
                        m_OperationManager.ShowPropertyPanel(m_ExclusionsPanel);
						break;
				}
            }
            else
            {
                MessageBox.Show(R.CommonRestrictedAccessMessage, R.CommonRestrictedAccessTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
