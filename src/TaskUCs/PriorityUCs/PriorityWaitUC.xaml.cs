/*
 * Wraps the numeric input for the priority wait time-out as an int; the getter drops any fraction
 * through an explicit cast.
 */
using System.Windows.Controls;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.TaskUCs.PriorityUCs
{
	/// <summary>
	/// Interaction logic for PriorityWaitUC.xaml
	/// </summary>
    public partial class PriorityWaitUC : UserControl
	{
        #region Internal Properties

        internal int Value
        {
            get { return (int) this.numPriorityWaitTimeOut.Value; }
            set { this.numPriorityWaitTimeOut.Value = value; }
        }

        #endregion


        #region Constructors

        public PriorityWaitUC()
		{
			// Required to initialize variables
			InitializeComponent();
		}

        #endregion
	}
}
