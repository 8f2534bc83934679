/*
 * Warning dialog content that shows a title and a list of messages and closes its parent window
 * with a yes or no DialogResult.
 */
#region Using...

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Utilities.v11;
using BelveNex.Resources.SMC.GUI;

#endregion

namespace BelveNex.SMC.GUI
{
    public partial class WarningListViewUC : UCBase
    {
        public List<string> ErrorMessageList { get; set; }
        public string ErrorMessageTitle { get; set; }

        public WarningListViewUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The header keeps its XAML text unless a non-empty title is given; messages are appended
        /// after any items already in the list.
        /// </summary>
        public override void BindData()
        {
            if (!string.IsNullOrEmpty(ErrorMessageTitle))
            {
                lblHeader.Text = ErrorMessageTitle;
            }

            if (ErrorMessageList != null)
            {
                for (int _index = 0; _index < ErrorMessageList.Count; ++_index)
                {
                    warningDescriptionList.Items.Add(ErrorMessageList[_index]);
                }
            }
        }

        //turns the warning into an OK-only message box
        public void MakeOKMessageBoxType()
        {
            // Only Yes remains, relabelled OK, so the dialog can only return true.
            btnNo.Visibility = System.Windows.Visibility.Collapsed;
            btnYes.Content = R.CommonOk;
        }

        /// <summary>
        /// Closes ParentWindow with DialogResult true; btnNo_Click does the same with false.
        /// </summary>
        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ((Window)ParentWindow).DialogResult = true;
                ((Window)ParentWindow).Close();
            }
            catch (Exception ex)
            {
                BelveNex.Utilities.v11.ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ((Window)ParentWindow).DialogResult = false;
                ((Window)ParentWindow).Close();
            }
            catch (Exception ex)
            {
                BelveNex.Utilities.v11.ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }
    }
}
