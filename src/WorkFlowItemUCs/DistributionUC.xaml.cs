/*
 * Edits how a workflow item spreads work across agents: six radio buttons pick a distribution
 * mode, and the metrics mode also needs a condition chosen from a repository tree shown inside a
 * drop-down. BindData fills that tree and strips out unwanted conditions, then BindDataPart1
 * fetches the properties and BindDataPart2 copies them into the controls. UnbindData writes the
 * control state back into the construct held in m_OperationManager.CurrentConstruct.
 * triggersTreeView.Tag holds the committed condition item, which is separate from the tree's
 * passing SelectedItem; the mouse, keyboard and drop-down handlers keep it in step and refresh the
 * caption. The inherit and override links switch between inherited and own settings by fetching
 * the properties again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelveNex.Constructs.v11;
using BelveNex.Messages.WCF;
using BelveNex.SMC.GUI.Reports;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.WorkFlowItemUCs
{
    public partial class DistributionUC
    {
        /// <summary>
        /// Condition item that was selected when the mouse button went down. MouseLeftButtonUp uses
        /// it to restore the selection when a click lands on a folder instead of a condition. It
        /// stays null until a condition has been clicked.
        /// </summary>
        private TreeViewItem m_SelectedTreeViewItem;
        /// <summary>
        /// Write-only; BindDataPart1 passes the value as part of the key for fetching properties.
        /// </summary>
        public string WorkflowID { set { m_WorkflowID = value; } }

        public DistributionUC()
        {
            InitializeComponent();
            m_HelpTopic = HelpTopics.FlowsWhatAreAgentsDistribution;
        }

        public override void BindData()
        {
            // The item ID comes from the construct that is currently open, so BindData must run
            // after the operation manager has been pointed at it.
            m_WorkflowItemID = m_OperationManager.CurrentConstructInfo.ID;

            var reportManager = new ReportManager() { OperationManager = m_OperationManager };
            // Loads fresh repository data and fills triggersTreeView with condition items; every
            // later search and filter treats Items[0] as the root.
            reportManager.GetNewRepositoryTreeData();
            reportManager.GenerateRepositoryItemTreeView(triggersTreeView, ConstructType.Condition);
            ((TreeViewItem)triggersTreeView.Items[0]).IsSelected = false;
            // With Tag cleared, no condition is committed until BindDataPart2 finds one matching
            // the stored ConditionID.
            triggersTreeView.Tag = null;

            // Runs before the lookup in BindDataPart2, so a stored condition whose trigger type is
            // not Process can't be found and is left uncommitted.
            FilterTreeViewItem(TriggerType.Process, triggersTreeView.Items[0] as TreeViewItem);

            // A null prototype means the item's own stored properties are fetched.
            BindDataPart1(null);
        }

        private void BindDataPart1(WorkflowItemPropertiesConstruct theWorkflowItemPrototype)
        {
            // BindDataPart2 reads CurrentConstruct right after this fetch, so it is cleared first
            // rather than left holding the previous construct.
            m_OperationManager.CurrentConstruct = null;
            // The prototype is null when called from BindData or OverrideProperties. From
            // InheritProperties it is the current construct with DistributionPropertiesSpecified
            // set to false.
            m_OperationManager.FetchConstructProperties(ConstructType.WorkflowItemProperties, m_ServerID, m_WorkflowID, m_AgentID, m_TaskID, m_WorkflowItemID, theWorkflowItemPrototype);

            BindDataPart2();
        }

        public void BindDataPart2()
        {
            UCScrollViewer.ScrollToHome();

            var workflowItemProperties = (WorkflowItemPropertiesConstruct)m_OperationManager.CurrentConstruct;
            
            m_InheritancePath = workflowItemProperties.DistributionPropertiesInheritancePath;

            // Passing false only switches the inherited panel's visibility; passing true would
            // call back into BindDataPart1 and loop.
            if (workflowItemProperties.DistributionPropertiesSpecified)
                OverrideProperties(false);
            else
                InheritProperties(false);

            // Each known type checks its matching radio button and none is unchecked here.
            // Unspecified or any other value only shows a warning and leaves the buttons as they
            // were.
            switch (workflowItemProperties.DistributionType)
            {
                case AgentDistributionTypes.All:

                    radAll.IsChecked = true;

                    break;

                case AgentDistributionTypes.Metrics:

                    radMetrics.IsChecked = true;

                    break;

                case AgentDistributionTypes.RoundRobin:

                    radRobin.IsChecked = true;

                    break;

                case AgentDistributionTypes.RoundRobinIgnore:

                    radRobinIgnore.IsChecked = true;

                    break;

                case AgentDistributionTypes.Sequential:

                    radSequential.IsChecked = true;

                    break;

                case AgentDistributionTypes.LoadBalancing:

                    radLoadBalancing.IsChecked = true;

                    break;

                case AgentDistributionTypes.Unspecified:
                default:

                    MessageBox.Show(BelveNex.Resources.SMC.GUI.R.PropertiesAgentGroupDistributionCodeWarning, BelveNex.Resources.SMC.GUI.R.PropertiesAgentGroupDistributionTitle, MessageBoxButton.OK, MessageBoxImage.Warning);

                    break;
            }

            // Searches the whole tree depth-first for the stored ConditionID. For example, an ID
            // belonging to a condition inside a folder is found by recursing into that folder.
            // With no match, Tag stays null and the caption asks for a selection.
            var selectedItem = GetSelectedItem(workflowItemProperties.ConditionID, triggersTreeView.Items[0] as TreeViewItem);
            if (selectedItem != null)
            {
                selectedItem.IsSelected = true;
                triggersTreeView.Tag = selectedItem;
            }

            // Called on both paths so the caption also shows the "select" prompt when nothing was
            // matched.
            HandletriggersTreeViewItemSelected();
        }

        public override void UnbindData()
        {
            var workflowItemProperties = (WorkflowItemPropertiesConstruct)m_OperationManager.CurrentConstruct;

            // The enabled state of pnlMain is taken as whether the item keeps its own distribution
            // settings.
            workflowItemProperties.DistributionPropertiesSpecified = pnlMain.IsEnabled;
            // When ParentID equals this fixed value, the construct gets a new random ID and is
            // re-parented under the current construct before it is saved.
            if (workflowItemProperties.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
            {
                workflowItemProperties.ID = Guid.NewGuid().ToString();
                workflowItemProperties.ParentID = m_OperationManager.CurrentConstructInfo.ID;
            }

            // Checks run in a fixed order and the first checked button wins. If none is checked,
            // DistributionType keeps its fetched value.
            if (radAll.IsChecked.HasValue && radAll.IsChecked.Value)
            {
                workflowItemProperties.DistributionType = AgentDistributionTypes.All;
            }
            else if (radSequential.IsChecked.HasValue && radSequential.IsChecked.Value)
            {
                workflowItemProperties.DistributionType = AgentDistributionTypes.Sequential;
            }
            else if (radRobin.IsChecked.HasValue && radRobin.IsChecked.Value)
            {
                workflowItemProperties.DistributionType = AgentDistributionTypes.RoundRobin;
            }
            else if (radRobinIgnore.IsChecked.HasValue && radRobinIgnore.IsChecked.Value)
            {
                workflowItemProperties.DistributionType = AgentDistributionTypes.RoundRobinIgnore;
            }
            else if (radLoadBalancing.IsChecked.HasValue && radLoadBalancing.IsChecked.Value)
            {
                workflowItemProperties.DistributionType = AgentDistributionTypes.LoadBalancing;
            }
            else if (radMetrics.IsChecked.HasValue && radMetrics.IsChecked.Value)
            {
                workflowItemProperties.DistributionType = AgentDistributionTypes.Metrics;

                // Reads the committed item from Tag, not SelectedItem. This chain needs Tag to
                // hold an item with a construct tag; ValidateData refuses Metrics while Tag is
                // null. Only this mode writes ConditionID, and the other modes leave it unchanged.
                var selectedTreeViewItem = triggersTreeView.Tag as TreeViewItem;
                var triggerObject = selectedTreeViewItem.Tag as AutomationObjectInfoConstruct;
                workflowItemProperties.ConditionID = triggerObject.ID;
            }
        }

        public override bool ValidateData()
        {
            // With no radio button checked, the method returns false without showing a message.
            if ((radAll.IsChecked.HasValue && radAll.IsChecked.Value) ||
                (radSequential.IsChecked.HasValue && radSequential.IsChecked.Value) ||
                (radRobin.IsChecked.HasValue && radRobin.IsChecked.Value) ||
                (radRobinIgnore.IsChecked.HasValue && radRobinIgnore.IsChecked.Value) ||
                (radLoadBalancing.IsChecked.HasValue && radLoadBalancing.IsChecked.Value) ||
                (radMetrics.IsChecked.HasValue && radMetrics.IsChecked.Value) )
            {
                // Metrics also needs a committed condition. The drop-down gets focus so the user
                // can pick one straight away.
                if (radMetrics.IsChecked.HasValue && radMetrics.IsChecked.Value)
                {
                    var selectedTreeViewItem = triggersTreeView.Tag as TreeViewItem;
                    if (selectedTreeViewItem == null)
                    {
                        MessageBox.Show(BelveNex.Resources.SMC.GUI.R.PropertiesAgentGroupDistributionValidationMetrics, BelveNex.Resources.SMC.GUI.R.PropertiesAgentGroupDistributionTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
                        triggersDropDown.Focus();
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Folders and repositories are searched recursively. The first leaf whose ID equals
        /// conditionID is returned, and null is returned when nothing matches. The break stops
        /// scanning at every level once a lower level has found the item.
        /// </summary>
        private TreeViewItem GetSelectedItem(string conditionID, TreeViewItem parentFolder)
        {
            TreeViewItem selectedItem = null;

            foreach (TreeViewItem item in parentFolder.Items)
            {
                var triggerInfo = item.Tag as AutomationObjectInfoConstruct;
                if (triggerInfo.AutomationObjectType == ConstructType.Folder || triggerInfo.AutomationObjectType == ConstructType.Repository)
                {
                    selectedItem = GetSelectedItem(conditionID, item);
                }
                else if (triggerInfo.ID == conditionID)
                {
                    selectedItem = item;
                }

                if (selectedItem != null)
                {
                    break;
                }
            }

            return selectedItem;
        }

        private void FilterTreeViewItem(TriggerType triggerType, TreeViewItem parentFolder)
        {
            // Removals are collected and applied after the loop because changing Items while
            // enumerating it would break the enumeration. Folders are always kept, even when
            // filtering leaves them empty.
            var itemsToRemove = new List<TreeViewItem>();

            foreach (TreeViewItem item in parentFolder.Items)
            {
                var triggerInfo = item.Tag as AutomationObjectInfoConstruct;
                if (triggerInfo.AutomationObjectType == ConstructType.Folder || triggerInfo.AutomationObjectType == ConstructType.Repository)
                {
                    FilterTreeViewItem(triggerType, item);
                }
                else if (triggerInfo.TriggerType != triggerType)
                {
                    // Any non-folder item with a different TriggerType is dropped, including items
                    // whose TriggerType is unset.
                    itemsToRemove.Add(item);
                }
            }

            foreach (var item in itemsToRemove)
            {
                parentFolder.Items.Remove(item);
            }
        }

        /// <summary>
        /// Three caption states: nothing committed shows the select prompt; a committed item with a
        /// construct tag shows its name; a committed item without a tag shows the invalid-item
        /// text.
        /// </summary>
        private void HandletriggersTreeViewItemSelected()
        {
            if (triggersTreeView.Tag != null)
            {
                var selectedTreeViewItem = triggersTreeView.Tag as TreeViewItem;
                if (selectedTreeViewItem != null && selectedTreeViewItem.Tag != null)
                {
                    // For example, a header of Disk Check gives the condition-type label, then ":
                    // 'Disk Check'".
                    triggersObjectSelection.Text = string.Format("{0}: '{1}'", BelveNex.Resources.SMC.GUI.R.ConstructTypeCondition, selectedTreeViewItem.Header);
                }
                else
                {
                    triggersObjectSelection.Text = BelveNex.Resources.SMC.GUI.R.CommonRepositoryDropDownInvalidItem;
                }
            }
            else
            {
                triggersObjectSelection.Text = BelveNex.Resources.SMC.GUI.R.CommonRepositoryDropDownSelectItem;
            }
        }

        public override void HideInheritanceLinks()
        {
            pnlMain.IsEnabled = true;
            // Collapsing both rows to zero height hides the inheritance links; the panel is
            // enabled because the settings are then always the item's own.
            gridRow0.Height = new GridLength(0.0);
            gridRow1.Height = new GridLength(0.0);
        }

        protected override void InheritProperties(bool CalledFromEventHandler)
        {
            // From the link, the current construct is marked as not specified and fetched again
            // with itself as the prototype. BindDataPart2 then refills the controls and calls this
            // method or OverrideProperties again with false.
            if (CalledFromEventHandler)
            {
                var workflowItemProperties = (WorkflowItemPropertiesConstruct)m_OperationManager.CurrentConstruct;

                workflowItemProperties.DistributionPropertiesSpecified = false;
                BindDataPart1(workflowItemProperties);
            }

            inheritedPanel.Visibility = Visibility.Visible;

        }

        protected override void OverrideProperties(bool CalledFromEventHandler)
        {
            // From the link, the item's stored properties are fetched again with a null prototype,
            // so the controls show them instead of the inherited values.
            if (CalledFromEventHandler)
            {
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

        protected void triggersDropDown_KeyDown(object sender, KeyEventArgs e)
        {
            // Return toggles the drop-down. Down only opens it and Up only closes it, so a
            // repeated key has no further effect.
            if (e.Key == Key.Return)
            {
                triggersDropDown.IsDropDownOpen = !triggersDropDown.IsDropDownOpen;
            }
            else if (e.Key == Key.Down && !triggersDropDown.IsDropDownOpen)
            {
                triggersDropDown.IsDropDownOpen = true;
            }
            else if (e.Key == Key.Up && triggersDropDown.IsDropDownOpen)
            {
                triggersDropDown.IsDropDownOpen = false;
            }

        }

        protected void triggersTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            // Return commits the highlighted item only when it is a condition or custom condition.
            // A folder closes the drop-down and leaves the committed item unchanged.
            if (triggersTreeView.SelectedItem != null && e.Key == Key.Return)
            {
                var triggerObject = ((TreeViewItem)triggersTreeView.SelectedItem).Tag as AutomationObjectInfoConstruct;
                if (triggerObject.AutomationObjectType == ConstructType.Condition || triggerObject.AutomationObjectType == ConstructType.CustomCondition)
                {
                    triggersTreeView.Tag = triggersTreeView.SelectedItem;
                    HandletriggersTreeViewItemSelected();
                }
                else
                {
                    triggersDropDown.IsDropDownOpen = false;
                }
            }
            else if (e.Key == Key.Tab)
            {
                // Tab moves focus out of the tree and closes the drop-down.
                triggersTreeView.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                triggersDropDown.IsDropDownOpen = false;
            }
        }

        private void triggersTreeView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Preview runs before the click changes the selection, so SelectedItem is still the
            // previous item and is remembered if it is a condition.
            if (triggersTreeView.SelectedItem != null)
            {
                var selectedTreeViewItem = triggersTreeView.SelectedItem as TreeViewItem;
                var triggerObject = selectedTreeViewItem.Tag as AutomationObjectInfoConstruct;
                if (triggerObject.AutomationObjectType == ConstructType.Condition || triggerObject.AutomationObjectType == ConstructType.CustomCondition)
                {
                    m_SelectedTreeViewItem = selectedTreeViewItem;
                }
            }
        }

        protected void triggersTreeView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (triggersTreeView.SelectedItem != null)
            {
                var ui = (UIElement)e.MouseDevice.DirectlyOver;
                var selectedTreeViewItem = triggersTreeView.SelectedItem as TreeViewItem;
                // Acts only when the button is released over the selected item itself. A condition
                // is committed; a folder reverts to the condition remembered at mouse-down; with
                // nothing remembered, the selection and the commitment are both cleared.
                if (selectedTreeViewItem != null && ui.IsDescendantOf(selectedTreeViewItem))
                {
                    var triggerObject = selectedTreeViewItem.Tag as AutomationObjectInfoConstruct;
                    if (triggerObject.AutomationObjectType == ConstructType.Condition || triggerObject.AutomationObjectType == ConstructType.CustomCondition)
                    {
                        // Close drop down
                        triggersDropDown.IsDropDownOpen = false;
                        triggersTreeView.Tag = triggersTreeView.SelectedItem;
                    }
                    else if (m_SelectedTreeViewItem != null)
                    {
                        selectedTreeViewItem.IsSelected = false;
                        m_SelectedTreeViewItem.IsSelected = true;
                        triggersTreeView.Tag = m_SelectedTreeViewItem;
                    }
                    else
                    {
                        selectedTreeViewItem.IsSelected = false;
                        triggersTreeView.Tag = null;
                    }

                    HandletriggersTreeViewItemSelected();
                }
            }
        }

        protected void triggersTreeView_Expanded(object sender, RoutedEventArgs e)
        {
            var treeViewItem = (TreeViewItem)e.OriginalSource;
            var triggerObject = treeViewItem.Tag as AutomationObjectInfoConstruct;
            // Children are sorted by Name and then Header on each expand, except under the item
            // with this fixed ID. Clearing first stops repeated expands from piling up duplicate
            // sort descriptions.
            if (triggerObject != null && triggerObject.ID != "{B1114A8C-6429-49ca-85AA-B09711BBCAB6}")
            {
                treeViewItem.Items.SortDescriptions.Clear();
                treeViewItem.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                treeViewItem.Items.SortDescriptions.Add(new SortDescription("Header", ListSortDirection.Ascending));
            }
        }

        protected void triggersDropDown_IsDropDownOpenChanged(object sender, C1.WPF.PropertyChangedEventArgs<bool> e)
        {
            // On opening, the committed item is scrolled into view and the tree takes focus so
            // that its key handler receives Return and Tab.
            if (e.NewValue)
            {
                var selectedTreeViewItem = triggersTreeView.Tag as TreeViewItem;
                if (selectedTreeViewItem != null)
                {
                    selectedTreeViewItem.BringIntoView();
                }

                triggersTreeView.Focus();
            }
        }
    }
}
