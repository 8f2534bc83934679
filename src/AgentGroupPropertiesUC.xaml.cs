/*
 * Lists the property pages for the current agent group and opens the chosen page. BindData builds
 * a grouped, bound list of entries from the operation manager's current object, or asks to
 * navigate back when that object no longer exists. A double-click on one entry passes its detail
 * property to ShowDetailProperty. That method checks the group-change permission, then hands a
 * panel to the operation manager to display; each panel is created on first use and kept. Every
 * step relies on the inherited operation manager being available.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Collections.ObjectModel;

using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;

using BelveNex.SMC.GUI.Utilities;
using BelveNex.SMC.GUI.RepositoryUCs;
using BelveNex.SMC.GUI.AgentGroupUCs;

namespace BelveNex.SMC.GUI
{
    public partial class AgentGroupPropertiesUC : PropertyListUCBase
    {
        #region Fields

        /// <summary>
        /// Detail panels are created on first request in ShowDetailProperty and then reused, so
        /// each keeps its state between visits; each one gets this control's operation manager when
        /// it is created.
        /// </summary>
        protected AgentGroupUCs.DetailsUC m_DetailsPanel;
        protected NotesUC m_NotesPanel;
        protected SecurityUC m_SecurityPanel;
        protected ModifyAgentGroupsUC m_ModifyAgentGroupsPanel;

        #endregion

        #region Constructors
        public AgentGroupPropertiesUC() : 
            base()
        {
            InitializeComponent();
        }

        #endregion
                             
        public override void BindData()
        {
            // When the current object no longer exists, nothing is listed and the control asks to
            // navigate back instead.
            if (m_OperationManager.DoesObjectExist(m_OperationManager.CurrentConstructInfo))
            {
                ObservableCollection<PropertyGUIConstruct> _PropertyGUIConstructs = new ObservableCollection<PropertyGUIConstruct>();
                string name = m_OperationManager.CurrentConstructInfo.Name;
                // Each entry carries a display title, a group name, a key string, a tooltip and
                // the detail property that a double-click opens; the edit entry goes in the
                // operations group and the rest go under general properties.
                _PropertyGUIConstructs.Add(new PropertyGUIConstruct(string.Format(BelveNex.Resources.SMC.GUI.R.CommonEditItemStringFormat, name), BelveNex.Resources.SMC.GUI.R.PropertiesGroupingOperations, "EditAgentGroup", string.Format(BelveNex.Resources.SMC.GUI.R.AgentGroupPropertiesTooltipsTextFormatEdit, name), BelvenexDetailProperties.LaunchEdit));

                _PropertyGUIConstructs.Add(new PropertyGUIConstruct(BelveNex.Resources.SMC.GUI.R.PropertiesDetailsTitle, BelveNex.Resources.SMC.GUI.R.PropertiesGroupingGeneralProperties, "Details", string.Format(BelveNex.Resources.SMC.GUI.R.CommonPropertiesTooltipsTextFormatDetails, name), BelvenexDetailProperties.Details));
                _PropertyGUIConstructs.Add(new PropertyGUIConstruct(BelveNex.Resources.SMC.GUI.R.PropertiesNotesTitle, BelveNex.Resources.SMC.GUI.R.PropertiesGroupingGeneralProperties, "Notes", string.Format(BelveNex.Resources.SMC.GUI.R.CommonPropertiesTooltipsTextFormatNotes, name), BelvenexDetailProperties.Notes));   
             
                // Security appears only when that licensed feature is enabled; otherwise the list
                // has three entries.
                if (m_OperationManager.EnableFeature(LicensedFeature.Security))
                    _PropertyGUIConstructs.Add(new PropertyGUIConstruct(BelveNex.Resources.SMC.GUI.R.PropertiesSecurityTitle, BelveNex.Resources.SMC.GUI.R.PropertiesGroupingGeneralProperties, "Security", string.Format(BelveNex.Resources.SMC.GUI.R.CommonPropertiesTooltipsTextFormatSecurity, name), BelvenexDetailProperties.Security));

                // The view source groups items by their Group property, so the list shows
                // operations and general properties under separate headings.
                CollectionViewSource _ViewSource = new CollectionViewSource() { Source = _PropertyGUIConstructs };
                _ViewSource.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
                
                Binding _Binding = new Binding() { Source = _ViewSource };
                listProperties.SetBinding(ItemsControl.ItemsSourceProperty, _Binding);              
            }
            else
            {
                RaiseBackNavigationRequested();
            }
        }

        protected override void HandleDoubleClick()
        {
            // Ignored unless exactly one item is selected, so a double-click with several items or
            // none selected does nothing.
            if(listProperties.SelectedItems.Count == 1)
            {
                PropertyGUIConstruct _GUIConstruct = (PropertyGUIConstruct)listProperties.SelectedItems[0];
                ShowDetailProperty(_GUIConstruct.BelvenexDetailProperty);
            }
        }

        public override void ShowDetailProperty(BelvenexDetailProperties detailProperty)
        {
            // Every panel, including details and notes, requires GroupChange permission on the
            // current object; without it a restricted-access message box is shown and no panel
            // opens.
            if (m_OperationManager.ValidateItemOperation(m_OperationManager.CurrentConstructInfo.ID, ItemPermissionType.GroupChange))
            {
                // Values other than the four listed fall through without showing anything.
                switch (detailProperty)
                {
                    case BelvenexDetailProperties.LaunchEdit:
                        if (m_ModifyAgentGroupsPanel == null)
                            m_ModifyAgentGroupsPanel = new ModifyAgentGroupsUC() { OperationManager = m_OperationManager };
                        m_OperationManager.ShowPropertyPanel(m_ModifyAgentGroupsPanel);
                        break;
                    case BelvenexDetailProperties.Details:
                        if (m_DetailsPanel == null)
                            m_DetailsPanel = new AgentGroupUCs.DetailsUC() { OperationManager = m_OperationManager };
                        m_OperationManager.ShowPropertyPanel(m_DetailsPanel);
                        break;
                    case BelvenexDetailProperties.Notes:
                        if (m_NotesPanel == null)
                            m_NotesPanel = new NotesUC() { OperationManager = m_OperationManager };
                        m_OperationManager.ShowPropertyPanel(m_NotesPanel);
                        break;
                    case BelvenexDetailProperties.Security:
                        if(m_SecurityPanel == null)
                            m_SecurityPanel = new SecurityUC() { OperationManager = m_OperationManager };
                        m_OperationManager.ShowPropertyPanel(m_SecurityPanel);
                        break;
                }
            }
            else
                System.Windows.MessageBox.Show(BelveNex.Resources.SMC.GUI.R.CommonRestrictedAccessMessage, BelveNex.Resources.SMC.GUI.R.CommonRestrictedAccessTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }

}
