/*
 * Shows a fading panel that announces a newer product version and lets the user react. Show fills
 * the message's placeholders with the two versions and plays the fade-in storyboard. Yes opens the
 * updates page in the default browser, and No only fades the panel out. The check box switches
 * automatic version checking in the user preferences and saves it at once.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using BelveNex.Utilities.v11;
using BelveNex.Constructs.v11;

namespace BelveNex.SMC.GUI
{
    /// <summary>
    /// Interaction logic for UpdateUC.xaml
    /// </summary>
    public partial class UpdateUC : UCBase
    {
        #region Variables
        /// <summary>
        /// Both versions must be set before Show, which formats them into the message.
        /// </summary>
        public String OldVersion { private get; set; }
        public String NewVersion { private get; set; }
        #endregion

        #region Constructor
        public UpdateUC()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Methods
        public void Show()
        {
            // The label text is the format: {0} receives the new version, {1} the old one. Because
            // the result overwrites the text, a second Show finds no placeholders left.
            lblMessage.Text = string.Format(lblMessage.Text, NewVersion, OldVersion);
            // A missing storyboard resource leaves the panel unchanged instead of throwing.
            Storyboard showPanel = TryFindResource("fadein") as Storyboard;
            if (showPanel != null)
            {
                showPanel.Begin(this, false);
            }
        }

        public void Hide()
        {
            Storyboard hidePanel = TryFindResource("fadeout") as Storyboard;
            if (hidePanel != null)
            {
                hidePanel.Begin(this, false);
            }
        }
        #endregion

        #region Public Properties
        public bool DoNotAskAgain
        {
            // Reading Value assumes the check box never holds an indeterminate state.
            get { return chkDoNotAskAgain.IsChecked.Value; }
        }
        #endregion

        #region Event Handlers
        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //open lastest belvenex version in default browser
                string url = "http://redirect.vendor.example/bpa.aspx?gotarget=" + InfoManagerConstants.BPA_LINKTOWEBSITE_TARGET_UPDATES;
                // UseShellExecute hands the address to the shell so the default browser opens it.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });

                Hide();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Hide();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        private void chkDoNotAskAgain_Checked_1(object sender, RoutedEventArgs e)
        {
            // Checking the box turns off automatic version checks and persists the preference
            // immediately; unchecking restores it.
            m_OperationManager.DesktopUserPrefs.AutomaticallyCheckProductVersion = false;
            m_OperationManager.SaveDesktopUserPrefs();
        }

        private void chkDoNotAskAgain_Unchecked_1(object sender, RoutedEventArgs e)
        {
            m_OperationManager.DesktopUserPrefs.AutomaticallyCheckProductVersion = true;
            m_OperationManager.SaveDesktopUserPrefs();
        }
        #endregion
    }
}
