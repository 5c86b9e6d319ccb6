/*
 * Serializable data contract of four on/off switches (Ausencias, Registro, Mensajeria,
 * Geolocalizacion) plus a maps key string and three integer settings.
 */
using System;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable, DataContract]
    public class Configuracion
    {
        [DataMember]
        public bool Ausencias { get; set; }

        [DataMember]
        public bool Registro { get; set; }

        [DataMember]
        public bool Mensajeria { get; set; }

        [DataMember]
        public bool Geolocalizacion { get; set; }

        [DataMember]
        public string MapsKey { get; set; }

        /// <summary>
        /// MinHorasExtra, MinMarjenJornada and LongitudPIN are plain ints with no range check in
        /// this class.
        /// </summary>
        [DataMember]
        public int MinHorasExtra { get; set; }

        [DataMember]
        public int MinMarjenJornada { get; set; }

        [DataMember]
        public int LongitudPIN { get; set; }
    }
}
