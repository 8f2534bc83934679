/*
 * Shows the property list for a task: BindData fetches the task's properties, builds entries for
 * editing, general properties and task settings, and binds them grouped by Group to
 * listProperties. For each task setting that can be inherited, a Specified flag on the fetched
 * construct chooses between a plain entry and one carrying the inherited text and a second image.
 * Double-clicking a single entry calls ShowDetailProperty, which after a read-permission check
 * either raises the edit request or shows a cached panel for that setting, creating it on first
 * use.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.RepositoryUCs;
using BelveNex.SMC.GUI.TaskUCs;
using R = BelveNex.Resources.SMC.GUI.R;

namespace BelveNex.SMC.GUI
{
    public partial class TaskPropertiesUC : PropertyListUCBase
    {
        #region Class Variables

        /// <summary>
        /// Qualified with TaskUCs so the task version of DetailsUC is the one used.
        /// </summary>
        protected TaskUCs.DetailsUC m_DetailsPanel;
        protected NotesUC m_NotesPanel;
        protected SecurityUC m_SecurityPanel;

        /// <summary>
        /// Panels for the task settings; each stays null until its entry is first opened and is
        /// then reused.
        /// </summary>
        protected ErrorNotificationUC m_TaskErrorNotificationPanel;
        protected LogonUC m_LogonPanel;
        protected PriorityUC m_PriorityPanel;
        protected ExecutionUC m_ExecutionPanel;
        protected IsolationUC m_IsolationPanel;
        protected ExculsionsUC m_ExclusionsPanel;
        protected VersionsUC m_VersionsPanel;

        #endregion

        #region Construction

        public TaskPropertiesUC()
            : base()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Methods

        public override void BindData()
        {
            #region //Overrides 

            // If the current object no longer exists, nothing is fetched and back navigation is
            // requested instead.
            if (m_OperationManager.DoesObjectExist(m_OperationManager.CurrentConstructInfo))
            {
                m_TaskID = ((ObjectConstruct)m_OperationManager.CurrentConstructInfo).ID;
                // Clearing CurrentConstruct before the fetch means the value read back below can
                // only come from this fetch, never from a construct left over from an earlier
                // object.
                m_OperationManager.CurrentConstruct = null;
                // The task ID fills three of the identifier arguments; the result is then read
                // from CurrentConstruct and cast to TaskPropertiesConstruct.
                m_OperationManager.FetchConstructProperties(ConstructType.TaskPropertiesConstruct,
                                                m_ServerID,
                                                m_TaskID,
                                                m_TaskID,
                                                m_TaskID,
                                                null);

                TaskPropertiesConstruct propertyConstruct = (TaskPropertiesConstruct)m_OperationManager.CurrentConstruct;
                ObservableCollection<PropertyGUIConstruct> viewCollection = new ObservableCollection<PropertyGUIConstruct>();
                string name = ((ObjectConstruct)m_OperationManager.CurrentConstructInfo).Name;
                // The edit entry uses the short constructor, so its tooltip is the same formatted
                // edit text; it is the only entry in the operations group.
                viewCollection.Add(new PropertyGUIConstruct(string.Format(R.CommonEditItemStringFormat, name), R.PropertiesGroupingOperations, "EditTask", BelvenexDetailProperties.LaunchEdit));
                viewCollection.Add(new PropertyGUIConstruct(R.PropertiesDetailsTitle, R.PropertiesGroupingGeneralProperties, "Details", string.Format(R.CommonPropertiesTooltipsTextFormatDetails, name), BelvenexDetailProperties.Details));
                viewCollection.Add(new PropertyGUIConstruct(R.PropertiesNotesTitle, R.PropertiesGroupingGeneralProperties, "Notes", string.Format(R.CommonPropertiesTooltipsTextFormatNotes, name), BelvenexDetailProperties.Notes));

                // Versions and Security are added only when their licensed features are enabled;
                // Details and Notes always appear.
                if (m_OperationManager.EnableFeature(LicensedFeature.VersionProperties))
                {
                    viewCollection.Add(new PropertyGUIConstruct(R.PropertiesVersionsTitle, R.PropertiesGroupingGeneralProperties, "WorkflowPreviousVersions", string.Format(R.CommonPropertiesTooltipsTextFormatVersions, name), BelvenexDetailProperties.Versions));                    
                }

                if (m_OperationManager.EnableFeature(LicensedFeature.SecurityProperties))
                {
                    viewCollection.Add(new PropertyGUIConstruct(R.PropertiesSecurityTitle, R.PropertiesGroupingGeneralProperties, "Security", string.Format(R.CommonPropertiesTooltipsTextFormatSecurity, name), BelvenexDetailProperties.Security));                    
                }
                // Each Specified flag decides how the entry looks, not whether it appears: when
                // false, the seven-argument form adds the inherited text as SubString and a second
                // image, while group, image and detail property stay the same, so a double-click
                // opens the same panel either way.
                if (propertyConstruct.LogonPropertiesSpecified)
                    viewCollection.Add(new PropertyGUIConstruct(R.PropertiesLogonTitle, R.PropertiesGroupingTaskProperties, "Logon", string.Format(R.TaskPropertiesTooltipsTextFormatLogon, name), BelvenexDetailProperties.Logon));
                else
                {
                    viewCollection.Add(new PropertyGUIConstruct(R.PropertiesLogonTitle, R.CommonInherited, R.PropertiesGroupingTaskProperties, "Logon", "DoubleChevy", string.Format(R.TaskPropertiesTooltipsTextFormatLogon, name), BelvenexDetailProperties.Logon));
                }
                if (propertyConstruct.PriorityPropertiesSpecified)
                    viewCollection.Add(new PropertyGUIConstruct(R.PropertiesPrioritiesTitle, R.PropertiesGroupingTaskProperties, "Priority", string.Format(R.TaskPropertiesTooltipsTextFormatPriority, name), BelvenexDetailProperties.TaskPriorities));
                else
                {
                    viewCollection.Add(new PropertyGUIConstruct(R.PropertiesPrioritiesTitle, R.CommonInherited, R.PropertiesGroupingTaskProperties, "Priority", "DoubleChevy", string.Format(R.TaskPropertiesTooltipsTextFormatPriority, name), BelvenexDetailProperties.TaskPriorities));
                }
                if (propertyConstruct.ExecutionPropertiesSpecified)
                    viewCollection.Add(new PropertyGUIConstruct(R.PropertiesExecutionTitle, R.PropertiesGroupingTaskProperties, "Execution", string.Format(R.TaskPropertiesTooltipsTextFormatExecution, name), BelvenexDetailProperties.Execution));
                else
                {
                    viewCollection.Add(new PropertyGUIConstruct(R.PropertiesExecutionTitle, R.CommonInherited, R.PropertiesGroupingTaskProperties, "Execution", "DoubleChevy", string.Format(R.TaskPropertiesTooltipsTextFormatExecution, name), BelvenexDetailProperties.Execution));
                }

                if (propertyConstruct.IsolationPropertiesSpecified)
                    viewCollection.Add(new PropertyGUIConstruct(R.PropertiesIsolationTitle, R.PropertiesGroupingTaskProperties, "Isolation", string.Format(R.TaskPropertiesTooltipsTextFormatIsolation, name), BelvenexDetailProperties.Isolation));
                else
                {
                    viewCollection.Add(new PropertyGUIConstruct(R.PropertiesIsolationTitle, R.CommonInherited, R.PropertiesGroupingTaskProperties, "Isolation", "DoubleChevy", string.Format(R.TaskPropertiesTooltipsTextFormatIsolation, name), BelvenexDetailProperties.Isolation));
                }

                // Exclusions has no Specified flag and is always added as a plain entry.
                viewCollection.Add(new PropertyGUIConstruct(R.PropertiesTaskExclusionTitle, R.PropertiesGroupingTaskProperties, "TaskExclusions", string.Format(R.CommonPropertiesTooltipsTextFormatExclusions, name), BelvenexDetailProperties.TaskExclusions));

                // The on-error tooltip resource is used as it is, without the task name.
                if (propertyConstruct.ErrorNotificationPropertiesSpecified)
                    viewCollection.Add(new PropertyGUIConstruct(R.PropertiesOnTaskErrorTitle, R.PropertiesGroupingTaskProperties, "OnError", R.TaskPropertiesTooltipsTextFormatOnTaskError, BelvenexDetailProperties.OnTaskError));
                else
                {
                    viewCollection.Add(new PropertyGUIConstruct(R.PropertiesOnTaskErrorTitle, R.CommonInherited, R.PropertiesGroupingTaskProperties, "OnError", "DoubleChevy", R.TaskPropertiesTooltipsTextFormatOnTaskError, BelvenexDetailProperties.OnTaskError));
                }
                // Example: with both features enabled and only logon specified, the list holds 11
                // entries (1 operations, 4 general, 6 task), and Priority, Execution, Isolation
                // and On Error carry the inherited marker.
                CollectionViewSource viewSource = new CollectionViewSource();
                viewSource.Source = viewCollection;
                viewSource.GroupDescriptions.Add(new PropertyGroupDescription("Group"));

                // Binding to the view source makes the list show the grouped view; a later
                // BindData call replaces it with a new one.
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
            // Only a single selection opens anything; zero or several selected entries are
            // ignored.
            if (this.listProperties.SelectedItems.Count == 1)
            {
                PropertyGUIConstruct propertyConstruct = (PropertyGUIConstruct)this.listProperties.SelectedItems[0];
                ShowDetailProperty(propertyConstruct.BelvenexDetailProperty);
            }
        }

        public override void ShowDetailProperty(BelvenexDetailProperties DetailProperty)
        {
            // Even the edit request goes through the read check; on failure the restricted-access
            // message is shown and nothing opens.
            if (m_OperationManager.ValidateItemOperation(((ObjectConstruct)m_OperationManager.CurrentConstructInfo).ID, ItemPermissionType.Read))
            {
                // Values with no case below fall through the switch and do nothing.
                switch (DetailProperty)
                {
                    // Editing opens no panel; it raises ConstructEditRequested for whatever host
                    // has subscribed.
                    case BelvenexDetailProperties.LaunchEdit:
                        this.RaiseConstructEditRequested();
                        break;
                    //General, Details
                    case BelvenexDetailProperties.Details:
                        // Each case creates its panel on first use with the current operation
                        // manager and reuses it afterwards, so a later change of manager does not
                        // reach a panel that already exists.
                        if (m_DetailsPanel == null)
                        {
                            m_DetailsPanel = new TaskUCs.DetailsUC()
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
                    //General, Versions
                    case BelvenexDetailProperties.Versions:
                        if (m_VersionsPanel == null)
                        {
                            m_VersionsPanel = new VersionsUC()
                            {
                                OperationManager = m_OperationManager
                            };
                        }
                        m_OperationManager.ShowPropertyPanel(m_VersionsPanel);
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
                    //Task, Logon
                    case BelvenexDetailProperties.Logon:
                        if (m_LogonPanel == null)
                        {
                            m_LogonPanel = new LogonUC()
                            {
                                OperationManager = m_OperationManager
                            };
                        }
                        m_OperationManager.ShowPropertyPanel(m_LogonPanel);
                        break;
                    // Priority entries carry TaskPriorities, which is the value this case matches.
                    case BelvenexDetailProperties.TaskPriorities:
                        if (m_PriorityPanel == null)
                        {
                            m_PriorityPanel = new PriorityUC()
                            {
                                OperationManager = m_OperationManager
                            };
                        }
                        m_OperationManager.ShowPropertyPanel(m_PriorityPanel);
                        break;
                    //Task, Execution
                    case BelvenexDetailProperties.Execution:
                        if (m_ExecutionPanel == null)
                        {
                            m_ExecutionPanel = new ExecutionUC()
                            {
                                OperationManager = m_OperationManager
                            };
                        }
                        m_OperationManager.ShowPropertyPanel(m_ExecutionPanel);
                        break;
                    //Task, Isolation
                    case BelvenexDetailProperties.Isolation:
                        if (m_IsolationPanel == null)
                        {
                            m_IsolationPanel = new IsolationUC()
                            {
                                OperationManager = m_OperationManager
                            };
                        }
                        m_OperationManager.ShowPropertyPanel(m_IsolationPanel);
                        break;
                    //Task, On Error
                    case BelvenexDetailProperties.OnTaskError:
                        if (m_TaskErrorNotificationPanel == null)
                        {
                            m_TaskErrorNotificationPanel = new ErrorNotificationUC()
                            {
                                OperationManager = m_OperationManager
                            };
                        }
                        m_OperationManager.ShowPropertyPanel(m_TaskErrorNotificationPanel);
                        break;
                    //Task, Exclusions
                    case BelvenexDetailProperties.TaskExclusions:                        
                        if (m_ExclusionsPanel == null)
                        {
                            m_ExclusionsPanel = new ExculsionsUC()
                            {
                                OperationManager = m_OperationManager
                            };
                            // Set only when the panel is created, so the cached instance keeps
                            // ConstructType.Task for all later uses.
                            m_ExclusionsPanel.SourceType = ConstructType.Task;
                        }
                        m_OperationManager.ShowPropertyPanel(m_ExclusionsPanel);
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
