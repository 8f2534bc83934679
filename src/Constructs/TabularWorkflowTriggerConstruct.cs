/*
 * Holds one row for a table of workflows and their trigger conditions, with all six fields kept as
 * plain strings behind private setters. The static GetLocalizedFieldName turns a property name
 * into header text.
 */
using System;
using BelveNex.Resources.SMC;

namespace BelveNex.SMC.GUI.Constructs
{

	public class TabularWorkflowTriggerConstruct
	{
		public string ID { private set; get; }
		public string Name { private set; get; }
		public string Path { private set; get; }
		public string ConditionID { private set; get; }
		public string ConditionName { private set; get; }
		public string ConditionType { private set; get; }

		/// <summary>
		/// Copies the six arguments as given, with no checks, so nulls or empty strings are stored
		/// unchanged.
		/// </summary>
		public TabularWorkflowTriggerConstruct (string id, string name, string path, string conditionID, string conditionName, string conditionType)
		{
			ID = id;
			Name = name;
			Path = path;
			ConditionID = conditionID;
			ConditionName = conditionName;
			ConditionType = conditionType;
		}

		/// <summary>
		/// Covers exactly the six property names, case-sensitively; any other name, or null,
		/// returns String.Empty.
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
			case "Path":
				{
					result = BelveNex.Resources.SMC.GUI.R.CodeCommonPropertyPath;
				}
				break;
			case "ConditionID": 
				{
					result = BelveNex.Resources.SMC.GUI.R.CodeCommonPropertyConditionID;
				}
				break;
			case "ConditionName": 
				{
					result = BelveNex.Resources.SMC.GUI.R.CodeCommonPropertyConditionName;
				}
				break;
			case "ConditionType": 
				{
					result = BelveNex.Resources.SMC.GUI.R.CodeCommonPropertyConditionType;
				}
				break;
			}
			return result;
		}
	}
}
