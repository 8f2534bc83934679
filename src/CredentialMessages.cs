/*
 * Event argument types that carry a list of credential constructs or a list of vault connection
 * constructs. Each type has an IsError flag that defaults to false, and both expose read-only
 * properties set once in the constructor.
 */
using BelveNex.Constructs.v11;
using System;
using System.Collections.Generic;

namespace BelveNex.SMC.GUI
{
    public class CredentialsEventArgs : EventArgs
    {
        public List<CredentialConstruct> List { get; private set; }
        public bool IsError { get; private set; }
        public CredentialsEventArgs(List<CredentialConstruct> list, bool isError = false)
        {
            List = list;
            IsError = isError;
        }
    }

    public class VaultConnectionsEventArgs : EventArgs
    {
        public List<VaultConnectionConstruct> List { get; private set; }
        public bool IsError { get; private set; }
        public VaultConnectionsEventArgs(List<VaultConnectionConstruct> list, bool isError = false)
        {
            List = list;
            IsError = isError;
        }
    }

}
