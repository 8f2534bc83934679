/*
 * Lets the user pick connected agents and agent groups on which to run a given list of processes
 * or tasks. The constructor stores the item IDs and whether they are processes or tasks, and
 * BindData fills the list. RunTaskOnAgent runs ValidateData, then UnbindData to split the
 * selection into agent IDs and group IDs, passes both to the operation manager and navigates back.
 * A text filter, keyboard shortcuts and size-based layout shape the list along the way.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelveNex.Utilities.v11;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.Constructs.v11;

namespace BelveNex.SMC.GUI
{
    /// <summary>
    /// Interaction logic for SelectAgentsUC.xaml
    /// </summary>
    public partial class SelectAgentsUC : PropertyDetailUCBase
    {
        /// <summary>
        /// IDs of the processes or tasks to run, handed unchanged to the operation manager.
        /// </summary>
        private List<string> m_IDsList;
        /// <summary>
        /// Both selection lists are rebuilt by UnbindData and stay null until it first runs.
        /// </summary>
        private List<string> m_SelectedAgentIDs;
        private List<string> m_SelectedAgentGroupIDs;
        /// <summary>
        /// Decides which agents BindData lists and which run method RunTaskOnAgent calls; only
        /// Process and Task lead to either.
        /// </summary>
        private ConstructType m_ObjectType;

        public SelectAgentsUC(List<string> IDsList, ConstructType IDsListType)
        {
            InitializeComponent();
            m_IDsList = IDsList;
            m_ObjectType = IDsListType;
            m_HelpTopic = HelpTopics.Agents_Run_Agents;
        }

        public override void BindData()
        {
            UCScrollViewer.ScrollToHome();
            BindingList<AgentConstruct> agents = m_OperationManager.Agents;
            List<ConnectionInformation> agentConnections = m_OperationManager.ConnectedAgents;
            listAgents.Items.Clear();

            // An agent is listed only if it is known in Agents and also has a connection of type
            // AgentClient or WorkflowControl; IDs are matched ignoring case.
            foreach (var connection in agentConnections)
            {
                //check to make sure it's client connection
                if (connection.Type == ConnectionType.AgentClient || connection.Type == ConnectionType.WorkflowControl)
                {
                    //check to see if any of the agents has the same ID as the connection agent ID
                    foreach (var agent in agents)
                    {
                        if (agent.ID.ToLower() == connection.AgentID.ToLower())
                        {
                            // Process runs offer only Production agents and Task runs only Task
                            // agents; UnbindData treats ProcessAgent and TaskAgent items alike as
                            // agents.
                            if (m_ObjectType == ConstructType.Process && agent.AgentType == AgentType.Production)
                            {
                                this.listAgents.Items.Add(new BelveNexGUIConstruct(agent.Name, "ProcessAgent", agent.ID));
                            }
                            else if (m_ObjectType == ConstructType.Task && agent.AgentType == AgentType.Task)
                            {
                                this.listAgents.Items.Add(new BelveNexGUIConstruct(agent.Name, "TaskAgent", agent.ID));
                            }
                            // The search stops at the first agent with the connection's ID,
                            // whether or not its type matched.
                            break;
                        }
                    }
                }
            }

            // Agent groups are added whatever m_ObjectType is and whether or not any of their
            // agents is connected.
            foreach (var agentGroup in m_OperationManager.AgentGroups)
            {
                this.listAgents.Items.Add(new BelveNexGUIConstruct(agentGroup.Name, "AgentGroup", agentGroup.ID));
            }

            // Sorts on each item's Name, so agents and groups share one alphabetical list.
            this.listAgents.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            // An empty list disables Run; listAgents_SelectionChanged enables it again once
            // something is selected, and nothing in this class disables it after that.
            if (this.listAgents.Items.Count > 0)
            {
                this.listAgents.SelectedIndex = 0;
            }
            else
            {
                this.btnRun.IsEnabled = false;
            }
        }

        public override void UnbindData()
        {
            // Fresh lists on every call, so earlier selections do not carry over.
            m_SelectedAgentIDs = new List<string>();
            m_SelectedAgentGroupIDs = new List<string>();

            foreach (var agent in this.listAgents.SelectedItems)
            {
                BelveNexGUIConstruct agentConstruct = (BelveNexGUIConstruct)agent;
                // Anything not tagged AgentGroup counts as a single agent.
                if (agentConstruct.Type == "AgentGroup")
                {
                    m_SelectedAgentGroupIDs.Add(agentConstruct.ID);
                }
                else
                {
                    m_SelectedAgentIDs.Add(agentConstruct.ID);
                }
            }
        }

        public override bool ValidateData()
        {
            // Selecting at least one item is the only check; on failure the warning is shown,
            // focus returns to the list and false is returned.
            if (this.listAgents.SelectedItems.Count == 0)
            {
                MessageBox.Show(BelveNex.Resources.SMC.GUI.R.SelectAgentsUCValidationMessage,
                    BelveNex.Resources.SMC.GUI.R.SelectAgentsUCValidationTitle,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                this.listAgents.Focus();
                return false;
            }
            return true;
        }

        private void RunTaskOnAgent()
        {
            try
            {
                //get user input
                if (!ValidateData())
                {
                    // Nothing runs and the view stays put when validation fails.
                    return;
                }
                UnbindData();

                //tell OperationManager the user's selections
                switch (m_ObjectType)
                {
                    case ConstructType.Process:
                        m_OperationManager.RunProcessesOnAgents(m_IDsList, m_SelectedAgentIDs, m_SelectedAgentGroupIDs);
                        break;
                    case ConstructType.Task:
                        m_OperationManager.RunTasksByIDsOnAgents(m_IDsList, m_SelectedAgentIDs, m_SelectedAgentGroupIDs);
                        break;
                }

                // Reached only when the run call returns without throwing; on an exception the
                // handler below leaves the view open.
                RaiseBackNavigationRequested();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        #region Events

        #region Button Events

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RaiseBackNavigationRequested();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        private void btnRun_Click(object sender, RoutedEventArgs e)
        {
            RunTaskOnAgent();
        }

        #endregion

        private void listAgents_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //verify that the double click event is on the correct list view item
            if (listAgents.SelectedItems.Count == 1)
            {
                // The element under the mouse must sit inside the selected item's container, so
                // double-clicks on empty space, headers or scroll bars start no run.
                // ContainerFromIndex can return null when no container has been generated, and
                // then nothing happens.
                UIElement visual = (UIElement)e.MouseDevice.DirectlyOver;
                ListViewItem item = (ListViewItem)listAgents.ItemContainerGenerator.ContainerFromIndex(listAgents.SelectedIndex);
                if (item != null && visual.IsDescendantOf(item))
                {
                    RunTaskOnAgent();
                }
            }
        }

        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A lower-cased substring test: typing " ab" is trimmed to "ab", which matches "Lab
            // Agent" because "lab agent".IndexOf("ab") is 1. An empty filter matches every item,
            // since IndexOf of an empty string returns 0.
            string filter = txtFilter.Text.Trim().ToLower();
            listAgents.Items.Filter = (item) =>
            {
                bool include = true;
                string name = ((BelveNexGUIConstruct)item).Name.ToLower();

                if (name != null)
                {
                    if (name.IndexOf(filter) < 0)
                        include = false;
                }
                else
                    include = false;

                return include;
            };

            // The filter toggle shows whether a non-blank filter is active.
            if (string.IsNullOrEmpty(txtFilter.Text.Trim()))
                btnFilter.IsChecked = false;
            else
                btnFilter.IsChecked = true;
        }

        private void txtFilter_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    // Clearing raises TextChanged, which resets the filter to show all items and
                    // unchecks the toggle before the first item is selected.
                    txtFilter.Clear();
                    if (listAgents.Items.Count > 0)
                        listAgents.SelectedIndex = 0;
                    // Marked handled so Escape does not bubble on to parent handlers.
                    e.Handled = true;
                    break;
            }
        }

        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            txtFilter.Clear();
            // Clicking a toggle flips its state, so it is set back to false explicitly after
            // clearing.
            btnFilter.IsChecked = false;
            if (listAgents.Items.Count > 0)
                listAgents.SelectedIndex = 0;
        }

        protected override void PropertyUCBase_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F:
                    // Ctrl+Shift+F moves focus to the filter box; the test only requires both
                    // modifiers, so Alt held as well still matches. Every key, this one included,
                    // then reaches the base handler.
                    if ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) != 0 && (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) != 0)
                        txtFilter.Focus();
                    break;
            }
            base.PropertyUCBase_KeyDown(sender, e);
        }

        private void listAgents_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only enables; an empty selection leaves Run as it was, and RunTaskOnAgent's
            // validation covers that case.
            if (listAgents.SelectedItems.Count > 0)
            {
                btnRun.IsEnabled = true;
            }
        }


        private void PropertyDetailUCBase_SizeChanged_1(object sender, SizeChangedEventArgs e)
        {
            // The list takes 70% of the width but never less than 365: at 400 wide, 280 becomes
            // 365, while at 600 it is 420. Height is 55% of the new height, with no minimum.
            listAgents.Width = Math.Max(e.NewSize.Width * 0.70, 365);
            listAgents.Height = e.NewSize.Height * 0.55;
        }

        #endregion

    }
}
