/*
 * Shows the desktop user preferences for double-click action, confirmations, panels and docked
 * windows as radio buttons and check boxes. BindData copies values from
 * m_OperationManager.DesktopUserPrefs into the controls, and UnbindData writes the controls back
 * onto that same object. Apply runs UnbindData, then SaveDesktopUserPrefs, then navigates back.
 * Cancel only navigates back, so the prefs object is not changed by this page. The docked-window
 * setting is stored as one integer: 0 is output only, 1 is execution only, 2 is neither, and any
 * other value means both.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Notifications;
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.PreferencesUCs
{
	/// <summary>
	/// Interaction logic for MiscellaneousUC.xaml
	/// </summary>
    public partial class BehaviorUC : PropertyDetailUCBase
	{
        string languageFile = InfoManager.GetLanguageFilePath();
		
        #region Public Overrides

        public BehaviorUC() : base()
		{
			InitializeComponent();
            this.m_HelpTopic = HelpTopics.BehaviorPreferences;
		}

        public override void BindData()
        {
            // Returns the page to its top on each bind, whatever scroll position it was left at.
            this.UCScrollViewer.ScrollToHome();

            AMADesktopUserPrefsConstruct prefs = m_OperationManager.DesktopUserPrefs;

            // A DoubleClick value outside these three cases changes no radio button, so whatever
            // was checked before stays checked.
            switch(prefs.DoubleClick)
            {
                case DoubleClickAction.Properties:
                    this.radProperties.IsChecked = true;
                    break;
                    
                case DoubleClickAction.Edit:
                    this.radEdit.IsChecked = true;
                    break;
                    
                case DoubleClickAction.Run:
                    this.radRun.IsChecked = true;
                    break;
            }

            this.chkConfirmDelete.IsChecked = prefs.ConfirmDelete;
            this.chkAuthPrompt.IsChecked = prefs.AlwaysAskToAuthenticate;
            this.chkAllowOnlyOne.IsChecked = prefs.AllowOnlyOneInstance;
            this.chkAlternating.IsChecked = prefs.ShowAlternatingRows;

                this.chkFastPanels.IsChecked = prefs.FastPanels;
                this.chkUseWizard.IsChecked = prefs.UseWizard;
            
            // Documented Value
            // Value of 2 signifies not to open any window.
            // Value of 0 signifies, to show or to open output window.
            // Value of 1 signifies, to set focus on execution window
            // Any other value signifies, to open both windows.
            switch (prefs.DockWindowsOpenState)
            {
                case 0:
                    this.chkOutputPanel.IsChecked = true;
                    this.chkExecutionPanel.IsChecked = false;
                    break;
                case 1:
                    this.chkOutputPanel.IsChecked = false;
                    this.chkExecutionPanel.IsChecked = true;
                    break;
                case 2:
                    this.chkOutputPanel.IsChecked = false;
                    this.chkExecutionPanel.IsChecked = false;
                    break;
                // This branch catches the -1 that UnbindData writes when both panels are checked,
                // so that value reads back as both boxes checked.
                default:
                    this.chkOutputPanel.IsChecked = true;
                    this.chkExecutionPanel.IsChecked = true;
                    break;
            }

            // Any value other than true, including a fresh default, selects the compact layout.
            if (prefs.HeaderPanelExpanded)
                this.radNormalTopPanel.IsChecked = true;
            else
                this.radCompactTopPanel.IsChecked = true;
        }
            
        public override void UnbindData()
        {
            AMADesktopUserPrefsConstruct prefs = m_OperationManager.DesktopUserPrefs;

            // The three tests are independent: if several were checked, Run would win as the last
            // one, and if none is checked DoubleClick keeps its previous value.
            if (this.radProperties.IsChecked == true)
                prefs.DoubleClick = DoubleClickAction.Properties;
            if (this.radEdit.IsChecked == true)
                prefs.DoubleClick = DoubleClickAction.Edit;
            if (this.radRun.IsChecked == true)
                prefs.DoubleClick = DoubleClickAction.Run;

            // Each check box must hold true or false here, because .Value on a null IsChecked
            // throws InvalidOperationException.
            prefs.ConfirmDelete = this.chkConfirmDelete.IsChecked.Value;
            prefs.AlwaysAskToAuthenticate = this.chkAuthPrompt.IsChecked.Value;
            prefs.FastPanels = this.chkFastPanels.IsChecked.Value;
            prefs.UseWizard = this.chkUseWizard.IsChecked.Value;
            prefs.AllowOnlyOneInstance = this.chkAllowOnlyOne.IsChecked.Value;
            prefs.ShowAlternatingRows = this.chkAlternating.IsChecked.Value;

            // Documented Value
            // Value of -1 signifies, to open both windows.
            // Value of 0 signifies, to show or to open output window.
            // Value of 1 signifies, to set focus on execution window
            // Value of 2 signifies not to open any window.
            if (this.chkOutputPanel.IsChecked == true && this.chkExecutionPanel.IsChecked == true)
            {
                // -1 stands for both panels; BindData maps it back through its default branch.
                prefs.DockWindowsOpenState = -1;
            }
            else if (this.chkOutputPanel.IsChecked == true)
            {
                prefs.DockWindowsOpenState = 0;
            }
            else if (this.chkExecutionPanel.IsChecked == true)
            {
                prefs.DockWindowsOpenState = 1;
            }
            else 
            {
                prefs.DockWindowsOpenState = 2;
            }

            // Only the normal radio button gives true; compact, or neither being checked, gives
            // false.
            if (this.radNormalTopPanel.IsChecked.Value == true)
                prefs.HeaderPanelExpanded = true;
            else
                prefs.HeaderPanelExpanded = false;
        }

        #endregion		

        /// <summary>
        /// UnbindData must run before the save so that the stored preferences hold the control
        /// values. If either call throws, navigation is skipped and the exception goes to
        /// ExceptionManager.
        /// </summary>
        protected void btnLocalApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UnbindData();
                m_OperationManager.SaveDesktopUserPrefs();
                RaiseBackNavigationRequested();
            }
            catch (Exception ex) { ExceptionManager.HandleException("Belvenex Management Console 2022", ex); }
        }

        /// <summary>
        /// Leaves without calling UnbindData, so control edits never reach the prefs object.
        /// </summary>
        protected void btnLocalCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RaiseBackNavigationRequested();
            }
            catch (Exception ex) { ExceptionManager.HandleException("Belvenex Management Console 2022", ex); }
        }
    }
}
