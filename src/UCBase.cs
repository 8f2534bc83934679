using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC.GUI;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI
{
    /// <summary>
    /// UIs derived from this class will contain the logic of how data is 
    /// shown and gathered in the UI.
    /// </summary>
    public class UCBase : PropertyUCBase
    {
        protected List<UCBase> m_Panels;

        /// <summary>
        /// Registered once per type in the static constructor; the property has no default window.
        /// </summary>
        private static DependencyProperty ParentWindowProperty;
        static UCBase()
        {
            FrameworkPropertyMetadata metadata = new FrameworkPropertyMetadata();

            ParentWindowProperty =
               DependencyProperty.Register("ParentWindow", typeof(MahApps.Metro.Controls.MetroWindow),
                                       typeof(UCBase), metadata);
        }

        public MahApps.Metro.Controls.MetroWindow ParentWindow
        {
            get
            {
                return (MahApps.Metro.Controls.MetroWindow)GetValue(ParentWindowProperty);
            }

            // Child panels get the window only through this CLR setter. A value set with SetValue
            // or a binding is not passed down, and panels added to m_Panels later are not updated.
            set
            {
                SetValue(ParentWindowProperty, value);
                if (m_Panels != null)
                {
                    foreach (UCBase panel in m_Panels)
                    {
                        panel.ParentWindow = value;
                    }
                }
            }
        }

        public IOperationManager OperationManager
        {
            get
            {
                return m_OperationManager;
            }
            // This is a plain field, not a dependency property. It is passed down recursively to
            // child panels present at set time, and a null m_Panels stops the propagation.
            set
            {
                m_OperationManager = value;
                if (m_Panels != null)
                {
                    foreach (UCBase panel in m_Panels)
                    {
                        panel.OperationManager = value;
                    }
                }
            }
        }

        /// <summary>
        /// Procedure of unbind UI to construct.
        /// </summary>
        public virtual void UnbindData()
        {
            //derived classes should overwrite this function.
        }

        /// <summary>
        /// The base class does not do validation so always return true.
        /// </summary>
        /// <returns></returns>
        public virtual bool ValidateData()
        {
            return true; //derived classes can choose not to do validation and the save control will not be mandatory in this case.
        }
    }
}
