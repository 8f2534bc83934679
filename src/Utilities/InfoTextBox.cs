using System.Windows.Controls;

namespace BelveNex.SMC.GUI.Utilities
{
    /// <summary>
    /// The text box the agent selection uses to type a filter in; it is used as a plain TextBox.
    /// </summary>
    public class InfoTextBox : TextBox
    {
    }
}
