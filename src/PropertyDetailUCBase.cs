/*
 * Base for detail panels. Its Apply, Cancel and Back handlers call the operation manager's accept,
 * reject and send methods, ask the host to navigate back, and then raise UpdateClicked or
 * CancelClicked. Subclasses plug in by overriding ValidateData and UnbindData, which the Apply
 * path calls in that order. Each handler passes any exception to ExceptionManager instead of
 * letting it escape.
 */
namespace BelveNex.SMC.GUI
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using BelveNex.Constructs.v11;
    using System.Threading;
    using BelveNex.Utilities.v11;

    public class PropertyDetailUCBase : PropertyUCBase
    {
        /// <summary>
        /// Number of milliseconds Apply pauses after sending changes and before navigating back.
        /// The pause is a Thread.Sleep on the calling thread, and subclasses may change the value.
        /// </summary>
        protected int m_WaitPeriod = 100;

        #region Delegates and Events
        
        public delegate void UpdateClickedDelegate();

        public event PropertyDetailUCBase.UpdateClickedDelegate UpdateClicked;

        protected void RaiseUpdateClicked()
        {
            // With no subscriber the raise is skipped silently. CancelClicked below follows the
            // same rule.
            if (UpdateClicked != null)
                UpdateClicked();
        }

        public delegate void CancelClickedDelegate();

        public event PropertyDetailUCBase.CancelClickedDelegate CancelClicked;

        protected void RaiseCancelClicked()
        {
            if (CancelClicked != null)
                CancelClicked();
        }
        #endregion

        #region Event Management
        protected virtual void btnApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ValidateData())
                {
                    // UnbindData runs before AcceptChangesToCurrentConstruct so that values in the
                    // controls reach the construct that is accepted and then sent. If ValidateData
                    // returns false, none of these steps run and the panel stays open.
                    this.UnbindData();
                    m_OperationManager.AcceptChangesToCurrentConstruct();
                    m_OperationManager.SendCurrentConstructsChanges();
                    // If any earlier step throws, the rest are skipped: there is no pause, no
                    // navigation and no UpdateClicked.
                    Thread.Sleep(m_WaitPeriod);
                    RaiseBackNavigationRequested();
                    RaiseUpdateClicked();
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        protected virtual void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_OperationManager.RejectChangesToCurrentConstruct();
                RaiseBackNavigationRequested();
                RaiseCancelClicked();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        protected virtual void btnBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Back rejects nothing on the manager but still raises CancelClicked, so Cancel
                // subscribers also run when the user goes back.
                RaiseBackNavigationRequested();
                this.RaiseCancelClicked();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        #endregion

        #region Public Methods

        public virtual void UnbindData()
        {
        }

        public virtual bool ValidateData()
        {
            return true;
        }

        public virtual void HideInheritanceLinks()
        {
        }

        protected virtual void InheritProperties(bool CalledFromEventHandler)
        {
        }

        protected virtual void OverrideProperties(bool CalledFromEventHandler)
        {
        }
        #endregion
    }
}
