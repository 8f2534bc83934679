/*
 * Licensing detail panel. Its OK button closes the hosting window without setting DialogResult,
 * and its more-info button opens one of two help topics.
 */
using System.Windows;
using System.Windows.Controls;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI
{
    public partial class LicensingDetailUC : UCBase
    {
        public LicensingDetailUC()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            ParentWindow.Close();
        }

        void btnMoreInfo_Clicked(object sender, RoutedEventArgs e)
        {
            // If the trigger list has any items, the unlicensed-trigger topic opens; if it is
            // empty, the GetALicenseTopicID topic opens.
            if (this.triggersControl.Items.Count > 0)
            {
                HelpManager.OpenTopic(HelpTopics.UnlicensedTriggerTopicID);
            }else
            {
                HelpManager.OpenTopic(HelpTopics.GetALicenseTopicID);
            }
        }
    }
}
