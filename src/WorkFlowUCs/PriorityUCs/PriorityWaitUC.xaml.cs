/*
 * Wraps a numeric timeout box whose Value property reads the box's value cast to int and writes an
 * int back to it.
 */
using System.Windows.Controls;

namespace BelveNex.SMC.GUI.WorkFlowUCs.PriorityUCs
{
    /// <summary>
    /// Interaction logic for PriorityWaitUC.xaml
    /// </summary>
    public partial class PriorityWaitUC : System.Windows.Controls.UserControl
    {
        internal int Value
        {
            get { return (int)this.numPriorityWaitTimeOut.Value; }
            set { this.numPriorityWaitTimeOut.Value = value; }
        }
        public PriorityWaitUC()
        {
            this.InitializeComponent();
        }
    }
}
