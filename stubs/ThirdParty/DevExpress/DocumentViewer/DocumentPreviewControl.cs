// Stand-in for the DevExpress document preview control: a WPF DocumentViewer that shows the pages a
// link built (once its PrintingSystem has them) and prints them through the print dialog, on the
// link's orientation and under its document name.
using System;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Printing;
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.DocumentViewer
{
    public class DocumentPreviewControl : System.Windows.Controls.DocumentViewer
    {
        private LinkBase documentSource;

        /// <summary>
        /// DevExpress types DocumentSource as object and also accepts reports, files and streams.
        /// This stub accepts only a LinkBase and shows whatever Document its PrintingSystem holds,
        /// refreshing after each AfterBuildPages.
        /// </summary>
        public LinkBase DocumentSource
        {
            get
            {
                return documentSource;
            }
            set
            {
                if (documentSource != null)
                {
                    documentSource.PrintingSystem.AfterBuildPages -= PrintingSystem_AfterBuildPages;
                }
                documentSource = value;
                if (documentSource != null)
                {
                    documentSource.PrintingSystem.AfterBuildPages += PrintingSystem_AfterBuildPages;
                }
                ShowDocument();
            }
        }

        protected override void OnPrintCommand()
        {
            if (documentSource == null || documentSource.PrintingSystem.Document == null)
            {
                return;
            }

            PrintingSystem printingSystem = documentSource.PrintingSystem;
            PrintDialog dialog = new PrintDialog();
            dialog.PrintTicket.PageOrientation = printingSystem.Landscape ? PageOrientation.Landscape : PageOrientation.Portrait;
            if (dialog.ShowDialog() == true)
            {
                dialog.PrintDocument(printingSystem.Document.DocumentPaginator, printingSystem.DocumentName ?? string.Empty);
            }
        }

        private void PrintingSystem_AfterBuildPages(object sender, EventArgs e)
        {
            ShowDocument();
        }

        private void ShowDocument()
        {
            Document = documentSource == null ? null : documentSource.PrintingSystem.Document;

            Window window = Window.GetWindow(this);
            if (window != null && documentSource != null && !string.IsNullOrEmpty(documentSource.DocumentName))
            {
                window.Title = documentSource.DocumentName;
            }
        }
    }
}
