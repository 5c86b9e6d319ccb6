/*
 * Data contract that ties a document series string to a company, delegation, exercise, document
 * type and operation id. Serie is its only text member; the rest are integer ids.
 */
using dsCore.Tipos;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [DataContract]
    public class SeriePedido
    {
        [DataMember]
        public int IdSerieDocumento { get; set; }

        [DataMember]
        public int IdEmpresa { get; set; }

        [DataMember]
        public int IdDelegacion { get; set; }

        [DataMember]
        public int IdEjercicio { get; set; }

        [DataMember]
        public int IdTipoDocumento { get; set; }

        [DataMember]
        public string Serie { get; set; }

        [DataMember]
        public int IdOperacion { get; set; }
    }
}
