namespace BelveNex.SMC.GUI.Constructs
{
    using System;

    using BelveNex.Constructs.v11;
    using BelveNex.Resources.SMC;

    /// <summary>
    /// Read-only row of the user report's detail table: one object of a user, or one member of a
    /// user group. Values are set once in the constructor.
    /// </summary>
    public class TabularUserDetailReportConstruct
    {
        public string ID { get; private set; }

        public string Name { get; private set; }

        public string Type { get; private set; }

        public string CreatedBy { get; private set; }

        public DateTime CreatedOn { get; private set; }

        public DateTime ModifiedOn { get; private set; }

        public string Enabled { get; private set; }

        public string Notes { get; private set; }

        /// <summary>
        /// CreatedBy comes from userName, not from the info. Both dates are shown in local time.
        /// </summary>
        public TabularUserDetailReportConstruct(AutomationObjectInfoConstruct objectInfo, string userName)
        {
            ID = objectInfo.ID;
            Name = objectInfo.Name;
            Type = LocalizedEnumConverter.GetLocalizedFieldName(objectInfo.AutomationObjectType);
            CreatedBy = userName;
            CreatedOn = objectInfo.CreatedOn.ToLocalTime();
            ModifiedOn = objectInfo.ModifiedOn.ToLocalTime();
            Enabled = LocalizedEnumConverter.GetLocalizedFieldName(objectInfo.Enabled);
            Notes = objectInfo.Notes;
        }
    }
}
