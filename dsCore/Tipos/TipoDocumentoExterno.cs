/*
 * Data contract for one external document type: its id, IdEmpresa, description, a
 * TTipoTransaccion, an image as bytes, and an opaque TimeStamp byte array carried round trip.
 */
using System;
using System.Runtime.Serialization;

namespace dsCore.Tipos
{
    [Serializable]
    [DataContractAttribute()]
    public class TipoDocumentoExterno
    {
        [DataMemberAttribute()]
        public int IdTipoDocuExt { get; set; }
        [DataMemberAttribute()]
        public int IdEmpresa { get; set; }
        [DataMemberAttribute()]
        public string Descripcion { get; set; }
        [DataMemberAttribute()]
        public TTipoTransaccion TipoTrans { get; set; }
        [DataMemberAttribute()]
        public byte[] Imagen { get; set; }
        [DataMemberAttribute()]
        public byte[] TimeStamp { get; set; }
    }
}
