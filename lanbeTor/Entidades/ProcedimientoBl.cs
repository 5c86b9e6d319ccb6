/*
 * Pairs NombreProcedimiento and TimeOut with a list of ParametroProcBl, each holding a name, a
 * TTipoDato, a TTipoParametro and an object value.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using dsCore.Tipos;

namespace lanbeTor.Entidades
{
    [DataContract]
    public class ProcedimientoBl
    {
        [DataMember]
        public string NombreProcedimiento { get; set; }
        /// <summary>
        /// Defaults to 0, while ListaParametros has no initializer and starts null.
        /// </summary>
        [DataMember]
        public int TimeOut { get; set; } = 0;

        [DataMember]
        public List<ParametroProcBl> ListaParametros { get; set; }
    }

    [DataContract]
    public class ParametroProcBl
    {
        [DataMember]
        public string NombreParametro { get; set; }

        [DataMember]
        public TTipoDato TipoDato { get; set; }

        [DataMember]
        public object Valor { get; set; }

        [DataMember]
        public TTipoParametro TipoParametro { get; set; }
    }
}
