/*
 * Serializable data contract for one page of BloqueAusencia records and the total number of pages.
 */
using dsCore.Tipos;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable, DataContract]
    public class PaginaBloques
    {
        [DataMember]
        public List<BloqueAusencia> Bloques { get; set; }

        [DataMember]
        public int PaginasTotales { get; set; }
    }
}
