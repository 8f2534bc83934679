using System;

namespace BelveNex.Triggers.UI
{
    /// <summary>
    /// The pane that hosts a trigger's editor. Errors inside the editor are raised through
    /// UIError rather than thrown.
    /// </summary>
    public interface ITriggerEditPane
    {
        event EventHandler<TriggerUIErrorEventArgs> UIError;

        /// <summary>
        /// Raised when the editor needs the host's main window hidden (for example while the
        /// user picks something on the screen) or shown again.
        /// </summary>
        event EventHandler<ToggleEditorVisibilityEventArgs> ToggleEditorVisibility;

        /// <summary>
        /// The editor control of the trigger type.
        /// </summary>
        object TriggerEditor { get; }

        bool ShowEditor { get; set; }

        void LoadFrom(IBinder binder);

        IBinder GetBinder();

        bool Validate();
    }
}
