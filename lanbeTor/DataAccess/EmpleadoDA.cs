/*
 * Reads and changes employees through RRHH stored procedures, building Empleado objects with
 * BaseDataAccess's column readers. Every public method goes through LeerLista (employee rows plus
 * an optional result set of external departments), LeerUno (its first row or a blank Empleado) or
 * LeerTexto (the first value as text), each of which closes the reader, command and connection in
 * a finally block. The _Procesar calls send a whole employee or list as one XML string built by
 * Ayudas.SerializarACadenaXML.
 */
using dsCore.Comun;
using dsCore2.DataAccess;
using lanbeTor.Entidades;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace lanbeTor.DataAccess
{
    public class EmpleadoDA : BaseDataAccess
    {
        /// <summary>
        /// This one connection is reused by every call of the instance, and each call closes it
        /// when done.
        /// </summary>
        public EmpleadoDA(IConfiguration configuration)
        {
            _conexion = new SqlConnection(configuration.GetConnectionString("DefaultConnection"));
        }

        public List<Empleado> LeerEmpleados() => LeerLista("RRHH.LeerEmpleados");

        public Empleado LeerEmpleadoXId(int idEmpleado) => LeerUno("RRHH.LeerEmpleadoXId", new SqlParameter("@idEmpleado", idEmpleado));

        public Empleado CambiarIdUsuarioXIdEmp(int idEmpleado, string idUsuario) =>
            LeerUno("RRHH.CambiarIdUsuarioXIdEmp", new SqlParameter("@idEmpleado", idEmpleado), new SqlParameter("@idUsuario", idUsuario));

        /// <summary>
        /// Cambia el PIN si el anterior coincide; devuelve el texto que da el procedimiento.
        /// </summary>
        public string CambiarPIN(int idEmpleado, string pinAnterior, string pinNuevo) =>
            LeerTexto("RRHH.CambiarPIN", new SqlParameter("@idEmpleado", idEmpleado), new SqlParameter("@pinAnterior", pinAnterior), new SqlParameter("@pinNuevo", pinNuevo));

        public string RecargarPswdConfigGreetings() => LeerTexto("RRHH.RecargarPswdConfigGreetings");

        /// <summary>
        /// The whole list goes as one XML string; the employees the procedure returns, with any
        /// external departments, are read back.
        /// </summary>
        public List<Empleado> ProcesarEmpleadoList(List<Empleado> empleadoList) =>
            LeerLista("RRHH.EmpleadoList_Procesar", new SqlParameter("EmpleadoListXML", Ayudas.SerializarACadenaXML(empleadoList)));

        /// <summary>
        /// The single employee is serialized the same way, and only the first row returned is kept.
        /// </summary>
        public Empleado ProcesarEmpleado(Empleado empleado) =>
            LeerUno("RRHH.Empleado_Procesar", new SqlParameter("EmpleadoXML", Ayudas.SerializarACadenaXML(empleado)));

        public Empleado BorrarEmpleado(int idEmpleado) => LeerUno("RRHH.BorrarEmpleado", new SqlParameter("@idEmpleado", idEmpleado));

        /// <summary>
        /// Only the first row counts; with no rows a new blank Empleado is returned, so callers
        /// never receive null.
        /// </summary>
        private Empleado LeerUno(string procedimiento, params SqlParameter[] prm) => LeerLista(procedimiento, prm).FirstOrDefault() ?? new Empleado();

        private string LeerTexto(string procedimiento, params SqlParameter[] prm)
        {
            try
            {
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, procedimiento, prm);
                // The first value comes back as text, or null when SQLHelper.ExecuteScalar gives
                // null.
                return SQLHelper.ExecuteScalar(_cmd)?.ToString();
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
        }

        /// <summary>
        /// Un segundo conjunto, si el procedimiento lo da, son los departamentos externos de esos empleados.
        /// </summary>
        private List<Empleado> LeerLista(string procedimiento, params SqlParameter[] prm)
        {
            List<Empleado> lista = new List<Empleado>();
            try
            {
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, procedimiento, prm);
                // CloseConnection makes closing the reader also close the connection, which
                // CerrarObjetosDeBaseDatos then closes again.
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (_reader.Read())
                {
                    // Column names must match what each procedure returns; NULL numbers give 0,
                    // NULL flags false and NULL text an empty string, and TipoSalario is read from
                    // the TipoSeleccion column.
                    lista.Add(new Empleado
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
                        Ciudad = AsignaCadena("Ciudad"),
                        EmailPersonal = AsignaCadena("EmailPersonal"),
                        MovilPersonal = AsignaCadena("MovilPersonal"),
                        NIF = AsignaCadena("NIF"),
                        NSeguridadSocial = AsignaCadena("NSeguridadSocial"),
                        SituacionIRPF = AsignaCadena("SituacionIRPF"),
                        EstadoCivil = AsignaCadena("EstadoCivil"),
                        TipoSalario = AsignaCadena("TipoSeleccion"),
                        ConvenioColectivo = AsignaCadena("ConvenioColectivo"),
                        IRPF = AsignaEntero("IRPF"),
                        TitularCuenta = AsignaCadena("TitularCuenta"),
                        IBAN = AsignaCadena("IBAN"),
                        BIC = AsignaCadena("BIC"),
                        NombreBanco = AsignaCadena("NombreBanco"),
                        Localizar = AsignaBool("Localizar"),
                        VerRemitente = AsignaBool("VerRemitente"),
                        LoginGlobal = AsignaBool("LoginGlobal")
                    });
                }
                // The lists are created only when a second result set exists, so without one
                // DepartamentosExternos keeps the value Empleado starts with.
                if (_reader.NextResult())
                {
                    lista.ForEach(e => e.DepartamentosExternos = new List<DepartamentoExterno>());
                    while (_reader.Read())
                    {
                        // Each row is attached through a linear search to the first employee with
                        // its IdEmpleado, up to n×m comparisons for n rows and m employees; rows
                        // whose employee was not returned are dropped.
                        lista.Find(e => e.IDEmpleado == AsignaEntero("IdEmpleado"))?.DepartamentosExternos.Add(new DepartamentoExterno
                        {
                            IDDepartamentoExterno = AsignaEntero("IDDepartamentoExterno"),
                            IdDepartamento = AsignaEntero("IdDepartamento"),
                            IdEmpleado = AsignaEntero("IdEmpleado"),
                            Notificacion = AsignaBool("Notificacion"),
                            Verificacion = AsignaBool("Verificacion")
                        });
                    }
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
            return lista;
        }
    }
}
