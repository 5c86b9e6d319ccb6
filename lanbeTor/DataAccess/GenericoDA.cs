/*
 * Loads records from SQL Server stored procedures and maps them to entities: the mail account and
 * message template for several kinds of email, with related employee, role, department,
 * day-balance and request-type data; users' credentials; an HTML string per employee; the global
 * configuration; and external documents, which it can also save and delete along with their stored
 * file. Most methods build SqlParameter arrays, get a command from PrepareCommand, and read one or
 * more result sets through the _cmd and _reader fields in a fixed order, mapping columns with the
 * Asigna helpers. Most methods open a fresh SqlConnection from the stored connection string on
 * each call. LeerDocumentosExternos and SalvarDocuExt instead reuse the connection built in the
 * constructor. Every method that opens _reader ends in a finally block calling
 * CerrarObjetosDeBaseDatos, and because _cmd and _reader are instance fields, calls on one
 * instance must not overlap.
 */
using dsCore.Tipos;
using lanbeTor.Entidades; 
using dsCore2.DataAccess;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using static dsCore2.DataAccess.SQLHelper;
using System.Data;

namespace lanbeTor.DataAccess
{
    /// <summary>
    /// The fields _conexion, _cmd and _reader and the helper members used below are not declared in
    /// this class. They come from BaseDataAccess or from the statically imported SQLHelper, so
    /// their behaviour is defined there.
    /// </summary>
    public class GenericoDA:BaseDataAccess
    {
        /// <summary>
        /// Kept after construction only so BorrarDocuExt can look up the Configuracion:PathDocExt
        /// folder when it deletes a stored document file.
        /// </summary>
        private IConfiguration _configuration;
        /// <summary>
        /// Connection string named DefaultConnection, read once in the constructor. Each method
        /// that opens its own SqlConnection builds it from this value, so a configuration change
        /// after construction does not reach an existing instance.
        /// </summary>
        private string _cadenaConexion;

        /// <summary>
        /// Reads the connection string once and builds the shared _conexion object that
        /// LeerDocumentosExternos and SalvarDocuExt use. If DefaultConnection is absent,
        /// GetConnectionString returns null, and the problem only appears when a connection is
        /// opened.
        /// </summary>
        public GenericoDA(IConfiguration configuration)
        {
            _configuration = configuration;
            _cadenaConexion = configuration.GetConnectionString("DefaultConnection");
            // This single connection object is shared by every call on the instance that uses
            // _conexion. The other methods ignore it and create their own per call.
            _conexion = new SqlConnection(_cadenaConexion);
        }

        /// <summary>
        /// Gathers everything needed for a message about request idSolicitud in one call to
        /// RRHH.LeerEmpleadosEnviarEmailSolicitud. It reads seven result sets strictly in this
        /// order: the account and settings row, the employee list, roles, external departments, day
        /// balances, the single employee row, and the request type row. It returns the account and
        /// fills the out parameters, taking the email template from the EmailNSolicitud column.
        /// </summary>
        public dsCore.Tipos.Cuenta LeerEmpleadosEnviarEmailSolicitud(int idSolicitud,
            out List<lanbeTor.Entidades.Empleado> empleados, out lanbeTor.Entidades.Empleado emple,
            out dsCore.Tipos.DatosEmail datosEmail, out string cuerpo, out lanbeTor.Entidades.TipoSolicitud tipo,
            out bool EnviarWhatsapp,out string TokenWhatsapp, out string IdTelWhatsapp)
        {
            // Every out parameter gets a value before any database work, so each one is defined
            // even if the procedure throws. Each value set here survives unchanged when the result
            // set that would overwrite it has no row.
            cuerpo = null;
            Cuenta cu = null;
            empleados = new List<Empleado>();
            emple = new lanbeTor.Entidades.Empleado();
            datosEmail = new dsCore.Tipos.DatosEmail();
            tipo = new lanbeTor.Entidades.TipoSolicitud();
            EnviarWhatsapp = false;
            TokenWhatsapp = "";
            IdTelWhatsapp = "";

            // A fresh connection for this call only. The using block disposes it even when the
            // reader was never opened, and CommandBehavior.CloseConnection closes it as soon as
            // the reader is closed.
            using (var conexion = new SqlConnection(_cadenaConexion))
            {
                try
                {
                    SqlParameter[] parametrosBQ = new SqlParameter[] {
                       new SqlParameter("@idSolicitud",idSolicitud)
                    };

                    _cmd = PrepareCommand(conexion, null, CommandType.StoredProcedure, "RRHH.LeerEmpleadosEnviarEmailSolicitud", parametrosBQ);
                    // CloseConnection ties the connection's lifetime to the reader, so closing the
                    // reader in the finally cleanup also closes this connection.
                    _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                    // The first result set is read for at most one row; any extra rows are
                    // ignored. That row carries both the mail account fields and the per-message
                    // settings, such as the template and the WhatsApp values.
                    if (this._reader.Read())
                    { 
                        cu = new Cuenta()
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

                        // The template column is the only thing that differs between this method
                        // and LeerEmpleadosEnviarEmailSolicitudCancelada. That method reads
                        // EmailBorrado from the same kind of row.
                        cuerpo = AsignaCadena("EmailNSolicitud");
                        EnviarWhatsapp = AsignaBool("EnviarWhatsapp");
                        TokenWhatsapp = AsignaCadena("TokenWhatsapp");
                        IdTelWhatsapp = AsignaCadena("IdTelWhatsapp");
                    }

                    // NextResult must be called once per set, even when the previous set was
                    // empty, because the sets are positional. Removing or adding a call shifts
                    // every later mapping onto another set's columns.
                    _reader.NextResult();
                    // Each row becomes one Empleado, in reader order: three rows give a list of
                    // three. An empty set leaves the list empty but never null, since it was
                    // created at the top.
                    while (_reader.Read())
                    {
                        // These list entries get only scalar fields. ListaRoles,
                        // DepartamentosExternos and DiasEmpleado are never assigned on them,
                        // unlike the single employee read in the sixth set.
                        Empleado empleado = new Empleado
                        {
                            IDEmpleado = AsignaEntero("IDEmpleado"),
                            IdUsuario = AsignaGuidNull("IdUsuario"),
                            IdCentro = AsignaEntero("IdCentro"),
                            IdEquipo = AsignaEntero("IdEquipo"),
                            IdDepartamento = AsignaEntero("IdDepartamento"),
                            Nombre = AsignaCadena("Nombre"),
                            Apellido1 = AsignaCadena("Apellido1"),
                            Apellido2 = AsignaCadena("Apellido2"),
                            Email = AsignaCadena("Email"),
                            Telefono = AsignaCadena("Telefono"),
                            Roles = AsignaCadena("Roles"),
                            Imagen = AsignaArrayByte("Imagen"),
                            Puesto = AsignaCadena("Puesto"),
                            Estado = AsignaCadena("Estado"),
                            TipoEmpleo = AsignaCadena("TipoEmpleo"),
                            FechaContratacion = AsignaFechaNull("FechaContratacion"),
                            FechaFinalizacion = AsignaFechaNull("FechaFinalizacion"),
                            Supervisor = AsignaEntero("Supervisor"),
                            DireccionPostal = AsignaCadena("DireccionPostal"),
                            CodigoPostal = AsignaCadena("CodigoPostal"),
                            Ciudad = AsignaCadena("Ciudad"),EmailPersonal = AsignaCadena("EmailPersonal"),
                            MovilPersonal = AsignaCadena("MovilPersonal"), NIF = AsignaCadena("NIF"), NSeguridadSocial = AsignaCadena("NSeguridadSocial"),
                            SituacionIRPF = AsignaCadena("SituacionIRPF"), EstadoCivil = AsignaCadena("EstadoCivil"), TipoSalario = AsignaCadena("TipoSeleccion"),
                            ConvenioColectivo = AsignaCadena("ConvenioColectivo"), IRPF = AsignaEntero("IRPF"), TitularCuenta = AsignaCadena("TitularCuenta"),
                            IBAN = AsignaCadena("IBAN"), BIC = AsignaCadena("BIC"), NombreBanco = AsignaCadena("NombreBanco"),
                            Localizar = AsignaBool("Localizar"), VerRemitente = AsignaBool("VerRemitente"), LoginGlobal = AsignaBool("LoginGlobal")
                        };

                        empleados.Add(empleado);
                    }

                    // Roles, external departments and day balances are collected into local lists
                    // first because they hang off the employee read in the sixth set, which the
                    // reader has not reached yet. They are attached only if that row exists.
                    _reader.NextResult();
                    List<Rol> ListaRoles = new List<Rol>();
                    while (_reader.Read())
                    {
                        Rol rl = new Rol()
                        {
                            IDRol = AsignaEntero("IDRol"),
                            Descripcion = AsignaCadena("Descripcion"),
                            RecibeNotificacion = this.AsignaBool("RecibeNotificacion"),
                            PerfilPublicoVerSub = this.AsignaBool("PerfilPublicoVerSub"),
                            PerfilPublicoEditSub = this.AsignaBool("PerfilPublicoEditSub"),
                            PerfilPublicoEditIndividual = this.AsignaBool("PerfilPublicoEditIndividual"),
                            PerfilPublicoVerTodos = this.AsignaBool("PerfilPublicoVerTodos"),
                            PerfilPublicoEditTodos = this.AsignaBool("PerfilPublicoEditTodos"),
                            InfoRRHHVerSub = this.AsignaBool("InfoRRHHVerSub"),
                            InfoRRHHEditSub = this.AsignaBool("InfoRRHHEditSub"),
                            InfoRRHHEditIndividual = this.AsignaBool("InfoRRHHEditIndividual"),
                            InfoRRHHVerTodos = this.AsignaBool("InfoRRHHVerTodos"),
                            InfoRRHHEditTodos = this.AsignaBool("InfoRRHHEditTodos"),
                            DatosPersoVerSub = this.AsignaBool("DatosPersoVerSub"),
                            DatosPersoEditSub = this.AsignaBool("DatosPersoEditSub"),
                            DatosPersoEditIndividual = this.AsignaBool("DatosPersoEditIndividual"),
                            DatosPersoVerTodos = this.AsignaBool("DatosPersoVerTodos"),
                            DatosPersoEditTodos = this.AsignaBool("DatosPesoEditTodos"),
                            NominaVerSub = this.AsignaBool("NominaVerSub"),
                            NominaEditSub = this.AsignaBool("NominaEditSub"),
                            NominaEditIndividual = this.AsignaBool("NominaEditIndividual"),
                            NominaVerTodos = this.AsignaBool("NominaVerTodos"),
                            NominaEditTodos = this.AsignaBool("NominaEditTodos"),
                            DatosBancaVerSub = this.AsignaBool("DatosBancaVerSub"),
                            DatosBancaEditSub = this.AsignaBool("DatosBancaEditSub"),
                            DatosBancaEditIndividual = this.AsignaBool("DatosBancaEditIndividual"),
                            DatosBancaVerTodos = this.AsignaBool("DatosBancaVerTodos"),
                            DatosBancaEditTodos = this.AsignaBool("DatosBancaEditTodos"),
                            EditRoles = this.AsignaBool("EditRoles"),
                            EditDepartamentos = this.AsignaBool("EditDepartamentos"),
                            EditCentros = this.AsignaBool("EditCentros"),
                            EditTipoSolicitud = this.AsignaBool("EditTipoSolicitud"),
                            EditEquipos = this.AsignaBool("EditEquipos"),
                            CrearEmpleado = this.AsignaBool("CrearEmpleado"),
                            EditPeriodos = this.AsignaBool("EditPeriodos"),
                            EditTiempos = this.AsignaBool("EditTiempos"),
                            EditTurnos = this.AsignaBool("EditTurnos"),
                            EditTerminales = this.AsignaBool("EditTerminales"),
                            Activo = AsignaBool("Activo")
                        };
                        ListaRoles.Add(rl);
                    }

                    _reader.NextResult();
                    // Third-set rows are accumulated here. With no employee row later, this list
                    // is simply dropped when the method returns.
                    List<DepartamentoExterno> ListaDepartamentosExternos = new List<DepartamentoExterno>();
                    while (_reader.Read())
                    {
                        DepartamentoExterno de = new DepartamentoExterno
                        {
                            IDDepartamentoExterno = AsignaEntero("IDDepartamentoExterno"),
                            IdDepartamento = AsignaEntero("IdDepartamento"),
                            IdEmpleado = AsignaEntero("IdEmpleado"),
                            Notificacion = AsignaBool("Notificacion"),
                            Verificacion = AsignaBool("Verificacion")
                        };
                        ListaDepartamentosExternos.Add(de);
                    }

                    _reader.NextResult();
                    // Day-balance rows are collected the same way. Each DiaEmpleado keeps its own
                    // IdEmpleado column as read, with no check that it matches the employee in the
                    // sixth set.
                    List<DiaEmpleado> ListaDias = new List<DiaEmpleado>();
                    while (_reader.Read())
                    {
                        DiaEmpleado di = new DiaEmpleado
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
                        };
                        ListaDias.Add(di);
                    }

                    // Sixth set: values are written into the emple instance created at the top
                    // rather than a new object, so the out parameter is filled in place.
                    _reader.NextResult();
                    if (this._reader.Read())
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
                        // The three lists from the earlier sets are attached by reference. When
                        // the sixth set has no row, they are never attached, and emple's list
                        // properties stay as the Empleado constructor left them.
                        emple.ListaRoles = ListaRoles;
                        emple.DepartamentosExternos = ListaDepartamentosExternos;
                        emple.DiasEmpleado = ListaDias;emple.Puesto = AsignaCadena("Puesto");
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
                        emple.VerRemitente = AsignaBool("VerRemitente"); 
                        emple.LoginGlobal = AsignaBool("LoginGlobal");
                    }

                    // Seventh set: the request type's settings are copied field by field into
                    // tipo. When this set is empty, tipo stays the default-constructed instance
                    // assigned at the top.
                    _reader.NextResult();
                    if (this._reader.Read())
                    {
                        tipo.IDTipoSolicitud = AsignaEntero("IDTipoSolicitud");
                        tipo.IdTipoAusencia = AsignaEnteroNull("IdTipoAusencia");
                        tipo.Descripcion = AsignaCadena("Descripcion");
                        tipo.DiasMinimos = AsignaEntero("DiasMinimos");
                        tipo.DiasMaximos = AsignaEntero("DiasMaximos");
                        tipo.ColorSoli = AsignaCadena("ColorSoli");
                        tipo.Pre = this.AsignaBool("Pre");
                        tipo.IdDepartamento = AsignaEntero("IdDepartamento");
                        tipo.IdRol = AsignaEntero("IdRol");
                        tipo.NVerificaciones = AsignaEntero("NVerificaciones");
                        tipo.ReqAprobacion = this.AsignaBool("ReqAprobacion");
                        tipo.EmailInformativo = this.AsignaBool("EmailInformativo");
                        tipo.Supervisor = this.AsignaBool("Supervisor");
                        tipo.ReqAprobacionSupervisor = this.AsignaBool("ReqAprobacionSupervisor");
                        tipo.DocumentoAdjunto = this.AsignaBool("DocumentoAdjunto");
                        tipo.Libre = this.AsignaBool("Libre");
                        tipo.DiasEmple = this.AsignaBool("DiasEmple");
                        tipo.Activo = this.AsignaBool("Activo");
                    }

                }
                finally
                {
                    // Runs whether the reads succeed or throw, so the shared reader and command
                    // are passed to the cleanup before the using block disposes the connection.
                    this.CerrarObjetosDeBaseDatos();
                }
            }
            // Null when the first set had no row. Callers must check this before sending, because
            // the out parameters can still carry employee and type data from the later sets.
            return cu;
        }

        /// <summary>
        /// Same procedure, parameter and seven-set layout as LeerEmpleadosEnviarEmailSolicitud,
        /// with the template taken from the EmailBorrado column instead of EmailNSolicitud. Any
        /// change to the procedure's result sets must be mirrored in both readers.
        /// </summary>
        public dsCore.Tipos.Cuenta LeerEmpleadosEnviarEmailSolicitudCancelada(int idSolicitud,
            out List<lanbeTor.Entidades.Empleado> empleados, out lanbeTor.Entidades.Empleado emple,
            out dsCore.Tipos.DatosEmail datosEmail, out string cuerpo, out lanbeTor.Entidades.TipoSolicitud tipo,out bool EnviarWhatsapp,
            out string TokenWhatsapp, out string IdTelWhatsapp)
        {
            cuerpo = null;
            Cuenta cu = null;
            empleados = new List<Empleado>();
            emple = new lanbeTor.Entidades.Empleado();
            datosEmail = new dsCore.Tipos.DatosEmail();
            tipo = new lanbeTor.Entidades.TipoSolicitud();
            EnviarWhatsapp = false;
            TokenWhatsapp = "";
            IdTelWhatsapp = "";

            // A per-call connection, disposed by the using block and closed earlier through
            // CloseConnection when the reader is closed.
            using (var conexion = new SqlConnection(_cadenaConexion))
            {
                try
                {
                    SqlParameter[] parametrosBQ = new SqlParameter[] {
                       new SqlParameter("@idSolicitud",idSolicitud)
                    };

                    // This is the same procedure name the request reader uses, so both methods
                    // receive the same rows for a given idSolicitud and differ only in which
                    // template column they return.
                    _cmd = PrepareCommand(conexion, null, CommandType.StoredProcedure, "RRHH.LeerEmpleadosEnviarEmailSolicitud", parametrosBQ);
                    _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                    // Account row: when it is absent, cu and cuerpo stay null, and the WhatsApp
                    // outputs keep false and empty strings.
                    if (this._reader.Read())
                    { 
                        cu = new Cuenta()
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

                        // The template handed back through cuerpo on this path. Every other column
                        // of the row is read exactly as in the request reader.
                        cuerpo = AsignaCadena("EmailBorrado");
                        EnviarWhatsapp = AsignaBool("EnviarWhatsapp");
                        TokenWhatsapp = AsignaCadena("TokenWhatsapp");
                        IdTelWhatsapp = AsignaCadena("IdTelWhatsapp");
                    }

                    // Moves to the employee list. As in the request reader, each NextResult is
                    // positional and must stay in step with the procedure's output order.
                    _reader.NextResult();
                    while (_reader.Read())
                    {
                        Empleado empleado = new Empleado
                        {
                            IDEmpleado = AsignaEntero("IDEmpleado"),
                            IdUsuario = AsignaGuidNull("IdUsuario"),
                            IdCentro = AsignaEntero("IdCentro"),
                            IdEquipo = AsignaEntero("IdEquipo"),
                            IdDepartamento = AsignaEntero("IdDepartamento"),
                            Nombre = AsignaCadena("Nombre"),
                            Apellido1 = AsignaCadena("Apellido1"),
                            Apellido2 = AsignaCadena("Apellido2"),
                            Email = AsignaCadena("Email"),
                            Telefono = AsignaCadena("Telefono"),
                            Roles = AsignaCadena("Roles"),
                            Imagen = AsignaArrayByte("Imagen"),
                            Puesto = AsignaCadena("Puesto"),
                            Estado = AsignaCadena("Estado"),
                            TipoEmpleo = AsignaCadena("TipoEmpleo"),
                            FechaContratacion = AsignaFechaNull("FechaContratacion"),
                            FechaFinalizacion = AsignaFechaNull("FechaFinalizacion"),
                            Supervisor = AsignaEntero("Supervisor"),
                            DireccionPostal = AsignaCadena("DireccionPostal"),
                            CodigoPostal = AsignaCadena("CodigoPostal"),
                            Ciudad = AsignaCadena("Ciudad"),EmailPersonal = AsignaCadena("EmailPersonal"),
                            MovilPersonal = AsignaCadena("MovilPersonal"), NIF = AsignaCadena("NIF"), NSeguridadSocial = AsignaCadena("NSeguridadSocial"),
                            SituacionIRPF = AsignaCadena("SituacionIRPF"), EstadoCivil = AsignaCadena("EstadoCivil"), TipoSalario = AsignaCadena("TipoSeleccion"),
                            ConvenioColectivo = AsignaCadena("ConvenioColectivo"), IRPF = AsignaEntero("IRPF"), TitularCuenta = AsignaCadena("TitularCuenta"),
                            IBAN = AsignaCadena("IBAN"), BIC = AsignaCadena("BIC"), NombreBanco = AsignaCadena("NombreBanco"),
                            Localizar = AsignaBool("Localizar"), VerRemitente = AsignaBool("VerRemitente"), LoginGlobal = AsignaBool("LoginGlobal")
                        };

                        empleados.Add(empleado);
                    }

                    // Collected before the employee row for the same reason as in the request
                    // reader: the lists can only be attached to emple once its row has been read.
                    _reader.NextResult();
                    List<Rol> ListaRoles = new List<Rol>();
                    while (_reader.Read())
                    {
                        Rol rl = new Rol()
                        {
                            IDRol = AsignaEntero("IDRol"),
                            Descripcion = AsignaCadena("Descripcion"),
                            RecibeNotificacion = this.AsignaBool("RecibeNotificacion"),
                            PerfilPublicoVerSub = this.AsignaBool("PerfilPublicoVerSub"),
                            PerfilPublicoEditSub = this.AsignaBool("PerfilPublicoEditSub"),
                            PerfilPublicoEditIndividual = this.AsignaBool("PerfilPublicoEditIndividual"),
                            PerfilPublicoVerTodos = this.AsignaBool("PerfilPublicoVerTodos"),
                            PerfilPublicoEditTodos = this.AsignaBool("PerfilPublicoEditTodos"),
                            InfoRRHHVerSub = this.AsignaBool("InfoRRHHVerSub"),
                            InfoRRHHEditSub = this.AsignaBool("InfoRRHHEditSub"),
                            InfoRRHHEditIndividual = this.AsignaBool("InfoRRHHEditIndividual"),
                            InfoRRHHVerTodos = this.AsignaBool("InfoRRHHVerTodos"),
                            InfoRRHHEditTodos = this.AsignaBool("InfoRRHHEditTodos"),
                            DatosPersoVerSub = this.AsignaBool("DatosPersoVerSub"),
                            DatosPersoEditSub = this.AsignaBool("DatosPersoEditSub"),
                            DatosPersoEditIndividual = this.AsignaBool("DatosPersoEditIndividual"),
                            DatosPersoVerTodos = this.AsignaBool("DatosPersoVerTodos"),
                            DatosPersoEditTodos = this.AsignaBool("DatosPesoEditTodos"),
                            NominaVerSub = this.AsignaBool("NominaVerSub"),
                            NominaEditSub = this.AsignaBool("NominaEditSub"),
                            NominaEditIndividual = this.AsignaBool("NominaEditIndividual"),
                            NominaVerTodos = this.AsignaBool("NominaVerTodos"),
                            NominaEditTodos = this.AsignaBool("NominaEditTodos"),
                            DatosBancaVerSub = this.AsignaBool("DatosBancaVerSub"),
                            DatosBancaEditSub = this.AsignaBool("DatosBancaEditSub"),
                            DatosBancaEditIndividual = this.AsignaBool("DatosBancaEditIndividual"),
                            DatosBancaVerTodos = this.AsignaBool("DatosBancaVerTodos"),
                            DatosBancaEditTodos = this.AsignaBool("DatosBancaEditTodos"),
                            EditRoles = this.AsignaBool("EditRoles"),
                            EditDepartamentos = this.AsignaBool("EditDepartamentos"),
                            EditCentros = this.AsignaBool("EditCentros"),
                            EditTipoSolicitud = this.AsignaBool("EditTipoSolicitud"),
                            EditEquipos = this.AsignaBool("EditEquipos"),
                            CrearEmpleado = this.AsignaBool("CrearEmpleado"),
                            EditPeriodos = this.AsignaBool("EditPeriodos"),
                            EditTiempos = this.AsignaBool("EditTiempos"),
                            EditTurnos = this.AsignaBool("EditTurnos"),
                            EditTerminales = this.AsignaBool("EditTerminales"),
                            Activo = AsignaBool("Activo")
                        };
                        ListaRoles.Add(rl);
                    }

                    _reader.NextResult();
                    List<DepartamentoExterno> ListaDepartamentosExternos = new List<DepartamentoExterno>();
                    while (_reader.Read())
                    {
                        DepartamentoExterno de = new DepartamentoExterno
                        {
                            IDDepartamentoExterno = AsignaEntero("IDDepartamentoExterno"),
                            IdDepartamento = AsignaEntero("IdDepartamento"),
                            IdEmpleado = AsignaEntero("IdEmpleado"),
                            Notificacion = AsignaBool("Notificacion"),
                            Verificacion = AsignaBool("Verificacion")
                        };
                        ListaDepartamentosExternos.Add(de);
                    }

                    _reader.NextResult();
                    List<DiaEmpleado> ListaDias = new List<DiaEmpleado>();
                    while (_reader.Read())
                    {
                        DiaEmpleado di = new DiaEmpleado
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
                        };
                        ListaDias.Add(di);
                    }

                    // The fifth NextResult call, counting from the one before the employee list,
                    // puts the reader on the sixth set, which holds the single employee row.
                    _reader.NextResult();
                    if (this._reader.Read())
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
                        emple.ListaRoles = ListaRoles;
                        emple.DepartamentosExternos = ListaDepartamentosExternos;
                        emple.DiasEmpleado = ListaDias;emple.Puesto = AsignaCadena("Puesto");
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
                        emple.VerRemitente = AsignaBool("VerRemitente"); 
                        emple.LoginGlobal = AsignaBool("LoginGlobal");
                    }

                    // The request type row, mapped exactly as in the request reader. tipo stays
                    // default when this set is empty.
                    _reader.NextResult();
                    if (this._reader.Read())
                    {
                        tipo.IDTipoSolicitud = AsignaEntero("IDTipoSolicitud");
                        tipo.IdTipoAusencia = AsignaEnteroNull("IdTipoAusencia");
                        tipo.Descripcion = AsignaCadena("Descripcion");
                        tipo.DiasMinimos = AsignaEntero("DiasMinimos");
                        tipo.DiasMaximos = AsignaEntero("DiasMaximos");
                        tipo.ColorSoli = AsignaCadena("ColorSoli");
                        tipo.Pre = this.AsignaBool("Pre");
                        tipo.IdDepartamento = AsignaEntero("IdDepartamento");
                        tipo.IdRol = AsignaEntero("IdRol");
                        tipo.NVerificaciones = AsignaEntero("NVerificaciones");
                        tipo.ReqAprobacion = this.AsignaBool("ReqAprobacion");
                        tipo.EmailInformativo = this.AsignaBool("EmailInformativo");
                        tipo.Supervisor = this.AsignaBool("Supervisor");
                        tipo.ReqAprobacionSupervisor = this.AsignaBool("ReqAprobacionSupervisor");
                        tipo.DocumentoAdjunto = this.AsignaBool("DocumentoAdjunto");
                        tipo.Libre = this.AsignaBool("Libre");
                        tipo.DiasEmple = this.AsignaBool("DiasEmple");
                        tipo.Activo = this.AsignaBool("Activo");
                    }

                }
                finally
                {
                    // Cleanup runs on both success and exception paths, before the connection's
                    // using block ends.
                    this.CerrarObjetosDeBaseDatos();
                }
            }
            // Null whenever the first set had no row, even if the later sets filled emple and
            // tipo.
            return cu;
        }

        /// <summary>
        /// Reads the same seven-set procedure as the two readers above but returns no employee
        /// list. It also captures the account's IDCuenta and takes its template from the
        /// EmailSolicitud column. Because the layout is positional, the employee list set still has
        /// to be stepped over before the roles can be read.
        /// </summary>
        public dsCore.Tipos.Cuenta LeerEmpleEnviarEmailSolicitud(int idSolicitud,
            out lanbeTor.Entidades.Empleado emple, out dsCore.Tipos.DatosEmail datosEmail,
            out string cuerpo,out lanbeTor.Entidades.TipoSolicitud tipo,out bool EnviarWhatsapp,
            out string TokenWhatsapp, out string IdTelWhatsapp)
        {
            cuerpo = null;
            Cuenta cu = null; 
            emple = new lanbeTor.Entidades.Empleado();
            datosEmail = new dsCore.Tipos.DatosEmail(); 
            tipo = new lanbeTor.Entidades.TipoSolicitud();
            EnviarWhatsapp = false;
            TokenWhatsapp = "";
            IdTelWhatsapp = "";

            using (var conexion = new SqlConnection(_cadenaConexion))
            {
                try
                {
                    SqlParameter[] parametrosBQ = new SqlParameter[] {
                       new SqlParameter("@idSolicitud",idSolicitud)
                    };

                    _cmd = PrepareCommand(conexion, null, CommandType.StoredProcedure, "RRHH.LeerEmpleadosEnviarEmailSolicitud", parametrosBQ);
                    _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                    if (this._reader.Read())
                    { 
                        // Only this reader fills IDCuenta. The other account mappings in this
                        // class leave it at the Cuenta default.
                        cu = new Cuenta()
                        {
                            IDCuenta = AsignaEntero("IDCuenta"),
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

                        cuerpo = AsignaCadena("EmailSolicitud");
                        EnviarWhatsapp = AsignaBool("EnviarWhatsapp");
                        TokenWhatsapp = AsignaCadena("TokenWhatsapp");
                        IdTelWhatsapp = AsignaCadena("IdTelWhatsapp");
                    }

                    // Two NextResult calls in a row: the first moves onto the employee list set
                    // and the second moves past it to roles. The following loop therefore reads
                    // roles, just as the other two readers do after consuming that list.
                    _reader.NextResult();
                    _reader.NextResult(); // skips the approvers set
                    List<Rol> ListaRoles = new List<Rol>();
                    while (_reader.Read())
                    {
                        Rol rl = new Rol()
                        {
                            IDRol = AsignaEntero("IDRol"),
                            Descripcion = AsignaCadena("Descripcion"),
                            RecibeNotificacion = this.AsignaBool("RecibeNotificacion"),
                            PerfilPublicoVerSub = this.AsignaBool("PerfilPublicoVerSub"),
                            PerfilPublicoEditSub = this.AsignaBool("PerfilPublicoEditSub"),
                            PerfilPublicoEditIndividual = this.AsignaBool("PerfilPublicoEditIndividual"),
                            PerfilPublicoVerTodos = this.AsignaBool("PerfilPublicoVerTodos"),
                            PerfilPublicoEditTodos = this.AsignaBool("PerfilPublicoEditTodos"),
                            InfoRRHHVerSub = this.AsignaBool("InfoRRHHVerSub"),
                            InfoRRHHEditSub = this.AsignaBool("InfoRRHHEditSub"),
                            InfoRRHHEditIndividual = this.AsignaBool("InfoRRHHEditIndividual"),
                            InfoRRHHVerTodos = this.AsignaBool("InfoRRHHVerTodos"),
                            InfoRRHHEditTodos = this.AsignaBool("InfoRRHHEditTodos"),
                            DatosPersoVerSub = this.AsignaBool("DatosPersoVerSub"),
                            DatosPersoEditSub = this.AsignaBool("DatosPersoEditSub"),
                            DatosPersoEditIndividual = this.AsignaBool("DatosPersoEditIndividual"),
                            DatosPersoVerTodos = this.AsignaBool("DatosPersoVerTodos"),
                            DatosPersoEditTodos = this.AsignaBool("DatosPesoEditTodos"),
                            NominaVerSub = this.AsignaBool("NominaVerSub"),
                            NominaEditSub = this.AsignaBool("NominaEditSub"),
                            NominaEditIndividual = this.AsignaBool("NominaEditIndividual"),
                            NominaVerTodos = this.AsignaBool("NominaVerTodos"),
                            NominaEditTodos = this.AsignaBool("NominaEditTodos"),
                            DatosBancaVerSub = this.AsignaBool("DatosBancaVerSub"),
                            DatosBancaEditSub = this.AsignaBool("DatosBancaEditSub"),
                            DatosBancaEditIndividual = this.AsignaBool("DatosBancaEditIndividual"),
                            DatosBancaVerTodos = this.AsignaBool("DatosBancaVerTodos"),
                            DatosBancaEditTodos = this.AsignaBool("DatosBancaEditTodos"),
                            EditRoles = this.AsignaBool("EditRoles"),
                            EditDepartamentos = this.AsignaBool("EditDepartamentos"),
                            EditCentros = this.AsignaBool("EditCentros"),
                            EditTipoSolicitud = this.AsignaBool("EditTipoSolicitud"),
                            EditEquipos = this.AsignaBool("EditEquipos"),
                            CrearEmpleado = this.AsignaBool("CrearEmpleado"),
                            EditPeriodos = this.AsignaBool("EditPeriodos"),
                            EditTiempos = this.AsignaBool("EditTiempos"),
                            EditTurnos = this.AsignaBool("EditTurnos"),
                            EditTerminales = this.AsignaBool("EditTerminales"),
                            Activo = AsignaBool("Activo")
                        };
                        ListaRoles.Add(rl);
                    }

                    // External departments are the fourth set, reached by the third NextResult
                    // call in this method.
                    _reader.NextResult();
                    List<DepartamentoExterno> ListaDepartamentosExternos = new List<DepartamentoExterno>();
                    while (_reader.Read())
                    {
                        DepartamentoExterno de = new DepartamentoExterno
                        {
                            IDDepartamentoExterno = AsignaEntero("IDDepartamentoExterno"),
                            IdDepartamento = AsignaEntero("IdDepartamento"),
                            IdEmpleado = AsignaEntero("IdEmpleado"),
                            Notificacion = AsignaBool("Notificacion"),
                            Verificacion = AsignaBool("Verificacion")
                        };
                        ListaDepartamentosExternos.Add(de);
                    }

                    _reader.NextResult();
                    List<DiaEmpleado> ListaDias = new List<DiaEmpleado>();
                    while (_reader.Read())
                    {
                        DiaEmpleado di = new DiaEmpleado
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
                        };
                        ListaDias.Add(di);
                    }

                    // The sixth set is reached after five NextResult calls in total, counting the
                    // double step above. The employee row is filled into emple in place.
                    _reader.NextResult();
                    if (this._reader.Read())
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
                        emple.ListaRoles = ListaRoles;
                        emple.DepartamentosExternos = ListaDepartamentosExternos;
                        emple.DiasEmpleado = ListaDias;emple.Puesto = AsignaCadena("Puesto");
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
                        emple.VerRemitente = AsignaBool("VerRemitente");
                        emple.LoginGlobal = AsignaBool("LoginGlobal");
                    }

                    // The seventh set is the request type row. If the procedure adds or removes a
                    // set ahead of this one, this mapping lands on the wrong data.
                    _reader.NextResult();
                    if (this._reader.Read())
                    {
                        tipo.IDTipoSolicitud = AsignaEntero("IDTipoSolicitud");
                        tipo.IdTipoAusencia = AsignaEnteroNull("IdTipoAusencia");
                        tipo.Descripcion = AsignaCadena("Descripcion");
                        tipo.DiasMinimos = AsignaEntero("DiasMinimos");
                        tipo.DiasMaximos = AsignaEntero("DiasMaximos");
                        tipo.ColorSoli = AsignaCadena("ColorSoli");
                        tipo.Pre = this.AsignaBool("Pre");
                        tipo.IdDepartamento = AsignaEntero("IdDepartamento");
                        tipo.IdRol = AsignaEntero("IdRol");
                        tipo.NVerificaciones = AsignaEntero("NVerificaciones");
                        tipo.ReqAprobacion = this.AsignaBool("ReqAprobacion");
                        tipo.EmailInformativo = this.AsignaBool("EmailInformativo");
                        tipo.Supervisor = this.AsignaBool("Supervisor");
                        tipo.ReqAprobacionSupervisor = this.AsignaBool("ReqAprobacionSupervisor");
                        tipo.DocumentoAdjunto = this.AsignaBool("DocumentoAdjunto");
                        tipo.Libre = this.AsignaBool("Libre");
                        tipo.DiasEmple = this.AsignaBool("DiasEmple");
                        tipo.Activo = this.AsignaBool("Activo");
                    }

                }
                finally
                {
                    // Cleanup in finally, as in the other readers, so an exception during mapping
                    // does not leave the shared reader open.
                    this.CerrarObjetosDeBaseDatos();
                }
            }
            // Null when the procedure returned no account row. In that case cuerpo is also null
            // and the WhatsApp outputs keep their defaults.
            return cu;
        }

        /// <summary>
        /// Reads two result sets of RRHH.LeerEnviarEmailCredenciales for one user: the mail account
        /// with the EmailCredencial template, then that user's name, password and PIN. Returns null
        /// when the first set has no row.
        /// </summary>
        public dsCore.Tipos.Cuenta LeerEnviarEmailCredenciales(string idUsu,
            out dsCore.Tipos.DatosEmail datosEmail, out string cuerpo, out string nombre,out string contra, out string PIN)
        {
            cuerpo = null;
            Cuenta cu = null; 
            datosEmail = new dsCore.Tipos.DatosEmail();
            nombre = null;
            contra = null;
            PIN = null;

            using (var conexion = new SqlConnection(_cadenaConexion))
            {
                try
                {
                    // idUsu is passed through as a string without parsing. Any format rules for it
                    // are applied by the procedure, not here.
                    SqlParameter[] parametrosBQ = new SqlParameter[] {
                       new SqlParameter("@idUsuario",idUsu)
                    };

                    _cmd = PrepareCommand(conexion, null, CommandType.StoredProcedure, "RRHH.LeerEnviarEmailCredenciales", parametrosBQ);
                    _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                    // At most one account row is read; with no row, cu and cuerpo both stay null.
                    if (this._reader.Read())
                    { 
                        cu = new Cuenta()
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

                        cuerpo = AsignaCadena("EmailCredencial");
                    }

                    // The second set holds the user's data. With no row, nombre, contra and PIN
                    // all stay null, independently of whether the account row was found.
                    _reader.NextResult();
                    if (this._reader.Read())
                    {
                        nombre = AsignaCadena("NombreUsuario");
                        contra = AsignaCadena("Password");
                        PIN = AsignaCadena("PIN");
                    }

                }
                finally
                {
                    this.CerrarObjetosDeBaseDatos();
                }
            }
            // The account may be null while the credential outputs are filled, or the reverse, so
            // callers must check both.
            return cu;
        }

        /// <summary>
        /// Reads the account and the EmailGenerico template from the first row of
        /// RRHH.LeerEnviarEmailGenerico. Both results stay null when that set has no row.
        /// </summary>
        public dsCore.Tipos.Cuenta LeerEnviarEmailGenerico(out dsCore.Tipos.DatosEmail datosEmail, out string cuerpo)
        {
            cuerpo = null;
            Cuenta cu = null;
            datosEmail = new dsCore.Tipos.DatosEmail();

            using (var conexion = new SqlConnection(_cadenaConexion))
            {
                try
                { 
                    // null is passed where the other methods pass their parameter array, because
                    // this procedure is called without arguments.
                    _cmd = PrepareCommand(conexion, null, CommandType.StoredProcedure, "RRHH.LeerEnviarEmailGenerico",null);
                    _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                    if (this._reader.Read())
                    {
                        cu = new Cuenta()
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

                        // Only the first row is read. The account and the template always come
                        // from the same row.
                        cuerpo = AsignaCadena("EmailGenerico");
                    }
                }
                finally
                {
                    this.CerrarObjetosDeBaseDatos();
                }
            }
            return cu;
        }

        /// <summary>
        /// Batch form of the credential read. The whole employee list goes to the procedure in one
        /// call, the first set yields the account and the EmailCredencial template, and the second
        /// set yields one UsuarioEmail per row.
        /// </summary>
        public dsCore.Tipos.Cuenta LeerEnviarEmailCredencialesList(List<lanbeTor.Entidades.Empleado> empleados,
            out dsCore.Tipos.DatosEmail datosEmail, out string cuerpo, out List<lanbeTor.Entidades.UsuarioEmail> usus)
        {
            cuerpo = null;
            Cuenta cu = null;
            datosEmail = new dsCore.Tipos.DatosEmail();
            usus = new List<UsuarioEmail>();

            using (var conexion = new SqlConnection(_cadenaConexion))
            {
                try
                {
                    // The list is serialized into a single XML string by SerializarACadenaXML, so
                    // the procedure receives all employees as one text parameter rather than one
                    // parameter per employee.
                    SqlParameter[] parametrosBQ = new SqlParameter[]
                    {
                        new SqlParameter("EmpleadoListXML",dsCore.Comun.Ayudas.SerializarACadenaXML(empleados)),
                    };

                    _cmd = PrepareCommand(conexion, null, CommandType.StoredProcedure, "RRHH.LeerEnviarEmailCredencialesList", parametrosBQ);
                    _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                    // Account row first; when it is absent, cu and cuerpo stay null, but the user
                    // rows below are still read.
                    if (this._reader.Read())
                    {
                        cu = new Cuenta()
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

                        cuerpo = AsignaCadena("EmailCredencial");
                    }

                    _reader.NextResult();
                    // Rows map one to one onto usus, in reader order: a second set with two rows
                    // gives two entries. An empty set leaves usus empty, never null.
                    while (_reader.Read())
                    {
                        UsuarioEmail usu = new UsuarioEmail()
                        { 
                            IdUsuario = AsignaGuid("IdUsuario"),
                            NombreUsuario = AsignaCadena("NombreUsuario"),
                            Password = AsignaCadena("Password"),                            
                            PIN = AsignaCadena("PIN")
                        };

                        usus.Add(usu);
                    }

                }
                finally
                {
                    this.CerrarObjetosDeBaseDatos();
                }
            }
            // The returned account is shared by all the users in usus; there is only one account
            // row per call.
            return cu;
        }

        /// <summary>
        /// Returns the Html column of the first row that RRHH.LeerHtmlInicio returns for
        /// idEmpleado, or an empty string when no row comes back.
        /// </summary>
        public string LeerHtmlInicio(int idEmpleado)
        {
            string Html = "";


            using (var conexion = new SqlConnection(_cadenaConexion))
            {
                try
                {
                    SqlParameter[] parametrosBQ = new SqlParameter[] {
                       new SqlParameter("@idEmpleado",idEmpleado)
                    };

                    _cmd = PrepareCommand(conexion, null, CommandType.StoredProcedure, "RRHH.LeerHtmlInicio", parametrosBQ);
                    _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                    // Only the first row matters; any further rows are ignored.
                    if (this._reader.Read())
                    {
                        Html = AsignaCadena("Html");
                    }


                }
                finally
                {
                    this.CerrarObjetosDeBaseDatos();
                }
            }

            return Html;
        }

        /// <summary>
        /// Lists the external documents for one origin, given by the origen text and the idOrigen
        /// number. It uses the shared _conexion rather than a per-call connection.
        /// </summary>
        public List<DocumentoExt> LeerDocumentosExternos(string origen, int idOrigen)
        {
            List<DocumentoExt> listaDocus = new List<DocumentoExt>();

            SqlParameter[] parametrosBQ = new SqlParameter[] {
             new SqlParameter("@origen",origen),
             new SqlParameter("@idOrigen",idOrigen),
            };

            try
            {
                // Uses _conexion from the constructor. Because the reader is opened with
                // CloseConnection, closing it in cleanup closes that shared connection again,
                // leaving it ready for the next call on this instance.
                _cmd = PrepareCommand(_conexion, null, CommandType.StoredProcedure, "Aplicacion.LeerDocumentosExternos", parametrosBQ);
                this._reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (this._reader.Read())
                {
                    // Origen and IdOrigen are copied from the arguments, not read from the row, so
                    // every document in the list carries the values it was requested with. The
                    // type id is read from the IDTipoDocumento column.
                    DocumentoExt documento = new DocumentoExt()
                    {
                        IDDocumentoExt = AsignaEntero("IDDocumentoExt"),
                        IdTipoDocumento = AsignaEntero("IDTipoDocumento"),
                        Descripcion = AsignaCadena("Descripcion"),
                        Documento = AsignaCadena("Documento"),
                        DocSave = AsignaCadena("DocSave"),
                        Fecha = AsignaFecha("Fecha"),
                        Origen = origen,
                        IdOrigen = idOrigen
                    };
                    listaDocus.Add(documento);
                }

            }
            finally
            {
                // Runs even if mapping a row throws, so the shared connection is not left open by
                // a failed read.
                this.CerrarObjetosDeBaseDatos();
            }

            // An empty list, not null, when no documents match.
            return listaDocus;
        }

        /// <summary>
        /// Saves one external document by serializing the whole DocumentoExt to XML and passing it
        /// to Aplicacion.DocumentoExt_Procesar. The document id is then read from the procedure's
        /// first row into the result.
        /// </summary>
        public ResultadoIM SalvarDocuExt(DocumentoExt documento)
        {
            ResultadoIM rs = new ResultadoIM();

            // Serialization happens before the try block, so an exception here occurs before _cmd
            // or _reader are touched.
            string CadenaDocuXML = dsCore.Comun.Ayudas.SerializarACadenaXML(documento);

            SqlParameter[] parametrosBQ = new SqlParameter[] {
             new SqlParameter("@DocXML",CadenaDocuXML)
            };

            try
            {
                _cmd = PrepareCommand(_conexion, null, CommandType.StoredProcedure, "Aplicacion.DocumentoExt_Procesar", parametrosBQ);
                this._reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // Identidad is set only when the procedure returns a row. Otherwise rs keeps the
                // ResultadoIM defaults, and this method does not report the absence as an error.
                if (this._reader.Read())
                {
                    rs.Identidad = AsignaEntero("IdDocumentoExt");
                }

            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }

            // The caller reads the saved document's id from rs.Identidad; no other ResultadoIM
            // member is set by this method.
            return rs;
        }


        /// <summary>
        /// Calls Aplicacion.BorrarDocuExt for idDocu and takes the scalar it returns as the stored
        /// file name. It then deletes that file under the folder configured at
        /// Configuracion:PathDocExt.
        /// </summary>
        public bool BorrarDocuExt(int idDocu)
        {
            //obtengo el nombre del doc


            Procedimiento procedimiento = new Procedimiento()
            {
                NombreProcedimiento = "Aplicacion.BorrarDocuExt",
                ListaParametros = new List<ParametroProc>()
                {
                    new ParametroProc()
                    {
                        // The parameter is described declaratively as an input of type int.
                        // Execution goes through EjecutarProcedimientoEscalar, not PrepareCommand,
                        // so this method opens no connection itself and does not use _reader.
                        NombreParametro = "@idDoc",TipoParametro = TTipoParametro.Entrada,TipoDato = typeof(int),Valor = idDocu
                    }
                }
            };

            // The procedure runs before any file work, so the file step can only react to what the
            // procedure has already returned.
            object resultado = EjecutarProcedimientoEscalar(procedimiento);

            // A null scalar skips the file step entirely.
            if (resultado != null)
            {
                // The as cast gives a string only when the scalar is one. That name is joined with
                // the configured folder on the next line.
                string DocSave = resultado as string;

                //borro el fichero fisico
                string FullDocPath = Path.Combine(_configuration["Configuracion:PathDocExt"], DocSave);

                // The path joins the configured folder and DocSave: with folder docs and name
                // a.pdf it is docs/a.pdf on Unix or docs\a.pdf on Windows. The existence check
                // means a file that is already absent is not an error.
                if (System.IO.File.Exists(FullDocPath))
                {
                    System.IO.File.Delete(FullDocPath);       
                }  
            }

            // Returns true on every path that does not throw, including when no name came back or
            // the file was already absent.
            return true;
        }


        /// <summary>
        /// Reads the single configuration row from RRHH.LeerConfiguracion into a new Configuracion.
        /// If the set is empty, the caller still gets a non-null instance holding the constructor's
        /// default values.
        /// </summary>
        public Configuracion LeerConfiguracion()
        {
            Configuracion conf = new Configuracion();

            using (var conexion = new SqlConnection(_cadenaConexion))
            {
                try
                {
                    _cmd = PrepareCommand(conexion, null, CommandType.StoredProcedure, "RRHH.LeerConfiguracion", null);
                    _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                    // Only the first row is used, so the procedure is expected to return one
                    // configuration record.
                    if (this._reader.Read())
                    {
                        conf.Ausencias = this.AsignaBool("Ausencias");
                        conf.Registro = this.AsignaBool("Registro");
                        conf.Mensajeria = this.AsignaBool("Mensajeria");
                        conf.Geolocalizacion = this.AsignaBool("Geolocalizacion");
                        conf.MapsKey = this.AsignaCadena("MapsKey");
                        // MinHorasExtra, MinMarjenJornada and LongitudPIN are stored as integers
                        // exactly as returned, with no range check here.
                        conf.MinHorasExtra = this.AsignaEntero("MinHorasExtra");
                        conf.MinMarjenJornada = this.AsignaEntero("MinMarjenJornada");
                        conf.LongitudPIN = this.AsignaEntero("LongitudPIN");
                    }
                }
                finally
                {
                    CerrarObjetosDeBaseDatos();
                }
            }

            // Never null: the instance is created before the query, so callers get it even when no
            // row was read.
            return conf;
        }
    }
}
