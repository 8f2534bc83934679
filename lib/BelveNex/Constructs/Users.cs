using System;
using System.Collections.Generic;

namespace BelveNex.Constructs.v11
{
    public class UserConstruct : AutomationConstruct
    {
        /// <summary>
        /// The Password value that marks a user whose password the directory (AD) checks.
        /// </summary>
        private const string ValidateByADMarker = "<!*!>";

        public UserConstruct()
        {
            Type = ConstructType.User;
        }

        public string Username { get; set; }

        /// <summary>
        /// A new password in clear text, set only when the user typed one.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// The stored (encrypted) password.
        /// </summary>
        public string CipherPassword { get; set; }

        public string WorkflowFolderID { get; set; }
        public string TaskFolderID { get; set; }
        public string ConditionFolderID { get; set; }
        public string ProcessFolderID { get; set; }

        /// <summary>
        /// True when the directory checks this user's password rather than the server.
        /// </summary>
        public bool ShouldValidateByAD()
        {
            return Password == ValidateByADMarker || CipherPassword == ValidateByADMarker;
        }
    }

    public class UserGroupConstruct : AutomationConstruct
    {
        public UserGroupConstruct()
        {
            Type = ConstructType.UserGroup;
        }

        public List<string> UserIDs { get; set; } = new List<string>();
    }
}
