/*
 * Event data for the edit pane's events: the exception an editor reports instead of throwing it,
 * and whether the host's main window should be shown.
 */
using System;

namespace BelveNex.Triggers.UI
{
    public class TriggerUIErrorEventArgs : EventArgs
    {
        public TriggerUIErrorEventArgs(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; private set; }
    }

    public class ToggleEditorVisibilityEventArgs : EventArgs
    {
        public ToggleEditorVisibilityEventArgs(bool showWindow)
        {
            ShowWindow = showWindow;
        }

        /// <summary>
        /// True shows the host's main window again; false hides it.
        /// </summary>
        public bool ShowWindow { get; private set; }
    }
}
