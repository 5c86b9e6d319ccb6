/*
 * Data contract bundling one Cuenta and one Mail with a byte SalvarEnOu and a bool RetMsg into one
 * serializable unit.
 */
using System;
using System.Runtime.Serialization;

namespace dsCore.Tipos
{
    [Serializable]
    [DataContractAttribute()]
    public  class MailEnvio
    {
        [DataMemberAttribute()]
        public Cuenta Cuenta { get; set; }
        [DataMemberAttribute()]
        public Mail Mail { get; set; }
        [DataMemberAttribute()]
        public byte SalvarEnOu { get; set; }
        [DataMemberAttribute()]
        public bool RetMsg { get; set; }
    }
}
