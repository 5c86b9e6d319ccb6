/*
 * Gathers several small data types. UserCredentials holds a username and password, and UserData
 * holds a user's ids, token, image and permission flags. The others are EquipoVenta, the menu node
 * ItemMenu, the records CanalDepar, NotiRecProc and ReceptorProc, and UserDataB2B. The
 * DataContract types expose all their properties as DataMembers, while UserData and ItemMenu carry
 * no serialization attributes. NotiRecProc contains a list of ReceptorProc, and both types repeat
 * IdReceProc and Notificacion.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    /// <summary>
    /// Both members are plain strings, with no validation or trimming in this class.
    /// </summary>
    [DataContract]
    public class UserCredentials
    {
        [DataMember]
        public string Username { get; set; }
        [DataMember]
        public string Password { get; set; }
    }

    public class UserData
    {
        #region Propiedades
        public System.Guid UserId { get; set; }
        public string UserName { get; set; }
        public string Token { get; set; }
        public string Nombre { get; set; }       
        /// <summary>
        /// Roles is a single string kept alongside the individual flags below, and this class does
        /// not derive one from the other.
        /// </summary>
        public string Roles { get; set; }
        public int IdEmpleado { get; set; }
        public int IdCentro { get; set; }
        public int IdDepartamento { get; set; }
        /// <summary>
        /// Imagen holds raw bytes, and no format is recorded with it.
        /// </summary>
        public byte[] Imagen { get; set; }
        public List<DepartamentoExterno> DepartamentosExternos { get; set; }
        #endregion

        #region Roles
        /// <summary>
        /// These flags match Rol's by name, with VerSubordinados and VerTodos added. Rol's
        /// RecibeNotificacion and Activo have no counterpart here.
        /// </summary>
        public bool PerfilPublicoVerSub { get; set; }
        public bool PerfilPublicoEditSub { get; set; }
        public bool PerfilPublicoEditIndividual { get; set; }
        public bool PerfilPublicoVerTodos { get; set; }
        public bool PerfilPublicoEditTodos { get; set; }
        public bool InfoRRHHVerSub { get; set; }
        public bool InfoRRHHEditSub { get; set; }
        public bool InfoRRHHEditIndividual { get; set; }
        public bool InfoRRHHVerTodos { get; set; }
        public bool InfoRRHHEditTodos { get; set; }
        public bool DatosPersoVerSub { get; set; }
        public bool DatosPersoEditSub { get; set; }
        public bool DatosPersoEditIndividual { get; set; }
        public bool DatosPersoVerTodos { get; set; }
        public bool DatosPersoEditTodos { get; set; }
        public bool NominaVerSub { get; set; }
        public bool NominaEditSub { get; set; }
        public bool NominaEditIndividual { get; set; }
        public bool NominaVerTodos { get; set; }
        public bool NominaEditTodos { get; set; }
        public bool DatosBancaVerSub { get; set; }
        public bool DatosBancaEditSub { get; set; }
        public bool DatosBancaEditIndividual { get; set; }
        public bool DatosBancaVerTodos { get; set; }
        public bool DatosBancaEditTodos { get; set; }
        public bool VerSubordinados { get; set; }
        public bool VerTodos { get; set; }
        public bool EditRoles { get; set; }
        public bool EditDepartamentos { get; set; }
        public bool EditCentros { get; set; }
        public bool EditTipoSolicitud { get; set; }
        public bool EditEquipos { get; set; }
        public bool EditPeriodos { get; set; }
        public bool CrearEmpleado { get; set; }
        public bool EditTiempos { get; set; }
        public bool EditTurnos { get; set; }
        public bool EditTerminales { get; set; }
        #endregion
    }

    /// <summary>
    /// EquipoVenta implements IEntidadTransPK, so it carries both an int IDEquipoVenta that starts
    /// at 0 and a Guid PK. Vendedores and Empresas are single strings rather than lists.
    /// </summary>
    [DataContract]
    public class EquipoVenta: IEntidadTransPK
    {
        [DataMember]
        public int IDEquipoVenta { get; set; } = 0;
        [DataMember]
        public string Descripcion { get; set; }
        [DataMember]
        public int IdResponsable { get; set; }
        [DataMember]
        public string Vendedores { get; set; }
        [DataMember]
        public string Empresas { get; set; }
        [DataMember]
        public dsCore.Tipos.TTipoTransaccion TipoTrans { get; set; }
        [DataMember]
        public System.Guid PK { get; set; }
    }

    public class ItemMenu
    {
        #region Propiedades
        public string Nombre { get; set; }
        public string Accion { get; set; }
        public string Icono { get; set; }
        /// <summary>
        /// Orden is a byte, so it can only hold values from 0 to 255.
        /// </summary>
        public byte Orden { get; set; }
        /// <summary>
        /// Computed on each read from Id in Guid's default hyphenated format, which is 36
        /// characters long with four hyphens.
        /// </summary>
        public string IdString => Id.ToString();
        public System.Guid Id { get; set; }
        /// <summary>
        /// The null-conditional call returns null when IdPadre has no value, so a missing IdPadre
        /// stays null rather than becoming an empty string. Otherwise it uses the same format as
        /// IdString.
        /// </summary>
        public string IdPadreString => IdPadre?.ToString();
        public System.Guid? IdPadre { get; set; }
        public bool Expanded { get; set; }
        public int? IdEscritorio { get; set; }
        public int? IndexConsulta { get; set; }
        #endregion
    }

    [DataContract]
    public class CanalDepar
    {
        [DataMember]
        public int IDCanalDepar { get; set; }
        [DataMember]
        public System.Guid IdUsuario { get; set; }
        /// <summary>
        /// IdsReceptores is one string, not a list, so any splitting is left to the code that reads
        /// it.
        /// </summary>
        [DataMember]
        public string IdsReceptores { get; set; }
        [DataMember]
        public int IdDepartamento { get; set; }
        [DataMember]
        public string NombreCompleto { get; set; }
        [DataMember]
        public int IdEmpleado { get; set; }
        [DataMember]
        public string Departamento { get; set; }
    }

    [DataContract]
    public class NotiRecProc
    {
        [DataMember]
        public int IdReceProc { get; set; }
        [DataMember]
        public string Notificacion { get; set; }
        [DataMember]
        public List<ReceptorProc> Receptores { get; set; }
        [DataMember]
        public bool Asignado { get; set; }
    }

    [DataContract]
    public class ReceptorProc
    {
        /// <summary>
        /// ReceptorProc repeats IdReceProc and Notificacion from NotiRecProc. IdReceptor is a
        /// nullable Guid, so a receptor record may exist without one.
        /// </summary>
        [DataMember]
        public string Receptores { get; set; }
        [DataMember]
        public string Notificacion { get; set; }
        [DataMember]
        public int IdReceProc { get; set; }
        [DataMember]
        public System.Guid? IdReceptor { get; set; }
        [DataMember]
        public string NombreReceptor { get; set; }
    }

    [DataContract]
    public class UserDataB2B
    {
        /// <summary>
        /// UserDataB2B carries both a Guid UserId and an int IdUsuario, and this class does not
        /// relate the two.
        /// </summary>
        [DataMember]
        public System.Guid UserId { get; set; }
        [DataMember]
        public int IdUsuario { get; set; }
        [DataMember]
        public string UserName { get; set; }
    }
}
