using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using BelveNex.Resources.SMC.GUI;

namespace BelveNex.SMC.GUI
{
    /// <summary>
    /// Interaction logic for PasswordDialog.xaml.
    /// </summary>
    public partial class PasswordDialog : Window
    {
        // Wait Cursor
        delegate void SetWaitCursorDelegate();

        // Default Cursor
        delegate void SetDefaultCursorDelegate();

        /// <summary>
        ///  member variables
        /// </summary>
        public String Password = null;
        /// <summary>
        /// Default constructor.
        /// </summary>
        public PasswordDialog()
        {
            InitializeComponent();
            // Mouse.OverrideCursor is application-wide, so this clears any override left by an
            // earlier caller.
            SetDefaultCursor();
        }

        // Set the cursor to wait
        private void SetWaitCursor()
        {
            // Off the dialog's thread, the call is re-posted to its dispatcher, and Invoke blocks
            // until the cursor is set.
            if (this.CheckAccess())
            {
                // this is the current thread, we can set Mouse.OverrideCursor
                Mouse.OverrideCursor = Cursors.Wait;
            }
            else
            {
                // We are on a different thread, invoke this same method
                this.Dispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new SetWaitCursorDelegate(SetWaitCursor)
                    );
            }
        }

        // Set the cursor to default
        private void SetDefaultCursor()
        {
            if (this.CheckAccess())
            {
                // this is the current thread, we can set Mouse.OverrideCursor
                Mouse.OverrideCursor = null;
            }
            else
            {
                // We are on a different thread, invoke this same method
                this.Dispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new SetDefaultCursorDelegate(SetDefaultCursor)
                    );
            }
        }
        #region Event Handlers.
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Password = txtPassword.Password;
            // The wait cursor is set app-wide and stays in effect after the dialog closes.
            SetWaitCursor();
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            SetWaitCursor();
            Close();
        }
        #endregion
    }
}
