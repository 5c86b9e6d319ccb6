/*
 * Serializable data contract for a department with a responsible id, an active flag, a
 * notification flag and roles held both as a string and as a list.
 */
using dsCore.Tipos;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable, DataContract]
    public class Departamento
    {
        [DataMember]
        public int IDDepartamento { get; set; }

        [DataMember]
        public string Descripcion { get; set; }

        [DataMember]
        public int IdResponsable { get; set; }

        /// <summary>
        /// New objects get Activo = true and an empty ListaRoles. Deserialization skips these
        /// initializers, so missing members come back as false and null.
        /// </summary>
        [DataMember]
        public bool Activo { get; set; } = true;

        [DataMember]
        public string Roles { get; set; }

        [DataMember]
        public List<Rol> ListaRoles { get; set; } = new List<Rol>();

        [DataMember]
        public bool RecibeNotificacion { get; set; }

        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
    }
}
