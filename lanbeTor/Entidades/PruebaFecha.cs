/*
 * Two plain properties, a string and a DateTime, without DataMember marks.
 */
using System;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable]
    [DataContract]
    public class PruebaFecha
    {
        public string IdUsu { get; set; }

        public DateTime fecha { get; set; }
    }
}
