// Stand-in for Actipro's ActiproSoftware.Windows.PropertyChangedRoutedEventArgs<T>: the
// arguments of a routed event raised when a control's value changes.
using System;
using System.Windows;

namespace ActiproSoftware.Windows
{
    public class PropertyChangedRoutedEventArgs<T> : RoutedEventArgs
    {
        public PropertyChangedRoutedEventArgs(RoutedEvent routedEvent, T oldValue, T newValue)
            : base(routedEvent)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((EventHandler<PropertyChangedRoutedEventArgs<T>>)genericHandler)(genericTarget, this);
        }
    }
}
