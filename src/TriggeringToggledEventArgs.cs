/*
 * Event arguments carrying a single settable flag for turning triggering on or off.
 */
using System;
using System.Windows.Controls;

namespace BelveNex.SMC.GUI
{
    public class TriggeringToggledEventArgs : EventArgs
    {
        public bool EnableTriggering { get; set; }
    }

}
