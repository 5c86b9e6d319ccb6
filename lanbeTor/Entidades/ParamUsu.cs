/*
 * Serializable data contract of per-user parameters. It holds company, delegation, exercise,
 * employee and user ids, seven NumDec counts, company and delegation names, a formula, a layout,
 * several flags, two account ids and a list of Cuenta.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using dsCore.Tipos;

namespace lanbeTor.Entidades
{
    [Serializable, DataContract]
    public class ParamUsu
    {
        /// <summary>
        /// IdEmpresa, IdDelegacion, IdEjer and IdUsuario are nullable, so each can be absent.
        /// IdEmpleado and the two account ids are plain ints that default to 0.
        /// </summary>
        [DataMember]
        public int? IdEmpresa { get; set; }

        /// <summary>
        /// The seven NumDec members are shorts with no range check in this class.
        /// </summary>
        [DataMember]
        public short NumDecUMA { get; set; }

        [DataMember]
        public short NumDecUVA { get; set; }

        [DataMember]
        public short NumDecUMV { get; set; }

        [DataMember]
        public short NumDecUVV { get; set; }

        [DataMember]
        public short NumDecPV { get; set; }

        [DataMember]
        public short NumDecPC { get; set; }

        [DataMember]
        public short NumDecPA { get; set; }

        [DataMember]
        public string RazonSocial { get; set; }

        [DataMember]
        public string NombreDelegacion { get; set; }

        [DataMember]
        public int IdEmpleado { get; set; }

        [DataMember]
        public string Formula { get; set; }

        [DataMember]
        public string Layout { get; set; }

        [DataMember]
        public bool Origen { get; set; }

        [DataMember]
        public bool Capis { get; set; }

        [DataMember]
        public bool Presu { get; set; }

        /// <summary>
        /// Cuentas has no initializer, so it is null until assigned.
        /// </summary>
        [DataMember]
        public List<Cuenta> Cuentas { get; set; }

        [DataMember]
        public decimal GDDefecto { get; set; }

        [DataMember]
        public int LocalCon { get; set; }

        [DataMember]
        public int? IdDelegacion { get; set; }

        [DataMember]
        public int IdCuentaExpedientes { get; set; }

        [DataMember]
        public int IdCuentaMediciones { get; set; }

        [DataMember]
        public bool NoCargaExpAuto { get; set; }

        [DataMember]
        public string Empleado { get; set; }

        [DataMember]
        public string Empresa { get; set; }

        /// <summary>
        /// IdUsuario is a nullable Guid, unlike the integer ids beside it.
        /// </summary>
        [DataMember]
        public Guid? IdUsuario { get; set; }

        [DataMember]
        public int? IdEjer { get; set; }
    }
}
