/*
 * Holds the search options: nine object categories and three match criteria, all on by default. It
 * keeps live counts of how many of each are selected. Every flag setter raises its own change
 * notice and then recounts its group. The recount sets SelectedCategoryCount or
 * SelectedCriterionCount, which raises a second notice for the count.
 */
namespace BelveNex.SMC.GUI
{
    
    public class SearchOptionsViewModel : GenericViewModel
    {
        /// <summary>
        /// These stay 0 only until the constructor tallies. After that they read 9 and 3.
        /// </summary>
        int m_SelectedCategories = 0;
        int m_SelectedCriteria = 0;
        bool m_SearchWorkflows = true;
        bool m_SearchTasks = true;
        bool m_SearchConditions = true;
        bool m_SearchProcesses = true;
        bool m_SearchTaskAgents = true;
        bool m_SearchProcessAgents = true;
        bool m_SearchAgentGroups = true;
        bool m_SearchUsers = true;
        bool m_SearchUserGroups = true;

        bool m_SearchName = true;
        bool m_SearchProperties = true;
        bool m_SearchContent = true;

        public SearchOptionsViewModel()
        {
            TallyCriteria();
            TallyCategories();
        }

        public bool SearchWorkflows
        {
            get { return m_SearchWorkflows; }
            // Every category setter follows this pattern: store the value, then raise the notice
            // and recount. The notice fires even when the value has not changed.
            set { m_SearchWorkflows = value; RaiseCategoryChanged("SearchWorkflows"); }
        }

        public bool SearchTasks
        {
            get { return m_SearchTasks; }
            set { m_SearchTasks = value; RaiseCategoryChanged("SearchTasks"); }
        }

        public bool SearchConditions
        {
            get { return m_SearchConditions; }
            set { m_SearchConditions = value; RaiseCategoryChanged("SearchConditions"); }
        }

        public bool SearchProcesses
        {
            get { return m_SearchProcesses; }
            set { m_SearchProcesses = value; RaiseCategoryChanged("SearchProcesses"); }
        }

        public bool SearchTaskAgents
        {
            get { return m_SearchTaskAgents; }
            set { m_SearchTaskAgents = value; RaiseCategoryChanged("SearchTaskAgents"); }
        }

        public bool SearchProcessAgents
        {
            get { return m_SearchProcessAgents; }
            set { m_SearchProcessAgents = value; RaiseCategoryChanged("SearchProcessAgents"); }
        }

        public bool SearchAgentGroups
        {
            get { return m_SearchAgentGroups; }
            set { m_SearchAgentGroups = value; RaiseCategoryChanged("SearchAgentGroups"); }
        }

        public bool SearchUsers
        {
            get { return m_SearchUsers; }
            set { m_SearchUsers = value; RaiseCategoryChanged("SearchUsers"); }
        }

        public bool SearchUserGroups
        {
            get { return m_SearchUserGroups; }
            set { m_SearchUserGroups = value; RaiseCategoryChanged("SearchUserGroups"); }
        }

        public bool SearchName
        {
            get { return m_SearchName; }
            set { m_SearchName = value; RaiseCriterionChanged("SearchName"); }
        }

        public bool SearchProperties
        {
            get { return m_SearchProperties; }
            set { m_SearchProperties = value; RaiseCriterionChanged("SearchProperties"); }
        }

        public bool SearchContent
        {
            get { return m_SearchContent; }
            set { m_SearchContent = value; RaiseCriterionChanged("SearchContent"); }
        }

        /// <summary>
        /// The setter is public, but any value written here is replaced by the next category tally.
        /// </summary>
        public int SelectedCategoryCount
        {
            get { return m_SelectedCategories; }
            set
            {
                m_SelectedCategories = value;
                RaisePropertyChanged("SelectedCategoryCount");
            }
        }

        public int SelectedCriterionCount
        {
            get { return m_SelectedCriteria; }
            set
            {
                m_SelectedCriteria = value;
                RaisePropertyChanged("SelectedCriterionCount");
            }
        }

        /// <summary>
        /// Adds 1 for each category that is on. For example, turning off Tasks and Users from the
        /// defaults gives 9 - 2 = 7.
        /// </summary>
        void TallyCategories()
        {
            int selectedCategories = 0;

            selectedCategories += SearchWorkflows ? 1 : 0;
            selectedCategories += SearchTasks ? 1 : 0;
            selectedCategories += SearchConditions ? 1 : 0;
            selectedCategories += SearchProcesses ? 1 : 0;
            selectedCategories += SearchTaskAgents ? 1 : 0;
            selectedCategories += SearchProcessAgents ? 1 : 0;
            selectedCategories += SearchAgentGroups ? 1 : 0;
            selectedCategories += SearchUsers ? 1 : 0;
            selectedCategories += SearchUserGroups ? 1 : 0;

            SelectedCategoryCount = selectedCategories;
        }
        /// <summary>
        /// Works the same way as TallyCategories over the three criteria. With Content off, the
        /// count is 2.
        /// </summary>
        void TallyCriteria()
        {
            int selectedCriteria = 0;

            selectedCriteria += SearchName ? 1 : 0;
            selectedCriteria += SearchProperties ? 1 : 0;
            selectedCriteria += SearchContent ? 1 : 0;

            SelectedCriterionCount = selectedCriteria;
        }

        /// <summary>
        /// The flag's own notice is raised before the count changes. Listeners on the flag
        /// therefore run while SelectedCategoryCount still holds the old total.
        /// </summary>
        void RaiseCategoryChanged(string name)
        {
            RaisePropertyChanged(name);
            TallyCategories();
        }
        void RaiseCriterionChanged(string name)
        {
            RaisePropertyChanged(name);
            TallyCriteria();
        }
    }
}
