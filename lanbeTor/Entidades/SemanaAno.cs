/*
 * Serializable data contract for a numbered week bounded by two dates, with a computed label.
 */
using System;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable]
    [DataContractAttribute]
    public class SemanaAno
    {
        [DataMember]
        public int NS { get; set; }

        [DataMember]
        public DateTime FI { get; set; }

        [DataMember]
        public DateTime FF { get; set; }

        /// <summary>
        /// Not a DataMember, so it is not serialized; it is rebuilt on each read, and the slash in
        /// dd/MM/yyyy becomes the current culture's date separator.
        /// </summary>
        public string StrSemana {
            get {
                return string.Format("Semana {0} {1}-{2} ", NS, FI.ToString("dd/MM/yyyy") ,FF.ToString("dd/MM/yyyy"));
            }
        }
    }
}
