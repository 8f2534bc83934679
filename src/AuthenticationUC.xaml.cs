using BelveNex.Resources.SMC.GUI;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BelveNex.SMC.GUI
{
    public partial class AuthenticationUC : UCBase
    {
        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets the password.
        /// </summary>
        public string Password { get; private set; }

        /// <summary>
        /// Gets a value indicating whether to remember the connection.
        /// </summary>
        public bool RememberConnection
        {
            // Read straight from the check box when queried, not copied by UnbindData.
            get { return chkRememberConnection.IsChecked.Value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationUC"/> class.
        /// </summary>
        public AuthenticationUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Binds the information from the object to the Window.
        /// </summary>
        public override void BindData()
        {
            maskUsername.Text = Username;
            // The password box is always cleared on bind, even when a username is prefilled, so
            // the password must be typed each time.
            maskPassword.Password = string.Empty;

            // A prefilled username sends focus to the password box. A blank or whitespace-only one
            // keeps focus on the username.
            if (string.IsNullOrEmpty(maskUsername.Text.Trim()))
                maskUsername.Focus();
            else
                maskPassword.Focus();
        }

        /// <summary>
        /// Unbinds the information from the Window to the object.
        /// </summary>
        public override void UnbindData()
        {
            Username = maskUsername.Text;
            Password = maskPassword.Password;
        }

        /// <summary>
        /// Validates the data prior unbinding it to the object.
        /// </summary>
        /// <returns></returns>
        public override bool ValidateData()
        {
            // Checks stop at the first failure, so at most one error tooltip opens at a time.
            // Values are trimmed, so whitespace-only input counts as empty.
            if (string.IsNullOrEmpty(maskUsername.Text.Trim()))
            {
                ToolTip toolTip = maskUsername.ToolTip as ToolTip;
                if (maskUsername.ToolTip == null)
                {
                    toolTip = new ToolTip();
                    maskUsername.ToolTip = toolTip;
                }
                toolTip.Content = R.AuthenticationUCErrorUser;
                toolTip.PlacementTarget = maskUsername;
                // The tooltip is opened from code and pinned to the right of the box. It stays
                // open until the user edits the field.
                toolTip.Placement = PlacementMode.Right;
                toolTip.IsOpen = true;
                maskUsername.Focus();
                return false;
            }
            else if (string.IsNullOrEmpty(maskPassword.Password.Trim()))
            {
                ToolTip toolTip = maskPassword.ToolTip as ToolTip;
                if (maskPassword.ToolTip == null)
                {
                    toolTip = new ToolTip();
                    maskPassword.ToolTip = toolTip;
                }

                toolTip.Content = R.AuthenticationUCErrorPassword;
                toolTip.PlacementTarget = maskPassword;
                toolTip.Placement = PlacementMode.Right;
                toolTip.IsOpen = true;
                maskPassword.Focus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shows the error message.
        /// </summary>
        public void ShowErrorMessage(string errorMessage)
        {
            lblError.Text = errorMessage;
        }

        /// <summary>
        /// Handles the Click event of the btnOK control.
        /// </summary>
        private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The dialog closes with a true result only when validation passes. Otherwise it stays
            // open with focus on the failing field.
            if (!ValidateData())
                return;

            ParentWindow.DialogResult = true;
            ParentWindow.Close();
        }

        /// <summary>
        /// Handles the Click event of the btnCancel control.
        /// </summary>
        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ParentWindow.DialogResult = false;
            ParentWindow.Close();
        }

        /// <summary>
        /// Editing the field closes the tooltip opened by ValidateData. A field that never failed
        /// has no ToolTip object and is left alone.
        /// </summary>
        private void username_Changed(object sender, TextChangedEventArgs e)
        {
            ToolTip toolTip = maskUsername.ToolTip as ToolTip;
            if (toolTip != null)
            {
                toolTip.IsOpen = false;
            }
        }

        private void password_Changed(object sender, System.Windows.RoutedEventArgs e)
        {
            ToolTip toolTip = maskPassword.ToolTip as ToolTip;
            if (toolTip != null)
            {
                toolTip.IsOpen = false;
            }
        }
    }
}
