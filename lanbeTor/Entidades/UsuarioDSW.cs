/*
 * Data-contract class in which every member carries DataMember except TxtType.
 */
using System;
using System.Runtime.Serialization;
using dsCore.Tipos;

namespace lanbeTor.Entidades
{
    [Serializable]
    [DataContract]
    public class UsuarioDSW
    {
        [DataMember]
        public Guid IdUsuario { get; set; }
        [DataMember]
        public string NombreUsuario { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public bool EstaActivo { get; set; }
        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
        [DataMember]
        public string PIN { get; set; }

        /// <summary>
        /// Left out of data-contract output; the "password" default holds only for instances built
        /// with new.
        /// </summary>
        public string TxtType { get; set; } = "password";
    }
}
