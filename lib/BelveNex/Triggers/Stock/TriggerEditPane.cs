using System;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Triggers.Stock.UI.Editors;
using BelveNex.Triggers.UI;

namespace BelveNex.Triggers.Stock.UI
{
    /// <summary>
    /// Hosts a stock trigger's editor. Errors of the editor are raised through UIError.
    /// </summary>
    public class TriggerEditPane : ContentControl, ITriggerEditPane
    {
        private readonly TriggerEditor m_Editor;

        public TriggerEditPane(TriggerEditor editor)
        {
            m_Editor = editor;
            Content = editor;
        }

        public event EventHandler<TriggerUIErrorEventArgs> UIError;

        public event EventHandler<ToggleEditorVisibilityEventArgs> ToggleEditorVisibility;

        public object TriggerEditor
        {
            get { return m_Editor; }
        }

        public bool ShowEditor
        {
            get { return m_Editor.Visibility == Visibility.Visible; }
            set { m_Editor.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public void LoadFrom(IBinder binder)
        {
            TriggerBinder triggerBinder = binder as TriggerBinder;
            if (triggerBinder == null)
            {
                RaiseUIError(new ArgumentException("The binder was not made by the trigger library.", "binder"));
                return;
            }

            m_Editor.Load(triggerBinder);
        }

        /// <summary>
        /// The settings as edited. Call Validate first: a value that does not fit its setting
        /// makes this throw.
        /// </summary>
        public IBinder GetBinder()
        {
            return m_Editor.CreateBinder();
        }

        /// <summary>
        /// False, with the reason raised through UIError, when a value does not fit its setting.
        /// </summary>
        public bool Validate()
        {
            try
            {
                m_Editor.CreateBinder();
                return true;
            }
            catch (FormatException ex)
            {
                RaiseUIError(ex);
                return false;
            }
            catch (OverflowException ex)
            {
                RaiseUIError(ex);
                return false;
            }
        }

        protected void RaiseUIError(Exception error)
        {
            if (UIError != null)
            {
                UIError(this, new TriggerUIErrorEventArgs(error));
            }
        }

        protected void RaiseToggleEditorVisibility(bool showWindow)
        {
            if (ToggleEditorVisibility != null)
            {
                ToggleEditorVisibility(this, new ToggleEditorVisibilityEventArgs(showWindow));
            }
        }
    }
}
