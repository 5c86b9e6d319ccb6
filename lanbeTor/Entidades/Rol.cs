/*
 * Declares Rol, a serializable data contract that carries a role's id, description, active flag, a
 * notification flag, a set of boolean permission flags and a TipoTrans value of the dsCore type
 * TTipoTransaccion. Every property is a DataMember, so all the flags travel together when the
 * object is serialized, and the class has no behavior of its own.
 */
using System;
using System.Runtime.Serialization;
using dsCore.Tipos;

namespace lanbeTor.Entidades
{
    #region Rol
    /// <summary>
    /// Establece los datos básicos de Rol
    /// </summary>
    [Serializable]
    [DataContract]
    public class Rol
    {
        #region Propiedades
        /// <summary>
        /// Initialized to 0, which is also the int default, so a freshly constructed Rol and one
        /// whose id was never set look the same.
        /// </summary>
        [DataMember]
        public int IDRol { get; set; } = 0;
        [DataMember]
        public string Descripcion { get; set; }
        /// <summary>
        /// A Rol built with new starts active. DataContractSerializer does not run property
        /// initializers, so a deserialized payload that omits this member gives false instead.
        /// </summary>
        [DataMember]
        public bool Activo { get; set; } = true;
        [DataMember]
        public bool RecibeNotificacion { get; set; }
        /// <summary>
        /// From here the flags come in groups of five per area, with the suffixes VerSub, EditSub,
        /// EditIndividual, VerTodos and EditTodos. The same names reappear on UserData.
        /// </summary>
        [DataMember]
        public bool PerfilPublicoVerSub { get; set; }
        [DataMember]
        public bool PerfilPublicoEditSub { get; set; }
        [DataMember]
        public bool PerfilPublicoEditIndividual { get; set; }
        [DataMember]
        public bool PerfilPublicoVerTodos { get; set; }
        [DataMember]
        public bool PerfilPublicoEditTodos { get; set; }
        [DataMember]
        public bool InfoRRHHVerSub { get; set; }
        [DataMember]
        public bool InfoRRHHEditSub { get; set; }
        [DataMember]
        public bool InfoRRHHEditIndividual { get; set; }
        [DataMember]
        public bool InfoRRHHVerTodos { get; set; }
        [DataMember]
        public bool InfoRRHHEditTodos { get; set; }
        [DataMember]
        public bool DatosPersoVerSub { get; set; }
        [DataMember]
        public bool DatosPersoEditSub { get; set; }
        [DataMember]
        public bool DatosPersoEditIndividual { get; set; }
        [DataMember]
        public bool DatosPersoVerTodos { get; set; }
        [DataMember]
        public bool DatosPersoEditTodos { get; set; }
        [DataMember]
        public bool NominaVerSub { get; set; }
        [DataMember]
        public bool NominaEditSub { get; set; }
        [DataMember]
        public bool NominaEditIndividual { get; set; }
        [DataMember]
        public bool NominaVerTodos { get; set; }
        [DataMember]
        public bool NominaEditTodos { get; set; }
        [DataMember]
        public bool DatosBancaVerSub { get; set; }
        [DataMember]
        public bool DatosBancaEditSub { get; set; }
        [DataMember]
        public bool DatosBancaEditIndividual { get; set; }
        [DataMember]
        public bool DatosBancaVerTodos { get; set; }
        [DataMember]
        public bool DatosBancaEditTodos { get; set; }
        [DataMember]
        public bool EditRoles { get; set; }
        [DataMember]
        public bool EditDepartamentos { get; set; }
        [DataMember]
        public bool EditCentros { get; set; }
        [DataMember]
        public bool EditTipoSolicitud { get; set; }
        [DataMember]
        public bool EditEquipos { get; set; }
        [DataMember]
        public bool CrearEmpleado { get; set; }
        [DataMember]
        public bool EditPeriodos { get; set; }
        [DataMember]
        public bool EditTiempos { get; set; }
        [DataMember]
        public bool EditTurnos { get; set; }
        [DataMember]
        public bool EditTerminales { get; set; }
        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
        #endregion
    }
    #endregion
}
