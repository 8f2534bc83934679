/*
 * Holds one object that a search found, with its folder path, its list of matches and its
 * automation info. It also has a ShowDetails flag that raises a change notice so a bound view can
 * expand or collapse the entry.
 */
namespace BelveNex.SMC.GUI
{
    using System.Collections.ObjectModel;
    using BelveNex.Constructs.v11;

    
    public class ObjectSearchResultViewModel : GenericViewModel
    {
        public string FolderPath { get; set; }
        public ObservableCollection<SearchResultViewModel> Matches { get; set; }
        public AutomationObjectInfoConstruct ObjectInfo { get; set; }

        /// <summary>
        /// The object's type as the console names it.
        /// </summary>
        public string TypeName
        {
            // This reads ObjectInfo.Type, so ObjectInfo must be set before a binding reads this
            // property. The text comes from the localized field name of that enum value.
            get { return BelveNex.Resources.SMC.LocalizedEnumConverter.GetLocalizedFieldName(ObjectInfo.Type); }
        }

        /// <summary>
        /// Starts collapsed. The setter raises a change notice on every assignment, even when the
        /// value does not change.
        /// </summary>
        private bool m_ShowDetails = false;
        public bool ShowDetails 
        { 
            get
            {
                return m_ShowDetails;
            }
            set
            {
                m_ShowDetails = value;
                RaisePropertyChanged("ShowDetails");
            }
        }
    }
}
