/*
 * Data contract pairing an integer IdOpcionLog with an Opcion string, carrying nothing else.
 */
using System;
using System.Runtime.Serialization;

namespace dsCore.Tipos
{
    [Serializable]
    [DataContractAttribute()]
    public class OpcionLog 
    {
        #region Atributos
        [DataMemberAttribute()]
        public Int32 IdOpcionLog { get; set; }

        [DataMemberAttribute()]
        public String Opcion { get; set; }

        #endregion
    }
}
