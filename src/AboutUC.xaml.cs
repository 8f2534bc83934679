using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Utilities.v11;
using System.IO;
using BelveNex.Resources.SMC.GUI;
using BelveNex.Constructs.v11;

namespace BelveNex.SMC.GUI
{
    public partial class AboutUC : UCBase
    {
        public AboutUC(string ServerTypeMessage)
        {
            InitializeComponent();

            // A null or empty message keeps whatever text the label already has.
            if (!string.IsNullOrEmpty(ServerTypeMessage))
            {
                lblServerTypeString.Text = ServerTypeMessage;
            }
        }

        public override void BindData()
        {
            ParentWindow.ShowTitleBar = false;

            string buildnumber = string.Empty;
            string betaversion = string.Empty;
            lblCopyright.Text = string.Format(BelveNex.Resources.SMC.GUI.R.AboutUsCopyrightFormat, "2023");

            StringBuilder strbld = new StringBuilder();
            strbld.Append(string.Format("{0}", "22.1.0.64"));

            try
            {
                string buildfile = InfoManager.GetExePath() + "buildinfo.inf";
                if (File.Exists(buildfile) == true)
                {
                    byte[] data = new byte[2056];
                    Encoding defaultEncoding = Encoding.UTF8;
                    FileStream stream = FileUtilities.OpenRead(buildfile);
                    stream.Read(data, 0, 2056);
                    string tempData = defaultEncoding.GetString(data, 0, Convert.ToInt32(stream.Length));
                    tempData = tempData.Trim();
                    // Splitting on both CR and LF yields empty entries between lines; each of
                    // these splits into a single empty key that matches nothing.
                    string[] values = tempData.Split("\r\n".ToCharArray());
                    for (int i = 0; i < values.Length; i++)
                    {
                        string[] keypair = values[i].Split('=');
                        // x steps by two (the loop increment plus the one in the body), so even
                        // indexes are keys and odd indexes are values. Keys match
                        // case-insensitively, so "BuildNumber=123" sets buildnumber to "123".
                        for (int x = 0; x < keypair.Length; x++)
                        {
                            if (keypair[x].ToUpper() == "BUILDNUMBER") { buildnumber = keypair[(x + 1)]; }
                            else if (keypair[x].ToUpper() == "BETAVERSION") { betaversion = keypair[(x + 1)]; }
                            x++;
                        }
                    }
                    // The suffix takes one of three forms: build only gives " (<build label>
                    // 123)", beta only gives " (B2)", and both give " (<build label> 123, B2)".
                    if (buildnumber != string.Empty || betaversion != string.Empty)
                    {
                        if (buildnumber != string.Empty) { strbld.Append(" (" + BelveNex.Resources.SMC.GUI.R.AboutUsBuild + " " + buildnumber); }
                        if (betaversion != string.Empty)
                        {
                            if (buildnumber == string.Empty) { strbld.Append(" (" + betaversion); }
                            else
                            {
                                strbld.Append(", " + betaversion);
                            }
                        }
                        strbld.Append(")");
                    }
                }
            }
            catch
            {
            }

            lblVersion.Text = strbld.ToString();
            // The title uses only the text before the first dot of the version, here "22".
            ParentWindow.Title = string.Format("{0} {1}", BelveNex.Resources.SMC.GUI.R.AboutUsServerType, "22.1.0.64".Substring(0, "22.1.0.64".IndexOf('.')));
            
            // Set the focus on the button that on the splash screen
            btnSplash.Focus();
        }

        private void btnSplash_Click(object sender, RoutedEventArgs e)
        {
            ParentWindow.Close();
        }

        #region Private variables

        #endregion
    }
}
