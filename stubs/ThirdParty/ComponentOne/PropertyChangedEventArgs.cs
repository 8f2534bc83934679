// Stand-in for ComponentOne's C1.WPF.PropertyChangedEventArgs<T>: the new value of a property that
// changed.
using System;

namespace C1.WPF
{
    public class PropertyChangedEventArgs<T> : EventArgs
    {
        internal PropertyChangedEventArgs(T newValue)
        {
            NewValue = newValue;
        }

        public T NewValue { get; private set; }
    }
}
