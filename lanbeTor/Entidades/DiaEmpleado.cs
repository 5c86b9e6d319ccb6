/*
 * Per-employee day allowance for one type and period, with minimum, maximum, pending and used day
 * counts plus an informative flag.
 */
using dsCore.Tipos;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    public class DiaEmpleado
    {
        [DataMember]
        public int IDDiaEmpleado { get; set; }

        [DataMember]
        public int IdTipo { get; set; }

        [DataMember]
        public int IdPeriodo { get; set; }

        [DataMember]
        public int IdEmpleado { get; set; }

        [DataMember]
        public int DiasMin { get; set; }

        [DataMember]
        public int DiasMax { get; set; }

        /// <summary>
        /// DiasPend and DiasUsados are stored separately; this class does not derive either of them
        /// from DiasMin or DiasMax.
        /// </summary>
        [DataMember]
        public int DiasPend { get; set; }

        [DataMember]
        public int DiasUsados { get; set; }

        [DataMember]
        public bool Informativa { get; set; }

        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
    }
}
