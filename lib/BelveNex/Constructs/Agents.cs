using System;
using System.Collections.Generic;

namespace BelveNex.Constructs.v11
{
    public class AgentConstruct : AutomationConstruct
    {
        public AgentConstruct()
        {
            Type = ConstructType.Agent;
        }

        public AgentType AgentType { get; set; }
    }

    public class AgentGroupConstruct : AutomationConstruct
    {
        public AgentGroupConstruct()
        {
            Type = ConstructType.AgentGroup;
        }

        public List<string> AgentIDs { get; set; } = new List<string>();
    }

    /// <summary>
    /// One live connection to the server: an agent, or a workflow-control client.
    /// </summary>
    public class ConnectionInformation
    {
        public ConnectionType Type { get; set; }
        public string AgentID { get; set; }
    }

    /// <summary>
    /// A server the console can connect to.
    /// </summary>
    public class Connection
    {
        public string HostName { get; set; }
    }

    /// <summary>
    /// The operating system the console runs on.
    /// </summary>
    public class OSVersion
    {
    }
}
