/*
 * Edits a server's default holidays grouped into named categories, with a category list and the
 * selected category's days beside it. BindData fetches the server properties and splits
 * DefaultHolidays into holidayCollection, which maps a category name to its day list, and
 * UnbindData flattens that dictionary back onto the same fetched construct. Categories are renamed
 * in place through an EditBox; adding one first inserts a placeholder name and sets
 * m_NewCategoryAdd so the edit that follows creates an empty list. Days are added or edited
 * through the pnlAdd panel, and a disabled listDays is what marks the panel as editing the
 * selected day rather than adding one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Resources.SMC.GUI;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.ServerUCs
{
    /// <summary>
    /// Interaction logic for HolidaysUC.xaml
    /// </summary>
    public partial class HolidaysUC : PropertyDetailUCBase
    {
        /// <summary>
        /// Keys mirror the string items of listCategories; adding, renaming or deleting a category
        /// updates both.
        /// </summary>
        private Dictionary<string, List<HolidayGUIConstruct>> holidayCollection =
            new Dictionary<string, List<HolidayGUIConstruct>>();
        /// <summary>
        /// Set while a just-added category is being named: it makes ValidateCategoryName check even
        /// an unchanged name and makes LoadDays show nothing; it is cleared when the name is
        /// accepted.
        /// </summary>
        private bool m_NewCategoryAdd;

        public HolidaysUC()
        {
            InitializeComponent();
            m_HelpTopic = HelpTopics.Holidays;
        }

        public override void BindData()
        {
            UCScrollViewer.ScrollToHome();
            listCategories.Items.Clear();
            
            //This will force retrieval as opposed to return cache
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstruct(ConstructType.ServerPropertiesConstruct, 
                ((ObjectConstruct)m_OperationManager.CurrentConstructInfo).ID);
            ServerPropertiesConstruct spc = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;
            
            // Replaces the dictionary wholesale, so category changes not yet sent are lost when
            // data is bound again.
            holidayCollection = Utility.GenerateHolidayCollections(spc.DefaultHolidays);
            
            //List the Categories
            foreach(string s in holidayCollection.Keys)
            {
                listCategories.Items.Add(s);
            }

            listCategories.Items.SortDescriptions.Clear();
            // An empty property name sorts the string items by their own value, ascending.
            listCategories.Items.SortDescriptions.Add(new SortDescription(string.Empty, ListSortDirection.Ascending));

            //Select the First Category
            if(listCategories.Items.Count>0)
            {
                // Setting the index raises SelectionChanged, which loads that category's days.
                listCategories.SelectedIndex = 0;
                listCategories.ScrollIntoView(listCategories.SelectedItem);
            }
        }

        public override void UnbindData()
        {
            ServerPropertiesConstruct spc = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;
            // Only assigns the flattened list to the fetched construct; nothing is sent from here.
            spc.DefaultHolidays = Utility.GenerateFlatHolidays(holidayCollection);
        }
       
        private void LoadDays(string category)
        {
            listDays.Items.Clear();

            // While a new category is being named its days are not loaded, so listDays stays empty
            // and no dictionary entry is made under the placeholder.
            if(!m_NewCategoryAdd)
            {
                //Get the Days
                if(!holidayCollection.ContainsKey(category))
                {
                    // A missing category gets an empty list, so later Add and Remove calls on
                    // holidayCollection[category] find the key.
                    holidayCollection.Add(category, new List<HolidayGUIConstruct>());
                }
                foreach(HolidayGUIConstruct day in holidayCollection[category])
                {
                    listDays.Items.Add(day);
                }

                // Only days whose CalendarCode is 0 are shown; others stay in the dictionary and
                // in listDays.Items but are hidden.
                listDays.Items.Filter = item =>
                {
                    bool retVal = false;
                    HolidayGUIConstruct hConstruct = item as HolidayGUIConstruct;
                    if (hConstruct != null 
                        && hConstruct.CalendarCode == 0)
                    {
                        retVal = true;
                    }
                    return retVal;
                };

            }
        }

        private void HandleCategoryEdit(ListViewItem selectedItem)
        {
            // The EditBox lives in the row's template, so it is looked up in the row's visual
            // tree; Focus comes before StartEdit so it is focused when editing starts.
            EditBox db = (EditBox)Utilities.Helpers.GetChildDependencyObjectFromVisualTree(selectedItem, typeof(EditBox));
            if (db != null)
            {
                db.BringIntoView();
                db.Focus();
                db.StartEdit();
            }
        }

        private void HandleDateEdit()
        {
            pnlAdd.Visibility = Visibility.Visible;
            // Prefills the panel from the selected day; with no day selected the fields keep
            // whatever they last held.
            HolidayGUIConstruct hCons = listDays.SelectedItem as HolidayGUIConstruct;
            if(hCons != null)
            {
                txtName.Text = hCons.Name;
                dateEditDay.SelectedDate = hCons.Date;
            }
        }

        private bool ValidateCategoryName(EditBox eb)
        {
            //Only validate when the value changes
            if (!m_NewCategoryAdd && eb.NewValue == eb.Value.ToString())
            {
                return false;
            }

            //No empty names
            if (string.IsNullOrEmpty(eb.NewValue))
            {
                // The edit is cancelled while the message box shows, then restarted so the user
                // has to enter another name.
                eb.CancelEdit();
                MessageBox.Show(R.PropertiesHolidaysValidationNoName, R.PropertiesHolidaysTitle,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                eb.StartEdit();
                return false;
            }
            
            //No duplicate name
            if (holidayCollection.ContainsKey(eb.NewValue))
            {
                eb.CancelEdit();
                MessageBox.Show(R.PropertiesHolidaysValidationNameExists, R.PropertiesHolidaysTitle,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                eb.StartEdit();
                return false;
            }

            return true;
        }

        private bool ValidateHolidayNameAndDate()
        {
            // The name is trimmed and lower-cased for comparison; e.g. " Easter " on the same date
            // as an existing "easter" is rejected below.
            string name = txtName.Text.Trim().ToLower();
            // A missing date returns false without a message, so Update does nothing.
            if (!dateEditDay.SelectedDate.HasValue)
            {
                return false;
            }
            DateTime date = dateEditDay.SelectedDate.Value;
            if (string.IsNullOrEmpty(name))
            {
                MessageBox.Show(R.PropertiesHolidaysValidationNoName, R.PropertiesHolidaysTitle,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            // Commas are refused because btnUpdateDay_Click builds a new day from a "name,date"
            // string.
            if (name.Contains(","))
            {
                MessageBox.Show(R.PropertiesHolidaysValidationNoCommasAllowed, R.PropertiesHolidaysTitle,
                   MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            // Only the displayed category's days are checked, including one being edited, so an
            // edit must change the name or date to pass.
            foreach(HolidayGUIConstruct hg in listDays.Items)
            {
                if (hg.Name.ToLower() == name && hg.Date == date)
                {
                    MessageBox.Show(R.PropertiesHolidaysValidationHolidayEntryExists, R.PropertiesHolidaysTitle,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
            }

            return true;
        }

        private void EditBox_FinishedEditing(object sender, RoutedEventArgs e)
        {
            EditBox hEdit = (EditBox)sender;

            if (ValidateCategoryName(hEdit))
            {
                List<HolidayGUIConstruct> items;
                // A rename moves the existing day list to the new key; for a new category, or an
                // old name not in the dictionary, an empty list is used and the new-category flag
                // is cleared.
                if (holidayCollection.ContainsKey(hEdit.Value.ToString()) && !m_NewCategoryAdd)
                {
                    items = holidayCollection[hEdit.Value.ToString()];
                    holidayCollection.Remove(hEdit.Value.ToString());
                }
                else
                {
                    items = new List<HolidayGUIConstruct>();
                    m_NewCategoryAdd = false;
                }

                // Add would throw on a duplicate key, which ValidateCategoryName has already ruled
                // out.
                holidayCollection.Add(hEdit.NewValue, items);
                //Update the Name in the Gui
                listCategories.Items.Remove(hEdit.Value.ToString());
                listCategories.Items.Add(hEdit.NewValue);
                // Selecting the new name raises SelectionChanged, and with the flag now cleared
                // LoadDays shows the category's days.
                listCategories.SelectedItem = hEdit.NewValue;
                listCategories.Items.SortDescriptions.Clear();
                listCategories.Items.SortDescriptions.Add(new SortDescription(string.Empty, 
                    ListSortDirection.Ascending));
                listCategories.UpdateLayout();
                listCategories.Focus();
                listCategories.ScrollIntoView(listCategories.SelectedItem);
            }
        }

        private void listCategories_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //Only Handle one Selected
            if (listCategories.SelectedItems.Count == 1)
            {
                //Get click Hit Test Location
                IInputElement element = e.MouseDevice.DirectlyOver;

                //Only get the ListViewItem itself
                ListViewItem selectedItem = (ListViewItem)listCategories.ItemContainerGenerator.ContainerFromIndex(listCategories.SelectedIndex);

                //Hit Test if in the Container, else no selection
                if (selectedItem != null && ((UIElement)element).IsDescendantOf(selectedItem))
                {
                    HandleCategoryEdit(selectedItem);
                }
            }
        }

        private void listCategories_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Days are loaded only when exactly one category is selected.
                if (listCategories.SelectedItems.Count == 1)
                {
                    btnEditCategory.IsEnabled = true;
                    btnDeleteCategory.IsEnabled = true;
                    LoadDays(listCategories.SelectedItem.ToString());
                    listDays.ScrollIntoView(listDays.SelectedItem);
                }
                else
                {
                    btnEditCategory.IsEnabled = false;
                    btnDeleteCategory.IsEnabled = false;
                }
            }catch(Exception ex)
            {
                ExceptionManager.HandleException(ex);
            }
        }

        private void btnDeleteCategory_Click(object sender, RoutedEventArgs e)
        {
            // Deleting the last row selects the one above it; otherwise the row that moves up into
            // the same index is selected. With a single category the index becomes -1, which
            // clears the selection.
            int indexToSelect = listCategories.SelectedIndex;
            if (listCategories.SelectedIndex == listCategories.Items.Count -1)
            {
                indexToSelect--;
            }

            // The category's days are dropped from the dictionary with it.
            holidayCollection.Remove(listCategories.SelectedItem.ToString());
            listCategories.Items.Remove(listCategories.SelectedItem);
            listCategories.SelectedIndex = indexToSelect;
        }

        private void btnEditCategory_Click(object sender, RoutedEventArgs e)
        {
            ListViewItem selectedItem = (ListViewItem)listCategories.ItemContainerGenerator.ContainerFromItem(listCategories.SelectedItem);
            HandleCategoryEdit(selectedItem);
        }

        private void btnAddCategory_Click(object sender, RoutedEventArgs e)
        {
            // Picks the first free placeholder: the plain new-value text, then "(2)", "(3)" and so
            // on; e.g. with the plain text and "(2)" both listed, the loop stops at "(3)".
            string newCategoryName = R.CommonNewValue;
            int index = 2;
            while (listCategories.Items.Contains(newCategoryName))
            {
                newCategoryName = string.Format("{0} ({1})", R.CommonNewValue, index);
                index++;
            }

            // Only the list gets the placeholder; the dictionary entry is made when its name is
            // accepted in EditBox_FinishedEditing.
            listCategories.Items.Add(newCategoryName);
            ScrollViewer sv = Utilities.Helpers.GetChildDependencyObjectFromVisualTree(listCategories, typeof(ScrollViewer)) as ScrollViewer;
            if (sv != null)
            {
                sv.ScrollToBottom();
            }
            // Scrolling to the bottom and updating the layout let the new row's container be
            // generated, since ContainerFromItem returns null for rows without one.
            listCategories.UpdateLayout();

            ListViewItem lvi = (ListViewItem)listCategories.ItemContainerGenerator.ContainerFromItem(newCategoryName);
            if (lvi != null)
            {
                // The flag is set before selecting, so the SelectionChanged that follows leaves
                // listDays empty.
                m_NewCategoryAdd = true;
                lvi.IsSelected = true;
                HandleCategoryEdit(lvi);
            }
        }

        private void listDays_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //Only Handle one Selected
            if (listDays.SelectedItems.Count == 1)
            {
                //Get click Hit Test Location
                IInputElement element = e.MouseDevice.DirectlyOver;

                //Only get the ListViewItem itself
                ListViewItem selectedItem = (ListViewItem)listDays.ItemContainerGenerator.ContainerFromIndex(listDays.SelectedIndex);

                //Hit Test if in the Container, else no selection
                if (selectedItem != null && ((UIElement)element).IsDescendantOf(selectedItem))
                {
                    // Disabling listDays marks the panel as editing the selected day;
                    // btnUpdateDay_Click checks IsEnabled to choose between edit and add.
                    listDays.IsEnabled = false;
                    HandleDateEdit();
                }
            }
        }

        private void listDays_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Several selected days can be deleted together but not edited.
                if (listDays.SelectedItems.Count > 1)
                {
                    btnEditDay.IsEnabled = false;
                    btnDeleteDay.IsEnabled = true;
                }
                else if (listDays.SelectedItems.Count == 1)
                {
                    btnEditDay.IsEnabled = true;
                    btnDeleteDay.IsEnabled = true;
                }
                else
                {
                    btnEditDay.IsEnabled = false;
                    btnDeleteDay.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex);
            }
        }

        private void btnDeleteDay_Click(object sender, RoutedEventArgs e)
        {
            // Selected days are copied first because removing them changes SelectedItems during
            // enumeration.
            List<HolidayGUIConstruct> items = new List<HolidayGUIConstruct>();
            foreach (HolidayGUIConstruct hg in listDays.SelectedItems)
            {
                items.Add(hg);
            }

            foreach (HolidayGUIConstruct hg in items)
            {
                listDays.Items.Remove(hg);
                // The same object is removed from the category's dictionary list, keeping it in
                // step with listDays.
                holidayCollection[listCategories.SelectedItem.ToString()].Remove(hg);
            }
        }

        private void btnEditDay_Click(object sender, RoutedEventArgs e)
        {
            listDays.IsEnabled = false;
            HandleDateEdit();
        }

        private void btnAddDay_Click(object sender, RoutedEventArgs e)
        {
            // Add leaves listDays enabled, which tells the Update click to create a new day.
            txtName.Text = string.Empty;
            pnlAdd.Visibility = Visibility.Visible;
            dateEditDay.SelectedDate = DateTime.Today;
        }

        private void btnUpdateDay_Click(object sender, RoutedEventArgs e)
        {
            if (ValidateHolidayNameAndDate())
            {
                if (listDays.IsEnabled)
                {
                    // The new day is built from a "name,date" string whose date part uses the
                    // current culture's short date format.
                    HolidayGUIConstruct hGUI = new HolidayGUIConstruct(string.Format("{0},{1}", txtName.Text.Trim(),
                        dateEditDay.SelectedDate.Value.ToShortDateString()));
                    listDays.Items.Add(hGUI);
                    listDays.SelectedItem = hGUI;
                    holidayCollection[listCategories.SelectedItem.ToString()].Add(hGUI);
                }
                else
                {
                    HolidayGUIConstruct hGUI = listDays.SelectedItem as HolidayGUIConstruct;
                    if (hGUI != null)
                    {
                        // An edit changes the existing object in place; it is the same object held
                        // in the dictionary list, so no list update is needed.
                        hGUI.Name = txtName.Text.Trim();
                        hGUI.Date = dateEditDay.SelectedDate.Value;
                    }
                    listDays.IsEnabled = true;
                }

                //Display the Updated Item
                listDays.UpdateLayout();
                listDays.ScrollIntoView(listDays.SelectedItem);
                listDays.Focus();

                // The panel hides only after a valid entry; on a failed check it stays open with
                // the input.
                pnlAdd.Visibility = Visibility.Collapsed;
            }
        }

        private void btnCancelDate_Click(object sender, RoutedEventArgs e)
        {
            // Cancel re-enables listDays so the next use of the panel counts as an add unless an
            // edit is started again.
            listDays.IsEnabled = true;
            pnlAdd.Visibility = Visibility.Collapsed;
        }
    }
}
