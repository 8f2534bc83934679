/*
 * Turns a GeneralEventConstruct into a row of display strings for a general events grid,
 * localizing the event type and status and converting the event time to local time.
 * GetLocalizedFieldName supplies column headers for six of its properties.
 */
namespace BelveNex.SMC.GUI.Constructs
{
    using System;

    using BelveNex.Constructs.v11;
    using BelveNex.Resources.SMC;
    using BelveNex.Resources.SMC.GUI;
    using R = BelveNex.Resources.SMC.GUI.R;

    public class TabularGeneralEventsConstruct
    {
        public string EventID { get; private set; }

        public string ConstructID { get; private set; }

        public DateTime DateTime { get; private set; }

        public string Text { get; private set; }

        public string EventType { get; private set; }

        public string Status { get; private set; }

        public string User { get; private set; }

        public string RecordData { get; private set; }

        /// <summary>
        /// user is stored as given rather than taken from the event.
        /// </summary>
        public TabularGeneralEventsConstruct(GeneralEventConstruct generalEventConstruct, string user)
        {
            EventID = generalEventConstruct.ID;
            ConstructID = generalEventConstruct.PrimaryConstructID;
            // ToLocalTime treats a value of Unspecified kind as UTC and returns a value of Local
            // kind unchanged.
            DateTime = generalEventConstruct.EventDateTime.ToLocalTime();
            Text = generalEventConstruct.EventText;
            // Both enum values go through LocalizedEnumConverter, so the row holds display text
            // rather than the enum values themselves.
            EventType = LocalizedEnumConverter.GetLocalizedFieldName(generalEventConstruct.EventType);
            Status = LocalizedEnumConverter.GetLocalizedFieldName(generalEventConstruct.StatusType);
            // Null data becomes an empty string, so RecordData is never null.
            if (string.IsNullOrEmpty(generalEventConstruct.Data))
            {
                RecordData = string.Empty;
            }
            else
            {
                RecordData = generalEventConstruct.Data;
            }

            User = user;
        }

        /// <summary>
        /// User and RecordData have no case here, so they, any unknown name and any differently
        /// cased name all return an empty string.
        /// </summary>
        public static string GetLocalizedFieldName(string fieldName)
        {
            string returnValue = string.Empty;

            switch (fieldName)
            {
                case "EventID":
                    returnValue = R.CodeCommonPropertyEventID;
                    break;

                case "ConstructID":
                    returnValue = R.CodeCommonPropertyContructID;
                    break;

                case "DateTime":
                    returnValue = R.CodeCommonPropertyDateTime;
                    break;

                case "Text":
                    returnValue = R.CodeCommonPropertyText;
                    break;

                case "EventType":
                    returnValue = R.CodeCommonPropertyEventType;
                    break;

                case "Status":
                    returnValue = R.CodeCommonPropertyStatus;
                    break;
            }

            return returnValue;
        }
    }
}
