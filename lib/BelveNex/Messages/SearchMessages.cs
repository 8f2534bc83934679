using System.Collections.Generic;
using BelveNex.Constructs.v11;

namespace BelveNex.Messages.WCF
{
    /// <summary>
    /// What a search term was matched against: the objects' names, their properties or their
    /// content (the search options' three criteria).
    /// </summary>
    public enum SearchTypes
    {
        Name = 0,
        Properties,
        Content
    }

    /// <summary>
    /// One object the server's search found, with the folder it lies in and the fields that
    /// matched.
    /// </summary>
    public class ObjectSearchResult
    {
        public AutomationObjectInfoConstruct ObjectInfo { get; set; }
        public string FolderPath { get; set; }
        public List<SearchMatch> Matches { get; set; } = new List<SearchMatch>();
    }

    /// <summary>
    /// One matched field of a search result.
    /// </summary>
    public class SearchMatch
    {
        public string PropertyName { get; set; }
        public string PropertyValue { get; set; }
        public string SearchTerm { get; set; }
        public SearchTypes Criteria { get; set; }
    }
}
