/*
 * Serializable data contract holding a shift-closing key with two description/date pairs.
 */
using System;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable]
    [DataContractAttribute]
    public class ParametrosCierreTurno

    {
        [DataMember]
        public int IdCierreTurno { get; set; }

        [DataMember]
        public string Descripcion { get; set; }

        [DataMember]
        public DateTime Fecha { get; set; }

        /// <summary>
        /// The N-prefixed pair is serialized beside Descripcion and Fecha; nothing here relates
        /// them.
        /// </summary>
        [DataMember]
        public string NDescripcion { get; set; }

        [DataMember]
        public DateTime NFecha { get; set; }
    }
}
