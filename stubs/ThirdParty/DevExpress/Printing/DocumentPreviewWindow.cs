// Stand-in for DevExpress.Xpf.Printing.DocumentPreviewWindow: a window around a preview control that
// shows and prints the document of the link set as its DocumentSource.
using System.Windows;
using DevExpress.Xpf.DocumentViewer;

namespace DevExpress.Xpf.Printing
{
    public class DocumentPreviewWindow : Window
    {
        public DocumentPreviewWindow()
        {
            PreviewControl = new DocumentPreviewControl();
            Content = PreviewControl;
            Title = "Print Preview";
            Width = 1000;
            Height = 750;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public DocumentPreviewControl PreviewControl { get; private set; }
    }
}
