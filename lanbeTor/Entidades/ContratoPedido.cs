/*
 * Data contract for a contract row with company, delegation and client ids plus state and document
 * strings. Unlike most sibling entities, it is marked [DataContract] but not [Serializable].
 */
using dsCore.Tipos;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [DataContract]
    public class ContratoPedido
    {
        [DataMember]
        public int IDContrato { get; set; }

        [DataMember]
        public int IdEmpresa { get; set; }

        [DataMember]
        public int IdDelegacion { get; set; }

        [DataMember]
        public int IdCliente { get; set; }

        [DataMember]
        public string Estado { get; set; }

        [DataMember]
        public string Documento { get; set; }
    }
}
