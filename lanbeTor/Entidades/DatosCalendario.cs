/*
 * Serializable data contract for one calendar entry. It holds an employee's date range with type,
 * state and description, flags for a free day, an absence and info display, and supervisor
 * approval data.
 */
using System;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable, DataContract]
    public class DatosCalendario
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public DateTime FechaInicio { get; set; }

        [DataMember]
        public DateTime FechaFin { get; set; }

        [DataMember]
        public int IdEmpleado { get; set; }

        [DataMember]
        public int IdTipo { get; set; }

        [DataMember]
        public string Estado { get; set; }

        [DataMember]
        public string Descripcion { get; set; }

        [DataMember]
        public bool Libre { get; set; }

        [DataMember]
        public bool Ausencia { get; set; }

        [DataMember]
        public bool MostrarInfo { get; set; }

        [DataMember]
        public int IdDepartamento { get; set; }

        [DataMember]
        public int IdSupervisor { get; set; }

        [DataMember]
        public bool ReqAprobacionSupervisor { get; set; }

        [DataMember]
        public bool AprobacionSupervisor { get; set; }

        /// <summary>
        /// IdVerificados is a single string rather than a list, so its format is set by the code
        /// that writes and reads it, not by this class.
        /// </summary>
        [DataMember]
        public int NVerificaciones { get; set; }

        [DataMember]
        public string IdVerificados { get; set; }
    }
}
