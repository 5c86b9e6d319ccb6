/*
 * Serializable data contracts for a working-day calendar. ConsultaCalendarioJornada bundles one
 * employee's absences, requests, time records and holidays as lists. DatosCalendarioJornada is one
 * row per date and employee with schedule text, minute totals and text forms of the hours.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable, DataContract]
    public class ConsultaCalendarioJornada
    {
        [DataMember]
        public int IdEmpleado { get; set; }

        /// <summary>
        /// None of the four lists has an initializer, so each one is null until assigned.
        /// </summary>
        [DataMember]
        public List<Ausencia> ListaAusencias { get; set; }

        [DataMember]
        public List<SolicitudCalendario> ListaSolicitudes { get; set; }

        [DataMember]
        public List<TiempoJor> ListaTiempos { get; set; }

        [DataMember]
        public List<DiaFestivoCalendario> ListaFestivos { get; set; }
    }

    [Serializable, DataContract]
    public class DatosCalendarioJornada
    {
        [DataMember]
        public DateTime Fecha { get; set; }

        [DataMember]
        public int IDEmpleado { get; set; }

        [DataMember]
        public string Empleado { get; set; }

        [DataMember]
        public string DiaFestivo { get; set; }

        [DataMember]
        public string Ausencia { get; set; }

        [DataMember]
        public string Horario { get; set; }

        /// <summary>
        /// MinutosJornada and MinutosTrabajados are nullable, so a day can lack expected or worked
        /// minutes. DifMinutos and MinutosHE are not nullable and default to 0.
        /// </summary>
        [DataMember]
        public int? MinutosJornada { get; set; }

        [DataMember]
        public int? MinutosTrabajados { get; set; }

        [DataMember]
        public int DifMinutos { get; set; }

        /// <summary>
        /// HorasJornada, HorasTrabajadas and HorasExtra are strings, so whichever code fills them
        /// sets their format.
        /// </summary>
        [DataMember]
        public string HorasJornada { get; set; }

        [DataMember]
        public string HorasTrabajadas { get; set; }

        [DataMember]
        public int MinutosHE { get; set; }

        [DataMember]
        public string HorasExtra { get; set; }

        [DataMember]
        public string Dia { get; set; }

        [DataMember]
        public DateTime? HoraInicio { get; set; }

        [DataMember]
        public DateTime? HoraFin { get; set; }

        [DataMember]
        public bool Flexible { get; set; }
    }
}
