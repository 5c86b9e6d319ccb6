// Part of the DevExpress XtraReports stand-in: writes the PDF 1.4 file behind XtraReport.ExportToPdf
// (A4 pages, standard Helvetica font with WinAnsi encoding, one text line per row, wrapped).
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DevExpress.XtraReports.UI
{
    internal static class Pdf
    {
        private const float MaxEm = 495f / 9f;
        private const int Interlinea = 12;

        private static readonly Encoding WinAnsi = CodePagesEncodingProvider.Instance.GetEncoding(1252,
            new EncoderReplacementFallback("?"), DecoderFallback.ReplacementFallback);

        /// <summary>
        /// Unlike DevExpress, whose export draws the report's designed layout, this stub writes
        /// only an optional 14-point title, the data as wrapped 9-point Helvetica text lines and a
        /// page-number footer, with no embedded fonts.
        /// </summary>
        public static byte[] Crear(string titulo, List<string> lineas)
        {
            List<string> filas = lineas.SelectMany(Partir).ToList();
            int inicio = titulo == null ? 792 : 768;
            int porPagina = (inicio - 50) / Interlinea + 1;
            int paginas = (filas.Count + porPagina - 1) / porPagina;
            List<string> objetos = new List<string>();
            objetos.Add("<< /Type /Catalog /Pages 2 0 R >>");
            string kids = string.Join(" ", Enumerable.Range(0, paginas).Select(i => (4 + 2 * i) + " 0 R"));
            objetos.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + paginas + " >>");
            objetos.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            for (int i = 0; i < paginas; i++)
            {
                StringBuilder c = new StringBuilder();
                if (titulo != null)
                    c.Append("BT /F1 14 Tf 50 800 Td (" + Escapar(titulo) + ") Tj ET\n");
                c.Append("BT /F1 9 Tf " + Interlinea + " TL 50 " + inicio + " Td\n");
                foreach (string f in filas.Skip(i * porPagina).Take(porPagina))
                    c.Append("(" + Escapar(f) + ") Tj T*\n");
                c.Append("ET\nBT /F1 8 Tf 50 30 Td (" + Escapar("Página " + (i + 1) + " de " + paginas) + ") Tj ET\n");
                objetos.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents "
                    + (5 + 2 * i) + " 0 R >>");
                objetos.Add("<< /Length " + c.Length + " >>\nstream\n" + c + "endstream");
            }
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n%\u00E2\u00E3\u00CF\u00D3\n");
            List<int> posiciones = new List<int>();
            for (int i = 0; i < objetos.Count; i++)
            {
                posiciones.Add(pdf.Length);
                pdf.Append((i + 1) + " 0 obj\n" + objetos[i] + "\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 " + (objetos.Count + 1) + "\n0000000000 65535 f \n");
            foreach (int p in posiciones)
                pdf.Append(p.ToString("D10") + " 00000 n \n");
            pdf.Append("trailer\n<< /Size " + (objetos.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            return Encoding.Latin1.GetBytes(pdf.ToString());
        }

        private static string Escapar(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in WinAnsi.GetBytes(s))
            {
                if (b < 32)
                    sb.Append(' ');
                else if (b == '(' || b == ')' || b == '\\')
                    sb.Append('\\').Append((char)b);
                else if (b > 126)
                    sb.Append('\\').Append(System.Convert.ToString(b, 8).PadLeft(3, '0'));
                else
                    sb.Append((char)b);
            }
            return sb.ToString();
        }

        // Conservative Helvetica advance widths, in ems, so wrapped lines never run off the page.
        private static float Medir(string s)
        {
            return s.Sum(c => " ijlI.,:;'!|".IndexOf(c) >= 0 ? 0.28f : "ftr()-".IndexOf(c) >= 0 ? 0.34f
                : "mwMW@%".IndexOf(c) >= 0 ? 0.95f : char.IsUpper(c) ? 0.78f : 0.56f);
        }

        private static IEnumerable<string> Partir(string linea)
        {
            List<string> res = new List<string>();
            string actual = "";
            foreach (string palabra in linea.Split(' '))
            {
                string w = palabra;
                string prueba = actual.Length == 0 ? w : actual + " " + w;
                if (Medir(prueba) <= MaxEm)
                {
                    actual = prueba;
                    continue;
                }
                if (actual.Length > 0)
                    res.Add(actual);
                while (Medir(w) > MaxEm)
                {
                    int n = 1;
                    while (Medir(w.Substring(0, n + 1)) <= MaxEm)
                        n++;
                    res.Add(w.Substring(0, n));
                    w = w.Substring(n);
                }
                actual = w;
            }
            res.Add(actual);
            return res;
        }
    }
}
