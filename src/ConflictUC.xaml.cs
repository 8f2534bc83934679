/*
 * Shows one import conflict in a dialog and records how the user wants it resolved. The caller
 * sets ImportConflict, then BindData fills the texts from it, shows only the buttons that fit the
 * conflict's type and hooks the parent window's Closing event. Each button stores a
 * ConflictResolutionType in ResolutionType, sets the window's DialogResult and closes the window.
 * The Closing handler turns a leftover Close value into Cancel, after which the caller reads
 * ResolutionType and ApplyToRemaining. The remaining handlers only restyle button borders on hover
 * and focus.
 */
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BelveNex.SMC.GUI
{
    /// <summary>
    /// Interaction logic for ConflictUC.xaml
    /// </summary>
    public partial class ConflictUC : UCBase
    {
        public ConflictUC()
        {
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// Must be set before BindData runs, which reads its ConflictType, NewName and
        /// ImportedObjectInfo without null checks.
        /// </summary>
        public ImportConflict ImportConflict { get; set; }
        /// <summary>
        /// The outcome the caller reads after the dialog closes. DialogResult is true for Replace,
        /// Create, Rename, CreateRename and Skip alike, so this value, not DialogResult, tells
        /// those apart.
        /// </summary>
        public ConflictResolutionType ResolutionType { get; set; }
        /// <summary>
        /// Not stored: each read takes the checkbox's current state through IsChecked.Value, so it
        /// expects the box to hold true or false rather than null.
        /// </summary>
        public bool ApplyToRemaining
        {
            get { return chkApplyToAll.IsChecked.Value; }
        }

        #endregion

        /// <summary>
        /// Besides filling in the texts, this sets up the parent window and hooks its Closing event
        /// so that closing with no choice counts as Cancel.
        /// </summary>
        public override void BindData()
        {
            // ParentWindow has to be set before BindData, since the background, title and Closing
            // hook all go on it.
            ParentWindow.Background = Brushes.White;
            ParentWindow.Title = BelveNex.Resources.SMC.GUI.R.ConflictUCTitle;
            // ParentWindow_Closing then runs on every way the window closes, including the
            // buttons' own Close calls, where ResolutionType already holds their choice.
            ParentWindow.Closing += ParentWindow_Closing;
            // Both stay empty if a switch below meets a value it has no case for, and the
            // formatted texts then carry blanks in those places.
            string conflictType = string.Empty;
            string objectType = string.Empty;
            string newName = ImportConflict.NewName;
            // Default texts for ordinary conflicts; the recycle-bin cases below swap in their own.
            string headerDescription = BelveNex.Resources.SMC.GUI.R.ConflictUCDescription;
            string replaceDescription = BelveNex.Resources.SMC.GUI.R.ConflictUCReplaceDescription;

            // Each conflict type leaves one of Create, Rename and CreateRename visible: ID keeps
            // Create, Name keeps Rename, IDAndName keeps CreateRename, and each RecycleBin variant
            // keeps the same one as its plain counterpart. Replace, Skip and Cancel are never
            // hidden here, and an unlisted type hides nothing.
            switch (ImportConflict.ConflictType)
            {
                case ImportConflictType.ID:
                    conflictType = BelveNex.Resources.SMC.GUI.R.CommonID;
                    btnRename.Visibility = Visibility.Collapsed;
                    btnCreateRename.Visibility = Visibility.Collapsed;
                    break;
                case ImportConflictType.Name:
                    conflictType = BelveNex.Resources.SMC.GUI.R.CommonName;
                    btnCreate.Visibility = Visibility.Collapsed;
                    btnCreateRename.Visibility = Visibility.Collapsed;
                    break;
                case ImportConflictType.IDAndName:
                    conflictType = BelveNex.Resources.SMC.GUI.R.CommonIDAndName;
                    btnCreate.Visibility = Visibility.Collapsed;
                    btnRename.Visibility = Visibility.Collapsed;
                    break;
                case ImportConflictType.RecycleBinID:
                    conflictType = BelveNex.Resources.SMC.GUI.R.CommonID;
                    headerDescription = BelveNex.Resources.SMC.GUI.R.ConflictUCRecycleDescription;
                    replaceDescription = BelveNex.Resources.SMC.GUI.R.ConflictUCReplaceRecyclebinDescription;
                    btnRename.Visibility = Visibility.Collapsed;
                    btnCreateRename.Visibility = Visibility.Collapsed;
                    break;
                case ImportConflictType.RecycleBinName:
                    conflictType = BelveNex.Resources.SMC.GUI.R.CommonName;
                    headerDescription = BelveNex.Resources.SMC.GUI.R.ConflictUCRecycleDescription;
                    replaceDescription = BelveNex.Resources.SMC.GUI.R.ConflictUCReplaceRecyclebinDescription;
                    btnCreate.Visibility = Visibility.Collapsed;
                    btnCreateRename.Visibility = Visibility.Collapsed;
                    break;
                case ImportConflictType.RecycleBinIDAndName:
                    conflictType = BelveNex.Resources.SMC.GUI.R.CommonIDAndName;
                    headerDescription = BelveNex.Resources.SMC.GUI.R.ConflictUCRecycleDescription;
                    replaceDescription = BelveNex.Resources.SMC.GUI.R.ConflictUCReplaceRecyclebinDescription;
                    btnCreate.Visibility = Visibility.Collapsed;
                    btnRename.Visibility = Visibility.Collapsed;
                    break;
                // The NoReplace variants keep Replace visible but disabled, and use the NoReplace
                // recycle-bin text as its description.
                case ImportConflictType.RecycleBinIDNoReplace:
                    conflictType = BelveNex.Resources.SMC.GUI.R.CommonID;
                    headerDescription = BelveNex.Resources.SMC.GUI.R.ConflictUCRecycleDescription;
                    replaceDescription = BelveNex.Resources.SMC.GUI.R.ConflictUCNoReplaceRecyclebinDescription;
                    btnRename.Visibility = Visibility.Collapsed;
                    btnCreateRename.Visibility = Visibility.Collapsed;
                    btnReplace.IsEnabled = false;
                    break;
                case ImportConflictType.RecycleBinIDAndNameNoReplace:
                    conflictType = BelveNex.Resources.SMC.GUI.R.CommonIDAndName;
                    headerDescription = BelveNex.Resources.SMC.GUI.R.ConflictUCRecycleDescription;
                    replaceDescription = BelveNex.Resources.SMC.GUI.R.ConflictUCNoReplaceRecyclebinDescription;
                    btnCreate.Visibility = Visibility.Collapsed;
                    btnRename.Visibility = Visibility.Collapsed;
                    btnReplace.IsEnabled = false;
                    break;
            }
            // Maps the imported object's kind to a display word; only Folder, Workflow, Task,
            // Process and Condition have one.
            switch (ImportConflict.ImportedObjectInfo.AutomationObjectType)
            {
                case ConstructType.Folder:
                    objectType = BelveNex.Resources.SMC.GUI.R.CommonFolder;
                    break;
                case ConstructType.Workflow:
                    objectType = BelveNex.Resources.SMC.GUI.R.CommonWorkflow;
                    break;
                case ConstructType.Task:
                    objectType = BelveNex.Resources.SMC.GUI.R.CommonTask;
                    break;
                case ConstructType.Process:
                    objectType = BelveNex.Resources.SMC.GUI.R.CommonProcess;
                    break;
                case ConstructType.Condition:
                    objectType = BelveNex.Resources.SMC.GUI.R.CommonCondition;
                    break;
            }

            lblName.Text = ImportConflict.ImportedObjectInfo.Name;
            // The header template takes the object word as {0} and the conflict word as {1}; a
            // Task conflicting by Name gets the task word and the name word.
            lblHeader.Text = string.Format(headerDescription, objectType, conflictType);
            lblReplaceDescription.Text = string.Format(replaceDescription, objectType);
            // These three labels use their own current text as the format template, so BindData
            // fills them once; a second call would format already-filled text whose placeholders
            // are gone.
            lblCreateDescription.Text = string.Format(lblCreateDescription.Text, objectType);
            // Rename and CreateRename also show NewName as {1}, the name the object would take.
            lblRenameDescription.Text = string.Format(lblRenameDescription.Text, objectType, newName);
            lblCreateRenameDescription.Text = string.Format(lblCreateRenameDescription.Text, objectType, newName);
            // Initial keyboard focus goes to Cancel, the one choice that returns DialogResult
            // false.
            btnCancel.Focus();
        }

        #region Events

        #region Button Events

        private void btnReplace_Click(object sender, RoutedEventArgs e)
        {
            // The five accepting handlers keep this order: store the choice first, so
            // ParentWindow_Closing, which runs during Close, no longer sees Close and leaves it
            // alone; then set DialogResult true and close.
            try
            {
                ResolutionType = ConflictResolutionType.Replace;
                this.ParentWindow.DialogResult = true;
                this.ParentWindow.Close();
            }
            catch (Exception ex)
            {
                // Errors, for example setting DialogResult on a window not opened with ShowDialog,
                // go to ExceptionManager before Close is reached, so the window stays open.
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }
        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ResolutionType = ConflictResolutionType.Create;
                this.ParentWindow.DialogResult = true;
                this.ParentWindow.Close();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }
        private void btnRename_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ResolutionType = ConflictResolutionType.Rename;
                this.ParentWindow.DialogResult = true;
                this.ParentWindow.Close();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }
        private void btnCreateRename_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ResolutionType = ConflictResolutionType.CreateRename;
                this.ParentWindow.DialogResult = true;
                this.ParentWindow.Close();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }
        private void btnSkip_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Skip still reports DialogResult true; only ResolutionType marks the object as
                // skipped.
                ResolutionType = ConflictResolutionType.Skip;
                this.ParentWindow.DialogResult = true;
                this.ParentWindow.Close();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cancel is the one button that returns DialogResult false, the same outcome
                // ParentWindow_Closing gives a window closed without a choice.
                ResolutionType = ConflictResolutionType.Cancel;
                this.ParentWindow.DialogResult = false;
                this.ParentWindow.Close();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        /// <summary>
        /// Close means the window is being shut without any button. It is turned into Cancel
        /// with DialogResult false, so the caller treats it like Cancel. This runs while the
        /// window closes, when a dialog's DialogResult can still be set.
        /// </summary>
        private void ParentWindow_Closing(object sender, EventArgs e)
        {
            try
            {
                // Only a Close value is rewritten; any choice a button stored earlier passes
                // through unchanged.
                if (ResolutionType == ConflictResolutionType.Close)
                {
                    ParentWindow.DialogResult = false;
                    ResolutionType = ConflictResolutionType.Cancel;
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        #endregion
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // FindResource searches this control, its ancestors and the application resources and
            // throws if ButtonBackground is not found; the cast expects a LinearGradientBrush.
            LinearGradientBrush background = (LinearGradientBrush)FindResource("ButtonBackground");

            // The handler expects to be attached only to Border elements.
            Border border = (Border)sender;
            border.Background = background;
            border.BorderBrush = Brushes.LightGray;
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            Border border = (Border)sender;
            // Leaving makes both the fill and the outline invisible again.
            border.Background = Brushes.Transparent;
            border.BorderBrush = Brushes.Transparent;
        }

        private void Button_GotFocus(object sender, RoutedEventArgs e)
        {
            // Each PlainButton is expected to hold a Border as its Content; the cyan outline marks
            // the button with keyboard focus until Button_LostFocus clears it.
            PlainButton button = (PlainButton)sender;
            Border border = (Border)button.Content;
            border.BorderBrush = Brushes.Cyan;
        }

        private void Button_LostFocus(object sender, RoutedEventArgs e)
        {
            PlainButton button = (PlainButton)sender;
            Border border = (Border)button.Content;
            border.BorderBrush = Brushes.Transparent;
        }


        #endregion
    }
}
