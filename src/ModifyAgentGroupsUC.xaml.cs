/*
 * Edits the membership and order of an agent group through two list views: one for the group's
 * agents and one for the remaining agents. BindData splits the operation manager's agents by the
 * current group's AgentIDs and tags each item with an icon key from its type and connection state.
 * The move button, double-clicks and Up/Down then rearrange the items, and UnbindData writes the
 * group list back to AgentIDs in its on-screen order. The isAdd field, set by whichever list last
 * gained a selection, decides which way moveItem transfers items.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;
using System.ComponentModel;
using BelveNex.Resources.SMC.GUI;
namespace BelveNex.SMC.GUI
{
	public partial class ModifyAgentGroupsUC : PropertyDetailUCBase
	{
		#region Private Variables
		/// <summary>
		/// True when the available list holds the selection, so a move adds to the group; false
		/// when the group list does, so a move removes from it.
		/// </summary>
		bool isAdd; 
		#endregion
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public ModifyAgentGroupsUC()
		{
			InitializeComponent();

			m_HelpTopic = HelpTopics.ModifyAgentGroups;
		} 
		#endregion

		#region IPropertyUC Methods
		public override void BindData()
		{
            UCScrollViewer.ScrollToHome();
            m_OperationManager.SyncAgentGroup();
			List<AgentConstruct> availableList = new List<AgentConstruct>();
			List<AgentConstruct> grouplist = new List<AgentConstruct>();
			List<ConnectionInformation> connectedAgents = m_OperationManager.ConnectedAgents;

			AgentGroupConstruct agtGrpCons = (AgentGroupConstruct)m_OperationManager.CurrentConstruct;

			listGroupAgents.Items.Clear();
			listAvailableAgents.Items.Clear();

			// Agent IDs compare case-insensitively here and in every lookup below.
			foreach (AgentConstruct ac in m_OperationManager.Agents)
			{
				bool allreadyGrouped = false;
				foreach (string agentID in agtGrpCons.AgentIDs)
				{
					if (ac.ID.ToLower() == agentID.ToLower()) { allreadyGrouped = true; break; }
				}
				if (!allreadyGrouped) { availableList.Add(ac); }
			}

			// Group items follow the order of AgentIDs rather than the agent list, so the saved
			// order survives rebinding. IDs with no matching agent are left out.
			foreach (string agentID in agtGrpCons.AgentIDs)
			{
				foreach (AgentConstruct ac in m_OperationManager.Agents)
				{
					if (ac.ID.ToLower() == agentID.ToLower()) { grouplist.Add(ac); break; }
				}
			}

			foreach (AgentConstruct ac in grouplist)
			{
				bool agentConnected = false;
				foreach (ConnectionInformation conn in connectedAgents)
				{
					if (ac.ID.ToLower() == conn.AgentID.ToLower()) { agentConnected = true; break; }
				}
				// A Process agent gets "ProcessAgent" or "ProcessAgentDisco" depending on its
				// connection, and a connected Basic agent gets "Agent". Anything else, including
				// any other agent type, gets "AgentDisco".
				if (ac.AgentType == AgentType.Process && agentConnected) { listGroupAgents.Items.Add(new GUI.Constructs.BelveNexGUIConstruct(ac.Name, "ProcessAgent", ac.ID)); }
				else if (ac.AgentType == AgentType.Process) { listGroupAgents.Items.Add(new GUI.Constructs.BelveNexGUIConstruct(ac.Name, "ProcessAgentDisco", ac.ID)); }
				else if (ac.AgentType == AgentType.Basic && agentConnected) { listGroupAgents.Items.Add(new GUI.Constructs.BelveNexGUIConstruct(ac.Name, "Agent", ac.ID)); }
				else { listGroupAgents.Items.Add(new GUI.Constructs.BelveNexGUIConstruct(ac.Name, "AgentDisco", ac.ID)); }
			}

			foreach (AgentConstruct ac in availableList)
			{
				bool agentConnected = false;
				foreach (ConnectionInformation conn in connectedAgents)
				{
					if (ac.ID.ToLower() == conn.AgentID.ToLower()) { agentConnected = true; break; }
				}
				if (ac.AgentType == AgentType.Process && agentConnected) { listAvailableAgents.Items.Add(new GUI.Constructs.BelveNexGUIConstruct(ac.Name, "ProcessAgent", ac.ID)); }
				else if (ac.AgentType == AgentType.Process) { listAvailableAgents.Items.Add(new GUI.Constructs.BelveNexGUIConstruct(ac.Name, "ProcessAgentDisco", ac.ID)); }
				else if (ac.AgentType == AgentType.Basic && agentConnected) { listAvailableAgents.Items.Add(new GUI.Constructs.BelveNexGUIConstruct(ac.Name, "Agent", ac.ID)); }
				else { listAvailableAgents.Items.Add(new GUI.Constructs.BelveNexGUIConstruct(ac.Name, "AgentDisco", ac.ID)); }
			}
			// Only the available list is sorted by Name; the group list keeps its order, since
			// that order is what UnbindData saves.
			listAvailableAgents.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", ListSortDirection.Ascending));
		}
		public override void UnbindData()
		{
			AgentGroupConstruct agtGrpCons = (AgentGroupConstruct)m_OperationManager.CurrentConstruct;
			// AgentIDs is rebuilt from scratch, so both removals and Up/Down reordering take
			// effect.
			agtGrpCons.AgentIDs.Clear();

			foreach (GUI.Constructs.BelveNexGUIConstruct agent in listGroupAgents.Items)
			{
				agtGrpCons.AgentIDs.Add(agent.ID);
			}
		}
		#endregion

		#region Private Methods
		private void moveItem()
		{
			try
			{
				if (isAdd)
				{
					List<GUI.Constructs.BelveNexGUIConstruct> agentNames = new List<GUI.Constructs.BelveNexGUIConstruct>();
					// Selected items are copied first because removing them from the source list
					// would change SelectedItems while it is still being enumerated.
					foreach (GUI.Constructs.BelveNexGUIConstruct agentName in listAvailableAgents.SelectedItems) { agentNames.Add(agentName); }

					// The destination selection is cleared so that afterwards only the moved items
					// are selected there. Selecting them also raises that list's SelectionChanged,
					// which flips isAdd and the move button to the opposite direction.
					listGroupAgents.SelectedItems.Clear();
					for (int i = 0; i < agentNames.Count; i++)
					{
						listAvailableAgents.Items.Remove(agentNames[i]);
						listGroupAgents.Items.Add(agentNames[i]);
						listGroupAgents.SelectedItems.Add(agentNames[i]);
					}
				}
				else
				{
					List<GUI.Constructs.BelveNexGUIConstruct> agentNames = new List<GUI.Constructs.BelveNexGUIConstruct>();

					foreach (GUI.Constructs.BelveNexGUIConstruct agentName in listGroupAgents.SelectedItems) { agentNames.Add(agentName); }

					listAvailableAgents.SelectedItems.Clear();
					for (int i = 0; i < agentNames.Count; i++)
					{
						listGroupAgents.Items.Remove(agentNames[i]);
						listAvailableAgents.Items.Add(agentNames[i]);
						listAvailableAgents.SelectedItems.Add(agentNames[i]);
					}
					listAvailableAgents.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", ListSortDirection.Ascending));
				}
			}
			catch (Exception ex) { ExceptionManager.HandleException("Belvenex Management Console 2022", ex); }
		}
		#endregion
		#region Event Handlers
		#region Button Events
		private void btnDown_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (listGroupAgents.SelectedItems.Count != 1) { return; }

				// Selection moves to the next item before removal so SelectedIndex can anchor the
				// insert. With [A,B,C] and A selected, the index becomes 1; removing A leaves B at
				// 0, and A is inserted at 1, giving [B,A,C].
				if (listGroupAgents.SelectedIndex < (listGroupAgents.Items.Count - 1))
				{
					GUI.Constructs.BelveNexGUIConstruct agent = (GUI.Constructs.BelveNexGUIConstruct)listGroupAgents.SelectedItem;
					listGroupAgents.SelectedIndex++;
					listGroupAgents.Items.Remove(agent);
					listGroupAgents.Items.Insert((listGroupAgents.SelectedIndex + 1), agent);
					listGroupAgents.SelectedItem = agent;
				}
			}
			catch (Exception ex) { ExceptionManager.HandleException("Belvenex Management Console 2022", ex); }
		}
		private void btnUp_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (listGroupAgents.SelectedItems.Count != 1) { return; }
				// Mirrors btnDown: with [A,B,C] and C selected, the index becomes 1 (B); removing
				// C leaves B at 1, and inserting C there gives [A,C,B].
				if (listGroupAgents.SelectedIndex > 0)
				{
					GUI.Constructs.BelveNexGUIConstruct agent = (GUI.Constructs.BelveNexGUIConstruct)listGroupAgents.SelectedItem;
					listGroupAgents.SelectedIndex--;
					listGroupAgents.Items.Remove(agent);
					listGroupAgents.Items.Insert(listGroupAgents.SelectedIndex, agent);
					listGroupAgents.SelectedItem = agent;
				}
			}
			catch (Exception ex) { ExceptionManager.HandleException("Belvenex Management Console 2022", ex); }
		}
		#endregion
		#region List View Events
		private void listGroupAgents_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				if (listGroupAgents.SelectedItems.Count > 0)
				{
					isAdd = false;
					btnMove.IsEnabled = true;
					btnMove.Content = "<< " + BelveNex.Resources.SMC.GUI.R.CommonRemove;
					// Clearing the other list's selection keeps only one source active. That
					// list's own handler then sees no selection and leaves isAdd unchanged.
					listAvailableAgents.SelectedIndex = -1;
				}
				btnUp.IsEnabled = false; btnDown.IsEnabled = false;
				// Up and Down work only on a single selection, and stay disabled at the top and
				// bottom edges respectively.
				if (listGroupAgents.SelectedItems.Count != 1) { return; }
				if (listGroupAgents.SelectedIndex != 0) { btnUp.IsEnabled = true; }
				if (listGroupAgents.SelectedIndex != (listGroupAgents.Items.Count - 1)) { btnDown.IsEnabled = true; }
			}
			catch (Exception ex) { ExceptionManager.HandleException("Belvenex Management Console 2022", ex); }
		}
		private void listAvailableAgents_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (listAvailableAgents.SelectedItems.Count > 0)
			{
				isAdd = true;
				btnMove.IsEnabled = true;
				btnMove.Content = BelveNex.Resources.SMC.GUI.R.CommonAdd + " >>";
				listGroupAgents.SelectedIndex = -1;
			}
		}
		private void btnMove_Click(object sender, RoutedEventArgs e) { moveItem(); }
		private void listAvailableAgents_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (listAvailableAgents.SelectedItems.Count == 1)
			{
				UIElement mouseOver = (UIElement)e.MouseDevice.DirectlyOver;
				ListViewItem selectedContainer = (ListViewItem)listAvailableAgents.ItemContainerGenerator.ContainerFromIndex(listAvailableAgents.SelectedIndex);
				// The move runs only when the pointer is over the selected item's container, so
				// double-clicking empty space or another part of the list does nothing. The
				// container is null when it has not been generated.
				if (selectedContainer != null && mouseOver.IsDescendantOf(selectedContainer))
				{
					isAdd = true; moveItem();
				}
			}
		}
		private void listGroupAgents_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (listGroupAgents.SelectedItems.Count == 1)
			{
				UIElement mouseOver = (UIElement)e.MouseDevice.DirectlyOver;
				ListViewItem selectedContainer = (ListViewItem)listGroupAgents.ItemContainerGenerator.ContainerFromIndex(listGroupAgents.SelectedIndex);
				if (selectedContainer != null && mouseOver.IsDescendantOf(selectedContainer))
				{
					// Sets the direction explicitly before moving, matching the list that was
					// double-clicked.
					isAdd = false; moveItem();
				}
			}
		}
		#endregion
		#endregion
	}
}
