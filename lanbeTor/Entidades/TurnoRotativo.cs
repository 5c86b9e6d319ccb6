/*
 * Serializable data contract assigning an employee one optional Jornada id per weekday within a
 * period and year, with a TTipoTransaccion value.
 */
using dsCore.Tipos;
using System;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable]
    [DataContractAttribute]
    public class TurnoRotativo 
    {
        [DataMember]
        public int IDTurnoRotativo { get; set; }

        [DataMember]
        public int IdEmpleado { get; set; }

        [DataMember]
        public string Periodo { get; set; }

        /// <summary>
        /// Nullable, unlike Año, so a row can name a period without a number.
        /// </summary>
        [DataMember]
        public int? NumeroPeriodo { get; set; }

        /// <summary>
        /// The identifier contains ñ, and with no DataMember Name it is serialized under that
        /// spelling.
        /// </summary>
        [DataMember]
        public int Año { get; set; }

        [DataMember]
        public string NombreCompleto { get; set; }

        /// <summary>
        /// One nullable id per weekday from Lunes to Domingo; null leaves that day empty, and
        /// nothing here requires any of them to be set.
        /// </summary>
        [DataMember]
        public int? IdJornadaLunes { get; set; }

        [DataMember]
        public int? IdJornadaMartes { get; set; }

        [DataMember]
        public int? IdJornadaMiercoles { get; set; }

        [DataMember]
        public int? IdJornadaJueves { get; set; }

        [DataMember]
        public int? IdJornadaViernes { get; set; }

        [DataMember]
        public int? IdJornadaSabado { get; set; }

        [DataMember]
        public int? IdJornadaDomingo { get; set; }

       
        /// <summary>
        /// Set like the TipoTrans of the other entities; this class does not declare IEntidadTrans.
        /// </summary>
        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
    }
}
