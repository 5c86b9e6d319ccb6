/*
 * Declares the shift records Turno and Jornada, plus DiaJornada, a per-day entry tied to a Jornada
 * through IdJornada. Each is a DataContract type whose properties are all DataMembers, and Jornada
 * and DiaJornada each hold three nullable int ids, IdT1 to IdT3.
 */
using System;
using System.Runtime.Serialization;
using dsCore.Tipos;

namespace lanbeTor.Entidades
{
    #region Turno
    /// <summary>
    /// Establece los datos básicos de Turno
    /// </summary>
    [Serializable]
    [DataContract]
    public class Turno
    {
        #region Propiedades
        [DataMember]
        public int IDTurno { get; set; } = 0;
        [DataMember]
        public string Descripcion { get; set; }
        /// <summary>
        /// HI and HF are full DateTime values, and nothing in this class compares them.
        /// </summary>
        [DataMember]
        public DateTime HI { get; set; }
        [DataMember]
        public DateTime HF { get; set; }
        /// <summary>
        /// HorarioFlexible, PermitoHoras and CantidadHoras are set independently. CantidadHoras is
        /// a nullable decimal, so null is distinct from 0.
        /// </summary>
        [DataMember]
        public bool HorarioFlexible { get; set; } = false;
        [DataMember]
        public string PermitoHoras { get; set; }
        [DataMember]
        public decimal? CantidadHoras { get; set; }
        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
        #endregion
    }
    #endregion

    #region Jornada
    /// <summary>
    /// Establece los datos básicos de Jornada
    /// </summary>
    [Serializable]
    [DataContract]
    public class Jornada
    {
        #region Propiedades
        [DataMember]
        public int IDJornada { get; set; }
        [DataMember]
        public string Descripcion { get; set; }
        /// <summary>
        /// Each of the three ids may be null on its own, and the class does not require them to be
        /// filled in order.
        /// </summary>
        [DataMember]
        public int? IdT1 { get; set; }
        [DataMember]
        public int? IdT2 { get; set; }
        [DataMember]
        public int? IdT3 { get; set; }
        [DataMember]
        public dsCore.Tipos.TTipoTransaccion TipoTrans { get; set; }
        #endregion
    }
    #endregion

    #region DiaJornada
    /// <summary>
    /// Establece los datos básicos de DiaJornada
    /// </summary>
    [Serializable]
    [DataContract]
    public class DiaJornada
    {
        #region Propiedades
        [DataMember]
        public int IDDiaJornada { get; set; }
        [DataMember]
        public int IdJornada { get; set; }
        /// <summary>
        /// Dia is a string, not a DayOfWeek, so this class enforces no range of values on it.
        /// </summary>
        [DataMember]
        public string Dia { get; set; }
        [DataMember]
        public int? IdT1 { get; set; }
        [DataMember]
        public int? IdT2 { get; set; }
        [DataMember]
        public int? IdT3 { get; set; }
        [DataMember]
        public dsCore.Tipos.TTipoTransaccion TipoTrans { get; set; }
        #endregion
    }
    #endregion
}
