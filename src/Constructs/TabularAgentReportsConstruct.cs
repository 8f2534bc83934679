/*
 * Turns an AutomationConstruct into a row of display strings for a tabular agent report,
 * localizing enum values and converting stored times to local time. The constructor picks Type,
 * Status and Dependencies by branch. Report agents get their construct type and no status, while
 * other agents get their agent type and a connected or offline status. GetLocalizedFieldName gives
 * the column header for each property name.
 */
namespace BelveNex.SMC.GUI.Constructs
{
    using System;

    using BelveNex.Constructs.v11;
    using BelveNex.Resources.SMC;
    using BelveNex.Resources.SMC.GUI;
    using R = BelveNex.Resources.SMC.GUI.R;

    public class TabularAgentReportsConstruct
    {
        public string ID { get; private set; }

        public string Name { get; private set; }

        public string Type { get; private set; }

        public string CreatedBy { get; private set; }

        public DateTime CreatedOn { get; private set; }

        public DateTime ModifiedOn { get; private set; }

        public string Enabled { get; private set; }

        public string Status { get; private set; }

        public string CompletionState { get; private set; }

        public string Notes { get; private set; }

        /// <summary>
        /// Unlike the other properties, this one has a public setter, so callers may replace the
        /// value the constructor chose.
        /// </summary>
        public string Dependencies { get; set; }

        /// <summary>
        /// userName is shown as CreatedBy as given and is not read from the construct. connected
        /// and agentType matter only when the construct is not a Report_Agent.
        /// </summary>
        public TabularAgentReportsConstruct(AutomationConstruct objectConstruct, bool connected, AgentType agentType, string userName)
        {
            ID = objectConstruct.ID;
            CompletionState = LocalizedEnumConverter.GetLocalizedFieldName(objectConstruct.CompletionState);
            CreatedBy = userName;
            // ToLocalTime treats a value of Unspecified kind as UTC and returns a value of Local
            // kind unchanged.
            CreatedOn = objectConstruct.CreatedOn.ToLocalTime();
            Enabled = LocalizedEnumConverter.GetLocalizedFieldName(objectConstruct.Enabled);
            ModifiedOn = objectConstruct.ModifiedOn.ToLocalTime();
            Name = objectConstruct.Name;
            Notes = objectConstruct.Notes;
            if (objectConstruct.Type == ConstructType.Report_Agent)
            {
                Status = string.Empty;
                Type = LocalizedEnumConverter.GetLocalizedFieldName(objectConstruct.Type);
                Dependencies = R.CodeCommonSeeDetails;
            }
            else
            {
                Type = LocalizedEnumConverter.GetLocalizedFieldName(agentType);
                if (connected)
                {
                    Status = R.CodeCommonStatusConnected;
                }
                else
                {
                    Status = R.CodeCommonStatusOffline;
                }
                // A management console gets no dependency text, and every other agent type gets
                // the see-details text.
                if (agentType == AgentType.ManagementConsole)
                {
                    Dependencies = string.Empty;
                }
                else
                {
                    Dependencies = R.CodeCommonSeeDetails;
                }
            }
        }

        /// <summary>
        /// Column names must match property names exactly, including case. A name with no case, for
        /// example "id", returns an empty string.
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

                case "Status":
                    returnValue = R.CodeCommonPropertyStatus;
                    break;

                case "CompletionState":
                    returnValue = R.CodeCommonPropertyCompletionState;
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
