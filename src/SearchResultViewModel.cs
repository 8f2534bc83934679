/*
 * Describes one match inside a found object: which property matched, its value, the term that hit
 * and the kind of search that found it.
 */
namespace BelveNex.SMC.GUI
{
    using BelveNex.Messages.WCF;
    
    public class SearchResultViewModel
    {
        public string MatchingPropertyName { get; set; }
        public string MatchingPropertyValue { get; set; }
        public string MatchingSearchTerm { get; set; }
        public SearchTypes MatchingCriteria { get; set; }
    }
}
