/*
 * Reads and updates user data through stored procedures, mostly on the "CoreConnection" database,
 * and reads process notification receivers from "DefaultConnection". Each method builds
 * SqlParameters, prepares a stored-procedure command through SQLHelper, runs it with
 * CommandBehavior.CloseConnection and maps rows through RellenarUsuario or RellenarCanalDepar.
 * CerrarObjetosDeBaseDatos runs in a finally block in every method. The command and the reader
 * live in the base-class fields _cmd and _reader, which all methods share, so one instance must
 * not run two queries at the same time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using lanbeTor.Entidades;
using dsCore.Comun;
using dsCore2.DataAccess;
using Microsoft.Extensions.Configuration;

namespace lanbeTor.DataAccess
{
    public class UsuarioDA : BaseDataAccess
    {
        string _cadenaConexion;
        private Guid _admin;
        private IConfiguration _configuration;

        /// <summary>
        /// Creates the connection object that every method except LeerRelProcsUsuarioProceso
        /// reuses; it is not opened here.
        /// </summary>
        public UsuarioDA(IConfiguration configuration)
        {
            _configuration = configuration;
            _cadenaConexion = _configuration.GetConnectionString("CoreConnection");
            _conexion = new SqlConnection(_cadenaConexion);
        }

        private UsuarioDA(IConfiguration configuration, Guid idUsuario)
        {
            _configuration = configuration;
            _cadenaConexion = _configuration.GetConnectionString("CoreConnection");
            _conexion = new SqlConnection(_cadenaConexion);
            _admin = idUsuario;
        }

        /// <summary>
        /// Runs the delete procedure with the user to remove and the acting admin. No rows are
        /// read, and cleanup still runs if the procedure throws.
        /// </summary>
        public void EliminarUsuario(Guid idUsuario, Guid admin)
        {
            var parameters = new[]
            {
                new SqlParameter("@idUsuario", idUsuario),
                new SqlParameter("@admin", admin)
            };

            try
            {
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                     "Aplicacion.Usuario_Eliminar", parameters);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
        }

        /// <summary>
        /// Returns one entry per row, or an empty list when the procedure returns no rows.
        /// Exceptions reach the caller after cleanup.
        /// </summary>
        public List<UsuarioDSW> LeerUsuarios(Guid IdUsuario)
        {
            var resultado = new List<UsuarioDSW>();
            try
            {
                var parameters = new[] { new SqlParameter("@idUsuario", IdUsuario) };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "Aplicacion.Usuarios_Leer", parameters);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (_reader.Read())
                {
                    resultado.Add(RellenarUsuario());
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return resultado;
        }

        /// <summary>
        /// The whole entity is serialised to one XML string and passed as the only parameter. Only
        /// the first row is read. When there is no row, the method returns a new, empty UsuarioDSW
        /// and not null.
        /// </summary>
        public UsuarioDSW ProcesarUsuario(UsuarioDSW usu)
        {
            var resultado = new UsuarioDSW();

            try
            {
                var parameters = new[]
                {
                    new SqlParameter("UsuarioXML", Ayudas.SerializarACadenaXML(usu)),
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "Aplicacion.Usuario_ProcesarRRHH", parameters);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                if (_reader.Read())
                {
                    resultado = RellenarUsuario();
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return resultado;
        }

        /// <summary>
        /// Returns the department relations for one user and one numeric role, with one CanalDepar
        /// per row.
        /// </summary>
        public List<CanalDepar> LeerRelProcsUsuario(Guid idUsuario, int IdRol)
        {
            var result = new List<CanalDepar>();

            try
            {
                var parameters = new[]
                {
                    new SqlParameter("@idUsuario", idUsuario),
                    new SqlParameter("@IdRol", IdRol),
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "Aplicacion.Usuarios_LeerRelProcsUsuario", parameters);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (_reader.Read())
                {
                    result.Add(RellenarCanalDepar());
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return result;
        }

        /// <summary>
        /// Same mapping as LeerRelProcsUsuario, but the roles are passed as one string to the N
        /// variant of the procedure.
        /// </summary>
        public List<CanalDepar> LeerRelProcsUsuarioN(Guid idUsuario, string roles)
        {
            var result = new List<CanalDepar>();

            try
            {
                var parameters = new[]
                {
                    new SqlParameter("@idUsuario", idUsuario),
                    new SqlParameter("@roles", roles),
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "Aplicacion.Usuarios_LeerRelProcsUsuarioN", parameters);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (_reader.Read())
                {
                    result.Add(RellenarCanalDepar());
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return result;
        }
        
        /// <summary>
        /// This method opens its own "DefaultConnection" connection, which the using block
        /// disposes. It still uses the shared _cmd and _reader fields, which the finally block then
        /// cleans up.
        /// </summary>
        public List<NotiRecProc> LeerRelProcsUsuarioProceso(Guid idUsuario, string proceso, int idDepartamento)
        {
            var receptores = new List<ReceptorProc>();
            var cadenaConexion = _configuration.GetConnectionString("DefaultConnection");

            try
            {
                using (var conexion = new SqlConnection(cadenaConexion))
                {
                    var parameters = new[]
                    {
                        new SqlParameter("@proceso", proceso),
                        new SqlParameter("@idUsuario", idUsuario),
                        new SqlParameter("@idDepartamento", idDepartamento)
                    };

                    _cmd = SQLHelper.PrepareCommand(conexion, null, CommandType.StoredProcedure,
                        "WebB.Procesos_LeerReceptoresUsuProc", parameters);

                    _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                    while (_reader.Read())
                    {
                        receptores.Add(new ReceptorProc
                        {
                            IdReceProc = AsignaEntero("IdReceProc"),
                            Notificacion = AsignaCadena("Notificacion"),
                            IdReceptor = AsignaGuidNull("IdReceptor"),
                            NombreReceptor = AsignaCadena("NombreReceptor")
                        });
                    }
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            // The rows are grouped by IdReceProc, in the order in which each key first appears,
            // and the Notificacion is taken from the first row of each group. For example, the
            // rows (1, "A", g1), (1, "A", null) and (2, "B", null) give entry 1 with Receptores
            // [g1] and Asignado true, and entry 2 with no Receptores and Asignado false.
            return receptores.GroupBy(x => x.IdReceProc).Select(x =>
                new NotiRecProc
                {
                    IdReceProc = x.Key,
                    Notificacion = x.First().Notificacion,
                    Receptores = x.ToList().FindAll(e => e.IdReceptor.HasValue),
                    Asignado = x.ToList().Exists(v => v.IdReceptor.HasValue),
                }
            ).ToList();
        }

        /// <summary>
        /// Maps the current reader row. Every procedure whose rows pass through here must return
        /// all five columns.
        /// </summary>
        private UsuarioDSW RellenarUsuario() =>
                    new UsuarioDSW
                    {
                        IdUsuario = AsignaGuid("IdUsuario"),
                        NombreUsuario = AsignaCadena("NombreUsuario"),
                        Password = AsignaCadena("Password"),
                        EstaActivo = AsignaBool("EstaActivo"),
                        PIN = AsignaCadena("PIN"),
                    };

        /// <summary>
        /// Maps the current reader row into a department relation. Both LeerRelProcsUsuario
        /// procedures must return all seven columns.
        /// </summary>
        private CanalDepar RellenarCanalDepar() =>
                    new CanalDepar
                    {
                        IDCanalDepar = AsignaEntero("IDCanalDepar"),
                        Departamento = AsignaCadena("Departamento"),
                        IdDepartamento = AsignaEntero("IDDepartamento"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        IdsReceptores = AsignaCadena("IdsReceptores"),
                        IdUsuario = AsignaGuid("IdUsuario"),
                        NombreCompleto = AsignaCadena("NombreCompleto"),
                    };
    }
}
