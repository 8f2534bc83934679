/*
 * Edits whether a task runs with no isolation or memory isolation, or leaves it undefined, and
 * whether the task sets this itself or inherits it. BindData records the current construct's ID as
 * the task ID. BindDataPart1 then fetches the task properties into
 * m_OperationManager.CurrentConstruct, and BindDataPart2 fills the controls from that object. The
 * inherit and override links refetch through the same path. UnbindData writes the panel state and
 * the combo box index back onto the same CurrentConstruct object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;


namespace BelveNex.SMC.GUI.TaskUCs
{
    public partial class IsolationUC : PropertyDetailUCBase
    {
        #region Public Overrides

        public IsolationUC() : base()
        {
            InitializeComponent();
            this.m_HelpTopic = HelpTopics.TaskIsolation;
        }

        public override void BindData()
        {
            // Must be set before BindDataPart1, which passes m_TaskID to the fetch.
            m_TaskID = this.m_OperationManager.CurrentConstructInfo.ID;
            BindDataPart1(null);
        }

        private void BindDataPart1(TaskPropertiesConstruct theTaskPrototype)
        {
            // Clearing first means the cast in BindDataPart2 reads only what this fetch stores and
            // never a construct left by an earlier page.
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstructProperties(ConstructType.TaskProperties, this.m_ServerID, this.m_WorkflowID, this.m_AgentID, this.m_TaskID, theTaskPrototype);
            BindDataPart2();
        }

        private void BindDataPart2()
        {
            this.UCScrollViewer.ScrollToHome();
            TaskPropertiesConstruct taskProperties = (TaskPropertiesConstruct) this.m_OperationManager.CurrentConstruct;
            
            m_InheritancePath = taskProperties.IsolationPropertiesInheritancePath;

            // The false argument keeps these calls from refetching, which would otherwise loop
            // back into this method.
            if (taskProperties.IsolationPropertiesSpecified)
                OverrideProperties(false);
            else
                InheritProperties(false);

            // Combo index 1 is NoIsolation, 2 is MemoryIsolated and 0 is Undefined. Any other enum
            // value leaves the selection unchanged.
            switch (taskProperties.IsolationOverride)
            {
                case TaskIsolationOverrideType.NoIsolation:
                    cboIsolation.SelectedIndex = 1;
                    break;

                case TaskIsolationOverrideType.MemoryIsolated:
                    cboIsolation.SelectedIndex = 2;
                    break;

                case TaskIsolationOverrideType.Undefined:
                    cboIsolation.SelectedIndex = 0; 
                    break;
            }
        }
            
        public override void UnbindData()
        {
            TaskPropertiesConstruct taskProperties = (TaskPropertiesConstruct) this.m_OperationManager.CurrentConstruct;
            // Whether pnlMain is enabled decides whether the task is saved as specifying its own
            // isolation settings.
            taskProperties.IsolationPropertiesSpecified = this.pnlMain.IsEnabled;
            // A ParentID equal to this fixed string gets a new ID, and the current construct
            // becomes its parent.
            if (taskProperties.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
            {
                taskProperties.ID = Guid.NewGuid().ToString();
                taskProperties.ParentID = m_OperationManager.CurrentConstructInfo.ID;
            }

            // Index 0, or -1 when nothing is selected, both map to Undefined.
            switch (cboIsolation.SelectedIndex)
            {
                case 1:
                    taskProperties.IsolationOverride = TaskIsolationOverrideType.NoIsolation;
                    break;

                case 2:
                    taskProperties.IsolationOverride = TaskIsolationOverrideType.MemoryIsolated;
                    break;

                default: 
                    taskProperties.IsolationOverride = TaskIsolationOverrideType.Undefined;
                    break;
            }
        }

        public override void HideInheritanceLinks()
        {
            // Collapses the first two grid rows to zero height and enables the main panel, so the
            // settings stay editable without the inherit or override choice.
            this.pnlMain.IsEnabled = true;
            this.gridRow0.Height = new GridLength(0.0);
            this.gridRow1.Height = new GridLength(0.0);
        }

        #endregion		

        #region Protected Overrides

        protected override void InheritProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler)
            {
                // Marks the construct as not specifying its own settings, then refetches with it
                // as the prototype. BindDataPart2 then calls back here with false, which stops the
                // recursion.
                TaskPropertiesConstruct taskProperties = (TaskPropertiesConstruct) this.m_OperationManager.CurrentConstruct;
                taskProperties.IsolationPropertiesSpecified = false;
                BindDataPart1(taskProperties);
            }

            this.inheritedPanel.Visibility = Visibility.Visible;
        }

        protected override void OverrideProperties(bool CalledFromEventHandler)
        {
            // Refetches with no prototype. Whatever this method then does to inheritedPanel
            // overrides the state that BindDataPart2 set during the refetch.
            if (CalledFromEventHandler)
                BindDataPart1(null);

            this.inheritedPanel.Visibility = Visibility.Hidden;
        }

        #endregion

        #region Private Events

        private void overrideLink_Click(object sender, RoutedEventArgs e)
        {
            OverrideProperties(true);
        }

        private void inheritLink_Click(object sender, RoutedEventArgs e)
        {
            InheritProperties(true);
        }

        #endregion
    }
}
