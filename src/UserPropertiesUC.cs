/*
 * Builds the property list for a user and opens the panel for whichever entry the user activates.
 * BindData checks that the current construct still exists and picks an icon for the edit entry. It
 * then adds edit, details, notes and, when licensed, security entries, groups them by their Group
 * property and binds them to listProperties; if the construct is gone, it requests back
 * navigation. A double-click on one entry forwards its detail-property value to
 * ShowDetailProperty. After a view-permission check, ShowDetailProperty either builds a fresh edit
 * panel for the matching user or shows a details, notes or security panel that is cached after
 * first use.
 */
using System;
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
    /// Interaction logic for UserPropertiesUC.xaml
    /// </summary>
    public partial class UserPropertiesUC : PropertyListUCBase
    {
        /// <summary>
        /// The details, notes and security panels are created lazily and cached here.
        /// m_ModifyUserPanel is rebuilt on every edit request instead.
        /// </summary>
        protected UserUCs.DetailsUC m_DetailsPanel;
        protected NotesUC m_NotesPanel;
        protected SecurityUC m_SecurityPanel;
       
        protected ModifyUsersUC m_ModifyUserPanel;

        public UserPropertiesUC()
        {
            this.InitializeComponent();
        }

        public override void BindData()
        {
            // When the construct is gone, nothing new is bound and back navigation is requested.
            if (m_OperationManager.DoesObjectExist(m_OperationManager.CurrentConstructInfo))
            {
                // The edit entry defaults to the user icon. A construct whose type is Folder gets
                // the folder icon instead, unless the ID comparison before that check matches
                // first.
                string editImage = "EditUser";
                
                if (m_OperationManager.CurrentConstructInfo.ID == "{6AD627E8-373B-4104-81B7-9670A9D2F430}")
                {
                    editImage = "EditUser";
                }
                else if (m_OperationManager.CurrentConstructInfo.Type == ConstructType.Folder)
                {
                    editImage = "Folder";
                }

                ObservableCollection<PropertyGUIConstruct> props = new ObservableCollection<PropertyGUIConstruct>();
                string name = m_OperationManager.CurrentConstructInfo.Name;

                // The edit entry has no tooltip argument, unlike the entries added after it.
                props.Add(new PropertyGUIConstruct(
                    string.Format(BelvenexR.CommonEditItemStringFormat, m_OperationManager.CurrentConstructInfo.Name),
                    BelvenexR.PropertiesGroupingOperations,
                    editImage,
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
                
                // The security entry is added only when the SecurityPrivileges feature is enabled.
                if (m_OperationManager.EnableFeature(LicensedFeature.SecurityPrivileges))
                {
                    props.Add(new PropertyGUIConstruct(
                        BelvenexR.PropertiesSecurityTitle,
                        BelvenexR.PropertiesGroupingGeneralProperties, 
                        "Security", 
                        string.Format(BelvenexR.CommonPropertiesTooltipsTextFormatSecurity, name), 
                        BelvenexDetailProperties.Security));
                }                

                // Grouping on "Group" produces the section headers, and binding to the
                // CollectionViewSource hands its view to the ListBox.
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
        /// Double-clicks do nothing unless exactly one entry is selected.
        /// </summary>
        protected override void HandleDoubleClick()
        {
            if (listProperties.SelectedItems.Count == 1)
            {
                PropertyGUIConstruct selectedProperty = (PropertyGUIConstruct)listProperties.SelectedItems[0];
                ShowDetailProperty(selectedProperty.BelvenexDetailProperty);
            }
        }


        public override void ShowDetailProperty(BelvenexDetailProperties DetailProperty)
        {
            // Without view permission, the user gets the restricted-access message and no entry
            // opens, including the edit entry.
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
                    // A new edit panel in Edit mode is built on every request rather than reused.
                    m_ModifyUserPanel = new ModifyUsersUC(ActionType.Edit);
                    m_ModifyUserPanel.OperationManager = m_OperationManager;

                    // Finds the user whose ID matches the selected item and makes it
                    // CurrentConstruct before the panel is shown. The first match ends the search;
                    // if nothing matches, CurrentConstruct keeps its previous value. The foreach
                    // casts each item in Users to UserConstruct.
                    foreach (UserConstruct user in m_OperationManager.Users)
                    {
                        if (user.ID == m_OperationManager.CurrentConstructInfo.ID)
                        {
                            m_OperationManager.CurrentConstruct = user;
                            break;
                        }
                    }

                    m_OperationManager.ShowPropertyPanel(m_ModifyUserPanel);

                break;

                case BelvenexDetailProperties.Details:
                    // The panel is created once with the operation manager and reused on every
                    // later request.
                    if (m_DetailsPanel == null)
                    {
                        m_DetailsPanel = new UserUCs.DetailsUC();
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
