/*
 * Edits the access permissions of the repository item that the operation manager currently points
 * at. BindData loads the item's permission entries together with all users and groups. Principals
 * that already have an entry go to the selected list and the rest go to the selectable list. It
 * also builds one check row per permission, after a leading full-control row. Selecting an entry
 * copies its flags into the rows through reflection, and leaving that entry writes the rows back.
 * Moving principals between the lists marks entries Add or Remove in m_ItemPermissions, and Apply
 * sends that whole list to SetPermissionsForItem.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Reflection;

using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;
using BelveNex.SMC.GUI.RepositoryUCs;
using BelveNex.SMC.GUI.Utilities;
using AR = BelveNex.Resources.SMC.GUI.R;

namespace BelveNex.SMC.GUI.RepositoryUCs
{
  public partial class SecurityUC : PropertyDetailUCBase
  {
    private const string PERMISSIONS_WITH = "&Permissions for '{0}'";
    private const string PERMISSIONS_WITHOUT = "&Permissions";
    /// <summary>
    /// Row 0 is the full-control row, and rows 1 to n follow m_PermissionMap in order, so row i+1
    /// shows the property named by m_PermissionMap[i].Item2.
    /// </summary>
    private ObservableCollection<BooleanGUIConstruct> permissionsCollection = new ObservableCollection<BooleanGUIConstruct>();
    /// <summary>
    /// Both lists hold users and groups alike, and each row in the selected list carries the
    /// permission entry it edits.
    /// </summary>
    private ObservableCollection<SecurityGUIConstruct> selectedGroupsCollection = new ObservableCollection<SecurityGUIConstruct>();
    private ObservableCollection<SecurityGUIConstruct> selectableGroupsCollection = new ObservableCollection<SecurityGUIConstruct>();
    private string m_ConstructID;
    private ConstructType m_ConstructType;
    private BindingList<UserConstruct> m_Users;
    private List<UserGroupConstruct> m_Groups;
    /// <summary>
    /// Every permission entry fetched for the item, plus entries created by Add; removed entries
    /// stay here marked Remove, so this whole list is what Apply saves.
    /// </summary>
    private List<ItemPermissionsConstruct> m_ItemPermissions;
    private List<UserConstruct> m_SelectableUsers;
    private List<UserGroupConstruct> m_SelectableGroups;
    private List<UserConstruct> m_SelectedUsers;
    private List<UserGroupConstruct> m_SelectedGroups;
    /// <summary>
    /// The entry whose flags the rows are showing; refreshList writes the rows back into it before
    /// switching, and null means no entry is loaded.
    /// </summary>
    private ItemPermissionsConstruct m_CurrentItemPermissions;
    /// <summary>
    /// True when the move button adds from the selectable list, false when it removes from the
    /// selected list.
    /// </summary>
    private bool isAdd;
    /// <summary>
    /// Guard held while radDeny_Checked unchecks row 0 itself, so a re-entry for row 0 does not
    /// clear every row.
    /// </summary>
    private bool isDenyAllChecked;
    CollectionViewSource selectableGroupsSource = new CollectionViewSource();
    CollectionViewSource selectedGroupsSource = new CollectionViewSource();
    CollectionViewSource permissionSource = new CollectionViewSource();
    /// <summary>
    /// Display name (Item1) and ItemPermissionsConstruct property name (Item2) for each permission
    /// of this item type.
    /// </summary>
    List<Tuple<string, string>> m_PermissionMap;

    public SecurityUC()
    {
      InitializeComponent();
      m_HelpTopic = HelpTopics.ha_activeObject_Dialogs;
      // Each list binds to a CollectionViewSource rather than to the collection, so BindData can
      // sort the view by Name without reordering the collections.
      permissionSource.Source = permissionsCollection;
      Binding permissionBinding = new Binding
      {
        Source = permissionSource
      };
      BindingOperations.SetBinding(listPermissions, ItemsControl.ItemsSourceProperty, permissionBinding);

      selectedGroupsSource.Source = selectedGroupsCollection;
      Binding selectedGroupsBinding = new Binding
      {
        Source = selectedGroupsSource
      };
      BindingOperations.SetBinding(listSelectedGroups, ItemsControl.ItemsSourceProperty, selectedGroupsBinding);

      selectableGroupsSource.Source = selectableGroupsCollection;
      Binding selectableGroupsBinding = new Binding
      {
        Source = selectableGroupsSource
      };
      BindingOperations.SetBinding(listSelectableGroups, ItemsControl.ItemsSourceProperty, selectableGroupsBinding);

      m_SelectableUsers = new List<UserConstruct>();
      m_SelectableGroups = new List<UserGroupConstruct>();
      m_SelectedUsers = new List<UserConstruct>();
      m_SelectedGroups = new List<UserGroupConstruct>();

      // GridViewColumnHeader derives from ButtonBase, so a header click bubbles up as a Click
      // event and reaches this handler.
      this.listPermissions.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(this.GridViewColumnHeaderClickedHandler));
    }

    public override void BindData()
    {
      UCScrollViewer.ScrollToHome();

      btnMove.IsEnabled = false;
      btnMove.Content = string.Format("<< {0} >>", AR.CommonMove);

      m_ConstructID = m_OperationManager.CurrentConstructInfo.ID;
      m_ConstructType = m_OperationManager.CurrentConstructInfo.Type;

      // Nine fixed folder IDs are treated as root folders, which then get both the folder
      // permissions and those of the item type they hold.
      if (m_ConstructType == ConstructType.Folder)
      {
        if (m_ConstructID == "{589D12C2-1282-4466-B7E3-FE547509AF31}" ||
              m_ConstructID == "{E893A7FD-2758-4315-9181-93F8728332E5}" ||
              m_ConstructID == "{8E19BEB0-9625-4810-AF6E-5EAD7069E83C}" ||
              m_ConstructID == "{5B00CA35-3EFB-41ea-95C0-D8B50B9BFA9F}" ||
              m_ConstructID == "{A5B6AF52-5DAC-45a0-8B26-602E3E3BBC59}" ||
              m_ConstructID == "{84334DCF-3643-4988-83CA-79019097AA7D}" ||
              m_ConstructID == "{65B26C46-C286-45d8-88AE-2E16774F0DAB}" ||
              m_ConstructID == "{CF0A8EFD-08A7-47b1-9A2A-335B743D284A}" ||
              m_ConstructID == "{E6B6C664-3B87-43a1-AD19-4B60191B8F3C}")
        {
          m_ConstructType = ConstructType.RootFolder;
        }
      }

      // The rows are rebuilt on every BindData call, and the full-control row must come first
      // because every other method treats index 0 as that row.
      permissionsCollection.Clear();
      permissionsCollection.Add(new BooleanGUIConstruct(AR.PropertyUCsRepositoryUCsSecurityUCFullControl, true));

      m_PermissionMap = ItemPermissionsConstruct.MapTypeToDisplayAndValuePair(m_ConstructType, m_OperationManager.EnableFeature(LicensedFeature.PostBack));

      if (m_ConstructType == ConstructType.RootFolder)
      {
        // For a root folder, the stored item type is looked up from the folder ID and its
        // permissions are appended after the folder's own. For example, 3 folder entries and 4
        // item entries give rows 1 to 7, with the item entries at rows 4 to 7.
        var operationType = m_OperationManager.GetItemTypeFromFolderID(m_OperationManager.CurrentConstructInfo.ID);
        var map = ItemPermissionsConstruct.MapTypeToDisplayAndValuePair(operationType, m_OperationManager.EnableFeature(LicensedFeature.PostBack));
        foreach (var item in map)
        {
          m_PermissionMap.Add(item);
        }
      }

      foreach (var item in m_PermissionMap)
      {
        permissionsCollection.Add(new BooleanGUIConstruct(item.Item1, true));
      }

      // Fills the three ref lists with the item's entries, all users and all groups.
      m_OperationManager.GetPermissionsForItem(m_ConstructID, ref m_ItemPermissions, ref m_Users, ref m_Groups);

      selectedGroupsCollection.Clear();
      // Each entry is matched to a principal by GroupID, compared case-insensitively through
      // ToLower. Groups are searched first and users only when no group matches. An entry with no
      // match gets no row but stays in m_ItemPermissions.
      foreach (ItemPermissionsConstruct ipc in m_ItemPermissions)
      {
        // Loaded entries start as None, so only later moves mark them Add or Remove.
        ipc.ConstructAction = ActionType.None;
        bool found = false;
        foreach (UserGroupConstruct item in m_Groups)
        {
          if (item.ID.ToLower() == ipc.GroupID.ToLower())
          {
            SecurityGUIConstruct guiConstruct = new SecurityGUIConstruct(item.Name);
            guiConstruct.Permission = ipc;
            guiConstruct.Construct = item;
            m_SelectedGroups.Add(item);
            selectedGroupsCollection.Add(guiConstruct);
            found = true;
            break;
          }
        }
        if (!found)
        {
          foreach (UserConstruct item in m_Users)
          {
            if (item.ID.ToLower() == ipc.GroupID.ToLower())
            {
              SecurityGUIConstruct guiConstruct = new SecurityGUIConstruct(item.Name);
              guiConstruct.Permission = ipc;
              guiConstruct.Construct = item;
              m_SelectedUsers.Add(item);
              selectedGroupsCollection.Add(guiConstruct);
              break;
            }
          }
        }
      }  

      // Users and groups without an entry go to the selectable list, and users land in the same
      // collection as groups.
      selectableGroupsCollection.Clear();
      foreach (UserGroupConstruct group in m_Groups)
      {
        if (!m_SelectedGroups.Contains(group))
        {
          m_SelectableGroups.Add(group);
          SecurityGUIConstruct guiConstruct = new SecurityGUIConstruct(group.Name);
          guiConstruct.Construct = group;
          selectableGroupsCollection.Add(guiConstruct);
        }
      }

      foreach (UserConstruct user in m_Users)
      {
        if (!m_SelectedUsers.Contains(user))
        {
          m_SelectableUsers.Add(user);
					if (user.ID != "{6AD627E8-373B-4104-81B7-9670A9D2F430}") // this built-in account is not offered in the selectable list.
					{
						SecurityGUIConstruct guiConstruct = new SecurityGUIConstruct(user.Name);
						guiConstruct.Construct = user;
						selectableGroupsCollection.Add(guiConstruct);
					}
        }
      }

      listPermissions.IsEnabled = false;

      // Sorting is added only when the list already has items.
      if (listSelectedGroups.Items.Count > 0)
        selectedGroupsSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
      if (listSelectableGroups.Items.Count > 0)
        selectableGroupsSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
    }

    private void moveItem()
    {
      try
      {
        // Add takes the selected principal off the selectable list, creates a new entry marked Add
        // for it, and moves it between the user or group tracking lists according to its type.
        if (isAdd)
        {
          // remove from list view, add to group or user list
          SecurityGUIConstruct guiConstruct = (SecurityGUIConstruct)listSelectableGroups.SelectedItem;
          selectableGroupsCollection.Remove(guiConstruct);

          ObjectConstruct oc = guiConstruct.Construct;

          ItemPermissionsConstruct ipc = new ItemPermissionsConstruct
          { 
            ConstructID = m_ConstructID, 
            GroupID = oc.ID, 
            ConstructAction = ActionType.Add,
          };
          // Appending here is what makes Apply save the new entry.
          m_ItemPermissions.Add(ipc);

          switch (oc.Type)
          {
            case ConstructType.User:
              UserConstruct user = (UserConstruct)oc;
              m_SelectableUsers.Remove(user);
              m_SelectedUsers.Add(user);
              break;
            case ConstructType.UserGroup:
              UserGroupConstruct group = (UserGroupConstruct)oc;
              m_SelectableGroups.Remove(group);
              m_SelectedGroups.Add(group);
              break;
          }

          SecurityGUIConstruct newGUIConstruct = new SecurityGUIConstruct(guiConstruct.Name);
          newGUIConstruct.Permission = ipc;
          newGUIConstruct.Construct = guiConstruct.Construct;
          selectedGroupsCollection.Add(newGUIConstruct);
          // Selecting the new row raises SelectionChanged, so refreshList loads its flags into the
          // rows, enables them and switches the button to Remove.
          listSelectedGroups.SelectedItem = newGUIConstruct;
        }
        else
        {
          // Removal needs a selected entry, and nothing happens when none is selected.
          if (listSelectedGroups.SelectedItems.Count == 0) return;

          SecurityGUIConstruct guiConstruct = (SecurityGUIConstruct)listSelectedGroups.SelectedItem;
          ItemPermissionsConstruct ipc = (ItemPermissionsConstruct)guiConstruct.Permission;
          // The entry is kept in m_ItemPermissions and only marked Remove, so Apply sends the
          // removal along with the other entries.
          ipc.ConstructAction = ActionType.Remove;

          // Removing the selected row raises SelectionChanged, and refreshList first writes the
          // rows back into this entry while it is still current.
          selectedGroupsCollection.Remove(guiConstruct);

          // The principal is looked up again by ID, groups before users, and the same row object
          // goes back to the selectable list.
          bool found = false;
          foreach (UserGroupConstruct item in m_Groups)
          {
            if (item.ID.ToLower() == ipc.GroupID.ToLower())
            {
              guiConstruct.Construct = item;
              selectableGroupsCollection.Add(guiConstruct);
              found = true;
              break;
            }
          }
          if (!found)
          {
            foreach (UserConstruct item in m_Users)
            {
              if (item.ID.ToLower() == ipc.GroupID.ToLower())
              {
                guiConstruct.Construct = item;
                selectableGroupsCollection.Add(guiConstruct);
                break;
              }
            }
          }

          listPermissions.IsEnabled = false;

          // Selecting it there raises listSelectableGroups_SelectionChanged, which switches the
          // move button to Add.
          listSelectableGroups.SelectedItem = guiConstruct;
        }
      }
      catch (Exception err)
      {
        ExceptionManager.HandleException("Belvenex Management Console 2022", err);
      }
    }

    /// <summary>
    /// Sets rows 1 and up, leaving the full-control row at index 0 as it is.
    /// </summary>
    private void SetAllPermissions(bool boolValue)
    {
      for (int i = 1; i < permissionsCollection.Count; i++)
      {
        permissionsCollection[i].IsChecked = boolValue;
      }
    }

    private void listSelectedGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      refreshList();
    }

    /// <summary>
    /// Runs on every selection change in the selected list. It first saves the rows into the entry
    /// that was showing by setting each mapped property through reflection, then loads the newly
    /// selected entry in reverse. With nothing selected, the rows are disabled, reset to all
    /// allowed and detached from any entry.
    /// </summary>
    private void refreshList()
    {
      if(m_CurrentItemPermissions != null)
      {
        // The index starts at 1 to skip the full-control row; with a 3-entry map, rows 1, 2 and 3
        // feed map entries 0, 1 and 2.
        int index = 1;
        foreach (var PermissionsKeyValue in m_PermissionMap)
        {
          m_CurrentItemPermissions.GetType().InvokeMember(PermissionsKeyValue.Item2,
            BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty, null, m_CurrentItemPermissions,
            new object[] { permissionsCollection[index++].IsChecked });
        }
      }

      if (listSelectedGroups.SelectedItems.Count > 0)
      {
        SecurityGUIConstruct guiConstruct = (SecurityGUIConstruct)listSelectedGroups.SelectedItem;
        m_CurrentItemPermissions = (ItemPermissionsConstruct)guiConstruct.Permission;

        listPermissions.IsEnabled = true;

        int index = 1;
        foreach (var PermissionsKeyValue in m_PermissionMap)
        {
          // The value is cast to bool, so each mapped name must be a public bool property of
          // ItemPermissionsConstruct.
          permissionsCollection[index++].IsChecked =
          (bool)m_CurrentItemPermissions.GetType().GetProperty(PermissionsKeyValue.Item2).GetValue(m_CurrentItemPermissions, null);
        }
   
        isAdd = false;
        btnMove.IsEnabled = true;
        btnMove.Content = string.Format("<< {0}", AR.CommonRemove);
        // Clearing the other list's selection keeps only one list selected, which is what isAdd
        // relies on.
        listSelectableGroups.SelectedIndex = -1;
      }
      else
      {
        listPermissions.IsEnabled = false;
        SetAllPermissions(true);
        m_CurrentItemPermissions = null;
        btnMove.IsEnabled = false;
        btnMove.Content = string.Format("<< {0} >>", AR.CommonMove);
      }
    }

    private void btnMove_Click(object sender, RoutedEventArgs e)
    {
      moveItem();
    } 

    protected void btnApply_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // Clearing the selection raises SelectionChanged, so refreshList writes any pending row
        // edits into the current entry before the list is saved.
        if (listSelectedGroups.SelectedItems.Count > 0)
          listSelectedGroups.SelectedIndex = -1;
        // The current user needs Modify on the item; without it nothing is saved and a
        // restricted-access message is shown.
        bool userHasAccess = m_OperationManager.ValidateItemOperation(m_ConstructID, ItemPermissionType.Modify);

        if (userHasAccess)
        {
          m_OperationManager.SetPermissionsForItem(m_ItemPermissions);
          RaiseBackNavigationRequested();
          RaiseUpdateClicked();
        }
        else
        {
          MessageBox.Show(AR.CommonRestrictedAccessItemsPermission,
                               AR.CommonRestrictedAccessTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
        }
      }
      catch (Exception err)
      {
        ExceptionManager.HandleException("Belvenex Management Console 2022", err);
      }
    }

    protected void btnCancel_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // Navigates back without saving, so the edits exist only in this control's lists.
        RaiseBackNavigationRequested();
        RaiseCancelClicked();
      }
      catch (Exception err)
      {
        ExceptionManager.HandleException("Belvenex Management Console 2022", err);
      }
    }

    private void listSelectableGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Only a non-empty selection switches to Add mode, and clearing the other list's selection
      // keeps the mode unambiguous.
      if (listSelectableGroups.SelectedItems.Count > 0)
      {
        listSelectedGroups.SelectedIndex = -1;
        isAdd = true;
        btnMove.IsEnabled = true;
        btnMove.Content = string.Format("{0} >>", AR.CommonAdd);
      }
      // Handled stops this selection event from bubbling further up the tree.
      e.Handled = true;
    }

    private void listSelectableGroups_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      if (listSelectableGroups.SelectedItems.Count > 0)
      {
        // The double-click counts only when the element under the mouse lies inside the selected
        // item's container, so clicks on empty space or the scroll bar do not move anything.
        // ContainerFromIndex returns null when no container has been generated for that index.
        UIElement originalSource = (UIElement)e.MouseDevice.DirectlyOver;
        ListViewItem selectedContainer = (ListViewItem)listSelectableGroups.ItemContainerGenerator.ContainerFromIndex(listSelectableGroups.SelectedIndex);
        if (selectedContainer != null && originalSource.IsDescendantOf(selectedContainer))
        {
          // The mode is set explicitly here rather than taken from the current button state.
          isAdd = true;
          moveItem();
        }
      }
    }

    private void listSelectedGroups_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      if (listSelectedGroups.SelectedItems.Count > 0)
      {
        UIElement originalSource = (UIElement)e.MouseDevice.DirectlyOver;
        ListViewItem selectedContainer = (ListViewItem)listSelectedGroups.ItemContainerGenerator.ContainerFromIndex(listSelectedGroups.SelectedIndex);
        if (selectedContainer != null && originalSource.IsDescendantOf(selectedContainer))
        {
          // The mode is set explicitly so the selected entry is removed, whatever the button
          // shows.
          isAdd = false;
          moveItem();
        }
      }
    }

    private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
    {
      GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
      if (headerClicked != null && headerClicked.Role != GridViewColumnHeaderRole.Padding)
      {
        // Clicking the Allow or Deny column header sets the full-control row, so the header acts
        // like that row's Allow or Deny choice.
        if (headerClicked.Column.Header.ToString().Trim() == AR.PropertyUCsRepositoryUCsSecurityUCAllowHeader)
        {
          //select the ALL ^ Allow radiobtn
          permissionsCollection[0].IsChecked = true;
        }
        else if (headerClicked.Column.Header.ToString().Trim() == AR.PropertyUCsRepositoryUCsSecurityUCDenyHeader)
        {
          //select the ALL ^Deny radiobtn
          permissionsCollection[0].IsChecked = false;
        }
      }
    }

    /// <summary>
    /// Checking Deny on the full-control row denies every other row unless the guard is set.
    /// Checking Deny on any other row while full control is allowed unchecks full control. The
    /// guard stays set during that change so a re-entry for row 0 skips clearing all rows.
    /// </summary>
    private void radDeny_Checked(object sender, RoutedEventArgs e)
    {
      ListViewItem item = (ListViewItem)Helpers.GetParentDependencyObjectFromVisualTree((DependencyObject)sender, typeof(ListViewItem));
      if (item.Content == permissionsCollection[0] && !isDenyAllChecked)
      {
        SetAllPermissions(false);
      }
      else
      {
        if (permissionsCollection[0].IsChecked)
        {
          isDenyAllChecked = true;
          permissionsCollection[0].IsChecked = false;
          isDenyAllChecked = false;
        }
      }
    }

    /// <summary>
    /// Only the full-control row's Allow spreads to the other rows; allowing a single row leaves
    /// row 0 as it is.
    /// </summary>
    private void radAllow_Checked(object sender, RoutedEventArgs e)
    {
      ListViewItem item = (ListViewItem)Helpers.GetParentDependencyObjectFromVisualTree((DependencyObject)sender, typeof(ListViewItem));
      if (item.Content == permissionsCollection[0])
      {
        SetAllPermissions(true);
      }
    }
  }
}
