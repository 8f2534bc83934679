/*
 * Turns one AutomationObjectInfoConstruct into a row of display strings and local times for a
 * table of repository content, with the user name and path supplied by the caller. Both
 * constructors set CreatedBy and Path, then call SetProperties, which copies the remaining fields
 * and converts enum values through LocalizedEnumConverter; the agent overload afterwards
 * overwrites Type. The static GetLocalizedFieldName turns a property name into its column header
 * text. The file also declares serializable enums whose members carry an EnumMember attribute with
 * a NameResourceName, covering chart controls, dashboard themes and colours, list time scopes and
 * a success filter.
 */
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC;
using System;

namespace BelveNex.SMC.GUI.Constructs
{

	public class TabularRepositoryContentConstruct
	{
		/// <summary>
		/// Every property has a private setter and SetProperties is private, so a row can only be
		/// filled by the constructors and stays fixed afterwards.
		/// </summary>
		public string ID { private set; get; }
		public string Name { private set; get; }
		public string Type { private set; get; }
		public string Path { private set; get; }
		public string CreatedBy { private set; get; }
		/// <summary>
		/// CreatedOn and ModifiedOn hold the source times after ToLocalTime, so they already
		/// display in the machine's local zone.
		/// </summary>
		public DateTime CreatedOn { private set; get; }
		public DateTime ModifiedOn { private set; get; }
		public string TriggerType { private set; get; }
		/// <summary>
		/// Enabled and Empty are strings, not booleans, because they hold either localized or
		/// converted text, or String.Empty where the column does not apply.
		/// </summary>
		public string Enabled { private set; get; }
		public string Empty { private set; get; }
		public string CompletionState { private set; get; }
		public string Notes { private set; get; }

		public TabularRepositoryContentConstruct (AutomationObjectInfoConstruct objectInfoConstruct, string userName, string path)
		{
			this.CreatedBy = userName;
			this.Path = path;
			this.SetProperties (objectInfoConstruct);
		}

        /// <summary>
        /// SetProperties must run before the switch, because it sets Type from AutomationObjectType
        /// and the switch then overwrites it; for any AgentType other than Task or Process, the
        /// localized object type from SetProperties is kept.
        /// </summary>
        public TabularRepositoryContentConstruct(AutomationObjectInfoConstruct objectInfoConstruct, string userName, string path, AgentType agentType)
        {
            this.CreatedBy = userName;
            this.Path = path;
            this.SetProperties(objectInfoConstruct);
            switch (agentType)
            {
                case AgentType.Task:
                    this.Type = R.ConstructTypeAgentTask;
                    break;

                case AgentType.Process:
                    this.Type = R.ConstructTypeAgentProcess;
                    break;
            }
        }

        /// <summary>
        /// Reads objectInfoConstruct without a null check, so passing null throws a
        /// NullReferenceException on the first member access.
        /// </summary>
        private void SetProperties (AutomationObjectInfoConstruct objectInfoConstruct)
		{
			this.ID = objectInfoConstruct.ID;
			this.CreatedOn = objectInfoConstruct.CreatedOn.ToLocalTime ();
			this.Type = LocalizedEnumConverter.GetLocalizedFieldName (objectInfoConstruct.AutomationObjectType);
			// Groups and workflows get a blank Empty column; every other type shows the source
			// Empty value's ToString text.
			if ((objectInfoConstruct.AutomationObjectType == ConstructType.Group) || (objectInfoConstruct.AutomationObjectType == ConstructType.Workflow)) {
				this.Empty = String.Empty;
			} else {
				this.Empty = objectInfoConstruct.Empty.ToString ();
			}
			this.Enabled = LocalizedEnumConverter.GetLocalizedFieldName (objectInfoConstruct.Enabled);
			this.ModifiedOn = objectInfoConstruct.ModifiedOn.ToLocalTime ();
			this.Name = objectInfoConstruct.Name;
			this.Notes = objectInfoConstruct.Notes;
			// Chooses one of three cases: a Trigger shows both TriggerType and CompletionState; a
			// Group, Workflow, Task or WorkflowItem shows neither; any other type shows only
			// CompletionState. For example, a Task row has both cells blank, while a Trigger row
			// has both filled in.
			if (objectInfoConstruct.AutomationObjectType == ConstructType.Trigger) {
				this.TriggerType = LocalizedEnumConverter.GetLocalizedFieldName (objectInfoConstruct.TriggerType);
				this.CompletionState = LocalizedEnumConverter.GetLocalizedFieldName (objectInfoConstruct.CompletionState);
			} else if ((objectInfoConstruct.AutomationObjectType == ConstructType.Group) || (objectInfoConstruct.AutomationObjectType == ConstructType.Workflow) || (objectInfoConstruct.AutomationObjectType == ConstructType.Task) || (objectInfoConstruct.AutomationObjectType == ConstructType.WorkflowItem)) {
				this.TriggerType = String.Empty;
				this.CompletionState = String.Empty;
			} else {
				this.TriggerType = String.Empty;
				this.CompletionState = LocalizedEnumConverter.GetLocalizedFieldName (objectInfoConstruct.CompletionState);
			}
		}

		/// <summary>
		/// Each case label is one of this class's twelve property names, compared case-sensitively,
		/// so a property name maps straight to its header. Any other input, including null, matches
		/// no case and returns String.Empty.
		/// </summary>
		public static string GetLocalizedFieldName (string fieldName)
		{
			string result = String.Empty;
			switch (fieldName) {
			case "ID": 
				{
					result = BelveNex.Resources.SMC.GUI.R.CodeCommonPropertyID;
				}
				break;
			case "Name": 
				{
					result = BelveNex.Resources.SMC.GUI.R.CodeCommonPropertyName;
				}
				break;
			case "Type": 
				{
					result = BelveNex.Resources.SMC.GUI.R.CodeCommonPropertyType;
				}
				break;
			case "Path":
				{
					result = BelveNex.Resources.SMC.GUI.R.CodeCommonPropertyPath;
				}
				break;
			case "CreatedBy":
				{
					result = BelveNex.Resources.SMC.GUI.R.CodeCommonPropertyCreatedBy;
				}
				break;
			case "CreatedOn": 
				{
					result = BelveNex.Resources.SMC.GUI.R.CodeCommonPropertyCreatedOn;
				}
				break;
			case "ModifiedOn": 
				{
					result = BelveNex.Resources.SMC.GUI.R.CodeCommonPropertyModifiedOn;
				}
				break;
			case "TriggerType": 
				{
					result = BelveNex.Resources.SMC.GUI.R.CodeCommonPropertyTriggerType;
				}
				break;
			case "Enabled": 
				{
					result = BelveNex.Resources.SMC.GUI.R.CodeCommonPropertyEnabled;
				}
				break;
			case "Empty": 
				{
					result = BelveNex.Resources.SMC.GUI.R.CodeCommonPropertyEmpty;
				}
				break;
			case "CompletionState": 
				{
					result = BelveNex.Resources.SMC.GUI.R.CodeCommonPropertyCompletionState;
				}
				break;
			case "Notes": 
				{
					result = BelveNex.Resources.SMC.GUI.R.CodeCommonPropertyNotes;
				}
				break;
			}
			return result;
		}
	}

    /// <summary>
    /// The explicit numbers, not the order of declaration, give each member its value:
    /// CircularGauge is 0 although it is listed second, and Timeline is 4. Renumbering a member
    /// changes which value it stands for.
    /// </summary>
    [Serializable()]
    public enum CounterControlType
    {
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName = "CodeChartSemiCircularGauge")]
        SemiCircularGauge = 3,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName = "CodeChartCircularGauge")]
        CircularGauge = 0,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName = "CodeChartLinearGauge")]
        LinearGauge = 2,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName = "CodeChartDigital")]
        Digital = 1,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName = "CodeChartTimeline")]
        Timeline = 4
    }
    /// <summary>
    /// No values are given, so Circular, Clipped_Rectangle and Rounded_Rectangle are 0, 1 and 2;
    /// inserting a member ahead of others shifts the values after it.
    /// </summary>
    [Serializable()]
    public enum DashboardThemesType
    {
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName = "CodeChartCircular")]
        Circular,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName = "CodeChartClippedRectangle")]
        Clipped_Rectangle,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName = "CodeChartRoundedRectangle")]
        Rounded_Rectangle
    }
    [Serializable()]
    public enum DashboardThemesColor
    {
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName="CodeColorBlue")]
        Blue,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName="CodeColorGray")]
        Gray,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName="CodeColorGreen")]
        Green,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName="CodeColorRed")]
        Red,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName="CodeColorWhite")]
        White
    }
    /// <summary>
    /// Implicit values run from Last_Hour = 0 to Last_Month = 3 in declaration order.
    /// </summary>
    [Serializable()]
    public enum ListScope
    {
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName = "CodeListScopeLastHour")]
        Last_Hour,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName = "CodeListScopeLastDay")]
        Last_Day,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName = "CodeListScopeLastWeek")]
        Last_Week,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName = "CodeListScopeLastMonth")]
        Last_Month
    }

    /// <summary>
    /// OnlySuccess and OnlyFailure take their display names from the success true/false resource
    /// entries rather than from list-specific ones; All is 0 and therefore the default.
    /// </summary>
    [Serializable()]
    public enum ListViewableItems
    {
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName = "CodeListViewableItemsAll")]
        All,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName = "CodeConstructSuccessTrueNoFlair")]
        OnlySuccess,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName = "CodeConstructSuccessFalseNoFlair")]
        OnlyFailure
    }
}
