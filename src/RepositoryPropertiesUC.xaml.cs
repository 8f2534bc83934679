/*
 * Shows the property list for a repository object: BindData decides which entries appear and binds
 * them, grouped by Group, to listProperties. Double-clicking a single selected entry goes through
 * HandleDoubleClick to ShowDetailProperty, which checks read permission and then shows the
 * matching panel. Each detail panel is created on first use with the current operation manager,
 * kept in a field and shown again on later requests.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.RepositoryUCs;
using R = BelveNex.Resources.SMC.GUI.R;

namespace BelveNex.SMC.GUI
{
    /// <summary>
    /// Interaction logic for RepositoryPropertiesUC.xaml
    /// </summary>
    public partial class RepositoryPropertiesUC : PropertyListUCBase
    {
        #region Class Variables

        /// <summary>
        /// Cached panels, null until their entry is first opened; each keeps the operation manager
        /// it received when created.
        /// </summary>
        protected DetailsUC m_DetailsPanel;
        protected NotesUC m_NotesPanel;
        protected SecurityUC m_SecurityPanel;

        #endregion

        #region Construction

        public RepositoryPropertiesUC() :
            base()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods

        public override void BindData()
        {
            #region //Overrides 

            // When the current object no longer exists, the list is not rebuilt and back
            // navigation is requested instead.
            if (m_OperationManager.DoesObjectExist(m_OperationManager.CurrentConstructInfo))
            {
                ObservableCollection<PropertyGUIConstruct> viewCollection = new ObservableCollection<PropertyGUIConstruct>();
                string name = ((ObjectConstruct)m_OperationManager.CurrentConstructInfo).Name;

                // Details and Notes appear only for folders; any other type gets at most the
                // Security entry, so with the security feature off its list is empty.
                if (((ObjectConstruct)m_OperationManager.CurrentConstructInfo).Type == ConstructType.Folder)
                {
                    viewCollection.Add(new PropertyGUIConstruct(R.PropertiesDetailsTitle, R.PropertiesGroupingGeneralProperties, "Details", string.Format(R.CommonPropertiesTooltipsTextFormatDetails, name), BelvenexDetailProperties.Details));
                    viewCollection.Add(new PropertyGUIConstruct(R.PropertiesNotesTitle, R.PropertiesGroupingGeneralProperties, "Notes", string.Format(R.CommonPropertiesTooltipsTextFormatNotes, name), BelvenexDetailProperties.Notes));
                }

                if (m_OperationManager.EnableFeature(LicensedFeature.SecurityProperties))
                {
                    viewCollection.Add(new PropertyGUIConstruct(R.PropertiesSecurityTitle, R.PropertiesGroupingGeneralProperties, "Security", string.Format(R.CommonPropertiesTooltipsTextFormatSecurity, name), BelvenexDetailProperties.Security));
                }

                // The CollectionViewSource with a PropertyGroupDescription on Group arranges
                // entries by their Group string; here every entry shares the general-properties
                // group.
                CollectionViewSource viewSource = new CollectionViewSource();
                viewSource.Source = viewCollection;
                viewSource.GroupDescriptions.Add(new PropertyGroupDescription("Group"));

                // Binding ItemsSource to the view source makes the list show the grouped view
                // rather than the raw collection; each BindData call replaces the earlier binding.
                Binding groupBinding = new Binding();
                groupBinding.Source = viewSource;
                BindingOperations.SetBinding(this.listProperties, ItemsControl.ItemsSourceProperty, groupBinding);
            }

            else
            {
                this.RaiseBackNavigationRequested();
            }
            #endregion
        }

        protected override void HandleDoubleClick()
        {
            // Ignores the double-click unless exactly one entry is selected.
            if (this.listProperties.SelectedItems.Count == 1)
            {
                PropertyGUIConstruct propertyConstruct = (PropertyGUIConstruct)this.listProperties.SelectedItems[0];
                ShowDetailProperty(propertyConstruct.BelvenexDetailProperty);
            }
        }

        public override void ShowDetailProperty(BelvenexDetailProperties DetailProperty)
        {
            // Read permission is checked against the current object's ID; on failure no panel is
            // created and the restricted-access message box is shown instead.
            if (m_OperationManager.ValidateItemOperation(((ObjectConstruct)m_OperationManager.CurrentConstructInfo).ID, ItemPermissionType.Read))
            {
                // Values other than Details, Notes and Security match no case and do nothing.
                switch (DetailProperty)
                {
                    //General, Details
                    case BelvenexDetailProperties.Details:
                        // Created once; later requests show the same instance.
                        if (m_DetailsPanel == null)
                        {
                            m_DetailsPanel = new DetailsUC()
                            {
                                OperationManager = m_OperationManager
                            };
                        }
                        m_OperationManager.ShowPropertyPanel(m_DetailsPanel);
                        break;
                    //General, Notes
                    case BelvenexDetailProperties.Notes:
                        if (m_NotesPanel == null)
                        {
                            m_NotesPanel = new NotesUC()
                            {
                                OperationManager = m_OperationManager
                            };
                        }
                        m_OperationManager.ShowPropertyPanel(m_NotesPanel);
                        break;                    
                    //General, Security
                    case BelvenexDetailProperties.Security:
                        if (m_SecurityPanel == null)
                        {
                            m_SecurityPanel = new SecurityUC()
                            {
                                OperationManager = m_OperationManager
                            };
                        }
                        m_OperationManager.ShowPropertyPanel(m_SecurityPanel);
                        break;
                }
            }
            else
            {
                MessageBox.Show(R.CommonRestrictedAccessMessage, R.CommonRestrictedAccessTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #endregion
    }
}
