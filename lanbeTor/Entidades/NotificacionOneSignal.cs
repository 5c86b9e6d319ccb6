/*
 * Data-contract classes in which NotificacionOneSignal carries nombre_app and mensaje plus lists
 * of FiltroOneSignal, DatosAdicionalesOS and BotonesOneSignal. RespuestaOS and RespuestaBorrar are
 * flat shapes with an id, a count, a warnings list and a success flag. Image has no contract
 * attributes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    public class Image
    {
        public string id { get; set; }
    }
    [DataContract]
    public class NotificacionOneSignal
    {
        [DataMember]
        public string nombre_app { get; set; }

        [DataMember]
        public string mensaje { get; set; }

        /// <summary>
        /// These three lists have no initializer and stay null until assigned.
        /// </summary>
        [DataMember]
        public List<FiltroOneSignal> filter { get; set; }

        [DataMember]
        public List<DatosAdicionalesOS> data { get; set; }

        [DataMember]
        public List<BotonesOneSignal> buttons { get; set; }
    }

    [DataContract]
    public class BotonesOneSignal
    {
        [DataMember]
        public string id { get; set; }

        [DataMember]
        public string texto { get; set; }

        [DataMember]
        public string icono { get; set; }

        [DataMember]
        public string url { get; set; }
    }

    [DataContract]
    public class FiltroOneSignal
    {
        /// <summary>
        /// Each filter is three strings, with rel between propiedad and valor; DatosAdicionalesOS
        /// has the same pair without rel.
        /// </summary>
        [DataMember]
        public string propiedad { get; set; }

        [DataMember]
        public string rel { get; set; }

        [DataMember]
        public string valor { get; set; }
    }

    [DataContract]
    public class DatosAdicionalesOS
    {
        [DataMember]
        public string propiedad { get; set; }

        [DataMember]
        public string valor { get; set; }
    }

    [DataContract]
    public class RespuestaOS
    {
        [DataMember]
        public string id { get; set; }

        /// <summary>
        /// An int count; warnings has no initializer and stays null when not set.
        /// </summary>
        [DataMember]
        public int recipients { get; set; }

        [DataMember]
        public List<string> warnings { get; set; }
    }

    [DataContract]
    public class RespuestaBorrar
    {
        [DataMember]
        public bool success { get; set; }
    }
}
