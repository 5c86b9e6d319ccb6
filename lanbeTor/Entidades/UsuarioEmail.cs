/*
 * Data contract holding a user Guid, a user name, a password and a PIN as strings. Any
 * DataContractSerializer output of it includes the Password and PIN values as they are set.
 */
using System;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [DataContract]
    public class UsuarioEmail
    {
        [DataMember]
        public Guid IdUsuario { get; set; }

        [DataMember]
        public string NombreUsuario { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string PIN { get; set; }
    }
}
