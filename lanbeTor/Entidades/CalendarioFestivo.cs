/*
 * Three serializable data contracts for holidays. CalendarioFestivo groups DiaFestivo entries
 * under a period id, DiaFestivo is one dated entry tied back by IdCalendarioFestivo, and
 * DiaFestivoCalendario is a flat variant of the entry that adds IdEmpleado.
 */
using dsCore.Tipos;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable, DataContract]
    public class CalendarioFestivo
    {
        [DataMember]
        public int IDCalendarioFestivo { get; set; }

        [DataMember]
        public string Descripcion { get; set; }

        [DataMember]
        public int IdPeriodo { get; set; }

        /// <summary>
        /// The initializer gives a new object an empty list. DataContractSerializer does not run
        /// constructors or initializers when it deserializes, so a payload without this member
        /// yields null.
        /// </summary>
        [DataMember]
        public List<DiaFestivo> ListaFestivos { get; set; } = new List<DiaFestivo>();

        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
    }

    [Serializable, DataContract]
    public class DiaFestivo
    {
        [DataMember]
        public int IDDiaFestivo { get; set; }

        [DataMember]
        public int IdCalendarioFestivo { get; set; }

        [DataMember]
        public string Descripcion { get; set; }

        [DataMember]
        public DateTime FechaInicio { get; set; }

        [DataMember]
        public DateTime FechaFin { get; set; }

        /// <summary>
        /// IdEdit has no [DataMember], so DataContractSerializer neither writes nor reads it, and
        /// its value exists only in memory.
        /// </summary>
        public int IdEdit { get; set; }

        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
    }

    [Serializable, DataContract]
    public class DiaFestivoCalendario
    {
       [DataMember]
        public int IDDiaFestivo { get; set; }

        [DataMember]
        public int IdCalendarioFestivo { get; set; }

        [DataMember]
        public DateTime FechaInicio { get; set; }

        [DataMember]
        public DateTime FechaFin { get; set; }

        /// <summary>
        /// Like DiaFestivo.IdEdit, this member is left out of the data contract.
        /// </summary>
        public int IdEdit { get; set; }

        [DataMember]
        public int IdEmpleado { get; set; }

        /// <summary>
        /// New objects start with an empty string rather than null; the deserialization caveat on
        /// ListaFestivos applies here too.
        /// </summary>
        [DataMember]
        public string Descripcion { get; set; } = "";

        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
    }

}
