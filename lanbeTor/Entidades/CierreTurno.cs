/*
 * Serializable data contract for a shift closing with a start date, an optional end date and a
 * TTipoTransaccion value.
 */
using dsCore.Tipos;
using System;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable]
    [DataContractAttribute]
    public class CierreTurno 
    {
        [DataMember]
        public int IDCierreTurno { get; set; }

        [DataMember]
        public string Descripcion { get; set; }

        [DataMember]
        public DateTime FechaInicio { get; set; }

        /// <summary>
        /// Nullable, so a closing can be open; nothing here checks it against FechaInicio.
        /// </summary>
        [DataMember]
        public DateTime? FechaFin { get; set; }

        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
    }
}
