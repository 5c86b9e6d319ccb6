/*
 * Moves absences, absence blocks and absence types between the application's entities and stored
 * procedures in the RRHH schema on SQL Server. Every data method follows the same path. It builds
 * any SqlParameter values it needs (writes send the entity serialized to one XML string), prepares
 * a stored-procedure command on the connection made in the constructor, and opens a reader tied to
 * that connection. It then copies rows into entities with the inherited Asigna helpers and runs
 * the inherited cleanup in a finally block. The command, reader and connection are inherited
 * members shared by all methods, so calls on one instance must run one at a time. The two create
 * methods and CorregirDias read seven result sets in a fixed order and return the employee, the
 * absence type and the notification settings through out parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using dsCore.Comun;
using dsCore.Tipos;
using dsCore2.DataAccess;
using lanbeTor.Entidades;
using Microsoft.Extensions.Configuration;

namespace lanbeTor.DataAccess
{
    /// <summary>
    /// Clase de acceso a datos principal de la aplicación.
    /// </summary>
    public class AusenciaDA : BaseDataAccess
    {
        #region CONSTRUCTORES
        /// <summary>
        /// Constructor por defecto
        /// </summary>
        /// <param name="configuration">Variable de configuración de la conexión</param>
        public AusenciaDA(IConfiguration configuration)
        {
            // Each instance owns one SqlConnection built from the DefaultConnection connection
            // string, and every method below reuses this same object. The reader is always opened
            // with CommandBehavior.CloseConnection, so closing the reader also closes this
            // connection.
            _conexion = new SqlConnection(configuration.GetConnectionString("DefaultConnection"));
        }
        #endregion

        #region METODOS ESCRITURA BBDD

        /// <summary>
        /// Función para dar de alta una ausencia en la Base de datos:
        /// Lo único que se debe tener en cuenta es rellenar el idTipoAusencia, el idEmpleado y el estado
        /// </summary>
        /// <param name="ausencia">Objeto tipo Ausencia a registrar en la BBDD</param>
        /// <returns>Ausencia de la BBDD</returns>
        public Ausencia ProcesarAusencia(Ausencia ausencia)
        {
            // Starts as an empty Ausencia so the caller gets an object holding default values, not
            // null, when the procedure returns no row.
            Ausencia res = new Ausencia();

            // No catch block: database and mapping exceptions go to the caller, and the finally
            // below still runs first.
            try
            {
                // A single parameter carries the whole entity. Any property the XML serializer
                // writes reaches the procedure, so adding a property to Ausencia can change what
                // the procedure receives without touching this method.
                SqlParameter[] lstParam = new SqlParameter[1];
                // The parameter name AusenciaXML has no leading @, unlike the read methods further
                // down; it must match the procedure's parameter name.
                lstParam[0] = new SqlParameter("AusenciaXML", Ayudas.SerializarACadenaXML(ausencia));
                // Declared as a stored procedure, so the text passed is the procedure name and the
                // parameters are bound by name.
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.Ausencia_Procesar", lstParam);
                // CommandBehavior.CloseConnection ties the connection to the reader: when the
                // reader is closed, the connection closes with it.
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // Only the first row of the first result set is read. If the procedure returns no
                // row, res keeps the defaults it was created with, and any extra rows are ignored.
                RellenarAusencia(res);
            }
            finally
            {
                // Runs on every path, including when the command or a column read throws, so the
                // inherited cleanup is never skipped. An exception still reaches the caller after
                // this block.
                CerrarObjetosDeBaseDatos();
            }

            // Returns the absence as the procedure reported it back, not the instance that was
            // passed in.
            return res;
        }

        /// <summary>
        /// Función para dar de alta una ausencia en la Base de datos:
        /// Lo único que se debe tener en cuenta es rellenar el idTipoAusencia, el idEmpleado y el estado
        /// </summary>
        /// <param name="ausencia">Objeto tipo Ausencia a registrar en la BBDD</param>
        /// <returns>Ausencia de la BBDD</returns>
        public Ausencia CrearAusencia(Ausencia ausencia, int idDia, int dias, out Empleado emple, out TipoAusencia tipo, out DatosEmail datosEmail, out string mensaje, out Cuenta cuenta, out bool EnviarWhatsapp, out string TokenWhatsapp, out string IdTelWhatsapp)
        {
            // The result object and every out value are created before the try. This lets the
            // caller tell an empty result set (default object) apart from an exception (no return
            // at all).
            Ausencia res = new Ausencia();
            // C# requires every out parameter to be assigned before a normal return. Setting them
            // here means that any result set that comes back empty leaves its out value as an
            // empty object, a null mensaje, false, or an empty string. datosEmail is never filled
            // further in this method.
            emple = new Empleado();
            tipo = new TipoAusencia();
            datosEmail = new DatosEmail();
            mensaje = null;
            cuenta = new Cuenta();
            EnviarWhatsapp = false;
            TokenWhatsapp = "";
            IdTelWhatsapp = "";

            // The try covers both the command and all seven result-set reads, so a failure in any
            // of them still reaches the cleanup in the finally.
            try
            {
                // Three parameters: the absence as XML, plus idDia and dias sent as @idDia and
                // @dia. The C# name dias maps to the singular procedure parameter @dia.
                SqlParameter[] lstParam = new SqlParameter[3];
                lstParam[0] = new SqlParameter("AusenciaXML", Ayudas.SerializarACadenaXML(ausencia));
                lstParam[1] = new SqlParameter("@idDia", idDia);
                lstParam[2] = new SqlParameter("@dia", dias);
                // RRHH.CrearAusencia returns several result sets. The reads below depend on their
                // number and order.
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.CrearAusencia", lstParam);
                // The reader stays open across all the NextResult calls below, and the connection
                // with it, until the finally runs.
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // Takes the first row of result set 1, the created absence. NextResult below moves
                // past any rows left in that set.
                RellenarAusencia(res);

                // The three lists are filled from result sets 2 to 4 before the employee row is
                // read, because they can only be attached to emple once result set 5 has given a
                // row.
                List<Rol> roles = new List<Rol>();
                List<DepartamentoExterno> departamentoexterno = new List<DepartamentoExterno>();
                List<DiaEmpleado> diasEmpleado = new List<DiaEmpleado>();

                // Result sets must be read in the procedure's exact order: absence, roles,
                // external departments, employee days, employee, absence type, account. Adding,
                // removing or reordering a set in RRHH.CrearAusencia makes every later block below
                // read the wrong set.
                _reader.NextResult();
                // Zero or more role rows. An empty set leaves roles as an empty list, never null.
                while (_reader.Read())
                {
                    // One Rol per row. Each value comes from the column name passed to its Asigna
                    // helper, so the order of these assignments does not need to follow the column
                    // order.
                    roles.Add(new Rol()
                    {
                        IDRol = AsignaEntero("IDRol"),
                        Descripcion = AsignaCadena("Descripcion"),
                        RecibeNotificacion = AsignaBool("RecibeNotificacion"),
                        PerfilPublicoVerSub = AsignaBool("PerfilPublicoVerSub"),
                        PerfilPublicoEditSub = AsignaBool("PerfilPublicoEditSub"),
                        PerfilPublicoEditIndividual = AsignaBool("PerfilPublicoEditIndividual"),
                        PerfilPublicoVerTodos = AsignaBool("PerfilPublicoVerTodos"),
                        PerfilPublicoEditTodos = AsignaBool("PerfilPublicoEditTodos"),
                        InfoRRHHVerSub = AsignaBool("InfoRRHHVerSub"),
                        InfoRRHHEditSub = AsignaBool("InfoRRHHEditSub"),
                        InfoRRHHEditIndividual = AsignaBool("InfoRRHHEditIndividual"),
                        InfoRRHHVerTodos = AsignaBool("InfoRRHHVerTodos"),
                        InfoRRHHEditTodos = AsignaBool("InfoRRHHEditTodos"),
                        DatosPersoVerSub = AsignaBool("DatosPersoVerSub"),
                        DatosPersoEditSub = AsignaBool("DatosPersoEditSub"),
                        DatosPersoEditIndividual = AsignaBool("DatosPersoEditIndividual"),
                        DatosPersoVerTodos = AsignaBool("DatosPersoVerTodos"),
                        DatosPersoEditTodos = AsignaBool("DatosPesoEditTodos"),
                        NominaVerSub = AsignaBool("NominaVerSub"),
                        NominaEditSub = AsignaBool("NominaEditSub"),
                        NominaEditIndividual = AsignaBool("NominaEditIndividual"),
                        NominaVerTodos = AsignaBool("NominaVerTodos"),
                        NominaEditTodos = AsignaBool("NominaEditTodos"),
                        DatosBancaVerSub = AsignaBool("DatosBancaVerSub"),
                        DatosBancaEditSub = AsignaBool("DatosBancaEditSub"),
                        DatosBancaEditIndividual = AsignaBool("DatosBancaEditIndividual"),
                        DatosBancaVerTodos = AsignaBool("DatosBancaVerTodos"),
                        DatosBancaEditTodos = AsignaBool("DatosBancaEditTodos"),
                        EditRoles = AsignaBool("EditRoles"),
                        EditDepartamentos = AsignaBool("EditDepartamentos"),
                        EditCentros = AsignaBool("EditCentros"),
                        EditTipoSolicitud = AsignaBool("EditTipoSolicitud"),
                        EditEquipos = AsignaBool("EditEquipos"),
                        CrearEmpleado = AsignaBool("CrearEmpleado"),
                        EditPeriodos = AsignaBool("EditPeriodos"),
                        EditTiempos = AsignaBool("EditTiempos"),
                        EditTurnos = AsignaBool("EditTurnos"),
                        EditTerminales = AsignaBool("EditTerminales"),
                        Activo = AsignaBool("Activo"),

                    });
                }

                // Moves from the role rows to the external-department rows.
                _reader.NextResult();
                while (_reader.Read())
                {
                    // One DepartamentoExterno per row, carrying its own id, an IdDepartamento and
                    // IdEmpleado pair, and the Notificacion and Verificacion flags.
                    departamentoexterno.Add(new DepartamentoExterno()
                    {
                        IDDepartamentoExterno = AsignaEntero("IDDepartamentoExterno"),
                        IdDepartamento = AsignaEntero("IdDepartamento"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        Notificacion = AsignaBool("Notificacion"),
                        Verificacion = AsignaBool("Verificacion")
                    });
                }

                // Moves to the employee-day rows. The counters read here are the ones the
                // procedure returns after it has run with idDia and dias.
                _reader.NextResult();
                while (_reader.Read())
                {
                    // One DiaEmpleado per row: minimum, maximum, pending and used day counts for a
                    // type and period of an employee, plus the Informativa flag.
                    diasEmpleado.Add(new DiaEmpleado()
                    {
                        IDDiaEmpleado = AsignaEntero("IDDiaEmpleado"),
                        IdTipo = AsignaEntero("IdTipo"),
                        IdPeriodo = AsignaEntero("IdPeriodo"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        DiasMin = AsignaEntero("DiasMin"),
                        DiasMax = AsignaEntero("DiasMax"),
                        DiasPend = AsignaEntero("DiasPend"),
                        DiasUsados = AsignaEntero("DiasUsados"),
                        Informativa = AsignaBool("Informativa"),
                    });
                }


                // Only the first row of result set 5 is used. If it is empty, emple stays the
                // empty Empleado made at the start, and the three lists built above are not
                // attached anywhere.
                _reader.NextResult();
                if (_reader.Read())
                {
                    // Nullable columns are read with the Null variants (AsignaGuidNull,
                    // AsignaFechaNull, AsignaEnteroNull). The other columns use the plain helpers.
                    emple.IDEmpleado = AsignaEntero("IDEmpleado");
                    emple.IdUsuario = AsignaGuidNull("IdUsuario");
                    emple.IdCentro = AsignaEntero("IdCentro");
                    emple.IdEquipo = AsignaEntero("IdEquipo");
                    emple.IdDepartamento = AsignaEntero("IdDepartamento");
                    emple.Nombre = AsignaCadena("Nombre");
                    emple.Apellido1 = AsignaCadena("Apellido1");
                    emple.Apellido2 = AsignaCadena("Apellido2");
                    emple.Email = AsignaCadena("Email");
                    emple.Telefono = AsignaCadena("Telefono");
                    emple.Roles = AsignaCadena("Roles");
                    emple.Imagen = AsignaArrayByte("Imagen");
                    // The list instances built above are assigned by reference, so ListaRoles,
                    // DepartamentosExternos and DiasEmpleado are the same objects that were filled
                    // from result sets 2 to 4.
                    emple.ListaRoles = roles;
                    emple.DepartamentosExternos = departamentoexterno;
                    emple.DiasEmpleado = diasEmpleado;
                    emple.Puesto = AsignaCadena("Puesto");
                    emple.Estado = AsignaCadena("Estado");
                    emple.TipoEmpleo = AsignaCadena("TipoEmpleo");
                    emple.FechaContratacion = AsignaFechaNull("FechaContratacion");
                    emple.FechaFinalizacion = AsignaFechaNull("FechaFinalizacion");
                    emple.Supervisor = AsignaEntero("Supervisor");
                    emple.DireccionPostal = AsignaCadena("DireccionPostal");
                    emple.CodigoPostal = AsignaCadena("CodigoPostal");
                    emple.Ciudad = AsignaCadena("Ciudad");
                    emple.EmailPersonal = AsignaCadena("EmailPersonal");
                    emple.MovilPersonal = AsignaCadena("MovilPersonal");
                    emple.NIF = AsignaCadena("NIF");
                    emple.NSeguridadSocial = AsignaCadena("NSeguridadSocial");
                    emple.SituacionIRPF = AsignaCadena("SituacionIRPF");
                    emple.EstadoCivil = AsignaCadena("EstadoCivil");
                    emple.TipoSalario = AsignaCadena("TipoSeleccion");
                    emple.ConvenioColectivo = AsignaCadena("ConvenioColectivo");
                    emple.IRPF = AsignaEntero("IRPF");
                    emple.TitularCuenta = AsignaCadena("TitularCuenta");
                    emple.IBAN = AsignaCadena("IBAN");
                    emple.BIC = AsignaCadena("BIC");
                    emple.NombreBanco = AsignaCadena("NombreBanco");
                    emple.Localizar = AsignaBool("Localizar");
                    emple.LoginGlobal = AsignaBool("LoginGlobal");
                    emple.VerRemitente = AsignaBool("VerRemitente");
                }

                // Result set 6 is the absence type of the new absence. Only its first row is read,
                // and with no row tipo keeps the empty TipoAusencia from the start.
                _reader.NextResult();
                if (_reader.Read())
                {
                    // Same column mapping as RellenarTipoAusencia and LeerTiposAusencia. A new
                    // TipoAusencia column has to be added in each of these places.
                    tipo.IDTipoAusencia = AsignaEntero("IDTipoAusencia");
                    tipo.Solicitable = AsignaBool("Solicitable");
                    tipo.PorHoras = AsignaBool("PorHoras");
                    tipo.Comunicable = AsignaBool("Comunicable");
                    tipo.Whatsapp = AsignaBool("Whatsapp");
                    tipo.Color = AsignaCadena("Color");
                    tipo.Descripcion = AsignaCadena("Descripcion");
                    tipo.DiasMin = AsignaEntero("DiasMin");
                    tipo.DiasMax = AsignaEntero("DiasMax");
                    tipo.SinMax = AsignaBool("SinMax");
                    tipo.Activo = AsignaBool("Activo");
                    tipo.VerEnGreetings = AsignaBool("VerEnGreetings");
                }

                // Result set 7 holds, in one row, the mail account settings and the message and
                // WhatsApp settings. If it has no row, cuenta stays empty, mensaje null,
                // EnviarWhatsapp false, and both WhatsApp strings empty.
                _reader.NextResult();
                if (_reader.Read())
                {
                    // A new Cuenta replaces the empty one created at the start. Any Cuenta
                    // property not listed in this initializer keeps its default.
                    cuenta = new Cuenta
                    {
                        NombreCuenta = AsignaCadena("NombreCuenta"),
                        Usuario = AsignaCadena("Usuario"),
                        Clave = AsignaCadena("Clave"),
                        Tipo = AsignaCadena("Tipo"),
                        ServCorreoEnt = AsignaCadena("ServCorreoEnt"),
                        ServCorreoSal = AsignaCadena("ServCorreoSal"),
                        PuertoCorreoEnt = AsignaEnteroNull("PuertoCorreoEnt"),
                        PuertoCorreoSal = AsignaEnteroNull("PuertoCorreoSal"),
                        TipoSegE = AsignaCadena("TipoSegE"),
                        TipoSegS = AsignaCadena("TipoSegS"),
                        Defecto = AsignaBool("Defecto")
                    };
                    // The message text and WhatsApp settings come from the same row as the
                    // account, so they are only set when an account row is present.
                    mensaje = AsignaCadena("EmailNAusencia");
                    EnviarWhatsapp = AsignaBool("EnviarWhatsapp");
                    TokenWhatsapp = AsignaCadena("TokenWhatsapp");
                    IdTelWhatsapp = AsignaCadena("IdTelWhatsapp");
                }
            }
            finally
            {
                // Runs even if a NextResult or column read fails halfway. Out values already
                // assigned are not seen by the caller in that case, because the exception skips
                // the return.
                CerrarObjetosDeBaseDatos();
            }

            // The absence from result set 1 is the return value. Everything else reaches the
            // caller only through the out parameters.
            return res;
        }

        /// <summary>
        /// Función para dar de alta una ausencia en la Base de datos:
        /// Lo único que se debe tener en cuenta es rellenar el idTipoAusencia, el idEmpleado y el estado
        /// </summary>
        /// <param name="ausencia">Objeto tipo Ausencia a registrar en la BBDD</param>
        /// <returns>Ausencia de la BBDD</returns>
        public Ausencia CrearAusencia2(Ausencia ausencia, int idDia, int dias, int idDia2, int dias2, out Empleado emple, out TipoAusencia tipo, out DatosEmail datosEmail, out string mensaje, out Cuenta cuenta, out bool EnviarWhatsapp, out string TokenWhatsapp, out string IdTelWhatsapp)
        {
            // Same contract as CrearAusencia, plus a second day pair. The out values are set up
            // front in the same way.
            Ausencia res = new Ausencia();
            emple = new Empleado();
            tipo = new TipoAusencia();
            datosEmail = new DatosEmail();
            mensaje = null;
            cuenta = new Cuenta();
            EnviarWhatsapp = false;
            TokenWhatsapp = "";
            IdTelWhatsapp = "";

            try
            {
                // Five parameters: the absence XML and two pairs of day id and day count. The
                // second pair, idDia2 and dias2, goes to @idDia2 and @dia2.
                SqlParameter[] lstParam = new SqlParameter[5];
                lstParam[0] = new SqlParameter("AusenciaXML", Ayudas.SerializarACadenaXML(ausencia));
                lstParam[1] = new SqlParameter("@idDia", idDia);
                lstParam[2] = new SqlParameter("@dia", dias);
                lstParam[3] = new SqlParameter("@idDia2", idDia2);
                lstParam[4] = new SqlParameter("@dia2", dias2);
                // RRHH.CrearAusencia2 must return the same seven result sets, in the same order,
                // as RRHH.CrearAusencia, because the reads below mirror that method.
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.CrearAusencia2", lstParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // First row of result set 1 is the absence. The three lists below collect result
                // sets 2 to 4 until the employee row arrives.
                RellenarAusencia(res);
                List<Rol> roles = new List<Rol>();
                List<DepartamentoExterno> departamentoexterno = new List<DepartamentoExterno>();
                List<DiaEmpleado> diasEmpleado = new List<DiaEmpleado>();
                // Moves to the role rows. Every NextResult call here must stay in step with the
                // procedure's result sets.
                _reader.NextResult();
                while (_reader.Read())
                {
                    roles.Add(new Rol()
                    {
                        IDRol = AsignaEntero("IDRol"),
                        Descripcion = AsignaCadena("Descripcion"),
                        RecibeNotificacion = AsignaBool("RecibeNotificacion"),
                        PerfilPublicoVerSub = AsignaBool("PerfilPublicoVerSub"),
                        PerfilPublicoEditSub = AsignaBool("PerfilPublicoEditSub"),
                        PerfilPublicoEditIndividual = AsignaBool("PerfilPublicoEditIndividual"),
                        PerfilPublicoVerTodos = AsignaBool("PerfilPublicoVerTodos"),
                        PerfilPublicoEditTodos = AsignaBool("PerfilPublicoEditTodos"),
                        InfoRRHHVerSub = AsignaBool("InfoRRHHVerSub"),
                        InfoRRHHEditSub = AsignaBool("InfoRRHHEditSub"),
                        InfoRRHHEditIndividual = AsignaBool("InfoRRHHEditIndividual"),
                        InfoRRHHVerTodos = AsignaBool("InfoRRHHVerTodos"),
                        InfoRRHHEditTodos = AsignaBool("InfoRRHHEditTodos"),
                        DatosPersoVerSub = AsignaBool("DatosPersoVerSub"),
                        DatosPersoEditSub = AsignaBool("DatosPersoEditSub"),
                        DatosPersoEditIndividual = AsignaBool("DatosPersoEditIndividual"),
                        DatosPersoVerTodos = AsignaBool("DatosPersoVerTodos"),
                        DatosPersoEditTodos = AsignaBool("DatosPesoEditTodos"),
                        NominaVerSub = AsignaBool("NominaVerSub"),
                        NominaEditSub = AsignaBool("NominaEditSub"),
                        NominaEditIndividual = AsignaBool("NominaEditIndividual"),
                        NominaVerTodos = AsignaBool("NominaVerTodos"),
                        NominaEditTodos = AsignaBool("NominaEditTodos"),
                        DatosBancaVerSub = AsignaBool("DatosBancaVerSub"),
                        DatosBancaEditSub = AsignaBool("DatosBancaEditSub"),
                        DatosBancaEditIndividual = AsignaBool("DatosBancaEditIndividual"),
                        DatosBancaVerTodos = AsignaBool("DatosBancaVerTodos"),
                        DatosBancaEditTodos = AsignaBool("DatosBancaEditTodos"),
                        EditRoles = AsignaBool("EditRoles"),
                        EditDepartamentos = AsignaBool("EditDepartamentos"),
                        EditCentros = AsignaBool("EditCentros"),
                        EditTipoSolicitud = AsignaBool("EditTipoSolicitud"),
                        EditEquipos = AsignaBool("EditEquipos"),
                        CrearEmpleado = AsignaBool("CrearEmpleado"),
                        EditPeriodos = AsignaBool("EditPeriodos"),
                        EditTiempos = AsignaBool("EditTiempos"),
                        EditTurnos = AsignaBool("EditTurnos"),
                        EditTerminales = AsignaBool("EditTerminales"),
                        Activo = AsignaBool("Activo"),
                    });
                }

                // Moves to the external-department rows.
                _reader.NextResult();
                while (_reader.Read())
                {
                    departamentoexterno.Add(new DepartamentoExterno()
                    {
                        IDDepartamentoExterno = AsignaEntero("IDDepartamentoExterno"),
                        IdDepartamento = AsignaEntero("IdDepartamento"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        Notificacion = AsignaBool("Notificacion"),
                        Verificacion = AsignaBool("Verificacion")
                    });
                }

                // Moves to the employee-day rows. With two day pairs sent, this set can carry
                // counters for both ids.
                _reader.NextResult();
                while (_reader.Read())
                {
                    diasEmpleado.Add(new DiaEmpleado()
                    {

                        IDDiaEmpleado = AsignaEntero("IDDiaEmpleado"),
                        IdTipo = AsignaEntero("IdTipo"),
                        IdPeriodo = AsignaEntero("IdPeriodo"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        DiasMin = AsignaEntero("DiasMin"),
                        DiasMax = AsignaEntero("DiasMax"),
                        DiasPend = AsignaEntero("DiasPend"),
                        DiasUsados = AsignaEntero("DiasUsados"),
                        Informativa = AsignaBool("Informativa"),
                    });
                }


                // Employee row. If it is missing, emple stays empty and the lists above are not
                // attached to anything.
                _reader.NextResult();
                if (_reader.Read())
                {
                    emple.IDEmpleado = AsignaEntero("IDEmpleado");
                    emple.IdUsuario = AsignaGuidNull("IdUsuario");
                    emple.IdCentro = AsignaEntero("IdCentro");
                    emple.IdEquipo = AsignaEntero("IdEquipo");
                    emple.IdDepartamento = AsignaEntero("IdDepartamento");
                    emple.Nombre = AsignaCadena("Nombre");
                    emple.Apellido1 = AsignaCadena("Apellido1");
                    emple.Apellido2 = AsignaCadena("Apellido2");
                    emple.Email = AsignaCadena("Email");
                    emple.Telefono = AsignaCadena("Telefono");
                    emple.Roles = AsignaCadena("Roles");
                    emple.Imagen = AsignaArrayByte("Imagen");
                    // Attaches the lists read from result sets 2 to 4 to the employee.
                    emple.ListaRoles = roles;
                    emple.DepartamentosExternos = departamentoexterno;
                    emple.DiasEmpleado = diasEmpleado;
                    emple.Puesto = AsignaCadena("Puesto");
                    emple.Estado = AsignaCadena("Estado");
                    emple.TipoEmpleo = AsignaCadena("TipoEmpleo");
                    emple.FechaContratacion = AsignaFechaNull("FechaContratacion");
                    emple.FechaFinalizacion = AsignaFechaNull("FechaFinalizacion");
                    emple.Supervisor = AsignaEntero("Supervisor");
                    emple.DireccionPostal = AsignaCadena("DireccionPostal");
                    emple.CodigoPostal = AsignaCadena("CodigoPostal");
                    emple.Ciudad = AsignaCadena("Ciudad");
                    emple.EmailPersonal = AsignaCadena("EmailPersonal");
                    emple.MovilPersonal = AsignaCadena("MovilPersonal");
                    emple.NIF = AsignaCadena("NIF");
                    emple.NSeguridadSocial = AsignaCadena("NSeguridadSocial");
                    emple.SituacionIRPF = AsignaCadena("SituacionIRPF");
                    emple.EstadoCivil = AsignaCadena("EstadoCivil");
                    emple.TipoSalario = AsignaCadena("TipoSeleccion");
                    emple.ConvenioColectivo = AsignaCadena("ConvenioColectivo");
                    emple.IRPF = AsignaEntero("IRPF");
                    emple.TitularCuenta = AsignaCadena("TitularCuenta");
                    emple.IBAN = AsignaCadena("IBAN");
                    emple.BIC = AsignaCadena("BIC");
                    emple.NombreBanco = AsignaCadena("NombreBanco");
                    emple.Localizar = AsignaBool("Localizar");
                    emple.LoginGlobal = AsignaBool("LoginGlobal");
                    emple.VerRemitente = AsignaBool("VerRemitente");
                }

                // Absence type row. Only the first row is read.
                _reader.NextResult();
                if (_reader.Read())
                {
                    tipo.IDTipoAusencia = AsignaEntero("IDTipoAusencia");
                    tipo.Solicitable = AsignaBool("Solicitable");
                    tipo.PorHoras = AsignaBool("PorHoras");
                    tipo.Comunicable = AsignaBool("Comunicable");
                    tipo.Whatsapp = AsignaBool("Whatsapp");
                    tipo.Color = AsignaCadena("Color");
                    tipo.Descripcion = AsignaCadena("Descripcion");
                    tipo.DiasMin = AsignaEntero("DiasMin");
                    tipo.DiasMax = AsignaEntero("DiasMax");
                    tipo.SinMax = AsignaBool("SinMax");
                    tipo.Activo = AsignaBool("Activo");
                    tipo.VerEnGreetings = AsignaBool("VerEnGreetings");
                }

                // Account and notification row. Its absence leaves the out defaults in place.
                _reader.NextResult();
                if (_reader.Read())
                {
                    cuenta = new Cuenta
                    {
                      NombreCuenta =AsignaCadena("NombreCuenta"),
                      Usuario = AsignaCadena("Usuario"),
                      Clave = AsignaCadena("Clave"),
                      Tipo = AsignaCadena("Tipo"),
                      ServCorreoEnt = AsignaCadena("ServCorreoEnt"),
                      ServCorreoSal = AsignaCadena("ServCorreoSal"),
                      PuertoCorreoEnt = AsignaEnteroNull("PuertoCorreoEnt"),
                      PuertoCorreoSal = AsignaEnteroNull("PuertoCorreoSal"),
                      TipoSegE = AsignaCadena("TipoSegE"),
                      TipoSegS = AsignaCadena("TipoSegS"),
                      Defecto = AsignaBool("Defecto")
                    };
                    // These four values are read from the account row, so they exist only when
                    // that row does.
                    mensaje = AsignaCadena("EmailNAusencia");
                    EnviarWhatsapp = AsignaBool("EnviarWhatsapp");
                    TokenWhatsapp = AsignaCadena("TokenWhatsapp");
                    IdTelWhatsapp = AsignaCadena("IdTelWhatsapp");
                }
            }
            finally
            {
                // Cleanup on every path, whether the method succeeds or throws.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Función para corregir los días asignados en una ausencia en la Base de datos:
        /// </summary>
        /// <param name="ausencia">Objeto tipo Ausencia a registrar en la BBDD</param>
        /// <returns>Ausencia de la BBDD</returns>
        public Ausencia CorregirDias(Ausencia ausencia, int idDia, int dias, int? idDia2, int? dias2, int idDiaEdit, int diasEdit, int? idDia2Edit, int? dias2Edit, out Empleado emple, out TipoAusencia tipo, out DatosEmail datosEmail, out string mensaje, out Cuenta cuenta, out bool EnviarWhatsapp, out string TokenWhatsapp, out string IdTelWhatsapp)
        {
            // Recomputes the day counts for an edited absence and returns the same seven result
            // sets as CrearAusencia. The out values start empty in the same way.
            Ausencia res = new Ausencia();
            emple = new Empleado();
            tipo = new TipoAusencia();
            datosEmail = new DatosEmail();
            mensaje = null;
            cuenta = new Cuenta();
            EnviarWhatsapp = false;
            TokenWhatsapp = "";
            IdTelWhatsapp = "";

            try
            {
                // Nine parameters: the absence XML, the pairs (idDia, dias) and (idDia2, dias2),
                // and the same two pairs with the Edit suffix. In each group the second pair is
                // int?. A null int? boxes to a null parameter Value, not DBNull.Value.
                SqlParameter[] lstParam = new SqlParameter[9];
                lstParam[0] = new SqlParameter("AusenciaXML", Ayudas.SerializarACadenaXML(ausencia));
                lstParam[1] = new SqlParameter("@idDia", idDia);
                lstParam[2] = new SqlParameter("@dia", dias);
                lstParam[3] = new SqlParameter("@idDia2", idDia2);
                lstParam[4] = new SqlParameter("@dia2", dias2);
                lstParam[5] = new SqlParameter("@idDiaEdit", idDiaEdit);
                lstParam[6] = new SqlParameter("@diaEdit", diasEdit);
                lstParam[7] = new SqlParameter("@idDia2Edit", idDia2Edit);
                lstParam[8] = new SqlParameter("@dia2Edit", dias2Edit);

                // RRHH.CorregirDias must produce its result sets in the same order as
                // RRHH.CrearAusencia, because the reads below match that order.
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.CorregirDias", lstParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // First row of result set 1 is the corrected absence. The lists for result sets 2
                // to 4 follow.
                RellenarAusencia(res);
                List<Rol> roles = new List<Rol>();
                List<DepartamentoExterno> departamentoexterno = new List<DepartamentoExterno>();
                List<DiaEmpleado> diasEmpleado = new List<DiaEmpleado>();
                // Moves to the role rows.
                _reader.NextResult();
                while (_reader.Read())
                {
                    // EditTiempos is assigned before CrearEmpleado here, unlike in the other two
                    // methods. Values are looked up by column name, so the order makes no
                    // difference.
                    roles.Add(new Rol()
                    {
                        IDRol = AsignaEntero("IDRol"),
                        Descripcion = AsignaCadena("Descripcion"),
                        RecibeNotificacion = AsignaBool("RecibeNotificacion"),
                        PerfilPublicoVerSub = AsignaBool("PerfilPublicoVerSub"),
                        PerfilPublicoEditSub = AsignaBool("PerfilPublicoEditSub"),
                        PerfilPublicoEditIndividual = AsignaBool("PerfilPublicoEditIndividual"),
                        PerfilPublicoVerTodos = AsignaBool("PerfilPublicoVerTodos"),
                        PerfilPublicoEditTodos = AsignaBool("PerfilPublicoEditTodos"),
                        InfoRRHHVerSub = AsignaBool("InfoRRHHVerSub"),
                        InfoRRHHEditSub = AsignaBool("InfoRRHHEditSub"),
                        InfoRRHHEditIndividual = AsignaBool("InfoRRHHEditIndividual"),
                        InfoRRHHVerTodos = AsignaBool("InfoRRHHVerTodos"),
                        InfoRRHHEditTodos = AsignaBool("InfoRRHHEditTodos"),
                        DatosPersoVerSub = AsignaBool("DatosPersoVerSub"),
                        DatosPersoEditSub = AsignaBool("DatosPersoEditSub"),
                        DatosPersoEditIndividual = AsignaBool("DatosPersoEditIndividual"),
                        DatosPersoVerTodos = AsignaBool("DatosPersoVerTodos"),
                        DatosPersoEditTodos = AsignaBool("DatosPesoEditTodos"),
                        NominaVerSub = AsignaBool("NominaVerSub"),
                        NominaEditSub = AsignaBool("NominaEditSub"),
                        NominaEditIndividual = AsignaBool("NominaEditIndividual"),
                        NominaVerTodos = AsignaBool("NominaVerTodos"),
                        NominaEditTodos = AsignaBool("NominaEditTodos"),
                        DatosBancaVerSub = AsignaBool("DatosBancaVerSub"),
                        DatosBancaEditSub = AsignaBool("DatosBancaEditSub"),
                        DatosBancaEditIndividual = AsignaBool("DatosBancaEditIndividual"),
                        DatosBancaVerTodos = AsignaBool("DatosBancaVerTodos"),
                        DatosBancaEditTodos = AsignaBool("DatosBancaEditTodos"),
                        EditRoles = AsignaBool("EditRoles"),
                        EditDepartamentos = AsignaBool("EditDepartamentos"),
                        EditCentros = AsignaBool("EditCentros"),
                        EditTipoSolicitud = AsignaBool("EditTipoSolicitud"),
                        EditEquipos = AsignaBool("EditEquipos"),
                        EditTiempos = AsignaBool("EditTiempos"),
                        CrearEmpleado = AsignaBool("CrearEmpleado"),
                        EditPeriodos = AsignaBool("EditPeriodos"),
                        EditTurnos = AsignaBool("EditTurnos"),
                        EditTerminales = AsignaBool("EditTerminales"),
                        Activo = AsignaBool("Activo"),
                    });
                }

                // Moves to the external-department rows.
                _reader.NextResult();
                while (_reader.Read())
                {
                    departamentoexterno.Add(new DepartamentoExterno()
                    {

                        IDDepartamentoExterno = AsignaEntero("IDDepartamentoExterno"),
                        IdDepartamento = AsignaEntero("IdDepartamento"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        Notificacion = AsignaBool("Notificacion"),
                        Verificacion = AsignaBool("Verificacion"),
                    });
                }

                // Moves to the employee-day rows. These reflect the counts after the procedure has
                // run with both the original and the edited day pairs.
                _reader.NextResult();
                while (_reader.Read())
                {
                    diasEmpleado.Add(new DiaEmpleado()
                    {
                        IDDiaEmpleado = AsignaEntero("IDDiaEmpleado"),
                        IdTipo = AsignaEntero("IdTipo"),
                        IdPeriodo = AsignaEntero("IdPeriodo"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        DiasMin = AsignaEntero("DiasMin"),
                        DiasMax = AsignaEntero("DiasMax"),
                        DiasPend = AsignaEntero("DiasPend"),
                        DiasUsados = AsignaEntero("DiasUsados"),
                        Informativa = AsignaBool("Informativa")
                    });
                }


                // Employee row. Only the first row is used, and the lists are attached to it.
                _reader.NextResult();
                if (_reader.Read())
                {
                    emple.IDEmpleado = AsignaEntero("IDEmpleado");
                    emple.IdUsuario = AsignaGuidNull("IdUsuario");
                    emple.IdCentro = AsignaEntero("IdCentro");
                    emple.IdEquipo = AsignaEntero("IdEquipo");
                    emple.IdDepartamento = AsignaEntero("IdDepartamento");
                    emple.Nombre = AsignaCadena("Nombre");
                    emple.Apellido1 = AsignaCadena("Apellido1");
                    emple.Apellido2 = AsignaCadena("Apellido2");
                    emple.Email = AsignaCadena("Email");
                    emple.Telefono = AsignaCadena("Telefono");
                    emple.Roles = AsignaCadena("Roles");
                    emple.Imagen = AsignaArrayByte("Imagen");
                    emple.ListaRoles = roles;
                    emple.DepartamentosExternos = departamentoexterno;
                    emple.DiasEmpleado = diasEmpleado;
                    emple.Puesto = AsignaCadena("Puesto");
                    emple.Estado = AsignaCadena("Estado");
                    emple.TipoEmpleo = AsignaCadena("TipoEmpleo");
                    emple.FechaContratacion = AsignaFechaNull("FechaContratacion");
                    emple.FechaFinalizacion = AsignaFechaNull("FechaFinalizacion");
                    emple.Supervisor = AsignaEntero("Supervisor");
                    emple.DireccionPostal = AsignaCadena("DireccionPostal");
                    emple.CodigoPostal = AsignaCadena("CodigoPostal");
                    emple.Ciudad = AsignaCadena("Ciudad");
                    emple.EmailPersonal = AsignaCadena("EmailPersonal");
                    emple.MovilPersonal = AsignaCadena("MovilPersonal");
                    emple.NIF = AsignaCadena("NIF");
                    emple.NSeguridadSocial = AsignaCadena("NSeguridadSocial");
                    emple.SituacionIRPF = AsignaCadena("SituacionIRPF");
                    emple.EstadoCivil = AsignaCadena("EstadoCivil");
                    emple.TipoSalario = AsignaCadena("TipoSeleccion");
                    emple.ConvenioColectivo = AsignaCadena("ConvenioColectivo");
                    emple.IRPF = AsignaEntero("IRPF");
                    emple.TitularCuenta = AsignaCadena("TitularCuenta");
                    emple.IBAN = AsignaCadena("IBAN");
                    emple.BIC = AsignaCadena("BIC");
                    emple.NombreBanco = AsignaCadena("NombreBanco");
                    emple.Localizar = AsignaBool("Localizar");
                    emple.LoginGlobal = AsignaBool("LoginGlobal");
                    emple.VerRemitente = AsignaBool("VerRemitente");
                }

                // Absence type row.
                _reader.NextResult();
                if (_reader.Read())
                {
                    tipo.IDTipoAusencia = AsignaEntero("IDTipoAusencia");
                    tipo.Solicitable = AsignaBool("Solicitable");
                    tipo.PorHoras = AsignaBool("PorHoras");
                    tipo.Comunicable = AsignaBool("Comunicable");
                    tipo.Whatsapp = AsignaBool("Whatsapp");
                    tipo.Color = AsignaCadena("Color");
                    tipo.Descripcion = AsignaCadena("Descripcion");
                    tipo.DiasMin = AsignaEntero("DiasMin");
                    tipo.DiasMax = AsignaEntero("DiasMax");
                    tipo.SinMax = AsignaBool("SinMax");
                    tipo.Activo = AsignaBool("Activo");
                    tipo.VerEnGreetings = AsignaBool("VerEnGreetings");
                }

                // Account and notification row. Without it the out values keep their initial
                // defaults.
                _reader.NextResult();
                if (_reader.Read())
                {
                    cuenta = new Cuenta
                    {
                        NombreCuenta = AsignaCadena("NombreCuenta"),
                        Usuario = AsignaCadena("Usuario"),
                        Clave = AsignaCadena("Clave"),
                        Tipo = AsignaCadena("Tipo"),
                        ServCorreoEnt = AsignaCadena("ServCorreoEnt"),
                        ServCorreoSal = AsignaCadena("ServCorreoSal"),
                        PuertoCorreoEnt = AsignaEnteroNull("PuertoCorreoEnt"),
                        PuertoCorreoSal = AsignaEnteroNull("PuertoCorreoSal"),
                        TipoSegE = AsignaCadena("TipoSegE"),
                        TipoSegS = AsignaCadena("TipoSegS"),
                        Defecto = AsignaBool("Defecto")
                    };
                    // Read from the same row as the account.
                    mensaje = AsignaCadena("EmailNAusencia");
                    EnviarWhatsapp = AsignaBool("EnviarWhatsapp");
                    TokenWhatsapp = AsignaCadena("TokenWhatsapp");
                    IdTelWhatsapp = AsignaCadena("IdTelWhatsapp");
                }
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Función para dar de alta una lista de ausencias en la Base de datos
        ///     En el caso de que sea una solicitud aprobada + ausencia, tiene que llegar la lista toda junta con el estado SolicitadaAusencia
        /// </summary>
        /// <param name="ausenciaList">Objeto tipo Ausencia a registrar en la BBDD</param>
        /// <returns>Ausencia de la BBDD</returns>
        public List<Ausencia> ProcesarAusenciaList(List<Ausencia> ausenciaList)
        {
            // An empty result list is returned if the procedure returns no rows. It is never null.
            List<Ausencia> res = new List<Ausencia>();

            try
            {
                // Unlike ProcesarAusencia, the whole list is serialized as one XML document in
                // AusenciaListXML, so every item reaches the procedure in a single call.
                SqlParameter[] lstParam = new SqlParameter[1];
                lstParam[0] = new SqlParameter("AusenciaListXML", Ayudas.SerializarACadenaXML(ausenciaList));
                // One round trip for the whole list, so the items are handled together instead of
                // through repeated ProcesarAusencia calls.
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.AusenciaList_Procesar", lstParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // Every row of the single result set becomes one Ausencia, in the order the
                // procedure returns them. The count need not match the number of items sent.
                while (_reader.Read())
                {
                    // Same nine columns that RellenarAusencia reads, mapped inline because every
                    // row is needed, not just the first.
                    res.Add(new Ausencia
                    {
                        IDAusencia = AsignaEntero("IDAusencia"),
                        IdTipoAusencia = AsignaEntero("IdTipoAusencia"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        IdBloque = AsignaEntero("IdBloque"),
                        Estado = AsignaCadena("Estado"),
                        RazonDenegado = AsignaCadena("RazonDenegado"),
                        FechaIni = AsignaFecha("FechaIni"),
                        FechaFin = AsignaFecha("FechaFin"),
                        FechaCreacion = AsignaFecha("FechaCreacion")
                    });
                }
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        #endregion

        #region METODOS LECTURA BBDD

        /// <summary>
        /// Función para leer AUSENCIAS para el CALENDARIO
        /// </summary>
        /// <param name="idEmpleado">Int filtro del resultado XIdEmpleado</param>
        /// <param name="fecha">Fecha Inicio del rango de la solicitud</param>
        /// <param name="fecha2">Fecha Fin del rango de la solicitud</param>
        /// <returns>List<Ausencia> de la BBDD</returns>
        public List<Ausencia> LeerAusencias(int idEmpleado, DateTime fecha, DateTime fecha2)
        {
            // Collects all absences for the employee and date range. An empty range gives an empty
            // list.
            List<Ausencia> ausencias = new List<Ausencia>();

            try
            {
                SqlParameter[] lstParam = new SqlParameter[3];
                // The DateTime values are sent unchanged. Whether the bounds are inclusive depends
                // on the procedure.
                lstParam[0] = new SqlParameter("@idEmpleado", idEmpleado);
                lstParam[1] = new SqlParameter("@fecha", fecha);
                lstParam[2] = new SqlParameter("@fecha2", fecha2);
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerAusencias", lstParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // One Ausencia per row of the single result set.
                while (_reader.Read())
                {
                    ausencias.Add(new Ausencia
                    {
                        IDAusencia = AsignaEntero("IDAusencia"),
                        IdTipoAusencia = AsignaEntero("IdTipoAusencia"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        IdBloque = AsignaEntero("IdBloque"),
                        Estado = AsignaCadena("Estado"),
                        RazonDenegado = AsignaCadena("RazonDenegado"),
                        FechaIni = AsignaFecha("FechaIni"),
                        FechaFin = AsignaFecha("FechaFin"),
                        FechaCreacion = AsignaFecha("FechaCreacion")
                    });
                }
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return ausencias;
        }

        /// <summary>
        /// Merges two kinds of calendar entries into one DatosCalendario list: absences from result
        /// set 1 (Ausencia = true, Libre = false), followed by requests from result set 2 (Ausencia
        /// = false, Libre read from the row). The Ausencia flag tells whether Id and IdTipo came
        /// from IDAusencia/IdTipoAusencia or from IDSolicitud/IdTipoSolicitud.
        /// </summary>
        public List<DatosCalendario> LeerCalendarioAusencias(int idEmpleado, DateTime fecha, DateTime fecha2)
        {
            List<DatosCalendario> ausencias = new List<DatosCalendario>();

            try
            {
                SqlParameter[] lstParam = new SqlParameter[3];
                lstParam[0] = new SqlParameter("@idEmpleado", idEmpleado);
                lstParam[1] = new SqlParameter("@fecha", fecha);
                lstParam[2] = new SqlParameter("@fecha2", fecha2);
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerCalendarioAusencias", lstParam);
                // The reader stays open across both result sets until the finally runs.
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (_reader.Read())
                {
                    // Absence rows fill only the shared fields. Descripcion, IdSupervisor, the
                    // approval flags and the verification fields keep DatosCalendario's defaults.
                    ausencias.Add(new DatosCalendario
                    {
                        Id = AsignaEntero("IDAusencia"),
                        IdTipo = AsignaEntero("IdTipoAusencia"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        Estado = AsignaCadena("Estado"),
                        FechaInicio = AsignaFecha("FechaIni"),
                        FechaFin = AsignaFecha("FechaFin"),
                        Ausencia = true,
                        Libre = false
                    });
                }

                // Requests are appended after all absences, so the list is grouped by source first
                // and keeps the procedure's order within each source.
                _reader.NextResult();
                while (_reader.Read())
                {
                    // Request rows use different column names (IDSolicitud, FechaInicio) but fill
                    // the same properties. Id alone does not say which table a row came from; the
                    // Ausencia flag does.
                    ausencias.Add(new DatosCalendario
                    {
                        Id = AsignaEntero("IDSolicitud"),
                        IdTipo = AsignaEntero("IdTipoSolicitud"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        Estado = AsignaCadena("Estado"),
                        FechaInicio = AsignaFecha("FechaInicio"),
                        FechaFin = AsignaFecha("FechaFin"),
                        Ausencia = false,
                        Libre = AsignaBool("Libre"),
                        Descripcion = AsignaCadena("Descripicion"),
                        IdSupervisor = AsignaEntero("IdSupervisor"),
                        ReqAprobacionSupervisor = AsignaBool("ReqAprobacionSupervisor"),
                        AprobacionSupervisor = AsignaBool("AprobacionSupervisor"),
                        NVerificaciones = AsignaEntero("NVerificaciones"),
                        IdVerificados = AsignaCadena("IdVerificados")
                    });
                }
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return ausencias;
        }

        /// <summary>
        /// Same shape and merge order as LeerCalendarioAusencias, but backed by
        /// RRHH.LeerCalendarioAusenciasUnEmpleado. The mapping code is repeated, so a change to
        /// either copy has to be made in both.
        /// </summary>
        public List<DatosCalendario> LeerCalendarioAusenciasUnEmpleado(int idEmpleado, DateTime fecha, DateTime fecha2)
        {
            List<DatosCalendario> ausencias = new List<DatosCalendario>();

            try
            {
                SqlParameter[] lstParam = new SqlParameter[3];
                lstParam[0] = new SqlParameter("@idEmpleado", idEmpleado);
                lstParam[1] = new SqlParameter("@fecha", fecha);
                lstParam[2] = new SqlParameter("@fecha2", fecha2);
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerCalendarioAusenciasUnEmpleado", lstParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (_reader.Read())
                {
                    // Absence rows: Ausencia = true and Libre = false are fixed here, not read
                    // from the row.
                    ausencias.Add(new DatosCalendario
                    {
                        Id = AsignaEntero("IDAusencia"),
                        IdTipo = AsignaEntero("IdTipoAusencia"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        Estado = AsignaCadena("Estado"),
                        FechaInicio = AsignaFecha("FechaIni"),
                        FechaFin = AsignaFecha("FechaFin"),
                        Ausencia = true,
                        Libre = false
                    });
                }

                // Request rows follow, appended after the absences.
                _reader.NextResult();
                while (_reader.Read())
                {
                    // Request rows carry the supervisor and verification fields that absence rows
                    // leave at their defaults.
                    ausencias.Add(new DatosCalendario
                    {
                        Id = AsignaEntero("IDSolicitud"),
                        IdTipo = AsignaEntero("IdTipoSolicitud"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        Estado = AsignaCadena("Estado"),
                        FechaInicio = AsignaFecha("FechaInicio"),
                        FechaFin = AsignaFecha("FechaFin"),
                        Ausencia = false,
                        Libre = AsignaBool("Libre"),
                        Descripcion = AsignaCadena("Descripicion"),
                        IdSupervisor = AsignaEntero("IdSupervisor"),
                        ReqAprobacionSupervisor = AsignaBool("ReqAprobacionSupervisor"),
                        AprobacionSupervisor = AsignaBool("AprobacionSupervisor"),
                        NVerificaciones = AsignaEntero("NVerificaciones"),
                        IdVerificados = AsignaCadena("IdVerificados")
                    });
                }
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return ausencias;
        }

        /// <summary>
        /// Función para leer AUSENCIAS paginadas
        /// </summary>
        /// <param name="idEmpleado">Int filtro del resultado XIdEmpleado</param>
        /// <param name="fecha">Fecha Inicio del rango de la solicitud</param>
        /// <param name="fecha2">Fecha Fin del rango de la solicitud</param>
        /// <param name="pagina">Número de Página que se quiere visalizar</param>
        /// <param name="tampag">Número de Registros por página</param>
        /// <param name="tipos">Lista de Id's de Tipos de Solicitudes a filtrar</param>
        /// <param name="empleados">Lista de Id's de Empleados a filtrar</param>
        /// <returns>PaginaAusencia de la BBDD</returns>
        public PaginaAusencia LeerAusenciasPaginadas(int idEmpleado, string fecha, string fecha2, int pagina, int tampag, string tipos, string empleados)
        {
            // The page starts empty. If the procedure returns nothing, the caller gets an empty
            // Ausencias list and PaginasTotales keeps its default.
            PaginaAusencia res = new PaginaAusencia();

            try
            {
                SqlParameter[] lstParam = new SqlParameter[7];
                // fecha and fecha2 are strings here, not DateTime, so their format passes
                // unchanged to the procedure. tipos and empleados are single strings that carry
                // the id lists.
                lstParam[0] = new SqlParameter("@idEmpleado", idEmpleado);
                lstParam[1] = new SqlParameter("@fecha", fecha);
                lstParam[2] = new SqlParameter("@fecha2", fecha2);
                lstParam[3] = new SqlParameter("@pagina", pagina);
                lstParam[4] = new SqlParameter("@tampag", tampag);
                lstParam[5] = new SqlParameter("@tipos", tipos);
                lstParam[6] = new SqlParameter("@empleados", empleados);
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerAusenciasPaginadas", lstParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // Ausencias is created before reading, so the page always holds a list, even when
                // the requested page has no rows.
                res.Ausencias = new List<Ausencia>();
                // Result set 1 holds only the rows of the requested page. Page size and page
                // number are applied by the procedure from @pagina and @tampag.
                while (_reader.Read())
                {
                    res.Ausencias.Add(new Ausencia
                    {
                        IDAusencia = AsignaEntero("IDAusencia"),
                        IdTipoAusencia = AsignaEntero("IdTipoAusencia"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        IdBloque = AsignaEntero("IdBloque"),
                        Estado = AsignaCadena("Estado"),
                        RazonDenegado = AsignaCadena("RazonDenegado"),
                        FechaIni = AsignaFecha("FechaIni"),
                        FechaFin = AsignaFecha("FechaFin"),
                        FechaCreacion = AsignaFecha("FechaCreacion")
                    });
                }

                // Result set 2 is expected to hold one row with PaginasTotales. If that row is
                // missing, PaginasTotales keeps its default.
                _reader.NextResult();
                if (_reader.Read())
                {
                    res.PaginasTotales = AsignaEntero("PaginasTotales");
                }
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Función para leer ausencias sin solicitud paginadas
        /// </summary>
        /// <param name="idEmpleado">Int filtro del resultado XIdEmpleado</param>
        /// <param name="fecha">Fecha Inicio del rango de la solicitud</param>
        /// <param name="fecha2">Fecha Fin del rango de la solicitud</param>
        /// <param name="pagina">Número de Página que se quiere visalizar</param>
        /// <param name="tampag">Número de Registros por página</param>
        /// <param name="tipos">Lista de Id's de Tipos de Solicitudes a filtrar</param>
        /// <returns>PaginaAusencia de la BBDD</returns>
        public PaginaAusencia LeerAusenciasSinSolicitudXIdEmpleadoPaginadas(int idEmpleado, string fecha, string fecha2, int pagina, int tampag, string tipos)
        {
            // Same shape as LeerAusenciasPaginadas, without the empleados filter, backed by
            // RRHH.LeerAusenciasSinSolicitudXIdEmpleadoPaginadas.
            PaginaAusencia res = new PaginaAusencia();

            try
            {
                // Six parameters. The dates are strings and the type filter is one string of ids,
                // as in the other paged read.
                SqlParameter[] lstParam = new SqlParameter[6];
                lstParam[0] = new SqlParameter("@idEmpleado", idEmpleado);
                lstParam[1] = new SqlParameter("@fecha", fecha);
                lstParam[2] = new SqlParameter("@fecha2", fecha2);
                lstParam[3] = new SqlParameter("@pagina", pagina);
                lstParam[4] = new SqlParameter("@tampag", tampag);
                lstParam[5] = new SqlParameter("@tipos", tipos);
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerAusenciasSinSolicitudXIdEmpleadoPaginadas", lstParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // The list is created before reading so an empty page still returns an empty list.
                res.Ausencias = new List<Ausencia>();
                while (_reader.Read())
                {
                    res.Ausencias.Add(new Ausencia
                    {
                        IDAusencia = AsignaEntero("IDAusencia"),
                        IdTipoAusencia = AsignaEntero("IdTipoAusencia"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        IdBloque = AsignaEntero("IdBloque"),
                        Estado = AsignaCadena("Estado"),
                        RazonDenegado = AsignaCadena("RazonDenegado"),
                        FechaIni = AsignaFecha("FechaIni"),
                        FechaFin = AsignaFecha("FechaFin"),
                        FechaCreacion = AsignaFecha("FechaCreacion")
                    });
                }

                // The total page count comes from a second result set with one row.
                _reader.NextResult();
                if (_reader.Read())
                {
                    res.PaginasTotales = AsignaEntero("PaginasTotales");
                }
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Función para leer ausencias de hoy
        /// </summary>
        /// <param name="idEmpleado">Int filtro del resultado por empleado</param>
        /// <param name="verTodo">Bool para saber si ver todo referido al departamento</param>
        /// <param name="verSubs">Bool para saber si ver los suborinados</param>
        /// <returns>List<Ausencia> de la BBDD</returns>
        public List<Ausencia> LeerAusenciasHoyXEmpleado(int idEmpleado, bool verTodo, bool verSubs)
        {
            // No date is passed in, so the day used as "today" is chosen on the database side.
            List<Ausencia> res = new List<Ausencia>();

            try
            {
                SqlParameter[] lstParam = new SqlParameter[3];
                // verTodo and verSubs are sent as bit parameters. How they widen the set beyond
                // the employee is decided by the procedure.
                lstParam[0] = new SqlParameter("@idEmpleado", idEmpleado);
                lstParam[1] = new SqlParameter("@verTodo", verTodo);
                lstParam[2] = new SqlParameter("@verSubs", verSubs);
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerAusenciasHoyXEmpleado", lstParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // One Ausencia per row. An empty result gives an empty list.
                while (_reader.Read())
                {
                    res.Add(new Ausencia
                    {
                        IDAusencia = AsignaEntero("IDAusencia"),
                        IdTipoAusencia = AsignaEntero("IdTipoAusencia"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        IdBloque = AsignaEntero("IdBloque"),
                        Estado = AsignaCadena("Estado"),
                        RazonDenegado = AsignaCadena("RazonDenegado"),
                        FechaIni = AsignaFecha("FechaIni"),
                        FechaFin = AsignaFecha("FechaFin"),
                        FechaCreacion = AsignaFecha("FechaCreacion")
                    });
                }
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Función para leer ausencias del calendario de un empleado
        /// </summary>
        /// <param name="idEmpleado">Int filtro del resultado por empleado</param>
        /// <param name="verTodo">Bool para saber si ver todo referido al departamento</param>
        /// <param name="verSubs">Bool para saber si ver los suborinados</param>
        /// <returns>List<Ausencia> de la BBDD</returns>
        public List<Ausencia> LeerAusenciasXEmpleadoCalendario(int idEmpleado, bool verTodo, bool verSubs, DateTime fecha, DateTime fecha2)
        {
            // Combines the scope flags of LeerAusenciasHoyXEmpleado with an explicit DateTime
            // range for calendar views.
            List<Ausencia> res = new List<Ausencia>();

            try
            {
                SqlParameter[] lstParam = new SqlParameter[5];
                lstParam[0] = new SqlParameter("@idEmpleado", idEmpleado);
                lstParam[1] = new SqlParameter("@verTodo", verTodo);
                lstParam[2] = new SqlParameter("@verSubs", verSubs);
                // The range is sent as DateTime values, unlike the paged reads, which take the
                // dates as strings.
                lstParam[3] = new SqlParameter("@fecha", fecha);
                lstParam[4] = new SqlParameter("@fecha2", fecha2);
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerAusenciasXEmpleadoCalendario", lstParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // One Ausencia per row of the single result set.
                while (_reader.Read())
                {
                    res.Add(new Ausencia
                    {
                        IDAusencia = AsignaEntero("IDAusencia"),
                        IdTipoAusencia = AsignaEntero("IdTipoAusencia"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        IdBloque = AsignaEntero("IdBloque"),
                        Estado = AsignaCadena("Estado"),
                        RazonDenegado = AsignaCadena("RazonDenegado"),
                        FechaIni = AsignaFecha("FechaIni"),
                        FechaFin = AsignaFecha("FechaFin"),
                        FechaCreacion = AsignaFecha("FechaCreacion")
                    });
                }
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Takes the employee id and date range from a TiempoConsulta instead of separate
        /// arguments. A null tiempo throws NullReferenceException inside the try, and the finally
        /// cleanup still runs.
        /// </summary>
        public List<Ausencia> LeerAusenciasXIdEmpleadoFecha(TiempoConsulta tiempo)
        {
            List<Ausencia> res = new List<Ausencia>();

            try
            {
                SqlParameter[] lstParam = new SqlParameter[3];
                // IdEmpleado, FechaInicio and FechaFin of the query object map to @idEmpleado,
                // @fecha and @fecha2.
                lstParam[0] = new SqlParameter("@idEmpleado", tiempo.IdEmpleado);
                lstParam[1] = new SqlParameter("@fecha", tiempo.FechaInicio);
                lstParam[2] = new SqlParameter("@fecha2", tiempo.FechaFin);
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerAusenciasXIdEmpleadoFecha", lstParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // One Ausencia per row, in the procedure's order.
                while (_reader.Read())
                {
                    res.Add(new Ausencia
                    {
                        IDAusencia = AsignaEntero("IDAusencia"),
                        IdTipoAusencia = AsignaEntero("IdTipoAusencia"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        IdBloque = AsignaEntero("IdBloque"),
                        Estado = AsignaCadena("Estado"),
                        RazonDenegado = AsignaCadena("RazonDenegado"),
                        FechaIni = AsignaFecha("FechaIni"),
                        FechaFin = AsignaFecha("FechaFin"),
                        FechaCreacion = AsignaFecha("FechaCreacion")
                    });
                }
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Función para leer bloques de ausencias
        /// </summary>
        /// <returns>List<BloqueAusencia> de la BBDD</returns>
        public List<BloqueAusencia> LeerBloquesAusencias()
        {
            // res receives the blocks. ausen is a staging list holding every absence from result
            // set 1, used to group absences under their blocks.
            List<BloqueAusencia> res = new List<BloqueAusencia>();
            List<Ausencia> ausen = new List<Ausencia>();

            try
            {
                // The procedure takes no parameters, so every block it returns is read.
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerBloquesAusencias");
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // All absences are staged first because their result set comes before the blocks.
                // Grouping can only start once the staged list is complete.
                while (_reader.Read())
                {
                    ausen.Add(new Ausencia
                    {
                        IDAusencia = AsignaEntero("IDAusencia"),
                        IdTipoAusencia = AsignaEntero("IdTipoAusencia"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        IdBloque = AsignaEntero("IdBloque"),
                        Estado = AsignaCadena("Estado"),
                        RazonDenegado = AsignaCadena("RazonDenegado"),
                        FechaIni = AsignaFecha("FechaIni"),
                        FechaFin = AsignaFecha("FechaFin"),
                        FechaCreacion = AsignaFecha("FechaCreacion")
                    });
                }

                // Moves from the absence rows to the block rows.
                _reader.NextResult();
                while (_reader.Read())
                {
                    BloqueAusencia bloque = new BloqueAusencia
                    {
                        IDBloque = AsignaEntero("IDBloque"),
                        IdTipoAusencia = AsignaEntero("IdTipoAusencia"),
                        Nombre = AsignaCadena("Nombre"),
                        FechaIni = AsignaFecha("FechaIni"),
                        FechaFin = AsignaFecha("FechaFin"),
                        FechaCreacion = AsignaFecha("FechaCreacion")
                    };
                    // Example: staged absences with IdBloque 3, 3 and 5, and blocks 3 and 7, give
                    // block 3 two absences and block 7 an empty list. The absence in block 5 is
                    // attached nowhere. FindAll scans the whole staging list once per block, so
                    // the work grows with blocks times absences.
                    bloque.Ausencias = ausen.FindAll(f => f.IdBloque == bloque.IDBloque);
                    res.Add(bloque);
                }
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Same staging and grouping as LeerBloquesAusencias, but limited by the fecha to fecha2
        /// range sent to RRHH.LeerBloquesAusenciasFechas.
        /// </summary>
        public List<BloqueAusencia> LeerBloquesAusenciasFechas(DateTime fecha, DateTime fecha2)
        {
            List<BloqueAusencia> res = new List<BloqueAusencia>();
            List<Ausencia> ausen = new List<Ausencia>();

            try
            {
                SqlParameter[] lstParam = new SqlParameter[2];
                lstParam[0] = new SqlParameter("@fecha", fecha);
                lstParam[1] = new SqlParameter("@fecha2", fecha2);
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerBloquesAusenciasFechas", lstParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // Stages the absences of result set 1 before any block is read.
                while (_reader.Read())
                {
                    ausen.Add(new Ausencia
                    {
                        IDAusencia = AsignaEntero("IDAusencia"),
                        IdTipoAusencia = AsignaEntero("IdTipoAusencia"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        IdBloque = AsignaEntero("IdBloque"),
                        Estado = AsignaCadena("Estado"),
                        RazonDenegado = AsignaCadena("RazonDenegado"),
                        FechaIni = AsignaFecha("FechaIni"),
                        FechaFin = AsignaFecha("FechaFin"),
                        FechaCreacion = AsignaFecha("FechaCreacion")
                    });
                }

                // Moves to the block rows.
                _reader.NextResult();
                while (_reader.Read())
                {
                    BloqueAusencia bloque = new BloqueAusencia
                    {
                        IDBloque = AsignaEntero("IDBloque"),
                        IdTipoAusencia = AsignaEntero("IdTipoAusencia"),
                        Nombre = AsignaCadena("Nombre"),
                        FechaIni = AsignaFecha("FechaIni"),
                        FechaFin = AsignaFecha("FechaFin"),
                        FechaCreacion = AsignaFecha("FechaCreacion")
                    };
                    // Each block gets a new list holding only the staged absences whose IdBloque
                    // equals its IDBloque. A block with no match gets an empty list, not null.
                    bloque.Ausencias = ausen.FindAll(f => f.IdBloque == bloque.IDBloque);
                    res.Add(bloque);
                }
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Función para leer bloques de ausencias paginados
        /// </summary>
        /// <returns>PaginaBloques de la BBDD</returns>
        public PaginaBloques LeerBloquesAusenciasPaginadas(int idEmpleado, string fecha, string fecha2, int pagina, int tampag, string tipos, string empleados)
        {
            // Blocks are collected in a local list and handed to res only after the page-count row
            // is read.
            PaginaBloques res = new PaginaBloques();
            List<BloqueAusencia> bloques = new List<BloqueAusencia>();

            try
            {
                // Seven parameters, in the same form as LeerAusenciasPaginadas: dates and filters
                // as strings, page number and page size as ints.
                SqlParameter[] lstParam = new SqlParameter[7];
                lstParam[0] = new SqlParameter("@idEmpleado", idEmpleado);
                lstParam[1] = new SqlParameter("@fecha", fecha);
                lstParam[2] = new SqlParameter("@fecha2", fecha2);
                lstParam[3] = new SqlParameter("@pagina", pagina);
                lstParam[4] = new SqlParameter("@tampag", tampag);
                lstParam[5] = new SqlParameter("@tipos", tipos);
                lstParam[6] = new SqlParameter("@empleados", empleados);
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerBloquesAusenciasPaginadas", lstParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // Only block rows come back here. No absence result set is read.
                while (_reader.Read())
                {
                    BloqueAusencia bloque = new BloqueAusencia
                    {
                        IDBloque = AsignaEntero("IDBloque"),
                        IdTipoAusencia = AsignaEntero("IdTipoAusencia"),
                        Nombre = AsignaCadena("Nombre"),
                        FechaIni = AsignaFecha("FechaIni"),
                        FechaFin = AsignaFecha("FechaFin"),
                        FechaCreacion = AsignaFecha("FechaCreacion")
                    };
                    // Paged blocks are returned without their absences: each gets an empty list.
                    // LeerBloqueAusenciaXId is the read in this class that fills a block's
                    // absences.
                    bloque.Ausencias = new List<Ausencia>();
                    bloques.Add(bloque);
                }

                // Result set 2 holds the page count.
                _reader.NextResult();
                if (_reader.Read())
                {
                    res.PaginasTotales = AsignaEntero("PaginasTotales");
                    // Bloques is assigned only in this branch. When result set 2 has no row,
                    // res.Bloques keeps PaginaBloques' default and the blocks read above are not
                    // returned.
                    res.Bloques = bloques;
                }
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Función para leer un bloque de ausencias XId
        /// </summary>
        /// <param name="idBloque">Int filtro del resultado</param>
        /// <returns>BloqueAusencia de la BBDD</returns>
        public BloqueAusencia LeerBloqueAusenciaXId(int idBloque)
        {
            // If no block row is returned, this empty instance is what the caller gets back, and
            // the absences read are dropped.
            BloqueAusencia res = new BloqueAusencia();
            // Collects all absence rows of result set 1 before the block row arrives.
            List<Ausencia> ausen = new List<Ausencia>();

            try
            {
                SqlParameter[] lstParam = new SqlParameter[1];
                lstParam[0] = new SqlParameter("@idBloque", idBloque);
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerBloqueAusenciaXId", lstParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // Every absence row in result set 1 is kept. There is no filtering by IdBloque,
                // unlike the list methods, so the procedure is relied on to return only this
                // block's absences.
                while (_reader.Read())
                {
                    ausen.Add(new Ausencia
                    {
                        IDAusencia = AsignaEntero("IDAusencia"),
                        IdTipoAusencia = AsignaEntero("IdTipoAusencia"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        IdBloque = AsignaEntero("IdBloque"),
                        Estado = AsignaCadena("Estado"),
                        RazonDenegado = AsignaCadena("RazonDenegado"),
                        FechaIni = AsignaFecha("FechaIni"),
                        FechaFin = AsignaFecha("FechaFin"),
                        FechaCreacion = AsignaFecha("FechaCreacion")
                    });
                }

                // Moves to the block row.
                _reader.NextResult();
                while (_reader.Read())
                {
                    // A loop rather than a single Read: if several block rows come back, each one
                    // replaces the previous, so the last one is returned.
                    res = new BloqueAusencia
                    {
                        IDBloque = AsignaEntero("IDBloque"),
                        IdTipoAusencia = AsignaEntero("IdTipoAusencia"),
                        Nombre = AsignaCadena("Nombre"),
                        FechaIni = AsignaFecha("FechaIni"),
                        FechaFin = AsignaFecha("FechaFin"),
                        FechaCreacion = AsignaFecha("FechaCreacion")
                    };
                    // All block rows share the one ausen list instance.
                    res.Ausencias = ausen;
                }
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Función para dar de alta un bloque de ausencias en la Base de datos
        /// </summary>
        /// <param name="bloque">Objeto tipo BloqueAusencia a registrar en la BBDD</param>
        /// <returns>BloqueAusencia de la BBDD</returns>
        public BloqueAusencia ProcesarBloqueAusencia(BloqueAusencia bloque)
        {
            // Same reading pattern as LeerBloqueAusenciaXId: absences first, then the block, with
            // the empty instance returned when no block row comes back.
            BloqueAusencia res = new BloqueAusencia();
            List<Ausencia> ausen = new List<Ausencia>();

            try
            {
                SqlParameter[] lstParam = new SqlParameter[1];
                // The whole BloqueAusencia, including whatever of its Ausencias the serializer
                // writes, goes as one XML parameter.
                lstParam[0] = new SqlParameter("BloqueAusenciaXML", Ayudas.SerializarACadenaXML(bloque));
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.BloqueAusencia_Procesar", lstParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // Result set 1 lists the absences the procedure reports for the block. All of them
                // are kept without checking IdBloque.
                while (_reader.Read())
                {
                    ausen.Add(new Ausencia
                    {
                        IDAusencia = AsignaEntero("IDAusencia"),
                        IdTipoAusencia = AsignaEntero("IdTipoAusencia"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        IdBloque = AsignaEntero("IdBloque"),
                        Estado = AsignaCadena("Estado"),
                        RazonDenegado = AsignaCadena("RazonDenegado"),
                        FechaIni = AsignaFecha("FechaIni"),
                        FechaFin = AsignaFecha("FechaFin"),
                        FechaCreacion = AsignaFecha("FechaCreacion")
                    });
                }

                // Moves to the block row.
                _reader.NextResult();
                while (_reader.Read())
                {
                    // The last block row wins if more than one is returned.
                    res = new BloqueAusencia
                    {
                        IDBloque = AsignaEntero("IDBloque"),
                        IdTipoAusencia = AsignaEntero("IdTipoAusencia"),
                        Nombre = AsignaCadena("Nombre"),
                        FechaIni = AsignaFecha("FechaIni"),
                        FechaFin = AsignaFecha("FechaFin"),
                        FechaCreacion = AsignaFecha("FechaCreacion")
                    };
                    // The returned block carries every absence row of result set 1.
                    res.Ausencias = ausen;
                }
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// All absences of one employee, with no date range, paging or scope flags.
        /// </summary>
        public List<Ausencia> LeerAusenciasEmpleado(int idEmpleado)
        {
            List<Ausencia> res = new List<Ausencia>();

            try
            {
                SqlParameter[] lstParam = new SqlParameter[1];
                lstParam[0] = new SqlParameter("@idEmpleado", idEmpleado);
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerAusenciasEmpleado", lstParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // One Ausencia per row. An unknown employee gives an empty list.
                while (_reader.Read())
                {
                    res.Add(new Ausencia
                    {
                        IDAusencia = AsignaEntero("IDAusencia"),
                        IdTipoAusencia = AsignaEntero("IdTipoAusencia"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        IdBloque = AsignaEntero("IdBloque"),
                        Estado = AsignaCadena("Estado"),
                        RazonDenegado = AsignaCadena("RazonDenegado"),
                        FechaIni = AsignaFecha("FechaIni"),
                        FechaFin = AsignaFecha("FechaFin"),
                        FechaCreacion = AsignaFecha("FechaCreacion")
                    });
                }
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Función para leer una ausencia XId
        /// </summary>
        /// <param name="idAusencia">Int filtro del resultado</param>
        /// <returns>Ausencia de la BBDD</returns>
        public Ausencia LeerAusenciaXId(int idAusencia)
        {
            // Default instance returned when no absence matches the id.
            Ausencia res = new Ausencia();

            try
            {
                SqlParameter[] lstParam = new SqlParameter[1];
                lstParam[0] = new SqlParameter("@idAusencia", idAusencia);
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerAusenciaXId", lstParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // Takes only the first row. Matching on an id gives at most one row.
                RellenarAusencia(res);
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Función para leer una ausencia XIdEmpleado
        /// </summary>
        /// <param name="idEmpleado">Int filtro del resultado</param>
        /// <returns>Ausencia de la BBDD</returns>
        public Ausencia LeerAusenciaXIdEmpleado(int idEmpleado)
        {
            // A single Ausencia is returned even if the employee has several. RellenarAusencia
            // keeps only the first row in the procedure's order.
            Ausencia res = new Ausencia();

            try
            {
                SqlParameter[] lstParam = new SqlParameter[1];
                lstParam[0] = new SqlParameter("@idEmpleado", idEmpleado);
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerAusenciaXIdEmpleado", lstParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // Other rows in the result set are ignored.
                RellenarAusencia(res);
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Función para leer una ausencia XIdTipoAusencia
        /// </summary>
        /// <param name="idTipo">Int filtro del resultado</param>
        /// <returns>Ausencia de la BBDD</returns>
        public Ausencia LeerAusenciaXIdTipoAusencia(int idTipo)
        {
            // Returns at most one absence of the given type: the first row the procedure returns,
            // or a default Ausencia when there is none.
            Ausencia res = new Ausencia();

            try
            {
                SqlParameter[] lstParam = new SqlParameter[1];
                lstParam[0] = new SqlParameter("@idTipo", idTipo);
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerAusenciaXIdTipoAusencia", lstParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // Only the first row is read.
                RellenarAusencia(res);
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }


        /// <summary>
        /// Función para dar de alta un tipo de ausencia en la Base de datos
        /// </summary>
        /// <param name="tipo">Objeto tipo TipoAusencia a registrar en la BBDD</param>
        /// <returns>TipoAusencia de la BBDD</returns>
        public TipoAusencia ProcesarTipoAusencia(TipoAusencia tipo)
        {
            // Default TipoAusencia returned when the procedure gives back no row.
            TipoAusencia res = new TipoAusencia();

            try
            {
                // The whole type is serialized to XML and sent as TipoAusenciaXML, in the same way
                // ProcesarAusencia sends an absence.
                SqlParameter[] lstParam = new SqlParameter[1];
                lstParam[0] = new SqlParameter("TipoAusenciaXML", Ayudas.SerializarACadenaXML(tipo));
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.TipoAusencia_Procesar", lstParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // Reads back the type as stored, from the first row.
                RellenarTipoAusencia(res);
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Función para leer los tipos de ausencia
        /// </summary>
        /// <returns>List<TipoAusencia> de la BBDD</returns>
        public List<TipoAusencia> LeerTiposAusencia()
        {
            // An empty list is returned when no types exist.
            List<TipoAusencia> res = new List<TipoAusencia>();

            try
            {
                // The procedure takes no parameters. Whether inactive types are included depends
                // on it, and Activo is read so callers can filter.
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerTiposAusencia");
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (_reader.Read())
                {
                    // Same column mapping as RellenarTipoAusencia and the type blocks of the
                    // create methods. A new column has to be added in every one of these places.
                    res.Add(new TipoAusencia
                    {
                        IDTipoAusencia = AsignaEntero("IDTipoAusencia"),
                        Solicitable = AsignaBool("Solicitable"),
                        PorHoras = AsignaBool("PorHoras"),
                        Comunicable = AsignaBool("Comunicable"),
                        Whatsapp = AsignaBool("Whatsapp"),
                        Color = AsignaCadena("Color"),
                        Descripcion = AsignaCadena("Descripcion"),
                        DiasMin = AsignaEntero("DiasMin"),
                        DiasMax = AsignaEntero("DiasMax"),
                        SinMax = AsignaBool("SinMax"),
                        Activo = AsignaBool("Activo"),
                        VerEnGreetings = AsignaBool("VerEnGreetings")
                    });
                }
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Función para leer un tipo de ausencia XId
        /// </summary>
        /// <param name="idTipoAusencia">Int filtro del resultado</param>
        /// <returns>TipoAusencia de la BBDD</returns>
        public TipoAusencia LeerTipoAusenciaXId(int idTipoAusencia)
        {
            // Default TipoAusencia returned when no type has this id.
            TipoAusencia res = new TipoAusencia();

            try
            {
                SqlParameter[] lstParam = new SqlParameter[1];
                lstParam[0] = new SqlParameter("@idTipoAusencia", idTipoAusencia);
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerTipoAusenciaXId", lstParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // First row only. Matching on an id gives at most one row.
                RellenarTipoAusencia(res);
            }
            finally
            {
                // Cleanup on every path.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        #endregion

        #region FUNCIONES PRIVADAS
        /// <summary>
        /// Copies the first row of the reader's current result set into an existing Ausencia
        /// instead of returning a new one, so callers keep the object they created and get its
        /// defaults back when the set is empty. It advances the reader by one row, which is why
        /// callers that need later result sets call NextResult after it, not Read.
        /// </summary>
        private void RellenarAusencia(Ausencia res)
        {
            // Read returns false on an empty set, and then no property is changed. A second row,
            // if any, is left unread.
            if (_reader.Read())
            {
                res.IDAusencia = AsignaEntero("IDAusencia");
                res.IdTipoAusencia = AsignaEntero("IdTipoAusencia");
                res.IdEmpleado = AsignaEntero("IdEmpleado");
                res.IdBloque = AsignaEntero("IdBloque");
                res.Estado = AsignaCadena("Estado");
                res.RazonDenegado = AsignaCadena("RazonDenegado");
                res.FechaIni = AsignaFecha("FechaIni");
                res.FechaFin = AsignaFecha("FechaFin");
                res.FechaCreacion = AsignaFecha("FechaCreacion");
            }
        }

        /// <summary>
        /// Same pattern as RellenarAusencia for absence types: it fills the caller's object from
        /// the first row of the current result set, or leaves it untouched when the set is empty.
        /// </summary>
        private void RellenarTipoAusencia(TipoAusencia res)
        {
            // Only one row is consumed. Callers use it for results matched by id or for the single
            // row returned after a write.
            if (_reader.Read())
            {
                res.IDTipoAusencia = AsignaEntero("IDTipoAusencia");
                res.Solicitable = AsignaBool("Solicitable");
                res.PorHoras = AsignaBool("PorHoras");
                res.Comunicable = AsignaBool("Comunicable");
                res.Whatsapp = AsignaBool("Whatsapp");
                res.Color = AsignaCadena("Color");
                res.Descripcion = AsignaCadena("Descripcion");
                res.DiasMin = AsignaEntero("DiasMin");
                res.DiasMax = AsignaEntero("DiasMax");
                res.SinMax = AsignaBool("SinMax");
                res.Activo = AsignaBool("Activo");
                res.VerEnGreetings = AsignaBool("VerEnGreetings");
            }
        }
        #endregion
    }
}
