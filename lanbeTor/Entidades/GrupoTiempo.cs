/*
 * Serializable data contract for one day's time summary. It carries a real DateTime (FechaIni)
 * next to preformatted strings for the date, hours and totals, plus bool flags paired with display
 * strings.
 */
using System;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable]
    [DataContractAttribute]
    public class GrupoTiempo
    {
        [DataMember]
        public DateTime FechaIni { get; set; }

        /// <summary>
        /// Fecha, HoraInicio and HoraFin are text, and nothing here keeps them consistent with
        /// FechaIni.
        /// </summary>
        [DataMember]
        public string Fecha { get; set; }

        [DataMember]
        public string HoraInicio { get; set; }

        [DataMember]
        public string HoraFin { get; set; }

        /// <summary>
        /// Each Exi flag sits beside a Str text (ausencia, festivo), but nothing ties flag and text
        /// together.
        /// </summary>
        [DataMember]
        public bool ExiTurno { get; set; }

        [DataMember]
        public bool ExiAusencia { get; set; }

        [DataMember]
        public bool ExiFestivo { get; set; }

        [DataMember]
        public string StrAusencia { get; set; }

        [DataMember]
        public string StrFestivo { get; set; }

        [DataMember]
        public string TotalHorasTrabajadas { get; set; }

          [DataMember]
        public string TotalHorasDias { get; set; }

         [DataMember]
        public string TotalHorasAusencia { get; set; }
             
          [DataMember]
        public bool verEdicion { get; set; }

        /// <summary>
        /// The hours worked as a number, separate from the TotalHorasTrabajadas string; they are
        /// not kept in sync.
        /// </summary>
        [DataMember]
        public double HorasTrab { get; set; }

          [DataMember]
        public string Dia { get; set; }
  

    }
}
