/*
 * Serializable data contract for one page of Ausencia records and the total number of pages.
 */
using dsCore.Tipos;
using System;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable, DataContract]
    public class PaginaAusencia
    {
        [DataMember]
        public System.Collections.Generic.List<Ausencia> Ausencias { get; set; }

        [DataMember]
        public int PaginasTotales { get; set; }
    }
}
