using System;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    /// <summary>
    /// Date range plus one employee, passed as a single query object.
    /// </summary>
    [Serializable]
    [DataContractAttribute]
    public class TiempoConsulta
    {
        [DataMember]
        public DateTime FechaInicio { get; set; }

        /// <summary>
        /// Nothing here checks that FechaFin falls on or after FechaInicio.
        /// </summary>
        [DataMember]
        public DateTime FechaFin { get; set; }

        [DataMember]
        public int IdEmpleado { get; set; }
    }
}
