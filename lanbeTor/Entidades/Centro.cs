/*
 * Serializable data contract for a centre with a name, address, municipality, province and an
 * optional holiday calendar id.
 */
using dsCore.Tipos;
using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace lanbeTor.Entidades
{
    [Serializable, DataContract]
    public class Centro
    {
        [DataMember]
        public int IDCentro { get; set; }

        /// <summary>
        /// The [Required] checks on Nombre, Direccion and Municipio take effect only when
        /// DataAnnotations validation runs. The setters themselves accept null.
        /// </summary>
        [DataMember, Required(ErrorMessage = "Campo requerido.")]
        public string Nombre { get; set; }

        [DataMember, Required(ErrorMessage = "Campo requerido.")]
        public string Direccion { get; set; }

        [DataMember, Required(ErrorMessage = "Campo requerido.")]
        public string Municipio { get; set; }

        [DataMember]
        public string Provincia { get; set; }

        /// <summary>
        /// This id is nullable, so a centre can have no holiday calendar assigned.
        /// </summary>
        [DataMember]
        public int? IdCalendarioFestivo { get; set; }

        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
    }
}
