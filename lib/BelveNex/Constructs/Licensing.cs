using System;
using System.Drawing;

namespace BelveNex.Constructs.v11.Licensing
{
    /// <summary>
    /// An action (a task step kind) and whether the licence allows it.
    /// </summary>
    public class ActionLicenseConstruct
    {
        public string Label { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public Icon ImageIcon { get; set; }
    }
}
