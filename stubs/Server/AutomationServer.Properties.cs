// Stand-in for the automation server: properties with inheritance from the defaults object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BelveNex.Constructs.v11;

namespace BelveNex.ServerStandIn
{
    public partial class AutomationServer
    {
        /// <summary>
        /// The properties of one object, as a properties fetch asks for them: the type says which
        /// kind (and so which ID names the object: the task's for task properties, the workflow's
        /// for workflow properties, the item's for workflow item properties, the agent's for agent
        /// properties; the server's properties are one construct). Each group of settings the
        /// object does not specify itself carries the defaults' values, its Specified flag false
        /// and its InheritancePath the defaults object; an object with no properties of its own
        /// gets the defaults' whole, with ParentID the defaults object. A prototype, when given,
        /// stands for the object's own properties.
        /// </summary>
        public AutomationConstruct GetProperties(ConstructType type, string serverID, string workflowID, string agentID, string taskID, string workflowItemID, AutomationConstruct prototype)
        {
            lock (m_Lock)
            {
                Type propertiesClass;
                string ownerID;
                switch (type)
                {
                    case ConstructType.ServerProperties:
                        return Copy(m_Seed.ServerProperties);
                    case ConstructType.TaskProperties:
                        propertiesClass = typeof(TaskPropertiesConstruct);
                        ownerID = taskID;
                        break;
                    case ConstructType.Workflow:
                    case ConstructType.WorkflowProperties:
                        type = ConstructType.WorkflowProperties;
                        propertiesClass = typeof(WorkflowPropertiesConstruct);
                        ownerID = workflowID;
                        break;
                    case ConstructType.WorkflowItem:
                    case ConstructType.WorkflowItemProperties:
                        type = ConstructType.WorkflowItemProperties;
                        propertiesClass = typeof(WorkflowItemPropertiesConstruct);
                        ownerID = workflowItemID;
                        break;
                    case ConstructType.Agent:
                    case ConstructType.ProcessAgent:
                        type = ConstructType.AgentProperties;
                        propertiesClass = typeof(AgentPropertiesConstruct);
                        ownerID = agentID;
                        break;
                    default:
                        throw new ArgumentException("The server keeps no properties of type " + type + ".");
                }

                AutomationConstruct defaults = FindProperties(propertiesClass, DefaultsID);
                AutomationConstruct own = FindProperties(propertiesClass, ownerID);
                AutomationConstruct result;
                if (prototype != null)
                {
                    result = Copy(prototype);
                }
                else if (own != null)
                {
                    result = Copy(own);
                }
                else
                {
                    // Every Specified flag of a new construct is false, so all of it is inherited.
                    result = (AutomationConstruct)Activator.CreateInstance(propertiesClass);
                    result.ID = defaults.ID;
                    result.ParentID = DefaultsID;
                }

                if (!SameID(ownerID, DefaultsID))
                {
                    Inherit(result, InheritedFrom(type, ownerID, workflowID, Copy(defaults)));
                    if (result is AgentPropertiesConstruct)
                    {
                        AddServerConstants((AgentPropertiesConstruct)result);
                    }
                }

                result.Type = type;
                return result;
            }
        }

        private AutomationConstruct FindProperties(Type propertiesClass, string ownerID)
        {
            return m_Properties.FirstOrDefault(p => p.GetType() == propertiesClass && SameID(p.ParentID, ownerID));
        }

        private void SaveProperties(AutomationConstruct properties)
        {
            if (string.IsNullOrEmpty(properties.ParentID))
            {
                throw new ArgumentException("Properties must name the object they belong to in ParentID.");
            }

            // A constant the console adds comes without an ID: the server gives it one.
            AgentPropertiesConstruct agent = properties as AgentPropertiesConstruct;
            if (agent != null)
            {
                foreach (ConstantConstruct constant in agent.Constants.Concat(agent.SqlConnectionConstants).Where(c => string.IsNullOrEmpty(c.ID)))
                {
                    constant.ID = NewID();
                }
            }

            m_Properties.RemoveAll(p => p.GetType() == properties.GetType() && SameID(p.ParentID, properties.ParentID));
            m_Properties.Add(properties);
        }

        private static bool IsPropertiesClass(Type type)
        {
            return type == typeof(TaskPropertiesConstruct) || type == typeof(WorkflowPropertiesConstruct)
                || type == typeof(WorkflowItemPropertiesConstruct) || type == typeof(AgentPropertiesConstruct);
        }

        /// <summary>
        /// Copies each group the construct does not specify from the defaults (or another parent):
        /// its InheritancePath names the parent when the parent specifies the group, or else where
        /// the parent has it from.
        /// </summary>
        private static void Inherit(AutomationConstruct properties, AutomationConstruct defaults)
        {
            foreach (List<PropertyInfo> group in SettingGroups(properties.GetType()))
            {
                if ((bool)group[0].GetValue(properties))
                {
                    continue;
                }

                foreach (PropertyInfo setting in group.Skip(1))
                {
                    object value = setting.Name.EndsWith("PropertiesInheritancePath") && (bool)group[0].GetValue(defaults) ? defaults.ParentID : setting.GetValue(defaults);
                    setting.SetValue(properties, value);
                }
            }
        }

        /// <summary>
        /// The groups of settings of a properties class, as it declares them: each starts with its
        /// &lt;Group&gt;PropertiesSpecified flag, followed by its InheritancePath and its settings.
        /// Lists (an agent's constants) belong to no group.
        /// </summary>
        private static List<List<PropertyInfo>> SettingGroups(Type propertiesClass)
        {
            List<List<PropertyInfo>> groups = new List<List<PropertyInfo>>();
            List<PropertyInfo> group = null;
            IEnumerable<PropertyInfo> declared = propertiesClass.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).OrderBy(p => p.MetadataToken);
            foreach (PropertyInfo property in declared)
            {
                if (property.Name.EndsWith("PropertiesSpecified"))
                {
                    group = new List<PropertyInfo> { property };
                    groups.Add(group);
                }
                else if (group != null && !typeof(IList).IsAssignableFrom(property.PropertyType))
                {
                    group.Add(property);
                }
            }

            return groups;
        }

        /// <summary>
        /// An agent sees the server's constants and SQL connections (ParentID the defaults object)
        /// ahead of its own.
        /// </summary>
        private void AddServerConstants(AgentPropertiesConstruct agent)
        {
            agent.Constants = ServerConstants(m_Seed.ServerProperties.Constants).Concat(agent.Constants.Where(c => !SameID(c.ParentID, DefaultsID))).ToList();
            agent.SqlConnectionConstants = ServerConstants(m_Seed.ServerProperties.SqlConnectionConstants).Concat(agent.SqlConnectionConstants.Where(c => !SameID(c.ParentID, DefaultsID))).ToList();
        }

        private static IEnumerable<ConstantConstruct> ServerConstants(List<ConstantConstruct> constants)
        {
            foreach (ConstantConstruct constant in constants)
            {
                ConstantConstruct copy = Copy(constant);
                copy.ParentID = DefaultsID;
                yield return copy;
            }
        }
    }
}
