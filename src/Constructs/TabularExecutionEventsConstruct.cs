/*
 * Turns an ExecutionEventConstruct into a row for an execution events grid, together with display
 * values the caller has already resolved: the object name, type, path, agent name and user name.
 * The event's result code is cast to ConstructRunResultType and kept for logic, and it is also
 * turned into localized text for display. Duration is derived from Start and End on each read.
 * GetLocalizedFieldName gives the column header for a property name.
 */
namespace BelveNex.SMC.GUI.Constructs
{
    using System;

    using BelveNex.Constructs.v11;
    using BelveNex.Resources.SMC.GUI;
    using R = BelveNex.Resources.SMC.GUI.R;
    using BelveNex.Resources.SMC;

    public class TabularExecutionEventsConstruct
    {
        public string EventID { get; private set; }

        public string ConstructID { get; private set; }

        public string Name { get; private set; }

        public string Type { get; private set; }

        public string Path { get; private set; }
        
        public DateTime Start { get; private set; }

        public string ExecutedOn { get; private set; }

        public string Result { get; private set; }

        public ConstructRunResultType ResultCode { get; private set; }

        public string ResultText { get; private set; }

        /// <summary>
        /// End has a public setter, so setting it later also changes Duration.
        /// </summary>
        public DateTime End { get; set; }

        /// <summary>
        /// Computed on each read as End minus Start. For example, Start 10:00:00 and End 10:02:30
        /// give 00:02:30. If End is earlier than Start, the result is negative.
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                return End - Start;
            }
        }

        public string InstanceID { get; private set; }

        public string TransactionID { get; private set; }

        public string WorkflowInstanceID { get; private set; }

        public string UserName { get; private set; }
        
        public TabularExecutionEventsConstruct(ExecutionEventConstruct executionEventConstruct, string objectName, string objectType, string path, string agentName, string userName)
        {
            ExecutedOn = agentName;
            ConstructID = executionEventConstruct.ConstructID;
            EventID = executionEventConstruct.ID;
            Name = objectName;
            Path = path;
            // This is an explicit cast, so a code with no named enum member still converts, and
            // the localized lookup below then receives that unnamed value.
            ResultCode = (ConstructRunResultType)executionEventConstruct.ResultCode;
            Result = LocalizedEnumConverter.GetLocalizedFieldName(ResultCode);
            ResultText = executionEventConstruct.ResultText;
            // Both Start and End are converted to local time before Duration uses them, so the
            // displayed start and end share one clock.
            Start = executionEventConstruct.StartDateTime.ToLocalTime();
            End = executionEventConstruct.EndDateTime.ToLocalTime();
            Type = objectType;
            TransactionID = executionEventConstruct.TransactionID;
            InstanceID = executionEventConstruct.InstanceID;
            WorkflowInstanceID = executionEventConstruct.WorkflowInstanceID;
            UserName = userName;
        }

        /// <summary>
        /// Keys are case-sensitive column names. The user column is looked up as "User", not as the
        /// property name UserName, so passing "UserName" returns an empty string like any unknown
        /// name.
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

                case "Name":
                    returnValue = R.CodeCommonPropertyName;
                    break;

                case "Type":
                    returnValue = R.CodeCommonPropertyType;
                    break;

                case "Path":
                    returnValue = R.CodeCommonPropertyPath;
                    break;

                case "Start":
                    returnValue = R.CodeCommonPropertyStart;
                    break;

                case "End":
                    returnValue = R.CodeCommonPropertyEnd;
                    break;

                case "Duration":
                    returnValue = R.CodeCommonPropertyDuration;
                    break;

                case "ExecutedOn":
                    returnValue = R.CodeCommonPropertyExecutedOn;
                    break;

                case "Result":
                    returnValue = R.CodeCommonPropertyResult;
                    break;

                case "ResultText":
                    returnValue = R.CodeCommonPropertyResultText;
                    break;

                case "User":
                    returnValue = R.CodeCommonPropertyUser;
                    break;

                case "TransactionID":
                    returnValue = R.CodeCommonPropertyTransactionID;
                    break;

                case "InstanceID":
                    returnValue = R.CodeCommonPropertyInstanceID;
                    break;

                case "WorkflowInstanceID":
                    returnValue = R.CodeCommonPropertyWorkflowInstanceID;
                    break;
            }

            return returnValue;
        }
    }
}
