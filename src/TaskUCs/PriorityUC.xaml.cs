/*
 * Shows and edits the priority and concurrency settings of the selected task. BindData fetches the
 * task properties, sets one of four concurrency radio buttons and creates a TaskPrioritiesUC that
 * holds the failure action, priority action, instance limit and wait timeout. rad_Checked moves
 * that single child control into the panel under the checked option. UnbindData reads the radio
 * buttons and the child control back into the construct, so it needs a prior bind.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;
using BelveNex.SMC.GUI.TaskUCs.PriorityUCs;

namespace BelveNex.SMC.GUI.TaskUCs
{
    /// <summary>
    /// Interaction logic for PriorityUC.xaml
    /// </summary>
    /// 
    public partial class PriorityUC : PropertyDetailUCBase
    {
        /// <summary>
        /// A child control that is created again on each bind. The panel it sits in depends on the
        /// checked radio button, and UnbindData reads its four values back.
        /// </summary>
        TaskPrioritiesUC m_TaskPrioritiesUC;

        public PriorityUC()
        {
            InitializeComponent();
            m_HelpTopic = HelpTopics.SMC_Properties_Task_Priority;
        }

        #region Bindings

        public override void BindData()
        {
            m_TaskID = m_OperationManager.CurrentConstructInfo.ID;

            BindDataPart1(null);
        }

        /// <summary>
        /// Fetches the task properties again, with an optional prototype, and rebinds. Clearing
        /// CurrentConstruct first means BindDataPart2 sees only the result of this fetch.
        /// </summary>
        private void BindDataPart1(TaskPropertiesConstruct theTaskPrototype)
        {
            m_OperationManager.CurrentConstruct = null;

            m_OperationManager.FetchConstructProperties(ConstructType.Task_Properties, m_ServerID,
                                                        m_WorkflowID, m_AgentID, m_TaskID, theTaskPrototype);

            BindDataPart2();
        }

        private void BindDataPart2()
        {
            UCScrollViewer.ScrollToHome();

            TaskPropertiesConstruct privateConstruct = (TaskPropertiesConstruct)m_OperationManager.CurrentConstruct;

            m_InheritancePath = privateConstruct.PriorityPropertiesInheritancePath;

            // False keeps these calls from fetching again, which would bring execution back here.
            if (privateConstruct.PriorityPropertiesSpecified)
                OverrideProperties(false);
            else
                InheritProperties(false);

            // Created before the radio buttons are set, so rad_Checked finds the new instance if
            // checking a radio button triggers it.
            m_TaskPrioritiesUC = new TaskPrioritiesUC
            {
                TaskFailureAction = privateConstruct.TaskFailureAction,
                PriorityAction = privateConstruct.PriorityAction,
                MaxTaskInstances = privateConstruct.MaxTaskInstances,
                PriorityWaitTimeOut = privateConstruct.PriorityWaitTimeOut
            };

            // All four radio buttons are cleared first. The true assignment below is then always a
            // change, and a ConcurrencyType with no case leaves all four unchecked, which
            // UnbindData saves as None.
            radMustRunSolo.IsChecked = false;
            radAlwaysRun.IsChecked = false;
            radRunOnTotalTasks.IsChecked = false;
            radRunOnTaskInstances.IsChecked = false;

            switch (privateConstruct.ConcurrencyType)
            {
                case CountLimitationType.Always:
                    {
                        radMustRunSolo.IsChecked = true;
                        break;
                    }
                case CountLimitationType.None:
                    {
                        radAlwaysRun.IsChecked = true;
                        break;
                    }
                case CountLimitationType.TotalTasks:
                    {
                        radRunOnTotalTasks.IsChecked = true;
                        break;
                    }
                case CountLimitationType.TaskInstances:
                    {
                        radRunOnTaskInstances.IsChecked = true;
                        break;
                    }
            }
        }

        public override void UnbindData()
        {
            TaskPropertiesConstruct privateConstruct = (TaskPropertiesConstruct)m_OperationManager.CurrentConstruct;

            // The enabled state of the main panel is stored as whether the priority properties are
            // specified for this task.
            privateConstruct.PriorityPropertiesSpecified = pnlMain.IsEnabled;

            // When the parent ID equals this fixed GUID string, the construct gets a new ID, and
            // the current construct's ID becomes its parent.
            if (privateConstruct.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
            {
                privateConstruct.ID = Guid.NewGuid().ToString();
                privateConstruct.ParentID = m_OperationManager.CurrentConstructInfo.ID;
            }

            privateConstruct.TaskFailureAction = m_TaskPrioritiesUC.TaskFailureAction;
            privateConstruct.PriorityAction = m_TaskPrioritiesUC.PriorityAction;
            privateConstruct.MaxTaskInstances = m_TaskPrioritiesUC.MaxTaskInstances;
            privateConstruct.PriorityWaitTimeOut = m_TaskPrioritiesUC.PriorityWaitTimeOut;

            // Checked in the order solo, task instances, total tasks. "Always run", or no radio
            // button checked at all, falls through to None.
            if (radMustRunSolo.IsChecked.HasValue && radMustRunSolo.IsChecked.Value)
            {
                privateConstruct.ConcurrencyType = CountLimitationType.Always;
            }
            else if (radRunOnTaskInstances.IsChecked.HasValue && radRunOnTaskInstances.IsChecked.Value)
            {
                privateConstruct.ConcurrencyType = CountLimitationType.TaskInstances;
            }
            else if (radRunOnTotalTasks.IsChecked.HasValue && radRunOnTotalTasks.IsChecked.Value)
            {
                privateConstruct.ConcurrencyType = CountLimitationType.TotalTasks;
            }
            else
            {
                privateConstruct.ConcurrencyType = CountLimitationType.None;
            }
        }

        #endregion

        #region InheritAndOverriden Links

        /// <summary>
        /// Collapses the rows that hold the inheritance links and enables the main panel.
        /// </summary>
        public override void HideInheritanceLinks()
        {
            pnlMain.IsEnabled = true;

            gridRow0.Height = new GridLength(0);
            gridRow1.Height = new GridLength(0);
        }

        /// <summary>
        /// When called from the link, it marks the priority properties as not specified and fetches
        /// again with the current construct as the prototype. Either way, the inherited panel is
        /// shown.
        /// </summary>
        protected override void InheritProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler)
            {
                TaskPropertiesConstruct privateConstruct = (TaskPropertiesConstruct)m_OperationManager.CurrentConstruct;

                privateConstruct.PriorityPropertiesSpecified = false;

                BindDataPart1(privateConstruct);
            }

            //Change the link
            inheritedPanel.Visibility = Visibility.Visible;
        }

        protected override void OverrideProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler)
            {
                BindDataPart1(null);
            }

            //Change the link
            inheritedPanel.Visibility = Visibility.Hidden;
        }

        private void overrideLink_Click(object sender, RoutedEventArgs e)
        {
            OverrideProperties(true);
        }

        private void inheritLink_Click(object sender, RoutedEventArgs e)
        {
            InheritProperties(true);
        }

        #endregion

        #region Events

        /// <summary>
        /// All three host panels are emptied first because a WPF element can have only one parent,
        /// and adding it while it is still in another panel throws. "Always run" puts the control
        /// in no panel, and "must run solo" hides the maximum instance count.
        /// </summary>
        private void rad_Checked(object sender, RoutedEventArgs e)
        {
            pnlMustRunSolo.Children.Clear();
            pnlRunOnTotalTasks.Children.Clear();
            pnlRunOnTaskInstances.Children.Clear();

            if (radRunOnTotalTasks.IsChecked.HasValue && radRunOnTotalTasks.IsChecked.Value)
            {
                m_TaskPrioritiesUC.IsMaxTaskInstancesVisible = true;

                pnlRunOnTotalTasks.Children.Add(m_TaskPrioritiesUC);
            }
            else if (radMustRunSolo.IsChecked.HasValue && radMustRunSolo.IsChecked.Value)
            {
                m_TaskPrioritiesUC.IsMaxTaskInstancesVisible = false;

                pnlMustRunSolo.Children.Add(m_TaskPrioritiesUC);
            }
            else if (radRunOnTaskInstances.IsChecked.HasValue && radRunOnTaskInstances.IsChecked.Value)
            {
                m_TaskPrioritiesUC.IsMaxTaskInstancesVisible = true;

                pnlRunOnTaskInstances.Children.Add(m_TaskPrioritiesUC);
            }
        }

        #endregion
    }
}
