/*
 * Serializable data contract for one absence record. It links an absence type, an employee and a
 * block by integer ids, and holds state text, a denial reason and start, end and creation dates.
 */
using dsCore.Tipos;
using System;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable, DataContract]
    public class Ausencia
    {
        [DataMember]
        public int IDAusencia { get; set; }

        [DataMember]
        public int IdTipoAusencia { get; set; }

        [DataMember]
        public int IdEmpleado { get; set; }

        /// <summary>
        /// BloqueAusencia carries a list of these records in its Ausencias member.
        /// </summary>
        [DataMember]
        public int IdBloque { get; set; }

        [DataMember]
        public string Estado { get; set; }

        [DataMember]
        public string RazonDenegado { get; set; }

        [DataMember]
        public DateTime FechaIni { get; set; }

        [DataMember]
        public DateTime FechaFin { get; set; }

        [DataMember]
        public DateTime FechaCreacion { get; set; }

        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
    }
}
