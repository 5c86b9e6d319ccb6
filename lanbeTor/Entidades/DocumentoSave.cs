/*
 * Data contracts for a stored document. DocumentoSave and DocumentoInci carry the same fields
 * (saved name, original file name, full path, description) under different id names.
 */
using dsCore.Tipos;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [DataContract]
    public class DocumentoSave
    {
        [DataMember]
        public int IDDocumento { get; set; }

        [DataMember]
        public string DocSave { get; set; }

        [DataMember]
        public string OriginalFN { get; set; }

        [DataMember]
        public string FullPath { get; set; }

        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }

        [DataMember]
        public string Descripcion { get; set; }
    }
    /// <summary>
    /// This class has the same shape as DocumentoSave, but its id member is named IDDocumentoInci,
    /// so the two types do not share a data contract.
    /// </summary>
    public class DocumentoInci
    {
        [DataMember]
        public int IDDocumentoInci { get; set; }

        [DataMember]
        public string DocSave { get; set; }

        [DataMember]
        public string OriginalFN { get; set; }

        [DataMember]
        public string FullPath { get; set; }

        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }

        [DataMember]
        public string Descripcion { get; set; }
    }
}
