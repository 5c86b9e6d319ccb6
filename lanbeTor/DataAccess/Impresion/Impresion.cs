/*
 * Builds PDF reports from layout templates with DevExpress reporting. The constructor reads the
 * template folder and the output folder from the "Impresion" configuration section, creates the
 * output folder if needed and deletes its earlier PDFs. CrearInforme loads a template by file
 * name, binds one object as the data, and exports the report into the output folder. The folder
 * values are joined to file names by plain concatenation, so they must end in a path separator.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.Collections;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using System.IO;

namespace lanbeTor.DataAccess.Impresion
{
    public class Impresion
    {
        IConfiguration _configuration;
        private string _origen;
        private string _destino;
        /// <summary>
        /// Public, with a default of one copy; it is read only when printing starts, so it must be
        /// set before a print is started.
        /// </summary>
        public Int16 _copias = 1;
        public Impresion(IConfiguration configuration)
        {
            _configuration = configuration;
            _origen = _configuration.GetSection("Impresion")["origenInformes"];
            _destino = _configuration.GetSection("Impresion")["destinoInformes"];
            if (!Directory.Exists(_destino))
            {
                Directory.CreateDirectory(_destino);
            }

            // Only names ending in "pdf" are deleted, and the match is case-sensitive, so a file
            // named "a.PDF" stays.
            var ficheros = Directory.EnumerateFiles(_destino);
            foreach (var file in ficheros)
            {
                if (file.EndsWith("pdf"))
                    File.Delete(file);
            }
        }

        public string CrearInforme(object dataSource, string nombrePlantilla, string nombrePDF)
        {
            // These are process-wide DevExpress settings, so they also apply to every other report
            // loaded in the process.
            DevExpress.XtraReports.Configuration.Settings.Default.StorageOptions.SavingFormat = 
                DevExpress.XtraReports.UI.SerializationFormat.Xml; 
            DevExpress.XtraReports.Configuration.Settings.Default.StorageOptions.ShouldKeepLoadingFormat = false;
            using var informe = new XtraReport1();
            informe.LoadLayout(_origen + nombrePlantilla);

            informe.PerformLayout();
            informe.AsignarEventos();
            informe.PrintingSystem.StartPrint += new PrintDocumentEventHandler(PrintingSystem_StartPrint);
            // The single object is wrapped in a one-element list, so the report gets exactly one
            // data record.
            informe.DataSource = new ArrayList() { dataSource };


            // For example, with a _destino of "C:\out\" and a nombrePDF of "factura", this gives
            // "C:\out\factura.pdf", which is removed first if it exists.
            var pdfPath = _destino + nombrePDF + ".pdf";

            if (File.Exists(pdfPath))
                File.Delete(pdfPath);
            informe.ExportToPdf(pdfPath);

            return pdfPath;
        }

        private void PrintingSystem_StartPrint(object sender, PrintDocumentEventArgs e)
        {
            e.PrintDocument.PrinterSettings.Copies = _copias;
        }
    }

    public class XtraReport1 : XtraReport
    {
        public void AsignarEventos()
        {
        }

    }

}
