/*
 * Produces report output: the caller picks a report code at construction, then Imprimir or
 * ImprimirConsultaTiemposEmpleado supplies the data and a .repx report name. Each call makes a
 * fresh GUID string as the output name and hands all three to the Impresion helper built from the
 * same configuration. It returns whatever path that helper gives back. A static helper also turns
 * comma-separated text into integers.
 */
using System;
using System.Collections.Generic;
using lanbeTor.DataAccess.Impresion;
using lanbeTor.Entidades;
using dsCore.Tipos;
using dsCore.Comun;
using Microsoft.Extensions.Configuration;

namespace lanbeTor.DataAccess
{
    public class ImpresionDA
    {
        /// <summary>
        /// Report code set by the constructor; Imprimir handles only "TE" and returns null for any
        /// other code.
        /// </summary>
        private string _impreso;
        private Impresion.Impresion _impresion;
        IConfiguration _configuration;
        /// <summary>
        /// Parses each comma-separated piece, so "1,2,3" gives [1,2,3]. If any piece fails, such as
        /// in "1,x", "" or a null string, the whole result is null rather than a partial list.
        /// </summary>
        public static List<int> ArrayDeEnterosDesdeString(string listaEnteros)
        {
            try
            {
                List<int> resultado = new List<int>();
                foreach (string s in listaEnteros.Split(','))
                {
                    resultado.Add(Convert.ToInt32(s));
                }
                return resultado;
            }
            catch
            {
                return null;
            }
        }

        public ImpresionDA(IConfiguration configuration, string impreso)
        {
            _impreso = impreso;
            _configuration = configuration;
            _impresion = new Impresion.Impresion(configuration);
        }

        public string Imprimir(int id, out string pdfName)
        {
            pdfName = null;
            pdfName = Guid.NewGuid().ToString();
            object datos = null;
            string nombreInforme = null;
            if (_impreso == "TE") // Informe de Tiempos de empleado
            {
                datos = new List<GrupoTiempo>();
                nombreInforme = string.Format("{0}.repx", "TiemposEmpleado");
            }
            else
            {
                return null;
            }
            string rutaPdf = _impresion.CrearInforme(datos, nombreInforme, pdfName);
            if (pdfName == null)
            {
                return null;
            }
            return rutaPdf;
        }

        public string ImprimirConsultaTiemposEmpleado(List<DatosCalendarioJornada> Tiempos, out string pdfName)
        {
            pdfName = null;
            object datos = null;
            string nombreInforme = null;
            datos = Tiempos;
            nombreInforme = string.Format("{0}.repx", "TiemposEmpleado");

            pdfName = Guid.NewGuid().ToString();
            string rutaPdf = _impresion.CrearInforme(datos, nombreInforme, pdfName);
            return pdfName == null ? null : rutaPdf;
        }
    }
}
