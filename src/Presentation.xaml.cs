/*
 * A window that shows one user control in its panel, set up in one of three ways by the
 * constructor used. A general control gets this window as its parent. A watcher control also gets
 * scrolling turned off, and a minimum height while its trigger panel is empty. A property control
 * is simply added and bound. A property list is hosted in a navigation frame, and ShowDetailPage
 * opens detail pages over it. The frame handlers hook each detail page's back request when the
 * page arrives and unhook it before the page is left. The back request rebinds the list and goes
 * back. Two events let callers hide or show the main window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using BelveNex.Resources.SMC.GUI;
using BelveNex.SMC.GUI.TriggerConfigUCs;

namespace BelveNex.SMC.GUI
{
    // Interaction logic for PresentationWindow.xaml
    public partial class PresentationWindow { 
        /// <summary>
        /// Set only by the property list constructor, so ShowDetailPage needs that constructor.
        /// </summary>
        private Frame navFrame;

        public delegate void HideMainWindowDelegate();

        public event HideMainWindowDelegate HideMainWindow;
        public void RaiseHideMainWindow() {
            if (HideMainWindow != null) {
                HideMainWindow();
            }
        }

        public delegate void ShowMainWindowDelegate();

        public event ShowMainWindowDelegate ShowMainWindow;
        public void RaiseShowMainWindow() {
            if (ShowMainWindow != null) {
                ShowMainWindow();
            }
        }

        public PresentationWindow(UCBase usercontrol) {
            InitializeComponent();
            usercontrol.ParentWindow = this;
            this.pnlPresentation.Children.Add(usercontrol);
            usercontrol.BindData();
            // IsSubclassOf is false when the runtime type is exactly WatcherUCBase, so only
            // derived types get this handling.
            if (usercontrol.GetType().IsSubclassOf(typeof (WatcherUCBase))) {
                var w = (WatcherUCBase)usercontrol;
                if (w.IsEmptyTriggerPanel) {
                    w.ConditionBecameNonEmpty +=
                        watcherUserControl_ConditionBecameNonEmpty;
                    // Kept until ConditionBecameNonEmpty fires, and the handler below then resets
                    // it to 0.
                    this.MinHeight = 400;
                }
                mainScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }
        }

        PropertyListUCBase propertyListUCBase;
        public PresentationWindow(PropertyUCBase usercontrol) {
            InitializeComponent();
            pnlPresentation.Children.Add(usercontrol);
            usercontrol.BindData();
        }
        public PresentationWindow(PropertyListUCBase usercontrol) {
            InitializeComponent();
            propertyListUCBase = usercontrol;
            navFrame = new Frame {
                NavigationUIVisibility = NavigationUIVisibility.Visible,
                Content = propertyListUCBase
            };
            navFrame.Navigating += navFrame_Navigating;
            navFrame.Navigated += navFrame_Navigated;
            // Names the list page's entry in the frame's back/forward journal.
            JournalEntry.SetName(propertyListUCBase, R.CustomDialogsPresentationJournalEntryTitle);
            pnlPresentation.Children.Add(navFrame);
            propertyListUCBase.BindData();
        }

        void navFrame_Navigating(object sender, NavigatingCancelEventArgs e) {            
            // During Navigating, Content is still the page being left. If it is not a
            // PropertyUCBase, the cast yields null, and the exception this throws is swallowed.
            if (!(navFrame.Content is PropertyListUCBase)) {
                try {
                    PropertyUCBase thePanel = navFrame.Content as PropertyUCBase;
                    thePanel.BackNavigationRequested -=
                        thePanel_BackNavigationRequested;
                } catch {
                }
            }
        }

        void navFrame_Navigated(object sender, NavigationEventArgs e) {            
            // During Navigated, Content is the page just arrived at, so the handler is attached
            // only while that page is shown.
            if (!(navFrame.Content is PropertyListUCBase)) {
                try {
                    PropertyUCBase thePanel = navFrame.Content as PropertyUCBase;
                    thePanel.BackNavigationRequested +=
                        thePanel_BackNavigationRequested;
                } catch {
                }
            }
        }

        public void ShowDetailPage(PropertyUCBase thePanel) {            
            navFrame.Navigate(thePanel);
        }


        void thePanel_BackNavigationRequested() {
            // The list is rebound before GoBack, so it shows current data when it reappears.
            propertyListUCBase.BindData();
            navFrame.GoBack();
        }

        private void watcherUserControl_ConditionBecameNonEmpty() {
            MinHeight = 0;
        }

        // Mouse wheel down -> scroll down
        // Mouse wheel up -> scroll up
        private void Window_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
            // A negative Delta is a wheel turn toward the user, and each event moves the view one
            // line.
            if (e.Delta < 0) {
                mainScrollViewer.LineDown();
            } else {
                mainScrollViewer.LineUp();
            }
        }
    }
}
