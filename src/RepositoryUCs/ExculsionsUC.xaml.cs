/*
 * A WPF user control that lists the exclusion periods applying to the current construct in two
 * grouped, sorted lists: applied exclusions and exclusions this construct has hidden. BindData
 * loads every entry for the workflow, construct and source type. It treats an entry with a
 * RemoveID as a marker that hides the exclusion whose ID it names. The Move button creates or
 * deletes such markers. New, Modify and Remove edit the construct's own exclusions through a
 * dialog. Every change is sent to m_OperationManager at once. WorkflowID and SourceType must be
 * set before BindData runs, because it reads both.
 */
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC;
using BelveNex.Resources.SMC.GUI;
using R = BelveNex.Resources.SMC.GUI.R;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BelveNex.SMC.GUI.RepositoryUCs
{
    /// <summary>
    /// Interaction logic for ExculsionsUC.xaml
    /// </summary>
    public partial class ExculsionsUC : PropertyDetailUCBase
    {
        /// <summary>
        /// Write-only; the stored m_WorkflowID is read only by BindData, so it has to be set before
        /// BindData is called.
        /// </summary>
        public string WorkflowID
        {
            set { m_WorkflowID = value; }
        }

        /// <summary>
        /// Write-only; m_SourceType drives the title, the help topic and the label of the
        /// construct's own items, and it is stamped onto new exclusions and hide markers.
        /// </summary>
        public ConstructType SourceType
        {
            set { m_SourceType = value; }
        }
        // collection uses for Exclusion List
        ObservableCollection<TagGUIConstruct>
            exclusionCollection = new ObservableCollection<TagGUIConstruct>();

        /// <summary>
        /// Holds the exclusions that a marker entry hides from this construct; it is shown in
        /// listRemovedExclusions, while exclusionCollection feeds listAppliedExclusions.
        /// </summary>
        ObservableCollection<TagGUIConstruct>
            removedExclusionCollection = new ObservableCollection<TagGUIConstruct>();

        // collection uses for exclusionList
        List<ExclusionPeriod> m_exclusionList = null;
        /// <summary>
        /// Left at the enum default until SourceType is set.
        /// </summary>
        private ConstructType m_SourceType = default(ConstructType);

        /// <summary>
        /// Holds the dialog last opened by New or Modify; each click replaces it with a fresh
        /// window.
        /// </summary>
        private PresentationWindow thePresentationWindow = null;

        /// <summary>
        /// Both lists are wired up here, once, rather than in XAML, because their item sources are
        /// the private collections above.
        /// </summary>
        public ExculsionsUC()
        {
            InitializeComponent();
            // Binding through a CollectionViewSource instead of the raw collection applies the
            // sorting and grouping to the ListView. Items added to or removed from the
            // ObservableCollection then show up sorted and grouped without any manual re-sorting.
            CollectionViewSource cv = new CollectionViewSource()
            {
                Source = exclusionCollection
            };

            // The sort runs on Other first so that it matches the grouping on Other; Label orders
            // items inside each group.
            cv.SortDescriptions.Add(new System.ComponentModel.SortDescription("Other", System.ComponentModel.ListSortDirection.Ascending));
            cv.SortDescriptions.Add(new System.ComponentModel.SortDescription("Label", System.ComponentModel.ListSortDirection.Ascending));

            cv.GroupDescriptions.Add(new PropertyGroupDescription("Other"));
            Binding binding = new Binding
            {
                Source = cv
            };

            // ItemsSource is bound to the view source, not set directly, so the list uses the
            // view's sort and group descriptions.
            BindingOperations.SetBinding(listAppliedExclusions, ListView.ItemsSourceProperty, binding);

            // Same view setup as above for the hidden-exclusions list, so both lists sort and
            // group the same way.
            CollectionViewSource cvRemoved = new CollectionViewSource()
            {
                Source = removedExclusionCollection
            };

            cvRemoved.SortDescriptions.Add(new System.ComponentModel.SortDescription("Other", System.ComponentModel.ListSortDirection.Ascending));
            cvRemoved.SortDescriptions.Add(new System.ComponentModel.SortDescription("Label", System.ComponentModel.ListSortDirection.Ascending));

            cvRemoved.GroupDescriptions.Add(new PropertyGroupDescription("Other"));
            Binding bindingRemoved = new Binding
            {
                Source = cvRemoved
            };

            BindingOperations.SetBinding(listRemovedExclusions, ListView.ItemsSourceProperty, bindingRemoved);
        }

        /// <summary>
        /// Rebuilds both lists from the data store; it also sets the title and the help topic for
        /// the current source type.
        /// </summary>
        public override void BindData()
        {
            txtTitle.Text = string.Format("{0} {1}", LocalizedEnumConverter.GetLocalizedFieldName(m_SourceType), R.PropertyUCsRepositoryUCsExclusionUC);
            // The returned list mixes real exclusions with marker entries; a marker's RemoveID
            // holds the ID of the exclusion it hides.
            m_exclusionList = m_OperationManager.GetItemExclusions(m_WorkflowID, m_OperationManager.CurrentConstructInfo.ID, m_SourceType);
            // ECB, EPS, ETO and any type not listed leave m_HelpTopic as it was.
            switch (m_SourceType)
            {
                case ConstructType.EAIO:
                    m_HelpTopic = HelpTopics.constructs__repository__EAIO_exclusions;
                    break;
                case ConstructType.ECO:
                    m_HelpTopic = HelpTopics.constructs__repository__ECO_exclusions;
                    break;
                case ConstructType.ESO:
                    m_HelpTopic = HelpTopics.constructs__repository__ESO_exclusions;
                    break;
                case ConstructType.EMO:
                    m_HelpTopic = HelpTopics.constructs__repository__EMO_exclusions;
                    break;
                case ConstructType.EDS:
                case ConstructType.ESD:
                    m_HelpTopic = HelpTopics.constructs__repository__EDS_ESD_exclusions;
                    break;
                case ConstructType.ECB:
                    break;
                case ConstructType.EPS:
                    break;
                case ConstructType.ETO:
                    break;

            }
            // Both collections are cleared first, so calling BindData again does not duplicate
            // items.
            exclusionCollection.Clear();
            removedExclusionCollection.Clear();

            foreach (ExclusionPeriod item in m_exclusionList)
            {
                // Marker entries are never shown themselves; they only decide which list their
                // target lands in.
                if (!string.IsNullOrEmpty(item.RemoveID))
                    continue;

                // The display object keeps the ExclusionPeriod in its Tag, and the click handlers
                // later cast it back from there.
                TagGUIConstruct data = new TagGUIConstruct(Utility.GenerateDescriptionExcludeScheduleText(item), GetLocalizedTypenameBasedOnID(item.ConstructID), item);
                // search for removed item
                bool found = false;
                // Each exclusion scans the whole list for a marker naming it. For example,
                // exclusion "A" with a marker whose RemoveID is "A" goes to the removed list;
                // without one it goes to the applied list.
                foreach (ExclusionPeriod itemToCheck in m_exclusionList)
                {
                    if (!string.IsNullOrEmpty(itemToCheck.RemoveID))
                    {
                        if (itemToCheck.RemoveID == item.ID)
                        {
                            found = true;
                            break;
                        }
                    }
                }
                if (found)
                    removedExclusionCollection.Add(data);
                else
                    exclusionCollection.Add(data);
            }
        }

        /// <summary>
        /// Picks the group label for an exclusion from the ID of the construct that owns it. The
        /// current construct gets its own type name, one fixed ID gets the Global name, and every
        /// other ID gets the EAIO name.
        /// </summary>
        private string GetLocalizedTypenameBasedOnID(string ObjectID)
        {
            string localizedName = string.Empty;
            if (ObjectID == m_OperationManager.CurrentConstructInfo.ID)
            {
                localizedName = LocalizedEnumConverter.GetLocalizedFieldName(m_SourceType);
            }
            else if (ObjectID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
            {
                localizedName = LocalizedEnumConverter.GetLocalizedFieldName(ConstructType.Global);
            }
            else
            {
                localizedName = LocalizedEnumConverter.GetLocalizedFieldName(ConstructType.EAIO);
            }

            return localizedName;
        }

        #region Event handler

        /// <summary>
        /// Moves the selection between the two lists by creating or deleting hide markers, never by
        /// touching the exclusions themselves. A selection in the applied list takes precedence
        /// over one in the removed list.
        /// </summary>
        private void btnMove_Click(object sender, RoutedEventArgs e)
        {
            List<TagGUIConstruct> currentSelectedItem = new List<TagGUIConstruct>();
            List<ExclusionPeriod> currentSelectedExclusionPeriods = new List<ExclusionPeriod>();

            if (listAppliedExclusions.SelectedItems.Count > 0)
            {
                // remove data from the original collection

                foreach (TagGUIConstruct exclusion in listAppliedExclusions.SelectedItems)
                {
                    currentSelectedItem.Add(exclusion);
                    // Every list item is expected to carry an ExclusionPeriod in its Tag; the cast
                    // fails otherwise.
                    currentSelectedExclusionPeriods.Add((ExclusionPeriod)exclusion.Tag);
                }

                // The other list's selection is cleared and then rebuilt from the moved items, so
                // the selection follows them into their new list.
                listRemovedExclusions.SelectedItems.Clear();

                // The selected items were copied first because removing an item from the
                // collection changes SelectedItems, which cannot be enumerated while it changes.
                foreach (TagGUIConstruct exclusion in currentSelectedItem)
                {
                    exclusionCollection.Remove(exclusion);
                    removedExclusionCollection.Add(exclusion);
                    listRemovedExclusions.SelectedItems.Add(exclusion);
                }

                // remove the data to the new collection
                List<ExclusionPeriod> removedExclusionPeriods = new List<ExclusionPeriod>();

                foreach (ExclusionPeriod exclusion in currentSelectedExclusionPeriods)
                {
                    // A new marker belongs to the current construct and names the hidden exclusion
                    // through RemoveID; the hidden exclusion itself stays unchanged.
                    var data = new ExclusionPeriod();
                    data.ConstructID = m_OperationManager.CurrentConstructInfo.ID;
                    data.SourceType = m_SourceType;
                    data.RemoveID = exclusion.ID;

                    removedExclusionPeriods.Add(data);
                }

                // apply right away.
                if (removedExclusionPeriods.Count > 0)
                {
                    // Markers are stored with ActionType.Add, just like ordinary exclusions.
                    m_OperationManager.ModifyItemExclusions(removedExclusionPeriods, ActionType.Add);
                    // Kept with the loaded list, so moving the exclusion back in this visit finds
                    // its marker to delete.
                    m_exclusionList.AddRange(removedExclusionPeriods);
                }
            }
            else if (listRemovedExclusions.SelectedItems.Count > 0)
            {
                // add data from the original collection
                foreach (TagGUIConstruct exclusion in listRemovedExclusions.SelectedItems)
                {
                    // Same copy-first pattern as above, this time for items leaving the removed
                    // list.
                    currentSelectedItem.Add(exclusion);
                    currentSelectedExclusionPeriods.Add((ExclusionPeriod)exclusion.Tag);
                }

                // As above, the selection moves with the items, now into the applied list.
                listAppliedExclusions.SelectedItems.Clear();

                foreach (TagGUIConstruct exclusion in currentSelectedItem)
                {
                    removedExclusionCollection.Remove(exclusion);
                    exclusionCollection.Add(exclusion);
                    listAppliedExclusions.SelectedItems.Add(exclusion);
                }

                // remove the data to the new collection
                List<ExclusionPeriod> removedExclustionPeriods = new List<ExclusionPeriod>();

                // Collects the loaded markers whose RemoveID matches a selected exclusion's ID.
                // For example, selecting exclusion "A" finds the marker with RemoveID "A". Those
                // markers, not the exclusions, are what gets deleted.
                foreach (ExclusionPeriod removeExclusion in m_exclusionList)
                {
                    foreach (ExclusionPeriod exclusion in currentSelectedExclusionPeriods)
                    {
                        if (removeExclusion.RemoveID == exclusion.ID)
                        {
                            removedExclustionPeriods.Add(removeExclusion);
                            break;
                        }
                    }
                }

                // apply right away.
                if (removedExclustionPeriods.Count > 0)
                {
                    // Deleting the markers makes the hidden exclusions apply to this construct
                    // again.
                    m_OperationManager.ModifyItemExclusions(removedExclustionPeriods, ActionType.Remove);
                    // The deleted markers are also dropped from the loaded list, so a later move
                    // cannot try to delete them a second time.
                    m_exclusionList.RemoveAll(p => removedExclustionPeriods.Contains(p));
                }
            }
        }


        /// <summary>
        /// Creates a new exclusion owned by the current construct; nothing is stored unless the
        /// dialog returns true.
        /// </summary>
        void btnNew_Click(object sender, RoutedEventArgs e)
        {
            ExclusionDetailUC exclusionDetailUC = new ExclusionDetailUC() { OperationManager = m_OperationManager };

            thePresentationWindow = new PresentationWindow(exclusionDetailUC);
            thePresentationWindow.Title = R.PropertyUCsRepositoryUCsExclusionUC;

            // The nearest Window up the visual tree owns the dialog, so the dialog stays modal
            // over it.
            thePresentationWindow.Owner = (Window)Helpers.GetParentDependencyObjectFromVisualTree(this, typeof(Window));

            if (thePresentationWindow.ShowDialog() == true)
            {
                ExclusionPeriod exclusion = exclusionDetailUC.Exclusion;
                // The dialog's result is stamped with the current construct and source type, so it
                // is grouped and treated as the construct's own item.
                exclusion.ConstructID = m_OperationManager.CurrentConstructInfo.ID;
                exclusion.SourceType = m_SourceType;
                // store immediately.
                List<ExclusionPeriod> exclusionList = new List<ExclusionPeriod>();
                exclusionList.Add(exclusion);
                // The new exclusion is saved right away, as a one-element list.
                m_OperationManager.ModifyItemExclusions(exclusionList, ActionType.Add);

                exclusionCollection.Add(new TagGUIConstruct(Utility.GenerateDescriptionExcludeScheduleText(exclusion), GetLocalizedTypenameBasedOnID(exclusion.ConstructID), exclusion));
            }
        }

        /// <summary>
        /// Editing works on exactly one selected applied item; with any other count the click does
        /// nothing.
        /// </summary>
        void btnModify_Click(object sender, RoutedEventArgs e)
        {
            if (listAppliedExclusions.SelectedItems.Count == 1)
            {
                TagGUIConstruct constructToModify = (TagGUIConstruct)listAppliedExclusions.SelectedItem;

                List<ExclusionPeriod> exclusionListToModify = new List<ExclusionPeriod>();
                // launch detail
                ExclusionDetailUC exclusionDetailUC = new ExclusionDetailUC() { Exclusion = constructToModify.Tag as ExclusionPeriod, OperationManager = m_OperationManager };

                thePresentationWindow = new PresentationWindow(exclusionDetailUC);
                thePresentationWindow.Title = R.TriggersScheduleWatcherDetailWindowTitle;

                thePresentationWindow.Owner = (Window)Helpers.GetParentDependencyObjectFromVisualTree(this, typeof(Window));

                // Nothing is saved or changed on screen unless the dialog returns true.
                if (thePresentationWindow.ShowDialog() == true)
                {
                    ExclusionPeriod exclusion = exclusionDetailUC.Exclusion;

                    // store immediately.
                    List<ExclusionPeriod> exclusionList = new List<ExclusionPeriod>();
                    exclusionList.Add(exclusion);
                    // Saved with ActionType.Modify, with no re-stamping of ConstructID, so the
                    // exclusion keeps its owner.
                    m_OperationManager.ModifyItemExclusions(exclusionList, ActionType.Modify);

                    // The existing list item is updated in place rather than replaced, so it keeps
                    // its position in the collection.
                    constructToModify.Label = Utility.GenerateDescriptionExcludeScheduleText(exclusion);
                    constructToModify.Tag = exclusion;
                }
            }
        }

        /// <summary>
        /// Deletes the selected exclusions themselves, unlike Move, which only adds or deletes
        /// markers. The selection handler enables this button only when every selected item belongs
        /// to the current construct.
        /// </summary>
        void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            if (listAppliedExclusions.SelectedItems.Count > 0)
            {
                // remove data from the original collection
                List<TagGUIConstruct> currentSelectedItem = new List<TagGUIConstruct>();
                List<ExclusionPeriod> currentSelectedExclusionPeriods = new List<ExclusionPeriod>();

                foreach (TagGUIConstruct exclusion in listAppliedExclusions.SelectedItems)
                {
                    currentSelectedItem.Add(exclusion);
                    currentSelectedExclusionPeriods.Add((ExclusionPeriod)exclusion.Tag);
                }

                foreach (TagGUIConstruct exclusion in currentSelectedItem)
                {
                    // Only the applied list is affected; the removed list has no delete path.
                    exclusionCollection.Remove(exclusion);
                }

                // apply right away.
                if (currentSelectedExclusionPeriods.Count > 0)
                {
                    // Every selected exclusion goes to the store in one call.
                    m_OperationManager.ModifyItemExclusions(currentSelectedExclusionPeriods, ActionType.Remove);
                }
            }
        }

        /// <summary>
        /// Sets the buttons from who owns the selected exclusions. Modify and Remove need every
        /// selected item to belong to the current construct, and Move needs none of them to belong
        /// to it. For example, a selection of one own item and one inherited item disables both
        /// Move and Remove.
        /// </summary>
        private void listAppliedExclusions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listAppliedExclusions.SelectedItems.Count > 0)
            {
                // Modify starts disabled and is re-enabled below only for a single selection.
                btnModify.IsEnabled = false;

                List<ExclusionPeriod> currentSelectedItem = new List<ExclusionPeriod>();
                bool modifyRemoveEnabled = true;
                bool allowMove = true;
                // get all selected items from listAppliedExclusions.
                // if it is belong to the current construct, enable modify/remove button. If not then disable it
                foreach (TagGUIConstruct exclusion in listAppliedExclusions.SelectedItems)
                {
                    ExclusionPeriod currentExclusion = (ExclusionPeriod)exclusion.Tag;
                    // Once a flag turns false it stays false, so each flag ends up as "all items"
                    // or "no items" over the whole selection.
                    if (modifyRemoveEnabled)
                    {
                        modifyRemoveEnabled = (currentExclusion.ConstructID == m_OperationManager.CurrentConstructInfo.ID);
                    }

                    if (allowMove)
                    {
                        allowMove = (currentExclusion.ConstructID != m_OperationManager.CurrentConstructInfo.ID);
                    }

                    currentSelectedItem.Add(currentExclusion);
                }

                if (listAppliedExclusions.SelectedItems.Count == 1)
                {
                    btnModify.IsEnabled = modifyRemoveEnabled;
                }
                btnRemove.IsEnabled = modifyRemoveEnabled;
                btnMove.IsEnabled = allowMove;

                // clear selection in listRemovedExclusions
                listRemovedExclusions.SelectedItems.Clear();
            }
            else
            {
                btnModify.IsEnabled = false;
                btnRemove.IsEnabled = false;
            }

            // The button text follows the enabled state. An enabled Move in this handler means
            // moving items out to the removed list; otherwise the generic move caption is shown.
            if (btnMove.IsEnabled == true)
            {
                btnMove.Content = "<< " + R.CommonRemove;
            }
            else
            {
                btnMove.Content = R.AgentsUCAgentMoveButton;
            }
        }

        /// <summary>
        /// Any selection in the removed list enables Move as an add back into the applied list. An
        /// empty selection here leaves all the buttons as they are.
        /// </summary>
        private void listRemovedExclusions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listRemovedExclusions.SelectedItems.Count > 0)
            {
                btnMove.IsEnabled = true;
                // The text is set before the applied list is cleared below, and that clearing can
                // raise listAppliedExclusions_SelectionChanged when the applied list had a
                // selection.
                btnMove.Content = R.CommonAdd + " >>";

                // clear selection in listAppliedExclusions
                listAppliedExclusions.SelectedItems.Clear();
            }
        }

        #endregion
    }
}
