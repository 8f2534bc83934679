// Stand-in for the DevExpress.Xpf.Printing links: a link lays its source out on printed pages (a WPF
// FixedDocument) of the chosen paper, with the document name on top and page numbers below, and
// hands them to its PrintingSystem.
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.Printing
{
    /// <summary>
    /// Lays the pages a subclass returns out as a WPF FixedDocument of the chosen paper, each
    /// framed by a 48-pixel margin with the document name on top and its page number below, and
    /// hands that document to PrintingSystem.SetDocument; DevExpress instead builds its documents
    /// from bricks in its printing system's own page model. Building in the background here only
    /// defers the same work to the dispatcher at Background priority.
    /// </summary>
    public abstract class LinkBase
    {
        private const double PageMargin = 48;
        private const double HeaderHeight = 28;
        private const double FooterHeight = 20;

        protected LinkBase()
        {
            PaperKind = PaperKind.Letter;
            PrintingSystem = new PrintingSystem();
        }

        public string DocumentName { get; set; }

        public PaperKind PaperKind { get; set; }

        public bool Landscape { get; set; }

        public PrintingSystem PrintingSystem { get; private set; }

        /// <summary>
        /// Builds the pages now, or, in the background, once the dispatcher is idle (a preview
        /// dialog opened meanwhile shows them when PrintingSystem.AfterBuildPages is raised).
        /// </summary>
        public void CreateDocument(bool buildPagesInBackground)
        {
            if (buildPagesInBackground)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(BuildDocument));
            }
            else
            {
                BuildDocument();
            }
        }

        /// <summary>
        /// Lays the link's source out on pages whose printable area has the given size.
        /// </summary>
        internal abstract IList<FrameworkElement> CreatePages(Size area);

        private void BuildDocument()
        {
            Size paper = GetPaperSize(PaperKind);
            if (Landscape)
            {
                paper = new Size(paper.Height, paper.Width);
            }
            Size area = new Size(paper.Width - 2 * PageMargin, paper.Height - 2 * PageMargin - HeaderHeight - FooterHeight);

            IList<FrameworkElement> contents = CreatePages(area);
            FixedDocument document = new FixedDocument();
            document.DocumentPaginator.PageSize = paper;

            for (int i = 0; i < contents.Count; i++)
            {
                FixedPage page = new FixedPage { Width = paper.Width, Height = paper.Height, Background = Brushes.White };

                TextBlock title = new TextBlock { Text = DocumentName ?? string.Empty, FontSize = 14, FontWeight = FontWeights.Bold, Width = area.Width, TextTrimming = TextTrimming.CharacterEllipsis };
                FixedPage.SetLeft(title, PageMargin);
                FixedPage.SetTop(title, PageMargin);
                page.Children.Add(title);

                Border body = new Border { Width = area.Width, Height = area.Height, ClipToBounds = true, Child = contents[i] };
                FixedPage.SetLeft(body, PageMargin);
                FixedPage.SetTop(body, PageMargin + HeaderHeight);
                page.Children.Add(body);

                TextBlock footer = new TextBlock { Text = String.Format("Page {0} of {1}", i + 1, contents.Count), Width = area.Width, TextAlignment = TextAlignment.Right };
                FixedPage.SetLeft(footer, PageMargin);
                FixedPage.SetTop(footer, paper.Height - PageMargin - FooterHeight + 4);
                page.Children.Add(footer);

                PageContent pageContent = new PageContent();
                pageContent.Child = page;
                document.Pages.Add(pageContent);
            }

            PrintingSystem.SetDocument(document, DocumentName, Landscape);
        }

        /// <summary>
        /// The paper's size in device-independent pixels (1/96 inch), portrait.
        /// </summary>
        private static Size GetPaperSize(PaperKind kind)
        {
            switch (kind)
            {
                case PaperKind.Legal:
                    return Inches(8.5, 14);
                case PaperKind.Executive:
                    return Inches(7.25, 10.5);
                case PaperKind.Tabloid:
                    return Inches(11, 17);
                case PaperKind.A3:
                    return Millimetres(297, 420);
                case PaperKind.A4:
                    return Millimetres(210, 297);
                case PaperKind.A5:
                    return Millimetres(148, 210);
                default:
                    return Inches(8.5, 11);
            }
        }

        private static Size Inches(double width, double height)
        {
            return new Size(width * 96, height * 96);
        }

        private static Size Millimetres(double width, double height)
        {
            return Inches(width / 25.4, height / 25.4);
        }
    }
}
