// Stand-in for the automation server: the repository search and the newest console version it
// offers (from its seed).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BelveNex.Constructs.v11;
using BelveNex.Messages.WCF;

namespace BelveNex.ServerStandIn
{
    public partial class AutomationServer
    {
        /// <summary>
        /// Fields whose text is what the object runs: a task's script, a process's command line,
        /// working directory and environment.
        /// </summary>
        private static readonly string[] ContentFields = { "AML", "CommandLine", "WorkingDirectory", "EnvironmentVariables" };

        /// <summary>
        /// The objects of the given types (a condition counts as ConstructType.Condition, and is
        /// reported so) whose fields of the given kinds hold the term, in any case: Name, the
        /// object's name; Content, its ContentFields and the names of the conditions a workflow
        /// uses; Properties, its other text fields and those of its own properties constructs
        /// (IDs, user references and passwords are not searched). Each result carries the folder
        /// path above the object and every field that matched. An empty term finds nothing.
        /// </summary>
        public List<ObjectSearchResult> Search(string searchTerm, List<ConstructType> objectTypes, List<SearchTypes> criteria)
        {
            lock (m_Lock)
            {
                List<ObjectSearchResult> results = new List<ObjectSearchResult>();
                if (string.IsNullOrEmpty(searchTerm))
                {
                    return results;
                }

                foreach (AutomationConstruct construct in m_Objects)
                {
                    AutomationObjectInfoConstruct info = ToInfo(construct);
                    if (construct is TriggerConstruct)
                    {
                        info.Type = ConstructType.Condition;
                    }

                    if (!objectTypes.Contains(info.Type))
                    {
                        continue;
                    }

                    List<SearchMatch> matches = SearchFields(construct)
                        .Where(match => criteria.Contains(match.Criteria) && match.PropertyValue != null && match.PropertyValue.IndexOf(searchTerm, StringComparison.OrdinalIgnoreCase) >= 0)
                        .ToList();
                    if (matches.Count > 0)
                    {
                        matches.ForEach(match => match.SearchTerm = searchTerm);
                        results.Add(new ObjectSearchResult { ObjectInfo = info, FolderPath = FolderPath(construct), Matches = matches });
                    }
                }
                return results;
            }
        }

        /// <summary>
        /// The newest version of the management console the server offers its users.
        /// </summary>
        public string GetNewestConsoleVersion()
        {
            lock (m_Lock)
            {
                return m_Seed.NewestConsoleVersion;
            }
        }

        private IEnumerable<SearchMatch> SearchFields(AutomationConstruct construct)
        {
            yield return new SearchMatch { PropertyName = "Name", PropertyValue = construct.Name, Criteria = SearchTypes.Name };

            WorkFlowConstruct workflow = construct as WorkFlowConstruct;
            if (workflow != null)
            {
                foreach (WorkFlowTriggerConstruct trigger in workflow.Triggers)
                {
                    yield return new SearchMatch { PropertyName = "Triggers", PropertyValue = trigger.Name, Criteria = SearchTypes.Content };
                }
            }

            IEnumerable<ObjectConstruct> sources = new ObjectConstruct[] { construct }.Concat(m_Properties.Where(properties => SameID(properties.ParentID, construct.ID)));
            foreach (ObjectConstruct source in sources)
            {
                foreach (PropertyInfo property in source.GetType().GetProperties().Where(p => p.PropertyType == typeof(string)))
                {
                    if (property.Name == "Name" || property.Name == "CreatedBy" || property.Name == "LockedBy" || property.Name.EndsWith("ID") || property.Name.Contains("Password"))
                    {
                        continue;
                    }

                    yield return new SearchMatch
                    {
                        PropertyName = property.Name,
                        PropertyValue = (string)property.GetValue(source),
                        Criteria = ContentFields.Contains(property.Name) ? SearchTypes.Content : SearchTypes.Properties
                    };
                }
            }
        }

        /// <summary>
        /// The names of the folders above the object, from the top, joined by backslashes.
        /// </summary>
        private string FolderPath(AutomationConstruct construct)
        {
            List<string> names = new List<string>();
            for (AutomationConstruct folder = Find(construct.ParentID); folder != null; folder = Find(folder.ParentID))
            {
                names.Insert(0, folder.Name);
            }
            return string.Join("\\", names);
        }
    }
}
