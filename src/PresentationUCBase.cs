namespace BelveNex.SMC.GUI
{
    using System;
    using System.Windows;

    using BelveNex.Utilities.v11;

    /// <summary>
    /// Presentation UC Base object
    /// </summary>
    public class PresentationUCBase : UCBase
    {
        /// <summary>
        /// Handles cancel
        /// </summary>
        /// <param name="sender">Object invoking the event</param>
        /// <param name="e">The Routed Event Args</param>
        protected void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult false tells the caller that nothing was accepted.
            this.ParentWindow.DialogResult = false;
            this.ParentWindow.Close();
        }

        /// <summary>
        /// Handles OK
        /// </summary>
        /// <param name="sender">Object invoking the event</param>
        /// <param name="e">The Routed Event Args</param>
        protected void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!this.ValidateData())
                {
                    // If validation fails, the dialog stays open and the data is not unbound.
                    return;
                }

                // The data is unbound before DialogResult is set, because setting it closes the
                // dialog: an error while unbinding keeps it open and the caller gets no success.
                this.UnbindData();
                this.ParentWindow.DialogResult = true;
                this.ParentWindow.Close();
            }
            catch (Exception ex)
            {
                // Exceptions from validating, unbinding or closing go to the exception manager and
                // do not leave the click handler.
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }
    }
}
