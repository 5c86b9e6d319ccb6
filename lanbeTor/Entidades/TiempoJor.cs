/*
 * Serializable data contract for one timed record tied to an employee: the time, a text location
 * with decimal latitude and longitude, an action, a device, a creation time and a TTipoTransaccion
 * value.
 */
using dsCore.Tipos;
using System;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable]
    [DataContract]
    public class TiempoJor

    {
        [DataMember]
        public int IDTiempo { get; set; }

        /// <summary>
        /// Starts as an empty string, unlike the other strings, which are null until set.
        /// </summary>
        [DataMember]
        public string Localizacion { get; set; } = "";

        [DataMember]
        public DateTime Hora { get; set; }

        [DataMember]
        public int IdEmpleado { get; set; }

        [DataMember]
        public string Empleado { get; set; }

        [DataMember]
        public string Accion { get; set; }

        /// <summary>
        /// Latitude and longitude are decimal, so they keep the exact digits they are given.
        /// </summary>
        [DataMember]
        public decimal Latitud { get; set; }

        [DataMember]
        public decimal Longitud { get; set; }

        /// <summary>
        /// A plain int, so it reads 0 when unset.
        /// </summary>
        [DataMember]
        public int IdTipoAusencia { get; set; }

        [DataMember]
        public string Dispositivo { get; set; }

        [DataMember]
        public DateTime Creacion { get; set; }
        [DataMember]

        public TTipoTransaccion TipoTrans { get; set; }
    }
}
