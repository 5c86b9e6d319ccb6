/*
 * Data contract for one e-mail: sender, Destinatario, CC and CCO as strings, subject, body, flags,
 * dates, priority, a message id and its attachments. MailEnvio pairs it with a Cuenta.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace dsCore.Tipos
{
    [Serializable]
    [DataContractAttribute()]
    public  class Mail
    {
        /// <summary>
        /// Nullable, so a message can exist before it gets an Ident.
        /// </summary>
        [DataMemberAttribute()]
        public Guid? Ident { get; set; }
        [DataMemberAttribute()]
        public string Remitente { get; set; }
        [DataMemberAttribute()]
        public string CC { get; set; }
        [DataMemberAttribute()]
        public string CCO { get; set; }
        [DataMemberAttribute()]
        public string Destinatario { get; set; }
        [DataMemberAttribute()]
        public string Asunto { get; set; }
        [DataMemberAttribute()]
        public string Texto { get; set; }
        [DataMemberAttribute()]
        public bool Firmar { get; set; }
        [DataMemberAttribute()]
        public DateTime Fecha { get; set; }
        /// <summary>
        /// Leido and Html are ints, not bools, so callers decide which values mean true.
        /// </summary>
        [DataMemberAttribute()]
        public int Leido { get; set; }
        [DataMemberAttribute()]
        public int Html { get; set; }
        [DataMemberAttribute()]
        public DateTime? FechaDescarga { get; set; }
        [DataMemberAttribute()]
        public int Prioridad { get; set; }
        [DataMemberAttribute()]
        public string MensajeId { get; set; }
        [DataMemberAttribute()]
        public Int32 IdUsuario { get; set; }
        /// <summary>
        /// Kept apart from ListaAdjuntos; nothing here keeps it equal to the list's count, and the
        /// list itself may be null.
        /// </summary>
        [DataMemberAttribute()]
        public Int32 Adjuntos { get; set; }
        [DataMemberAttribute()]
        public List<AdjuntoMail> ListaAdjuntos { get; set; }

    }
}
