using System.Collections;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC.GUI;

namespace BelveNex.SMC.GUI
{
    /// <summary>
    /// The recycle bin of one kind of item (workflows, tasks, conditions or processes): its list
    /// under a toolbar that restores the selected items or deletes them for good, filters the
    /// list by name and reads it again.
    /// </summary>
    public partial class RecycleBinWindow : Window
    {
        public RecycleBinWindow(IOperationManager operationManager, ConstructType type, string typeName)
        {
            InitializeComponent();
            Title = string.Format(R.RecycleBinWindowTitleFormat, typeName);
            // Setting the type sets the list's view up, which needs its OperationManager first.
            recycleBin.OperationManager = operationManager;
            recycleBin.RecycleBinType = type;
            recycleBin.RecycleBinSelectionChanged += recycleBin_RecycleBinSelectionChanged;
            recycleBin.BindData();
        }

        private void recycleBin_RecycleBinSelectionChanged(IList selections)
        {
            btnRestore.IsEnabled = selections.Count > 0;
            btnDelete.IsEnabled = selections.Count > 0;
        }

        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            recycleBin.RestoreSelected();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            recycleBin.DeleteSelected();
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            recycleBin.BindData();
        }

        /// <summary>
        /// The list matches its filter against lower-cased names.
        /// </summary>
        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            recycleBin.ApplyListFilter(txtFilter.Text.ToLower());
        }
    }
}
