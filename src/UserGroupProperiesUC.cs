/*
 * Builds the property list for a user group and opens the panel for whichever entry the user
 * activates. BindData confirms that the current construct still exists, then adds an edit entry,
 * details and notes, plus security when that licensed feature is on. It groups these entries by
 * their Group property and binds them to listProperties, or requests back navigation if the
 * construct is gone. A double-click on a single entry routes its detail-property value to
 * ShowDetailProperty, which checks view permission before showing anything. The details, notes and
 * security panels are cached after first use, while the edit panel is rebuilt on each request
 * after the group is synchronised.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.RepositoryUCs;
using BelvenexR = BelveNex.Resources.SMC.GUI.R;

namespace BelveNex.SMC.GUI
{
    /// <summary>
    /// Interaction logic for UserGroupProperiesUC.xaml
    /// </summary>
    public partial class UserGroupProperiesUC : PropertyListUCBase
    {
        /// <summary>
        /// These panels are created on first request and reused afterwards. m_ModifyUserGroupsPanel
        /// is the exception: it is replaced with a new instance on every edit request.
        /// </summary>
        protected DetailsUC m_DetailsPanel;
        protected NotesUC m_NotesPanel;
        protected SecurityUC m_SecurityPanel;
        protected ModifyUserGroupsUC m_ModifyUserGroupsPanel;

        public UserGroupProperiesUC()
        {
            this.InitializeComponent();
        }

        public override void BindData()
        {
            // If the construct no longer exists, no new entries are bound and the control asks to
            // navigate back.
            if (m_OperationManager.DoesObjectExist(m_OperationManager.CurrentConstructInfo))
            {
                ObservableCollection<PropertyGUIConstruct> props = new ObservableCollection<PropertyGUIConstruct>();
                string name = m_OperationManager.CurrentConstructInfo.Name;

                props.Add(new PropertyGUIConstruct(
                    string.Format(BelvenexR.CommonEditItemStringFormat, name),
                    BelvenexR.PropertiesGroupingOperations,
                    "EditUserGroup",
                    string.Format(BelvenexR.UserGroupPropertiesTooltipsTextFormatEdit, name),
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
                // The security entry is listed only when the SecurityPrivileges feature is
                // enabled.
                if (m_OperationManager.EnableFeature(LicensedFeature.SecurityPrivileges))
                {
                    props.Add(new PropertyGUIConstruct(
                        BelvenexR.PropertiesSecurityTitle,
                        BelvenexR.PropertiesGroupingGeneralProperties,
                        "Security",
                        string.Format(BelvenexR.CommonPropertiesTooltipsTextFormatSecurity, name),
                        BelvenexDetailProperties.Security));
                }

                // Grouping on the entries' Group property gives the ListBox its section headers.
                // The CollectionViewSource is the binding source, so its view becomes the
                // ItemsSource.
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

        protected override void HandleDoubleClick()
        {
            // Double-clicks are ignored unless exactly one entry is selected.
            if (listProperties.SelectedItems.Count == 1)
            {
                PropertyGUIConstruct selectedProperty = (PropertyGUIConstruct)listProperties.SelectedItems[0];
                ShowDetailProperty(selectedProperty.BelvenexDetailProperty);
            }
        }


        public override void ShowDetailProperty(BelvenexDetailProperties DetailProperty)
        {
            // A failed view-permission check stops here for every entry, including the edit entry.
            if (!m_OperationManager.ValidateItemOperation(m_OperationManager.CurrentConstructInfo.ID, ItemPermissionType.View))
            {
                MessageBox.Show(
                    BelvenexR.CommonRestrictedAccessMessage,
                    BelvenexR.CommonRestrictedAccessTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand); 

                return;
            }

            switch (DetailProperty)
            {
                case BelvenexDetailProperties.LaunchEdit:
                    // The edit panel opens only when SyncUserGroup returns true. When it returns
                    // false, the user sees a timeout message and no panel opens.
                    if(m_OperationManager.SyncUserGroup())
                    {
                        // A fresh panel is built on each edit from the current user list and the
                        // current construct. The cast throws InvalidCastException if
                        // CurrentConstruct is not a UserGroupConstruct.
                        m_ModifyUserGroupsPanel = new ModifyUserGroupsUC(m_OperationManager.Users, (UserGroupConstruct)m_OperationManager.CurrentConstruct);
                        m_ModifyUserGroupsPanel.OperationManager = m_OperationManager;
                        m_OperationManager.ShowPropertyPanel(m_ModifyUserGroupsPanel);         
                    }
                    else
                    {
                        MessageBox.Show(BelvenexR.CommonTimeoutMessage, BelvenexR.CommonTimeoutTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    break;

                case BelvenexDetailProperties.Details:
                    // The panel is created once with the operation manager and reused on later
                    // requests.
                    if (m_DetailsPanel == null)
                    {
                        m_DetailsPanel = new DetailsUC();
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

                case BelvenexDetailProperties.Security:
                    if (m_SecurityPanel == null)
                    {
                        m_SecurityPanel = new SecurityUC();
                        m_SecurityPanel.OperationManager = m_OperationManager;
                    }

                    m_OperationManager.ShowPropertyPanel(m_SecurityPanel);
                break;
            }
        }
    }
}
