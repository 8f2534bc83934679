/*
 * Confirmation dialog body for deploying, upgrading or uninstalling an agent on a named computer.
 * The constructor picks message texts from resources by the AgentInstall value and hides the
 * apply-to-all check box for upgrade and uninstall. OK closes the hosting window with DialogResult
 * true, Cancel closes it with false, and any exception goes to the shared exception handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Resources.SMC.GUI;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI
{
    
    public partial class DeploymentConfirmationUC : UCBase
    {
        public DeploymentConfirmationUC(string computerName, string version, AgentInstall agentInstall)
        {
            InitializeComponent();

           

            // Deploy and any unlisted value share the default branch, so an unlisted value is
            // treated as a deployment, with version text and a visible check box.
            switch(agentInstall)
            {
                case AgentInstall.Uninstall:
                    lblVersionNumber.Text = string.Format(R.CustomDialogsUninstallConfirmationMessageFormat, computerName);
                    txtFirst.Text = R.DeploymentUninstallConfirmationUCDescription;
                    txtSecond.Text = R.DeploymentUninstallConfirmationUCDescript;
                    chkAll.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case AgentInstall.Upgrade:
                    lblVersionNumber.Text = R.CustomDialogsUpgradeConfirmationMessage;
                    txtFirst.Text = R.DeploymentUpgradeConfirmationUCDescription;
                    txtSecond.Text = R.DeploymentUpgradeConfirmationUCDescript;
                    chkAll.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case AgentInstall.Deploy:
                default:
                    // A null or empty version passes through unchanged and formats as nothing;
                    // otherwise it is wrapped, e.g. "5.1" becomes " (<version label> 5.1)" with a
                    // leading space, and then goes into the message format as its second argument.
                    if (!string.IsNullOrEmpty(version))
                    {
                        version = string.Format(" ({0} {1})", R.CustomDialogsDeploymentConfirmationVersion, version);
                    }

                    lblVersionNumber.Text = string.Format(R.CustomDialogsDeploymentConfirmationMessageFormat, computerName, version);
                    txtFirst.Text = R.DeploymentConfirmationUCDescription;
                    txtSecond.Text = R.DeploymentConfirmationUCDescript;
                    break;
            }
        }

        /// <summary>
        /// Read from the check box even when the box is collapsed, so upgrade and uninstall report
        /// whatever state the box holds.
        /// </summary>
        public bool ApplyToAll
        {
            get { return this.chkAll.IsChecked.Value; }
        }

        void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ParentWindow.DialogResult = true;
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
