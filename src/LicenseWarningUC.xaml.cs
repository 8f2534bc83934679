/*
 * Shows a coloured license warning banner and reports the user's answer. Show fills in the title
 * and message and styles the background, icon, text and buttons for the warning mode. It then
 * picks Yes/No or a single OK button and fades the panel in. Both buttons end in Hide, which
 * starts the fade-out and raises Closed; the Yes button raises YesClicked first. Brushes and
 * styles are looked up with FindResource, which throws when a key is missing, while a missing
 * storyboard is simply skipped.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

// Belvenex Namespaces
using BelveNex.Utilities.v11;
using BelveNex.Constructs.v11;

namespace BelveNex.SMC.GUI
{
    /// <summary>
    /// Warning panel that shows a license message with Yes/No or OK buttons
    /// </summary>
    public partial class LicenseWarningUC : UCBase
    {      
        #region Delegates

        public delegate void ClosedDelegate();
        public delegate void YesClickedDelegate();

        #endregion

        #region Events
        
        public event YesClickedDelegate YesClicked;
        protected void RaiseYesClicked()
        {
            if (YesClicked != null) YesClicked();
        }
        public event ClosedDelegate Closed;

        #endregion

        #region Fields

        private WarningMode m_WarningMode = WarningMode.None;
        private ButtonMode m_ButtonMode = ButtonMode.YesNo;
        /// <summary>
        /// Guards Hide against re-entry, for example from a Closed handler that calls Hide again,
        /// so the fade-out and Closed run only once per call chain.
        /// </summary>
        private bool m_IsHiding = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the warning panel
        /// </summary>
        public LicenseWarningUC()
        {
            InitializeComponent();
        }
        #endregion
       
        #region Methods

        /// <summary>
        /// Shows the warning based on the given mode
        /// </summary>
        public void Show(WarningMode mode, string message, ButtonMode buttonmode = ButtonMode.YesNo)
        {
            m_WarningMode = mode;

            // Title and message start from the license defaults; a message that is not blank
            // replaces the default text.
            lblTitle.Text = BelveNex.Resources.SMC.GUI.R.LicenseWarningTitle;
            lblMessage.Text = BelveNex.Resources.SMC.GUI.R.LicenseWarningText;
            if (!string.IsNullOrWhiteSpace(message))
            {
                lblMessage.Text = message;
            }

            System.Windows.Media.Animation.Storyboard storyboard = this.TryFindResource("fadein") as System.Windows.Media.Animation.Storyboard;

            // Text colours are reset to black on each call because the Severe and Success modes
            // switch them to white, which would otherwise carry over into a later Moderate
            // warning.
            lblMessage.Foreground = new SolidColorBrush(Colors.Black);
            lblTitle.Foreground = new SolidColorBrush(Colors.Black);

            switch (mode)
            {
                case WarningMode.Moderate:
                    this.Background = new SolidColorBrush(Color.FromRgb(255, 234, 55));
                    rectIcon.Fill = this.FindResource("WarningTriangleBrush") as DrawingBrush;
                    btnNo.Style = btnYes.Style = this.FindResource("FlatButtonBlack") as Style;
                    break;
                case WarningMode.Severe:
                    this.Background = new SolidColorBrush(Color.FromRgb(188, 29, 42));
                    lblMessage.Foreground = new SolidColorBrush(Colors.White);
                    lblTitle.Foreground = new SolidColorBrush(Colors.White);
                    rectIcon.Fill = this.FindResource("FlatWarningTriangleBrush") as DrawingBrush;
                    btnNo.Style = btnYes.Style = this.FindResource("FlatButtonWhite") as Style;
                    break;
                // None only clears the background; the icon and button styles keep whatever an
                // earlier call set.
                case WarningMode.None:
                    this.Background = new SolidColorBrush(Colors.Transparent);
                    break;
                case WarningMode.Success:
                    this.Background = this.FindResource("BPAGray") as SolidColorBrush;
                    rectIcon.Fill = this.FindResource("Success") as DrawingBrush;
                    lblMessage.Foreground = new SolidColorBrush(Colors.White);
                    lblTitle.Foreground = new SolidColorBrush(Colors.White);
                    btnNo.Style = btnYes.Style = this.FindResource("FlatButtonWhite") as Style;
                    // Success swaps in its own title after the default title was set above.
                    lblTitle.Text = BelveNex.Resources.SMC.GUI.R.LicenseSuccessTitle;
                    break;

                default:
                    break;
            }

            // OK mode hides Yes and relabels No as OK, so the single button still closes the panel
            // through btnNo_Click; other button modes leave both buttons as they were.
            switch (buttonmode)
            {

                case ButtonMode.YesNo:
                    btnYes.Visibility = Visibility.Visible;
                    btnNo.Content = BelveNex.Resources.SMC.GUI.R.CommonNo;

                    break;
                case ButtonMode.OK:
                    btnYes.Visibility = Visibility.Collapsed;
                    btnNo.Content = BelveNex.Resources.SMC.GUI.R.CommonOk;
                    break;
            }

            // The fade-in starts only when the panel is not already visible, so repeated calls
            // update the content without replaying the animation.
            if (storyboard != null && !IsVisible) storyboard.Begin(this);
        }

        /// <summary>
        /// Hides the warning panel
        /// </summary>
        public void Hide()
        {
            if (!m_IsHiding)
            {
                m_IsHiding = true;

                System.Windows.Media.Animation.Storyboard storyboard = this.TryFindResource("fadeout") as System.Windows.Media.Animation.Storyboard;
                if (storyboard != null) storyboard.Begin(this);

                // Closed is raised right after the fade-out begins, without waiting for the
                // animation to finish.
                if (Closed != null) Closed();

                m_IsHiding = false;
            }
        }

        #endregion

        #region Event Handlers

        #region Buttons

              
        /// <summary>
        /// Hides the control when the No button is clicked
        /// </summary>
        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// Raises the yes clicked event then Hides the control when the Yes button is clicked
        /// </summary>
        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            // YesClicked handlers run before Hide, so they see the panel still open and run before
            // Closed.
            RaiseYesClicked();
            Hide();
        }

        #endregion



        #endregion

    }
}
