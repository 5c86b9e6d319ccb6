/*
 * Data-contract class with six DataMember properties; Visible and Contrato are strings, not flags,
 * and SirveProv is the only bool.
 */
using dsCore.Tipos;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [DataContract]
    public class Operacion
    {

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Descripcion { get; set; }

        [DataMember]
        public string CV { get; set; }

        [DataMember]
        public string Visible { get; set; }

        [DataMember]
        public string Contrato { get; set; }

        [DataMember]
        public bool SirveProv { get; set; }
    }
}
