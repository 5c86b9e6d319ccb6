/*
 * Defines the request records: Solicitud with its attachments DocuSoli and ImagenSoli, the paging
 * wrapper PaginaSolicitud holding SolicitudP items, the type catalogs TipoAusencia and
 * TipoSolicitud, and SolicitudCalendario, a flatter copy of Solicitud's scalar fields. Every type
 * except SolicitudP is a DataContract whose properties are all DataMembers. SolicitudP derives
 * from Solicitud and adds plain properties. Solicitud and SolicitudCalendario both turn the
 * one-letter Estado code into a label through identical switch logic in EstadoStr. Child records
 * point back to their request through IdSolicitud.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using dsCore.Tipos;

namespace lanbeTor.Entidades
{
    #region Solicitud
    /// <summary>
    /// Establece los datos básicos de Solicitud
    /// </summary>
    [Serializable]
    [DataContract]
    public class Solicitud
    {   
        #region Propiedades
        /// <summary>
        /// Solicitud holds its identifiers as plain ints, so an unset reference reads as 0 rather
        /// than null.
        /// </summary>
        [DataMember]
        public int IDSolicitud { get; set; }
        [DataMember]
        public int IdTipoSolicitud { get; set; }
        [DataMember]
        public int IdEmpleado { get; set; }
        [DataMember]
        public int IdDepartamento { get; set; }
        [DataMember]
        public int IdRol { get; set; }
        [DataMember]
        public int IdSupervisor { get; set; }
        [DataMember]
        public int IdAusencia { get; set; }
        [DataMember]
        public string Descripcion { get; set; }
        /// <summary>
        /// The three dates are non-nullable DateTime values, so an unset one is DateTime.MinValue.
        /// </summary>
        [DataMember]
        public System.DateTime FechaCreacion { get; set; }
        [DataMember]
        public System.DateTime FechaInicio { get; set; }
        [DataMember]
        public System.DateTime FechaFin { get; set; }
        [DataMember]
        public int Dias { get; set; }
        [DataMember]
        public bool ReqAprobacion { get; set; }
        [DataMember]
        public bool ReqAprobacionSupervisor { get; set; }
        [DataMember]
        public bool EmailInformativo { get; set; }
        [DataMember]
        public bool AprobacionSupervisor { get; set; }
        /// <summary>
        /// NVerificaciones and Verificaciones are separate counters. Nothing in this class keeps
        /// one at or below the other, or ties either of them to IdVerificados.
        /// </summary>
        [DataMember]
        public int NVerificaciones { get; set; }
        [DataMember]
        public int Verificaciones { get; set; }
        /// <summary>
        /// IdVerificados, like the later IdsDocumentoVisto, is a string rather than a list of ints,
        /// so any parsing of it happens outside this class.
        /// </summary>
        [DataMember]
        public string IdVerificados { get; set; }
        [DataMember]
        public int IdDenegado { get; set; }
        [DataMember]
        public string RazonDenegado { get; set; }
        [DataMember]
        public string Estado { get; set; }
        /// <summary>
        /// Computed from Estado on every read; the setter, which data-contract serialization needs,
        /// ignores the value. For example, Estado "P" gives "Pendiente". Null or any other value
        /// gives an empty string.
        /// </summary>
        [DataMember]
        public string EstadoStr 
        { 
            get 
            {
                // The match is exact and case-sensitive, so "p" or "P " falls to the default and
                // yields an empty string.
                switch (this.Estado)
                {
                    case "F":
                        return "Aceptada";                        
                    case "P":
                        return "Pendiente";
                    case "R":
                        return "Rechazada";
                    case "I":
                        return "Informativa";
                    default:
                        return "";
                }
            }
            set { }
        }
        /// <summary>
        /// Logs is the only list here created by an initializer; Imagenes, Documentos and
        /// EmpleadosIdLista start null. Because DataContractSerializer does not run initializers,
        /// Logs is also null after deserialization when the payload omits it.
        /// </summary>
        [DataMember]
        public List<LogSolicitud> Logs { get; set;} = new List<LogSolicitud>();
        [DataMember]
        public bool Libre { get; set; }
        [DataMember]
        public bool DocumentoAdjunto { get; set; } = false;
        /// <summary>
        /// PathDocs is a Guid, so an unset value is Guid.Empty rather than null.
        /// </summary>
        [DataMember]
        public System.Guid PathDocs { get; set; }
        [DataMember]
        public string IdsDocumentoVisto { get; set; }
        [DataMember]
        public bool NuevoDoc { get; set; }
        [DataMember]
        public string IdWhatsapp { get; set; }
        [DataMember]
        public List<ImagenSoli> Imagenes { get; set; }
        [DataMember]
        public List<DocuSoli> Documentos { get; set; }
        [DataMember]
        public List<int> EmpleadosIdLista { get; set; }
        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
        #endregion
    }
    #endregion

    #region DocuSoli
    /// <summary>
    /// Establece los datos básicos de DocuSoli
    /// </summary>
    [Serializable]
    [DataContract]
    public class DocuSoli
    {
        #region Propiedades
        /// <summary>
        /// DocuSoli links to its request through IdSolicitud. OriginalFN, FullPath and DocSave are
        /// independent strings with no checks on them here.
        /// </summary>
        [DataMember]
        public int IDDocuSolicitud { get; set; }
        [DataMember]
        public int IdSolicitud { get; set; }
        [DataMember]
        public string Titulo { get; set; }
        [DataMember]
        public dsCore.Tipos.TTipoTransaccion TipoTrans { get; set; }
        [DataMember]
        public string FullPath { get; set; }
        [DataMember]
        public string OriginalFN { get; set; }
        [DataMember]
        public string DocSave { get; set; }
        [DataMember]
        public string Descripcion { get; set; }
        [DataMember]
        public bool EsImagen { get; set; }
        #endregion
    }
    #endregion

    #region ImagenSoli
    /// <summary>
    /// Establece los datos básicos de ImagenSoli
    /// </summary>
    [Serializable]
    [DataContract]
    public class ImagenSoli
    {
        #region Propiedades
        /// <summary>
        /// ImagenSoli links to its request through IdSolicitud and carries both a Url and a
        /// FullPath. EsArrayByte is only a flag, since the class holds no byte array.
        /// </summary>
        [DataMember]
        public int IDImagenSolicitud { get; set; }
        [DataMember]
        public int IdSolicitud { get; set; }
        [DataMember]
        public string Titulo { get; set; }
        [DataMember]
        public string Url { get; set; }
        [DataMember]
        public string FullPath { get; set; }
        [DataMember]
        public string Extension { get; set; }
        [DataMember]
        public dsCore.Tipos.TTipoTransaccion TipoTrans { get; set; }
        [DataMember]
        public  bool EsArrayByte { get; set; }
        #endregion
    }
    #endregion

    #region PaginaSolicitud
    /// <summary>
    /// Establece los datos básicos de PaginaSolicitud
    /// </summary>
    [Serializable]
    [DataContract]
    public class PaginaSolicitud
    {
        #region Propiedades
        /// <summary>
        /// Holds one page of results as SolicitudP items together with PaginasTotales. Neither the
        /// page size nor the page number is part of this type.
        /// </summary>
        [DataMember]
        public List<SolicitudP> Solicitudes { get; set; }
        [DataMember]
        public int PaginasTotales { get; set; }
        #endregion
    }
    #endregion

    #region SolicitudP
    /// <summary>
    /// Adds to Solicitud its TipoSolicitud, a list of Empleado and two display strings that start
    /// as "Ocultar" and "mdi mdi-chevron-down". None of these four properties carries a DataMember
    /// attribute.
    /// </summary>
    public class SolicitudP : Solicitud
    {
        #region Propiedades
        public TipoSolicitud TipoSol { get; set; }
        public List<Empleado> Empleados { get; set; }
        public string MostrarOpciones { get; set; } = "Ocultar";
        public string IconoOpciones { get; set; } = "mdi mdi-chevron-down";
        #endregion
    }
    #endregion

    #region TipoAusencia
    /// <summary>
    /// Establece los datos básicos de TipoAusencia
    /// </summary>
    [Serializable]
    [DataContract]
    public class TipoAusencia
    {
        #region Propiedades
        /// <summary>
        /// Activo starts true for objects built with new, while Solicitable, PorHoras, Comunicable,
        /// Whatsapp and VerEnGreetings start false.
        /// </summary>
        [DataMember]
        public int IDTipoAusencia { get; set; }
        [DataMember]
        public string Descripcion { get; set; }
        [DataMember]
        public bool Activo { get; set; } = true;
        [DataMember]
        public bool Solicitable { get; set; }
        [DataMember]
        public bool PorHoras { get; set; }
        [DataMember]
        public bool Comunicable { get; set; }
        [DataMember]
        public bool Whatsapp { get; set; }
        [DataMember]
        public string Color { get; set; }
        /// <summary>
        /// DiasMin, DiasMax and SinMax are stored side by side, and nothing in this class relates
        /// them or checks that DiasMin does not exceed DiasMax.
        /// </summary>
        [DataMember]
        public int DiasMin { get; set; }
        [DataMember]
        public int DiasMax { get; set; }
        [DataMember]
        public bool SinMax { get; set; }
        [DataMember]
        public bool VerEnGreetings { get; set; }
        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
        #endregion
    }
    #endregion

    #region TipoSolicitud
    /// <summary>
    /// Establece los datos básicos de TipoSolicitud
    /// </summary>
    [Serializable]
    [DataContract]
    public class TipoSolicitud
    {
        #region Propiedades
        [DataMember]
        public int IDTipoSolicitud { get; set; }
        /// <summary>
        /// IdTipoAusencia is the only nullable id in TipoSolicitud, so a request type can exist
        /// without a TipoAusencia. IdDepartamento and IdRol are plain ints and read 0 when unset.
        /// </summary>
        [DataMember]
        public System.Nullable<int> IdTipoAusencia { get; set; }
        [DataMember]
        public string Descripcion { get; set; }
        [DataMember]
        public int DiasMinimos { get; set; }
        [DataMember]
        public int DiasMaximos { get; set; }
        [DataMember]
        public string ColorSoli { get; set; }
        [DataMember]
        public bool Pre { get; set; }
        [DataMember]
        public int IdDepartamento { get; set; }
        [DataMember]
        public int IdRol { get; set; }
        /// <summary>
        /// TipoSolicitud carries NVerificaciones, ReqAprobacion, ReqAprobacionSupervisor,
        /// EmailInformativo, DocumentoAdjunto and Libre under the same names as Solicitud, but this
        /// class does not copy them across.
        /// </summary>
        [DataMember]
        public int NVerificaciones { get; set; }
        [DataMember]
        public bool Supervisor { get; set; }
        [DataMember]
        public bool ReqAprobacionSupervisor { get; set; }
        [DataMember]
        public bool ReqAprobacion { get; set; }
        [DataMember]
        public bool EmailInformativo { get; set; }
        [DataMember]
        public bool DocumentoAdjunto { get; set; }
        [DataMember]
        public bool Activo { get; set; } = true;
        [DataMember]
        public bool Libre { get; set; }
        [DataMember]
        public bool DiasEmple { get; set; }
        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
        #endregion
    }
    #endregion

    #region SolicitudCalendario
    /// <summary>
    /// Establece los datos básicos de SolicitudCalendario
    /// </summary>
    [Serializable]
    [DataContract]
    public class SolicitudCalendario
    {
        #region Propiedades
        /// <summary>
        /// SolicitudCalendario repeats Solicitud's scalar members with the same names and types. It
        /// has none of Solicitud's lists, attachment fields or PathDocs, and it does not derive
        /// from Solicitud.
        /// </summary>
        [DataMember]
        public int IDSolicitud { get; set; }
        [DataMember]
        public int IdTipoSolicitud { get; set; }
        [DataMember]
        public int IdEmpleado { get; set; }
        [DataMember]
        public int IdDepartamento { get; set; }
        [DataMember]
        public int IdRol { get; set; }
        [DataMember]
        public int IdSupervisor { get; set; }
        [DataMember]
        public int IdAusencia { get; set; }
        [DataMember]
        public string Descripcion { get; set; }
        [DataMember]
        public System.DateTime FechaCreacion { get; set; }
        [DataMember]
        public System.DateTime FechaInicio { get; set; }
        [DataMember]
        public System.DateTime FechaFin { get; set; }
        [DataMember]
        public int Dias { get; set; }
        [DataMember]
        public bool ReqAprobacion { get; set; }
        [DataMember]
        public bool ReqAprobacionSupervisor { get; set; }
        [DataMember]
        public bool EmailInformativo { get; set; }
        [DataMember]
        public bool AprobacionSupervisor { get; set; }
        [DataMember]
        public int NVerificaciones { get; set; }
        [DataMember]
        public int Verificaciones { get; set; }
        [DataMember]
        public string IdVerificados { get; set; }
        [DataMember]
        public int IdDenegado { get; set; }
        [DataMember]
        public string RazonDenegado { get; set; }
        [DataMember]
        public string Estado { get; set; }
        /// <summary>
        /// Uses the same mapping as Solicitud.EstadoStr, written out a second time, so changing a
        /// label in one class leaves the other unchanged. The setter ignores its value, so
        /// deserialized text here is replaced by the computed label on the next read.
        /// </summary>
        [DataMember]
        public string EstadoStr
        {
            get
            {
                switch (this.Estado)
                {
                    case "F":
                        return "Aceptada";
                    case "P":
                        return "Pendiente";
                    case "R":
                        return "Rechazada";
                    case "I":
                        return "Informativa";
                    default:
                        return "";
                }
            }
            set { }
        }
        [DataMember]
        public bool Libre { get; set; }
        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
        #endregion
    }
    #endregion
}
