/*
 * Serializable data contracts for messages. EmailRRHH is one message with a sender, recipient ids
 * and addresses held as strings, a subject, a body and the employee objects involved. PaginaEmail
 * is one page of these messages with a total page count.
 */
using dsCore.Tipos;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable, DataContract]
    public class EmailRRHH
    {
        [DataMember]
        public int IDEmail { get; set; }

        [DataMember]
        public int IdEmpleado { get; set; }

        /// <summary>
        /// Recipient ids, verified ids and destination addresses are each held as one string, so
        /// the code that builds them sets the separator.
        /// </summary>
        [DataMember]
        public string IdsEmpleadosDestino { get; set; }

        [DataMember]
        public string IdsVerificados { get; set; }

        [DataMember]
        public string EmailsDestino { get; set; }

        [DataMember]
        public string Asunto { get; set; }

        [DataMember]
        public string Mensaje { get; set; }

        [DataMember]
        public Empleado Remitente { get; set; }

        /// <summary>
        /// New objects start with an empty Empleados list. Deserialization skips the initializer,
        /// so a missing member gives null.
        /// </summary>
        [DataMember]
        public List<Empleado> Empleados { get; set; } = new List<Empleado>();

        [DataMember]
        public DateTime FechaCreacion { get; set; }

        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
    }

    [Serializable, DataContract]
    public class PaginaEmail
    {
        [DataMember]
        public System.Collections.Generic.List<EmailRRHH> emails { get; set; }

        [DataMember]
        public int PaginasTotales { get; set; }
    }
}
