/*
 * Edits the free-text notes of the current repository construct. BindData fetches the construct
 * and shows its notes, and UnbindData writes the text box back to that same fetched construct. A
 * clear button empties the box.
 */
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;
using System;
using System.Windows;
using System.Windows.Controls;

namespace BelveNex.SMC.GUI.RepositoryUCs
{
    /// <summary>
    /// Interaction logic for NotesUC.xaml
    /// </summary>
    public partial class NotesUC : PropertyDetailUCBase
    {
        public NotesUC()
        {
            InitializeComponent();
            m_HelpTopic = HelpTopics.MDI_ObjectRepositoryNotes;
        }

        public override void BindData()
        {
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstruct(m_OperationManager.CurrentConstructInfo);
            AutomationConstruct ac = (AutomationConstruct)m_OperationManager.CurrentConstruct;
            txtNotes.Text = ac.Notes;
        }

        public override void UnbindData()
        {
            AutomationConstruct ac = (AutomationConstruct)m_OperationManager.CurrentConstruct;
            ac.Notes = txtNotes.Text;
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtNotes.Text = String.Empty;
                txtNotes.Focus();
            }
            catch (Exception ex)
            {
                // Any exception raised while clearing the box or moving focus is passed to the
                // shared handler instead of escaping the click handler.
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        private void Notes_SizeChanged_1(object sender, SizeChangedEventArgs e)
        {
            // The text box width shrinks from 90% to 50% of the control as the control widens from
            // 388 to 1708. At 388 wide the factor is 0.9, giving 349.2, and at 1708 it is 0.5,
            // giving 854.
            txtNotes.Width = e.NewSize.Width * (0.9 - ((e.NewSize.Width-388) / 1320) * 0.4);
        }
    }
}
