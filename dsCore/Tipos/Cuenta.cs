/*
 * Data contract for one mail account. It holds the account name and a login pair, incoming and
 * outgoing server names and ports with separate security type strings, a separate SMTP login, a
 * default flag and a signature. MailEnvio pairs one Cuenta with a Mail.
 */
using System;
using System.Runtime.Serialization;
namespace dsCore.Tipos
{
    [Serializable]
    [DataContractAttribute()]
    public class Cuenta
    {
        [DataMemberAttribute()]
        public int IDCuenta { get; set; }
        [DataMemberAttribute()]
        public string NombreCuenta { get; set; }
        [DataMemberAttribute()]
        public string Usuario { get; set; }
        [DataMemberAttribute()]
        public string Clave { get; set; }
        [DataMemberAttribute()]
        public string Tipo { get; set; }
        [DataMemberAttribute()]
        public string ServCorreoEnt { get; set; }
        /// <summary>
        /// Nullable, so an account can leave the port unset; PuertoCorreoSal behaves the same way.
        /// </summary>
        [DataMemberAttribute()]
        public int? PuertoCorreoEnt { get; set; }
        [DataMemberAttribute()]
        public string ServCorreoSal { get; set; }
        [DataMemberAttribute()]
        public int? PuertoCorreoSal { get; set; }
        [DataMemberAttribute()]
        public string UsuarioSMTP { get; set; }
        [DataMemberAttribute()]
        public string ClaveSMTP { get; set; }
        [DataMemberAttribute()]
        public string TipoSegE { get; set; }
        [DataMemberAttribute()]
        public string TipoSegS { get; set; }
        /// <summary>
        /// A plain bool; nothing here stops several accounts from having it set at once.
        /// </summary>
        [DataMemberAttribute()]
        public bool Defecto { get; set; }
        [DataMemberAttribute()]
        public string Firma { get; set; }
      }
}
