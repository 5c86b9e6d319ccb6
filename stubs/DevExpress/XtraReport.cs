// Stand-in for DevExpress XtraReports (XtraReport, SerializationFormat, Configuration.Settings):
// the layout file supplies at most a title line; ExportToPdf renders DataSource by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI
{
    public enum SerializationFormat
    {
        Xml
    }

    public class XtraReport : IDisposable
    {
        private string _titulo;

        // The stand-in holds nothing to release.
        public void Dispose() { }

        public PrintingSystemBase PrintingSystem { get; } = new PrintingSystemBase();

        public object DataSource { get; set; }

        public void LoadLayout(string path)
        {
            // Only the first non-blank line is read, and it is kept as the title unless it looks
            // like markup or holds control characters; DevExpress instead loads the full report
            // definition.
            string linea = File.ReadAllLines(path).Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0);
            bool texto = linea != null && !linea.StartsWith("<") && !linea.Any(char.IsControl);
            _titulo = texto ? linea : null;
        }

        public void PerformLayout()
        {
            // Nothing to arrange: lines are laid out when exported.
        }

        /// <summary>
        /// Unlike DevExpress, which prints the report's bands and bindings, this writes one line
        /// per DataSource item, flattening nested lists one level, and Sin datos when none remain.
        /// </summary>
        public void ExportToPdf(string path)
        {
            List<string> lineas = new List<string>();
            if (DataSource is IEnumerable lista && !(DataSource is string))
            {
                foreach (object item in lista)
                {
                    if (item is IEnumerable sub && !(item is string))
                    {
                        foreach (object s in sub)
                            lineas.Add(Linea(s));
                    }
                    else
                    {
                        lineas.Add(Linea(item));
                    }
                }
            }
            else if (DataSource != null)
            {
                lineas.Add(Linea(DataSource));
            }
            lineas.RemoveAll(string.IsNullOrEmpty);
            if (lineas.Count == 0)
                lineas.Add("Sin datos");
            File.WriteAllBytes(path, Pdf.Crear(_titulo, lineas));
        }

        private static bool Simple(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || (t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr));
        }

        private static string Texto(object v)
        {
            return v is DateTime d ? d.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        private static string Linea(object item)
        {
            if (item == null)
                return null;
            if (Simple(item.GetType()))
                return Texto(item);
            IEnumerable<string> partes = item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && Simple(p.PropertyType))
                .OrderBy(p => p.MetadataToken)
                .Select(p => new { p.Name, Valor = Texto(p.GetValue(item)) })
                .Where(p => !string.IsNullOrEmpty(p.Valor))
                .Select(p => p.Name + ": " + p.Valor);
            return string.Join(" | ", partes);
        }
    }
}

namespace DevExpress.XtraReports.Configuration
{
    public class StorageOptions
    {
        public UI.SerializationFormat SavingFormat { get; set; }

        public bool ShouldKeepLoadingFormat { get; set; } = true;
    }

    public class Settings
    {
        public static Settings Default { get; } = new Settings();

        public StorageOptions StorageOptions { get; } = new StorageOptions();
    }
}
