/*
 * Base user control for property panels: it merges a shared resource dictionary into its own
 * resources, sets a fixed server identifier, and turns keyboard and mouse input into navigation or
 * help requests. Derived controls override BindData to fill themselves, reach the operation
 * manager through m_OperationManager, and call the protected Raise methods. Hosts subscribe to the
 * back, forward and edit events and can detach all back or edit handlers at once. Escape or Cancel
 * and the mouse back button raise back navigation, the mouse forward button raises forward
 * navigation, and F1 or LaunchHelp opens the topic in m_HelpTopic.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI
{
    public class PropertyUCBase : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Registered without metadata, so its value is 0.0 until a binding or caller sets it.
        /// </summary>
        public static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register("ZoomLevel", typeof(double), typeof(PropertyUCBase));

        public double ZoomLevel
        {
            get { return (double)this.GetValue(ZoomLevelProperty); }
            set { this.SetValue(ZoomLevelProperty, value); }
        }

        #endregion

        #region Delegates

        public delegate void BackNavigationRequestedDelegate();

        public delegate void ConstructEditRequestedDelegate();

        public delegate void ForwardNavigationRequestedDelegate();

        #endregion

        #region Class Variables

        protected bool m_PropertyPanel = true;
        protected string m_ServerID = string.Empty;
        protected string m_WorkflowID = string.Empty;
        protected string m_AgentID = string.Empty;
        protected string m_TaskID = string.Empty;
        protected string m_WorkflowItemID = string.Empty;

        /// <summary>
        /// Keeps the enum default unless a derived control assigns its own topic; both F1 and
        /// LaunchHelp open whatever value it holds.
        /// </summary>
        protected HelpTopics m_HelpTopic = default(HelpTopics);
        protected string m_InheritancePath = string.Empty;

        /// <summary>
        /// Assigned only through the write-only OperationManager property; the derived lists
        /// dereference it in BindData and ShowDetailProperty, so it must be set before either runs.
        /// </summary>
        protected IOperationManager m_OperationManager;

        #endregion

        #region Construction

        public PropertyUCBase()
        {
            // The shared dictionary is merged in the base constructor, which runs before a derived
            // constructor calls InitializeComponent, so its keyed resources are already available
            // when the derived XAML loads.
            Uri myUri = new Uri("/BelveNex.SMC.GUI;component/GlobalResources.xaml", UriKind.Relative);
            ResourceDictionary myGlobalResourceDictionary = Application.LoadComponent(myUri) as ResourceDictionary;
            this.Resources.MergedDictionaries.Add(myGlobalResourceDictionary);

            // Every instance starts with this fixed server identifier, which the task list passes
            // to its property fetch.
            m_ServerID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}";

            this.MouseUp += new MouseButtonEventHandler(PropertyUCBase_MouseUp);
            this.KeyDown += new KeyEventHandler(PropertyUCBase_KeyDown);
        }

        #endregion

        #region Properties

        public IOperationManager OperationManager
        {
            set { m_OperationManager = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Does nothing here; the list controls override it to build their entries.
        /// </summary>
        public virtual void BindData()
        {
            return;
        }

        /// <summary>
        /// Notify the handler (if any) that the edit construct event is being requested
        /// </summary>
        public event ConstructEditRequestedDelegate ConstructEditRequested;

        /// <summary>
        /// Notify the handler (if any) that the backward navigation is being requested
        /// </summary>
        public event BackNavigationRequestedDelegate BackNavigationRequested;

        protected void RaiseBackNavigationRequested()
        {
            if (BackNavigationRequested != null)
                BackNavigationRequested();
        }
        protected void RaiseConstructEditRequested()
        {
            if (ConstructEditRequested != null)
                ConstructEditRequested();
        }

        /// <summary>
        /// Notify the handler (if any) that the forward navigation is being requested
        /// </summary>
        public event ForwardNavigationRequestedDelegate ForwardNavigationRequested;

        protected void RaiseForwardNavigationRequested()
        {
            if (ForwardNavigationRequested != null)
                ForwardNavigationRequested();
        }

        /// <summary>
        ///    Clear the BackNavigationRequested event handlers.
        /// </summary>
        public void ClearEvent_BackNavigationRequested()
        {
            // GetInvocationList returns a separate array, so removing each delegate while looping
            // over it does not disturb the loop; afterwards the event is null and
            // RaiseBackNavigationRequested does nothing.
            if (BackNavigationRequested != null)
            {
                Delegate[] l_Dlst;

                l_Dlst = BackNavigationRequested.GetInvocationList();
                if (l_Dlst != null)
                {
                    foreach (BackNavigationRequestedDelegate l_D in l_Dlst)
                        BackNavigationRequested -= l_D;
                }
            }
        }

        /// <summary>
        ///    Clear the ConstructEditRequested event handlers.
        /// </summary>
        public void ClearEvent_ConstructEditRequested()
        {
            // Same bulk removal as for back navigation; forward-navigation handlers are not
            // touched by either method.
            if (ConstructEditRequested != null)
            {
                Delegate[] l_Dlst;

                l_Dlst = ConstructEditRequested.GetInvocationList();
                if (l_Dlst != null)
                {
                    foreach (ConstructEditRequestedDelegate l_D in l_Dlst)
                        ConstructEditRequested -= l_D;
                }
            }
        }

        #endregion

        #region Protected Methods

        protected void btnMoreInfo_Clicked(object sender, RoutedEventArgs e)
        {
            // Any failure while opening help goes to the shared exception handler instead of
            // escaping the click handler.
            try
            {
                LaunchHelp();
            }
            catch (Exception ex)
            {
                BelveNex.Utilities.v11.ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        public void LaunchHelp()
        {
            HelpManager.OpenTopic(m_HelpTopic);
        }

        protected virtual void PropertyUCBase_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape and Cancel request back navigation without setting Handled, so the key keeps
            // routing; F1 opens help and sets Handled so no later handler acts on it.
            switch (e.Key)
            {
                case Key.Cancel:
                case Key.Escape:
                    this.RaiseBackNavigationRequested();
                    break;
                case Key.F1:
                    HelpManager.OpenTopic(this.m_HelpTopic);
                    e.Handled = true;
                    break;
                default:
                    break;
            }
        }

        private void PropertyUCBase_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // XButton1 and XButton2 are the mouse side buttons; an exception thrown by a
            // subscribed navigation handler is reported through the shared handler rather than
            // propagated.
            try
            {
                //Chevron, Back Navigation
                if (e.ChangedButton == MouseButton.XButton1)
                {
                    this.RaiseBackNavigationRequested();
                }
                    //Chevron, Forward Navigation
                else if (e.ChangedButton == MouseButton.XButton2)
                {
                    this.RaiseForwardNavigationRequested();
                }
            }
            catch (Exception ex)
            {
                BelveNex.Utilities.v11.ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }
        #endregion
    }
}
