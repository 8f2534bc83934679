/*
 * Confirmation dialog body that shows a message and records the user's choice for the hosting
 * window. Yes and No both close the window with DialogResult true and differ only in IsYes, while
 * Cancel closes it with false. Any exception while closing goes to the shared exception handler
 * under an application title.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI
{
    
    public partial class ConflictConfirmationUC : UCBase
    {
        public ConflictConfirmationUC(string message)
        {
            InitializeComponent();
            this.txtMessage.Text = message;
        }

        /// <summary>
        /// Read from the check box each time it is accessed, not stored when a button is pressed.
        /// </summary>
        public bool ApplyToAll
        {
            get { return this.chkAll.IsChecked.Value; }
        }

        /// <summary>
        /// Stays false unless Yes was pressed, and Cancel also leaves it false, so callers need
        /// DialogResult to tell No from Cancel.
        /// </summary>
        public bool IsYes { get; private set; }

            void btnYes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ParentWindow.DialogResult = true;
                this.IsYes = true;
                ParentWindow.Close();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        void btnNo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ParentWindow.DialogResult = true;
                this.IsYes = false;
                ParentWindow.Close();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ParentWindow.DialogResult = false;
                ParentWindow.Close();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }
    }
}
