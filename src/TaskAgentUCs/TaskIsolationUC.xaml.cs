/*
 * Shows and edits an agent's task isolation level (high, medium or low), which is either inherited
 * or overridden. BindData takes the agent ID from the current construct info. BindDataPart1
 * refetches the agent properties, optionally from a prototype, and then BindDataPart2 shows the
 * inheritance state and checks the radio button that matches the level. The inherit and override
 * links refetch through the same path, and UnbindData writes the panel state and the chosen level
 * back to the construct.
 */
using System.Windows;
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.TaskAgentUCs
{
    public partial class TaskIsolationUC : PropertyDetailUCBase
    {
        public TaskIsolationUC()
        {
            InitializeComponent();
            m_HelpTopic = HelpTopics.TaskIsolation;
        }

        public override void BindData()
        {
            m_AgentID = ((ObjectConstruct)m_OperationManager.CurrentConstructInfo).ID;
            BindDataPart1(null);
        }

        private void BindDataPart1(AgentPropertiesConstruct theAgentPrototype)
        {
            // Cleared so that BindDataPart2 casts only the freshly fetched construct.
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstructProperties(ConstructType.AgentProperties, m_ServerID, m_WorkflowID, m_AgentID, m_TaskID, theAgentPrototype);
            BindDataPart2();
        }

        private void BindDataPart2()
        {
            UCScrollViewer.ScrollToHome();
            AgentPropertiesConstruct construct = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
            m_InheritancePath = construct.TaskIsolationPropertiesInheritancePath;

            // Passes false because this runs during binding, so these calls only toggle
            // inheritedPanel; passing true would refetch and re-enter BindDataPart1.
            if (construct.TaskIsolationPropertiesSpecified)
                OverrideProperties(false);
            else
                InheritProperties(false);

            switch (construct.TaskIsolation)
            {
                case TaskIsolationType.Medium:
                    radMediumIsolation.IsChecked = true;
                    break;
                case TaskIsolationType.Low:
                    radLowIsolation.IsChecked = true;
                    break;
                case TaskIsolationType.High:
                // Any value other than Medium or Low, including High, checks the high-isolation
                // button.
                default:
                    radHighIsolation.IsChecked = true;
                    break;
            }
        }

        public override void UnbindData()
        {
            AgentPropertiesConstruct construct = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
            // Whether pnlMain is enabled is stored as whether the agent specifies its own
            // isolation.
            construct.TaskIsolationPropertiesSpecified = pnlMain.IsEnabled;

            // When ParentID holds the literal that ConstantsEditUC assigns, the construct gets a
            // fresh GUID and is reparented to the current construct info's ID.
            if (construct.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
            {
                construct.ID = System.Guid.NewGuid().ToString();
                construct.ParentID = ((ObjectConstruct)m_OperationManager.CurrentConstructInfo).ID;
            }

            // If no button is checked, TaskIsolation keeps its fetched value.
            if (radHighIsolation.IsChecked == true)
                construct.TaskIsolation = TaskIsolationType.High;
            else if (radMediumIsolation.IsChecked == true)
                construct.TaskIsolation = TaskIsolationType.Medium;
            else if (radLowIsolation.IsChecked == true)
                construct.TaskIsolation = TaskIsolationType.Low;
        }

        public override void HideInheritanceLinks()
        {
            pnlMain.IsEnabled = true;
            // Zero-height rows hide the inheritance link rows, and pnlMain is enabled so the level
            // stays editable.
            gridRow0.Height = new GridLength(0);
            gridRow1.Height = new GridLength(0);
        }

        protected override void InheritProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler)
            {
                // The current construct, marked as not specifying its own isolation, is passed as
                // the prototype for the refetch.
                AgentPropertiesConstruct prototype = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
                prototype.TaskIsolationPropertiesSpecified = false;
                BindDataPart1(prototype);
            }
            inheritedPanel.Visibility = Visibility.Visible;
        }

        protected override void OverrideProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler)
            {
                // Refetches with no prototype, as the initial BindData does.
                BindDataPart1(null);
            }
            inheritedPanel.Visibility = Visibility.Collapsed;
        }

        private void overrideLink_Click(object sender, RoutedEventArgs e)
        {
            OverrideProperties(true);
        }

        private void inheritLink_Click(object sender, RoutedEventArgs e)
        {
            InheritProperties(true);
        }
    }
}
