/*
 * Event arguments carrying one untyped object, set only in the constructor, which handlers must
 * cast.
 */
using System;

namespace BelveNex.SMC.GUI
{
    public class GenericObjectEventArgs : EventArgs
    {
        public object GenericObject { get; private set; }
        public GenericObjectEventArgs(object genericObject)
        {
            GenericObject = genericObject;
        }
    }

}
