/*
 * Data contract for a payment method, holding the instalment count, the days to the first
 * instalment, the days between instalments, the first instalment amount and an effect type id.
 */
using dsCore.Tipos;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [DataContract]
    public class FormasPagoPedido
    {
        [DataMember]
        public int IdFormaPago { get; set; }

        [DataMember]
        public int IdEmpresa { get; set; }

        [DataMember]
        public string Descripcion { get; set; }

        [DataMember]
        public int NumeroPlazos { get; set; }

        [DataMember]
        public int NumeroDiasPrimerPlazo { get; set; }

        [DataMember]
        public int NumeroDiasEntrePlazos { get; set; }

        /// <summary>
        /// ImportePrimerPlazo is a string, not a number, so callers must parse it before doing
        /// arithmetic.
        /// </summary>
        [DataMember]
        public string ImportePrimerPlazo { get; set; }

        [DataMember]
        public int IdTipoEfecto { get; set; }
    }
}
