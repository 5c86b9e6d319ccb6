/*
 * Data contract pairing an integer IdModuloLog with a Modulo name string, carrying nothing else.
 */
using System;
using System.Runtime.Serialization;

namespace dsCore.Tipos
{
    [Serializable]
    [DataContractAttribute()]
    public class ModuloLog 
    {
        #region Atributos
        [DataMemberAttribute()]
        public Int32 IdModuloLog { get; set; }

        [DataMemberAttribute()]
        public String Modulo { get; set; }

        #endregion
    }
}
