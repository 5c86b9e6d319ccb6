/*
 * Data-contract record in which each property is a DataMember; FechaCreacion is a non-nullable
 * DateTime, so an unset value reads as DateTime.MinValue.
 */
using System;
using System.Runtime.Serialization;
using dsCore.Tipos;

namespace lanbeTor.Entidades
{
    [Serializable]
    [DataContract]
    public class LogSolicitud
    {
        [DataMember]
        public int IDLog { get; set; }
        [DataMember]
        public int IdSolicitud { get; set; }
        [DataMember]
        public string Texto { get; set; }
        [DataMember]
        public DateTime FechaCreacion { get; set; }
        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
    }
}
