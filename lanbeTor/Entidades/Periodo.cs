/*
 * Date-range class that also exposes its two dates as fixed-format strings.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using dsCore.Tipos;

namespace lanbeTor.Entidades
{
    public class Periodo
    {
        [DataMember]
        public int IDPeriodo { get; set; }
        [DataMember]
        public DateTime FechaIni { get; set; }
        [DataMember]
        public DateTime FechaFin { get; set; }
        [DataMember]
        public bool Activo { get; set; }

        /// <summary>
        /// Read-only strings with a two-digit day and month and a four-digit year; "/" in a custom
        /// format becomes the current culture's date separator.
        /// </summary>
        public string FechaIniNT { get { return FechaIni.ToString("dd/MM/yyyy"); } }
        public string FechaFinNT { get { return FechaFin.ToString("dd/MM/yyyy"); } }

        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
    }
}
