using BelveNex.Resources.SMC.GUI;
using System.Collections.Generic;

namespace BelveNex.SMC.GUI
{
    public partial class ConnectionUC : UCBase
    {
        public string DefaultConnection { private get; set; }
        public string SelectedConnection { get; private set; }
        public readonly List<string> RememberedHosts = new List<string>();

        /// <summary>
        /// Default constructor
        /// </summary>
        public ConnectionUC()
        {
            InitializeComponent();
            RememberedHosts.Clear();
        }

        /// <summary>
        /// Binds the information from the object to the Window.
        /// </summary>
        public override void BindData()
        {
            // Items are appended, not replaced, so BindData should run once per instance or the
            // list shows duplicate hosts.
            foreach (string connection in RememberedHosts)
            {
                cboConnections.Items.Add(connection);
            }

            // A non-blank DefaultConnection wins over the remembered hosts. Without one, the first
            // remembered host is preselected, and an empty list selects nothing.
            if (!string.IsNullOrWhiteSpace(DefaultConnection))
            {
                cboConnections.Text = DefaultConnection;
            }
            else if (RememberedHosts.Count > 0)
            {
                cboConnections.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Unbinds the information from the Window to the object.
        /// </summary>
        public override void UnbindData()
        {
            // A picked list item takes precedence over typed text. Typed text is trimmed before it
            // is kept.
            if (cboConnections.SelectedItem != null)
            {
                this.SelectedConnection = cboConnections.SelectedItem.ToString();
            }
            else
            {
                this.SelectedConnection = cboConnections.Text.Trim();
            }
        }

        /// <summary>
        /// Validates the data prior unbinding it to this object.
        /// </summary>
        public override bool ValidateData()
        {
            // Fails only when nothing is typed and nothing is selected.
            if (string.IsNullOrWhiteSpace(cboConnections.Text) && cboConnections.SelectedItem == null)
            {
                lblError.Text = R.ConnectErrorMessage;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handles the Click event of the btnOK control.
        /// </summary>
        private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!ValidateData())
                return;

            // SelectedConnection is set only here, so after Cancel it keeps its previous value,
            // null on a new instance.
            UnbindData();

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
    }
}
