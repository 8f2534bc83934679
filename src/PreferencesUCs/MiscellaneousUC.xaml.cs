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
            this.UCScrollViewer.ScrollToHome();

            // This is the shared prefs object. The UI copies into it only in UnbindData, and it is
            // saved only on Apply.
            AMADesktopUserPrefsConstruct m_Prefs = m_OperationManager.DesktopUserPrefs;

            // A value not listed leaves no radio checked, and UnbindData then leaves DoubleClick
            // unchanged.
            switch(m_Prefs.DoubleClick)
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

            this.chkConfirmDelete.IsChecked = m_Prefs.ConfirmDelete;
            this.chkAuthPrompt.IsChecked = m_Prefs.AlwaysAskToAuthenticate;
            this.chkAllowOnlyOne.IsChecked = m_Prefs.AllowOnlyOneInstance;
            this.chkAlternating.IsChecked = m_Prefs.ShowAlternatingRows;

                this.chkFastPanels.IsChecked = m_Prefs.FastPanels;
                this.chkUseWizard.IsChecked = m_Prefs.UseWizard;
            
            // Documented Value
            // Value of 2 signifies not to open any window.
            // Value of 0 signifies, to show or to open output window.
            // Value of 1 signifies, to set focus on execution window
            // Any other value signifies, to open both windows.
            switch (m_Prefs.DockWindowsOpenState)
            {
                // Any value other than 0, 1 or 2 shows both panels. UnbindData writes -1 for both,
                // so a stored 5 displays both and is saved back as -1.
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
                default:
                    this.chkOutputPanel.IsChecked = true;
                    this.chkExecutionPanel.IsChecked = true;
                    break;
            }

            if (m_Prefs.HeaderPanelExpanded)
                this.radNormalTopPanel.IsChecked = true;
            else
                this.radCompactTopPanel.IsChecked = true;
        }
            
        public override void UnbindData()
        {
            AMADesktopUserPrefsConstruct m_Prefs = m_OperationManager.DesktopUserPrefs;

            if (this.radProperties.IsChecked == true)
                m_Prefs.DoubleClick = DoubleClickAction.Properties;
            if (this.radEdit.IsChecked == true)
                m_Prefs.DoubleClick = DoubleClickAction.Edit;
            if (this.radRun.IsChecked == true)
                m_Prefs.DoubleClick = DoubleClickAction.Run;

            // IsChecked.Value needs a non-null state. These checkboxes are two-state, so it is
            // always true or false here.
            m_Prefs.ConfirmDelete = this.chkConfirmDelete.IsChecked.Value;
            m_Prefs.AlwaysAskToAuthenticate = this.chkAuthPrompt.IsChecked.Value;
            m_Prefs.FastPanels = this.chkFastPanels.IsChecked.Value;
            m_Prefs.UseWizard = this.chkUseWizard.IsChecked.Value;
            m_Prefs.AllowOnlyOneInstance = this.chkAllowOnlyOne.IsChecked.Value;
            m_Prefs.ShowAlternatingRows = this.chkAlternating.IsChecked.Value;

            // Documented Value
            // Value of -1 signifies, to open both windows.
            // Value of 0 signifies, to show or to open output window.
            // Value of 1 signifies, to set focus on execution window
            // Value of 2 signifies not to open any window.
            if (this.chkOutputPanel.IsChecked == true && this.chkExecutionPanel.IsChecked == true)
            {
                m_Prefs.DockWindowsOpenState = -1;
            }
            else if (this.chkOutputPanel.IsChecked == true)
            {
                m_Prefs.DockWindowsOpenState = 0;
            }
            else if (this.chkExecutionPanel.IsChecked == true)
            {
                m_Prefs.DockWindowsOpenState = 1;
            }
            else 
            {
                m_Prefs.DockWindowsOpenState = 2;
            }

            // Normal unchecked, including when neither radio is checked, saves compact (false).
            if (this.radNormalTopPanel.IsChecked.Value == true)
                m_Prefs.HeaderPanelExpanded = true;
            else
                m_Prefs.HeaderPanelExpanded = false;
        }

        #endregion		

        /// <summary>
        /// The order matters: UnbindData copies the UI into the prefs before SaveDesktopUserPrefs
        /// persists them, and only then does the panel close. An exception skips the remaining
        /// steps and goes to ExceptionManager.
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
        /// UnbindData is not called, so the shared prefs keep their earlier values.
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
