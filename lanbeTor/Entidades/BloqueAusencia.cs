/*
 * Serializable data contract for a named block with an absence type id, a start and end date and a
 * creation date, which also carries its own list of Ausencia records.
 */
using dsCore.Tipos;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable, DataContract]
    public class BloqueAusencia
    {
        [DataMember]
        public int IDBloque { get; set; }

        [DataMember]
        public int IdTipoAusencia { get; set; }

        [DataMember]
        public string Nombre { get; set; }

        [DataMember]
        public DateTime FechaIni { get; set; }

        [DataMember]
        public DateTime FechaFin { get; set; }

        /// <summary>
        /// Ausencias has no initializer, so it stays null until a caller or the serializer assigns
        /// it, and code that reads it must check for null.
        /// </summary>
        [DataMember]
        public List<Ausencia> Ausencias { get; set; }

        [DataMember]
        public DateTime FechaCreacion { get; set; }

        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
    }
}
