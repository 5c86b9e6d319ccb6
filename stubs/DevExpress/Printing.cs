// Stand-in for DevExpress.XtraPrinting (printing system and StartPrint event types) and the
// System.Drawing.Printing document/settings types it hands out, which are Windows-only.
using System;

namespace DevExpress.XtraPrinting
{
    public delegate void PrintDocumentEventHandler(object sender, PrintDocumentEventArgs e);

    public class PrinterSettings
    {
        public short Copies { get; set; } = 1;
    }

    public class PrintDocument
    {
        public PrinterSettings PrinterSettings { get; set; } = new PrinterSettings();
    }

    public class PrintDocumentEventArgs : EventArgs
    {
        public PrintDocumentEventArgs(PrintDocument document)
        {
            PrintDocument = document;
        }

        public PrintDocument PrintDocument { get; }
    }

    public class PrintingSystemBase
    {
        // Raised only when a document is sent to a printer; PDF export does not print.
#pragma warning disable CS0067
        public event PrintDocumentEventHandler StartPrint;
#pragma warning restore CS0067
    }
}
