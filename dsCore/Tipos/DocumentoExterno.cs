/*
 * Data contract for one external document. It carries the company, document, type and origin ids,
 * the entity name, file name and description, the whole file as bytes, the acting user's Guid, two
 * flags, a TTipoTransaccion and a TimeStamp byte array.
 */
using System;
using System.Runtime.Serialization;

namespace dsCore.Tipos
{
    [Serializable]
    [DataContractAttribute()]
    public  class DocumentoExterno
    {
        [DataMemberAttribute()]
        public int IdEmpresa { get; set; }
        [DataMemberAttribute()]
        public int IdDocumento { get; set; }
        [DataMemberAttribute()]
        public int IdTipoDocumento { get; set; }
        [DataMemberAttribute()]
        public string Entidad { get; set; }
        [DataMemberAttribute()]
        public int IdOrigen { get; set; }
        [DataMemberAttribute()]
        public string Archivo { get; set; }
        [DataMemberAttribute()]
        public string Descripcion { get; set; }
        [DataMemberAttribute()]
        public byte[] Documento { get; set; }
        [DataMemberAttribute()]
        public Guid IdUsuario { get; set; }
        [DataMemberAttribute()]
        public bool SoloLectura { get; set; }
        [DataMemberAttribute()]
        public bool EsDocumentoNuevoOModificado { get; set; }
        /// <summary>
        /// Opaque bytes carried round trip; nothing here reads or compares them.
        /// </summary>
        [DataMemberAttribute()]
        public byte[] TimeStamp { get; set; }
        [DataMemberAttribute()]
        public TTipoTransaccion TipoTrans { get; set; }
    }
}
