/*
 * Data-contract classes in which Notificacion and NotificacionRec share Asunto, Mensaje and three
 * Ids strings, each defaulting to empty. NotificacionRec adds FechaInicio, FechaFin, Meses, Dias,
 * Activa and a list of HoraNotiRec. The two page classes wrap a list of either type with a
 * PaginasTotales count. LogNotificacion and JornadaConEmpleado are flat records.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace lanbeTor.Entidades
{
    [Serializable]
    [DataContract]
    public class Notificacion
    {
        [DataMember]
        public int IDNotificacion { get; set; }
        [DataMember]
        public int IdCreador { get; set; }
        [DataMember]
        public string nombre_app { get; set; }
        [DataMember]
        public DateTime Creacion { get; set; }
        /// <summary>
        /// Empty-string defaults let callers concatenate or split these on a new instance without
        /// null checks.
        /// </summary>
        [DataMember]
        public string Asunto { get; set; } = "";
        [DataMember]
        public string Mensaje { get; set; } = "";
        [DataMember]
        public string IdsRoles { get; set; } = "";
        [DataMember]
        public string IdsDepartamentos { get; set; } = "";
        [DataMember]
        public string IdsEmpleados { get; set; } = "";
        /// <summary>
        /// XmlIgnore drops this property from XmlSerializer output, while DataMember keeps it in
        /// data-contract output, so the two formats differ by this one property.
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public string IdsEmpsEnviar { get; set; } = "";
    }
    [Serializable]
    [DataContract]
    public class NotificacionRec
    {
        [DataMember]
        public int IDNotificacionRec { get; set; }
        [DataMember]
        public int IdCreador { get; set; }
        [DataMember]
        public DateTime FechaInicio { get; set; }
        /// <summary>
        /// Nullable while FechaInicio is not, so the range can stay open-ended with FechaFin null.
        /// </summary>
        [DataMember]
        public DateTime? FechaFin { get; set; }
        [DataMember]
        public string Meses { get; set; }
        [DataMember]
        public string Dias { get; set; }
        [DataMember]
        public bool Activa { get; set; }
        [DataMember]
        public string nombre_app { get; set; }
        [DataMember]
        public DateTime Creacion { get; set; }
        [DataMember]
        public string Asunto { get; set; } = "";
        [DataMember]
        public string Mensaje { get; set; } = "";
        [DataMember]
        public string IdsRoles { get; set; } = "";
        [DataMember]
        public string IdsDepartamentos { get; set; } = "";
        [DataMember]
        public string IdsEmpleados { get; set; } = "";
        [DataMember]
        public List<HoraNotiRec> HorasNotiRec { get; set; } = new List<HoraNotiRec>();
    }
    [Serializable]
    [DataContract]
    public class HoraNotiRec
    {
        [DataMember]
        public int IDHoraNotiRec { get; set; }
        [DataMember]
        public int IdNotificacionRec { get; set; }
        /// <summary>
        /// Both ignore attributes keep Hora out of data-contract and XML output, so HoraStr is the
        /// member either serializer carries; setting one leaves the other unchanged.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public TimeSpan? Hora { get; set; }
        [DataMember]
        public string HoraStr { get; set; }
        [DataMember]
        public int? IdTipoHora { get; set; }
        /// <summary>
        /// short limits the value to the range -32768 to 32767.
        /// </summary>
        [DataMember]
        public short Incremento { get; set; }
    }

    [Serializable]
    [DataContract]
    public class TipoHoraPre
    {
        [DataMember]
        public int IDTipoHoraPre { get; set; }
        [DataMember]
        public string Nombre { get; set; }
        [DataMember]
        public string Tipo { get; set; }
    }
    [Serializable]
    [DataContract]
    public class PaginaNotificacion
    {
        /// <summary>
        /// No initializer, so the list is null until set, while PaginasTotales starts at 0.
        /// </summary>
        [DataMember]
        public List<Notificacion> Notificaciones { get; set; }
        [DataMember]
        public int PaginasTotales { get; set; } = 0;
    }
    [Serializable]
    [DataContract]
    public class PaginaNotificacionRec
    {
        [DataMember]
        public List<NotificacionRec> Notificaciones { get; set; }
        [DataMember]
        public int PaginasTotales { get; set; } = 0;
    }

    [Serializable]
    [DataContract]
    public class LogNotificacion
    {
        [DataMember]
        public int IDLogNotificacion { get; set; }
        [DataMember]
        public int IdNotificacion { get; set; }
        /// <summary>
        /// A string, unlike the int ids around it.
        /// </summary>
        [DataMember]
        public string IdMen { get; set; }
        [DataMember]
        public DateTime Fecha { get; set; }
        /// <summary>
        /// Both dates are non-nullable, so an unset one reads as DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime FechaEnviar { get; set; }
    }

    [Serializable]
    [DataContract]
    public class JornadaConEmpleado
    {
        [DataMember]
        public int IDJornada { get; set; }
        [DataMember]
        public int IDEmpleado { get; set; }
    }
}
