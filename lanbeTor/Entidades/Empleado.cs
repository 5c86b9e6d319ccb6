/*
 * Data-contract class in which every stored property carries DataMember. ListaRoles and
 * DiasEmpleado start empty while DepartamentosExternos starts null. NombreCompleto is built from
 * three name parts on each read and is not stored.
 */
using dsCore.Tipos;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable]
    [DataContract]
    public class Empleado
    {

        [DataMember]
        public int IDEmpleado { get; set; }

        /// <summary>
        /// Nullable, so an employee with no linked user keeps null rather than an empty Guid.
        /// </summary>
        [DataMember]
        public Guid? IdUsuario { get; set; }


        [DataMember]
        public int IdDepartamento { get; set; }

        [DataMember]
        public int IdCentro { get; set; }

        [DataMember]
        public int IdEquipo { get; set; }


        [DataMember]
        public string Nombre { get; set; }
        [DataMember]
        public string Apellido1 { get; set; }
        [DataMember]
        public string Apellido2 { get; set; }

        [DataMember]
        public string Telefono { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string Roles { get; set; }

        /// <summary>
        /// Raw bytes, which a data-contract serializer writes as a single base64 element.
        /// </summary>
        [DataMember]
        public byte[] Imagen { get; set; }

        [DataMember]
        public string Puesto { get; set; }

        [DataMember]
        public string Estado { get; set; }

        [DataMember]
        public string TipoEmpleo { get; set; }

        /// <summary>
        /// The three dates are nullable, so an unknown date stays null instead of
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime? FechaContratacion { get; set; }
        [DataMember]
        public DateTime? FechaNacimiento { get; set; }
        [DataMember]
        public DateTime? FechaFinalizacion { get; set; }

        /// <summary>
        /// Nullable int: null stays distinct from zero.
        /// </summary>
        [DataMember]
        public int? Supervisor { get; set; }

        [DataMember]
        public string DireccionPostal { get; set; }

        [DataMember]
        public string CodigoPostal { get; set; }

        [DataMember]
        public string Ciudad { get; set; }

        [DataMember]
        public string EmailPersonal { get; set; }

        [DataMember]
        public string MovilPersonal { get; set; }

        [DataMember]
        public string NIF { get; set; }

        [DataMember]
        public string NSeguridadSocial { get; set; }

        [DataMember]
        public string SituacionIRPF { get; set; }
        [DataMember]
        public string EstadoCivil { get; set; }
        [DataMember]
        public string TipoSalario { get; set; }
        [DataMember]
        public string ConvenioColectivo { get; set; }
        [DataMember]
        public int IRPF { get; set; }
        [DataMember]
        public string TitularCuenta { get; set; }
        [DataMember]
        public string IBAN { get; set; }
        [DataMember]
        public string BIC { get; set; }
        [DataMember]
        public string NombreBanco { get; set; }
        [DataMember]
        public bool Localizar { get; set; }
        [DataMember]
        public bool VerRemitente { get; set; }
        /// <summary>
        /// decimal keeps fractional values exact, for example 37.5 stays 37.5.
        /// </summary>
        [DataMember]
        public decimal HorasSemanales { get; set; }
        [DataMember]
        public int IdTipoContrato { get; set; }

        [DataMember]
        public bool LoginGlobal { get; set; }

        [DataMember]
        public string NominaSemanal { get; set; }

        /// <summary>
        /// Starts empty on an instance made with new. DataContractSerializer creates objects
        /// without running initializers, so after such a read the list is null if its element is
        /// absent.
        /// </summary>
        [DataMember]
        public List<Rol> ListaRoles { get; set; } = new List<Rol>();

        [DataMember]
        public List<DiaEmpleado> DiasEmpleado { get; set; } = new List<DiaEmpleado>();

        /// <summary>
        /// No initializer, so it is null until assigned, unlike the two lists above.
        /// </summary>
        [DataMember]
        public List<DepartamentoExterno> DepartamentosExternos { get; set; }

        /// <summary>
        /// This property has no setter and no DataMember, so it is left out of data-contract
        /// output. Null parts become empty: Nombre "A", Apellido1 "B" and Apellido2 null give "A B
        /// " with a trailing space.
        /// </summary>
        public string NombreCompleto {
            get
            {
                return Nombre + " " + Apellido1 + " " + Apellido2;
            }
        }

        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
    }
}
