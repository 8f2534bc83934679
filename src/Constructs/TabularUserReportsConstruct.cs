/*
 * Turns an AutomationConstruct into a row of display strings for a tabular user report, with
 * localized type and enabled values and local times. The constructor picks what Dependencies shows
 * from the construct type and from one specific ID. GetLocalizedFieldName gives column headers by
 * property name.
 */
namespace BelveNex.SMC.GUI.Constructs
{
    using System;

    using BelveNex.Constructs.v11;
    using BelveNex.Resources.SMC;
    using BelveNex.Resources.SMC.GUI;
    using R = BelveNex.Resources.SMC.GUI.R;

    public class TabularUserReportsConstruct
    {
        public string ID { get; private set; }

        public string Name { get; private set; }

        public string Type { get; private set; }

        public string CreatedBy { get; private set; }

        public DateTime CreatedOn { get; private set; }

        public DateTime ModifiedOn { get; private set; }

        public string Enabled { get; private set; }

        public string Notes { get; private set; }

        public string Dependencies { get; private set; }

        /// <summary>
        /// userName becomes CreatedBy as given, and the construct's own fields supply the rest.
        /// </summary>
        public TabularUserReportsConstruct(AutomationConstruct objectConstruct, string userName)
        {
            ID = objectConstruct.ID;
            CreatedBy = userName;
            CreatedOn = objectConstruct.CreatedOn.ToLocalTime();
            Enabled = LocalizedEnumConverter.GetLocalizedFieldName(objectConstruct.Enabled);
            ModifiedOn = objectConstruct.ModifiedOn.ToLocalTime();
            Name = objectConstruct.Name;
            Notes = objectConstruct.Notes;
            Type = LocalizedEnumConverter.GetLocalizedFieldName(objectConstruct.Type);
            // The type test runs first, so a Report_User construct gets the see-users text even if
            // its ID matches the value below.
            if (objectConstruct.Type == ConstructType.Report_User)
            {
                Dependencies = R.CodeCommonSeeUsers;
            }
            else if (objectConstruct.ID == "{6AD627E8-373B-4104-81B7-9670A9D2F430}")
            {
                Dependencies = string.Empty;
            }
            else
            {
                Dependencies = R.CodeCommonSeeGroups;
            }
        }

        /// <summary>
        /// Keys are property names matched exactly, including case. Any name without a case returns
        /// an empty string.
        /// </summary>
        public static string GetLocalizedFieldName(string fieldName)
        {
            string returnValue = string.Empty;

            switch (fieldName)
            {
                case "ID":
                    returnValue = R.CodeCommonPropertyID;
                    break;

                case "Name":
                    returnValue = R.CodeCommonPropertyName;
                    break;

                case "Type":
                    returnValue = R.CodeCommonPropertyType;
                    break;

                case "CreatedBy":
                    returnValue = R.CodeCommonPropertyCreatedBy;
                    break;

                case "CreatedOn":
                    returnValue = R.CodeCommonPropertyCreatedOn;
                    break;

                case "ModifiedOn":
                    returnValue = R.CodeCommonPropertyModifiedOn;
                    break;

                case "Enabled":
                    returnValue = R.CodeCommonPropertyEnabled;
                    break;

                case "Notes":
                    returnValue = R.CodeCommonPropertyNotes;
                    break;

                case "Dependencies":
                    returnValue = R.CodeCommonPropertyDependencies;
                    break;
            }

            return returnValue;
        }
    }
}
