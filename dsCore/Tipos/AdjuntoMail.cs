/*
 * Carries one mail attachment as a data contract; Mail holds these in ListaAdjuntos, and all six
 * properties are DataMembers, so every value travels when the object is serialized.
 */
using System;
using System.Runtime.Serialization;

namespace dsCore.Tipos
{
    [Serializable]
    [DataContractAttribute()]
    public  class AdjuntoMail
    {
        [DataMemberAttribute()]
        public int Id { get; set; }
        [DataMemberAttribute()]
        public Int32 IdM { get; set; }
        [DataMemberAttribute()]
        public string MensajeId { get; set; }
        [DataMemberAttribute()]
        public Int32 Orden { get; set; }
        [DataMemberAttribute()]
        public string Descripcion { get; set; }
        [DataMemberAttribute()]
        public string Archivo { get; set; }      

    }
}
