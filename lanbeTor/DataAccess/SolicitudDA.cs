/*
 * Reads and writes Solicitud records through stored procedures in the RRHH schema, and moves
 * uploaded files from a temporary folder into configured storage folders. Each read method runs
 * one procedure and consumes its result sets in a fixed order: request rows, then document, image
 * and log rows, plus a page-count set in the two paged methods. Child rows are attached to
 * requests by IdSolicitud, and the comma-separated IdVerificados text becomes EmpleadosIdLista.
 * Command and reader are instance fields closed in a finally block, so calls on one instance must
 * not overlap. File methods give each moved file a new GUID name.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using lanbeTor.Entidades;
using dsCore.Comun;
using dsCore2.DataAccess;
using Microsoft.Extensions.Configuration;

namespace lanbeTor.DataAccess
{
    /// <summary>
    /// Uses _conexion, _cmd, _reader, the Asigna* column readers and CerrarObjetosDeBaseDatos from
    /// its base class. The Rellenar methods are called only while _reader sits on a row, so the
    /// column names they pass refer to that row.
    /// </summary>
    public class SolicitudDA : BaseDataAccess
    {
        /// <summary>
        /// Kept for the file methods, which read RutaTmp, RutaImagenes and RutaDocumentos from its
        /// Configuracion section. Database access uses only the connection string taken in the
        /// constructor.
        /// </summary>
        private readonly IConfiguration _configuration;
        public SolicitudDA(IConfiguration configuration)
        {
            // Building a SqlConnection does not open it. This one object is reused by every method
            // of the instance, and each reader is opened with CloseConnection so the connection is
            // closed along with the reader.
            _conexion = new SqlConnection(configuration.GetConnectionString("DefaultConnection"));
            _configuration = configuration;
        }

        /// <summary>
        /// Sends a Solicitud to RRHH.Solicitud_Procesar and returns what the procedure gives back,
        /// not the object passed in. The first row of the first result set fills the request, and
        /// the next three sets supply its documents, images and logs. SQL or parsing errors reach
        /// the caller after the finally block has run.
        /// </summary>
        public Solicitud ProcesarSolicitud(Solicitud soli)
        {
            Solicitud res = new Solicitud();
            List<DocuSoli> docs = new List<DocuSoli>();
            List<ImagenSoli> imgs = new List<ImagenSoli>();
            List<LogSolicitud> logs = new List<LogSolicitud>();
            try
            {
                // The whole object goes to the procedure as the single parameter SolicitudXML,
                // built by Ayudas.SerializarACadenaXML, so no individual field is bound here.
                SqlParameter[] parametros =
                {
                    new SqlParameter("SolicitudXML", Ayudas.SerializarACadenaXML(soli))
                };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.Solicitud_Procesar",
                    parametros);
                // CloseConnection ties the connection to the reader: closing the reader also
                // closes _conexion.
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                // Only the first row of the first set is used, and any further rows are skipped by
                // NextResult. If the set is empty, res keeps the values of a new Solicitud, but
                // the child sets below are still read and attached.
                if (_reader.Read())
                {
                    RellenarSolicitud(res);
                }

                // NextResult advances whether or not the previous set was read to the end. The
                // order documents, images, logs must match the order in which the procedure
                // returns its sets, because each loop maps its rows into one fixed type by column
                // name.
                _reader.NextResult();
                while (_reader.Read())
                {
                    DocuSoli docu = new DocuSoli();
                    RellenarDocuSoli(docu);
                    docs.Add(docu);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    ImagenSoli imagen = new ImagenSoli();
                    RellenarImagenSoli(imagen);
                    imgs.Add(imagen);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    LogSolicitud log = new LogSolicitud();
                    RellenarLogSoli(log);
                    logs.Add(log);
                }

                // The single-request methods do no filtering by IdSolicitud: every row of the
                // three child sets is attached to res.
                res.Documentos = docs;
                res.Imagenes = imgs;
                res.Logs = logs;
                // IdVerificados is comma-separated text. For "3,7,12" the loop adds 3, 7 and 12,
                // and null or empty text leaves an empty list. A piece that is not an integer,
                // such as the empty piece in "3,,7", makes int.Parse throw a FormatException.
                res.EmpleadosIdLista = new List<int>();
                if (!string.IsNullOrEmpty(res.IdVerificados))
                {
                    foreach (var empId in res.IdVerificados.Split(',').ToList())
                    {
                        res.EmpleadosIdLista.Add(int.Parse(empId));
                    }
                }
            }
            finally
            {
                // Runs on success and on exception, so reader and command are released even when
                // the procedure or the parsing fails. There is no catch, so errors still reach the
                // caller.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Reads one request by id from RRHH.LeerSolicitudXId, using the same four-set layout as
        /// ProcesarSolicitud. An unknown id does not produce null: the caller gets a new Solicitud
        /// with default fields, and empty lists if the child sets are empty too.
        /// </summary>
        public Solicitud LeerSolicitudXId(int idSolicitud)
        {
            Solicitud res = new Solicitud();
            List<DocuSoli> docs = new List<DocuSoli>();
            List<ImagenSoli> imgs = new List<ImagenSoli>();
            List<LogSolicitud> logs = new List<LogSolicitud>();
            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idSolicitud", idSolicitud)
                };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerSolicitudXId", parametros);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                // To detect a missing request, compare a field filled only from this row, such as
                // IDSolicitud, with its value in a freshly created Solicitud.
                if (_reader.Read())
                {
                    RellenarSolicitud(res);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    DocuSoli docu = new DocuSoli();
                    RellenarDocuSoli(docu);
                    docs.Add(docu);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    ImagenSoli imagen = new ImagenSoli();
                    RellenarImagenSoli(imagen);
                    imgs.Add(imagen);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    LogSolicitud log = new LogSolicitud();
                    RellenarLogSoli(log);
                    logs.Add(log);
                }

                // The lists are assigned after all sets are read, so Documentos, Imagenes and Logs
                // are non-null even when their sets return no rows.
                res.Documentos = docs;
                res.Imagenes = imgs;
                res.Logs = logs;

                res.EmpleadosIdLista = new List<int>();
                if (!string.IsNullOrEmpty(res.IdVerificados))
                {
                    foreach (var empId in res.IdVerificados.Split(',').ToList())
                    {
                        res.EmpleadosIdLista.Add(int.Parse(empId));
                    }
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Looks up a request by absence id through RRHH.LeerSolicitudXIdAusencia. If several
        /// request rows come back, only the first is kept, while all child rows are attached to it.
        /// </summary>
        public Solicitud LeerSolicitudXIdAusencia(int idAusencia)
        {
            Solicitud res = new Solicitud();
            List<DocuSoli> docs = new List<DocuSoli>();
            List<ImagenSoli> imgs = new List<ImagenSoli>();
            List<LogSolicitud> logs = new List<LogSolicitud>();
            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idAusencia", idAusencia)
                };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerSolicitudXIdAusencia", parametros);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                if (_reader.Read())
                {
                    RellenarSolicitud(res);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    DocuSoli docu = new DocuSoli();
                    RellenarDocuSoli(docu);
                    docs.Add(docu);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    ImagenSoli imagen = new ImagenSoli();
                    RellenarImagenSoli(imagen);
                    imgs.Add(imagen);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    LogSolicitud log = new LogSolicitud();
                    RellenarLogSoli(log);
                    logs.Add(log);
                }

                res.Documentos = docs;
                res.Imagenes = imgs;
                res.Logs = logs;

                res.EmpleadosIdLista = new List<int>();
                if (!string.IsNullOrEmpty(res.IdVerificados))
                {
                    foreach (var empId in res.IdVerificados.Split(',').ToList())
                    {
                        res.EmpleadosIdLista.Add(int.Parse(empId));
                    }
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Same single-request shape, keyed by department id. If RRHH.LeerSolicitudXIdDepartamento
        /// returns several request rows, the first one in the procedure's order becomes the result.
        /// </summary>
        public Solicitud LeerSolicitudXIdDepartamento(int idDepartamento)
        {
            Solicitud res = new Solicitud();
            List<DocuSoli> docs = new List<DocuSoli>();
            List<ImagenSoli> imgs = new List<ImagenSoli>();
            List<LogSolicitud> logs = new List<LogSolicitud>();
            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idDepartamento", idDepartamento)
                };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerSolicitudXIdDepartamento", parametros);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                if (_reader.Read())
                {
                    RellenarSolicitud(res);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    DocuSoli docu = new DocuSoli();
                    RellenarDocuSoli(docu);
                    docs.Add(docu);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    ImagenSoli imagen = new ImagenSoli();
                    RellenarImagenSoli(imagen);
                    imgs.Add(imagen);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    LogSolicitud log = new LogSolicitud();
                    RellenarLogSoli(log);
                    logs.Add(log);
                }

                res.Documentos = docs;
                res.Imagenes = imgs;
                res.Logs = logs;

                res.EmpleadosIdLista = new List<int>();
                if (!string.IsNullOrEmpty(res.IdVerificados))
                {
                    foreach (var empId in res.IdVerificados.Split(',').ToList())
                    {
                        res.EmpleadosIdLista.Add(int.Parse(empId));
                    }
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        public Solicitud LeerSolicitudXIdRol(int idRol)
        {
            Solicitud res = new Solicitud();
            List<DocuSoli> docs = new List<DocuSoli>();
            List<ImagenSoli> imgs = new List<ImagenSoli>();
            List<LogSolicitud> logs = new List<LogSolicitud>();
            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idRol", idRol)
                };
                // The four result sets are consumed exactly as in LeerSolicitudXId, so
                // RRHH.LeerSolicitudXIdRol must return them in the same order and with the same
                // column names.
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerSolicitudXIdRol",
                    parametros);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                if (_reader.Read())
                {
                    RellenarSolicitud(res);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    DocuSoli docu = new DocuSoli();
                    RellenarDocuSoli(docu);
                    docs.Add(docu);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    ImagenSoli imagen = new ImagenSoli();
                    RellenarImagenSoli(imagen);
                    imgs.Add(imagen);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    LogSolicitud log = new LogSolicitud();
                    RellenarLogSoli(log);
                    logs.Add(log);
                }

                res.Documentos = docs;
                res.Imagenes = imgs;
                res.Logs = logs;

                res.EmpleadosIdLista = new List<int>();
                if (!string.IsNullOrEmpty(res.IdVerificados))
                {
                    foreach (var empId in res.IdVerificados.Split(',').ToList())
                    {
                        res.EmpleadosIdLista.Add(int.Parse(empId));
                    }
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Returns the requests of one employee from RRHH.LeerSolicitudesEmpleado. Unlike the
        /// single-request readers, every row of the first set becomes a Solicitud, and the rows of
        /// the other three sets are shared out among them by IdSolicitud. An employee with no
        /// requests yields an empty list, not null.
        /// </summary>
        public List<Solicitud> LeerSolicitudesXIdEmpleado(int idEmpleado)
        {
            List<Solicitud> res = new List<Solicitud>();
            List<DocuSoli> docs = new List<DocuSoli>();
            List<ImagenSoli> imgs = new List<ImagenSoli>();
            List<LogSolicitud> logs = new List<LogSolicitud>();
            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idEmpleado", idEmpleado)
                };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerSolicitudesEmpleado",
                    parametros);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (_reader.Read())
                {
                    Solicitud solicitud = new Solicitud();
                    RellenarSolicitud(solicitud);
                    res.Add(solicitud);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    DocuSoli docu = new DocuSoli();
                    RellenarDocuSoli(docu);
                    docs.Add(docu);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    ImagenSoli imagen = new ImagenSoli();
                    RellenarImagenSoli(imagen);
                    imgs.Add(imagen);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    LogSolicitud log = new LogSolicitud();
                    RellenarLogSoli(log);
                    logs.Add(log);
                }

                // Child rows go to the parent whose IDSolicitud equals their IdSolicitud. With
                // requests 5 and 8 and documents for 5, 5 and 9, request 5 gets two documents,
                // request 8 an empty list, and the document for 9 is attached to none. Each
                // FindAll scans the whole child list, so the cost grows with requests times child
                // rows.
                foreach (var solicitud in res)
                {
                    // FindAll already returns a new List, and ToList copies it once more, so no
                    // two requests share a list instance.
                    solicitud.Documentos = docs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();
                    solicitud.Imagenes = imgs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();
                    solicitud.Logs = logs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();

                    // Each request gets its own EmpleadosIdLista, parsed from its own
                    // IdVerificados by the same comma split as in the single-request readers.
                    solicitud.EmpleadosIdLista = new List<int>();
                    if (!string.IsNullOrEmpty(solicitud.IdVerificados))
                    {
                        foreach (var empId in solicitud.IdVerificados.Split(',').ToList())
                        {
                            solicitud.EmpleadosIdLista.Add(int.Parse(empId));
                        }
                    }
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Returns the requests that RRHH.LeerBandejaEntradaSinVer selects for the given employee.
        /// Loading and grouping follow LeerSolicitudesXIdEmpleado step for step.
        /// </summary>
        public List<Solicitud> LeerBandejaEntradaSinVer(int idEmpleado)
        {
            List<Solicitud> res = new List<Solicitud>();
            List<DocuSoli> docs = new List<DocuSoli>();
            List<ImagenSoli> imgs = new List<ImagenSoli>();
            List<LogSolicitud> logs = new List<LogSolicitud>();
            try
            {
                SqlParameter[] parametros =
{
                    new SqlParameter("@idEmpleado", idEmpleado)
                };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerBandejaEntradaSinVer",
                    parametros);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (_reader.Read())
                {
                    Solicitud solicitud = new Solicitud();
                    RellenarSolicitud(solicitud);
                    res.Add(solicitud);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    DocuSoli docu = new DocuSoli();
                    RellenarDocuSoli(docu);
                    docs.Add(docu);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    ImagenSoli imagen = new ImagenSoli();
                    RellenarImagenSoli(imagen);
                    imgs.Add(imagen);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    LogSolicitud log = new LogSolicitud();
                    RellenarLogSoli(log);
                    logs.Add(log);
                }

                foreach (var solicitud in res)
                {
                    solicitud.Documentos = docs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();
                    solicitud.Imagenes = imgs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();
                    solicitud.Logs = logs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();

                    solicitud.EmpleadosIdLista = new List<int>();
                    if (!string.IsNullOrEmpty(solicitud.IdVerificados))
                    {
                        foreach (var empId in solicitud.IdVerificados.Split(',').ToList())
                        {
                            solicitud.EmpleadosIdLista.Add(int.Parse(empId));
                        }
                    }
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        public Solicitud LeerSolicitudXIdTipoSolicitud(int idTipo)
        {
            Solicitud res = new Solicitud();
            List<DocuSoli> docs = new List<DocuSoli>();
            List<ImagenSoli> imgs = new List<ImagenSoli>();
            List<LogSolicitud> logs = new List<LogSolicitud>();
            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idTipo", idTipo)
                };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerSolicitudXIdTipoSolicitud", parametros);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                if (_reader.Read())
                {
                    RellenarSolicitud(res);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    DocuSoli docu = new DocuSoli();
                    RellenarDocuSoli(docu);
                    docs.Add(docu);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    ImagenSoli imagen = new ImagenSoli();
                    RellenarImagenSoli(imagen);
                    imgs.Add(imagen);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    LogSolicitud log = new LogSolicitud();
                    RellenarLogSoli(log);
                    logs.Add(log);
                }

                res.Documentos = docs;
                res.Imagenes = imgs;
                res.Logs = logs;

                res.EmpleadosIdLista = new List<int>();
                if (!string.IsNullOrEmpty(res.IdVerificados))
                {
                    foreach (var empId in res.IdVerificados.Split(',').ToList())
                    {
                        res.EmpleadosIdLista.Add(int.Parse(empId));
                    }
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Same loading and grouping for RRHH.LeerSolicitudesEmpleadoUltimosPendientes. Which
        /// requests and how many come back is decided by the procedure, and this method only maps
        /// and groups them.
        /// </summary>
        public List<Solicitud> LeerSolicitudesXIdEmpleadoUltimosPendientes(int idEmpleado)
        {
            List<Solicitud> res = new List<Solicitud>();
            List<DocuSoli> docs = new List<DocuSoli>();
            List<ImagenSoli> imgs = new List<ImagenSoli>();
            List<LogSolicitud> logs = new List<LogSolicitud>();
            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idEmpleado", idEmpleado)
                };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerSolicitudesEmpleadoUltimosPendientes",
                    parametros);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (_reader.Read())
                {
                    Solicitud solicitud = new Solicitud();
                    RellenarSolicitud(solicitud);
                    res.Add(solicitud);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    DocuSoli docu = new DocuSoli();
                    RellenarDocuSoli(docu);
                    docs.Add(docu);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    ImagenSoli imagen = new ImagenSoli();
                    RellenarImagenSoli(imagen);
                    imgs.Add(imagen);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    LogSolicitud log = new LogSolicitud();
                    RellenarLogSoli(log);
                    logs.Add(log);
                }

                foreach (var solicitud in res)
                {
                    solicitud.Documentos = docs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();
                    solicitud.Imagenes = imgs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();
                    solicitud.Logs = logs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();

                    solicitud.EmpleadosIdLista = new List<int>();
                    if (!string.IsNullOrEmpty(solicitud.IdVerificados))
                    {
                        foreach (var empId in solicitud.IdVerificados.Split(',').ToList())
                        {
                            solicitud.EmpleadosIdLista.Add(int.Parse(empId));
                        }
                    }
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Passes the two DateTime bounds unchanged to RRHH.LeerSolicitudesEmpleadoEntreFechas.
        /// Whether the bounds are inclusive, and which request dates they are compared with, is
        /// decided there, and the order of the two dates is not checked here.
        /// </summary>
        public List<Solicitud> LeerSolicitudesXIdEmpleadoEntreFechas(int idEmpleado, DateTime fechaInicio,
            DateTime fechaFin)
        {
            List<Solicitud> res = new List<Solicitud>();
            List<DocuSoli> docs = new List<DocuSoli>();
            List<ImagenSoli> imgs = new List<ImagenSoli>();
            List<LogSolicitud> logs = new List<LogSolicitud>();
            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idEmpleado", idEmpleado),
                    new SqlParameter("@fechaInicio", fechaInicio),
                    new SqlParameter("@fechaFin", fechaFin)
                };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerSolicitudesEmpleadoEntreFechas",
                    parametros);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (_reader.Read())
                {
                    Solicitud solicitud = new Solicitud();
                    RellenarSolicitud(solicitud);
                    res.Add(solicitud);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    DocuSoli docu = new DocuSoli();
                    RellenarDocuSoli(docu);
                    docs.Add(docu);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    ImagenSoli imagen = new ImagenSoli();
                    RellenarImagenSoli(imagen);
                    imgs.Add(imagen);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    LogSolicitud log = new LogSolicitud();
                    RellenarLogSoli(log);
                    logs.Add(log);
                }

                foreach (var solicitud in res)
                {
                    solicitud.Documentos = docs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();
                    solicitud.Imagenes = imgs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();
                    solicitud.Logs = logs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();

                    solicitud.EmpleadosIdLista = new List<int>();
                    if (!string.IsNullOrEmpty(solicitud.IdVerificados))
                    {
                        foreach (var empId in solicitud.IdVerificados.Split(',').ToList())
                        {
                            solicitud.EmpleadosIdLista.Add(int.Parse(empId));
                        }
                    }
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Paged variant whose dates and filters tipos, departamentos and estados arrive as strings
        /// and are passed unchanged. Their format is therefore whatever
        /// RRHH.LeerSolicitudesEmpleadoPaginado parses. pagina and tampag get no range check here.
        /// Rows are read as SolicitudP, and a fifth result set carries PaginasTotales.
        /// </summary>
        public PaginaSolicitud LeerSolicitudesEmpleadoPaginado(int idEmpleado, string fechaInicio, string fechaFin,
            int pagina, int tampag,
            string tipos, string departamentos, string estados)
        {
            PaginaSolicitud res = new PaginaSolicitud();
            List<SolicitudP> sols = new List<SolicitudP>();
            List<DocuSoli> docs = new List<DocuSoli>();
            List<ImagenSoli> imgs = new List<ImagenSoli>();
            List<LogSolicitud> logs = new List<LogSolicitud>();
            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idEmpleado", idEmpleado),
                    new SqlParameter("@fechaInicio", fechaInicio),
                    new SqlParameter("@fechaFin", fechaFin),
                    new SqlParameter("@pagina", pagina),
                    new SqlParameter("@tampag", tampag),
                    new SqlParameter("@tipos", tipos),
                    new SqlParameter("@departamentos", departamentos),
                    new SqlParameter("@estados", estados)
                };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerSolicitudesEmpleadoPaginado",
                    parametros);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (_reader.Read())
                {
                    SolicitudP solicitud = new SolicitudP();
                    RellenarSolicitudP(solicitud);
                    sols.Add(solicitud);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    DocuSoli docu = new DocuSoli();
                    RellenarDocuSoli(docu);
                    docs.Add(docu);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    ImagenSoli imagen = new ImagenSoli();
                    RellenarImagenSoli(imagen);
                    imgs.Add(imagen);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    LogSolicitud log = new LogSolicitud();
                    RellenarLogSoli(log);
                    logs.Add(log);
                }

                // The fifth set holds the row with PaginasTotales. Solicitudes is created only
                // when that row is present, and the loop below adds into that list.
                _reader.NextResult();
                if (_reader.Read())
                {
                    res.PaginasTotales = AsignaEntero("PaginasTotales");
                    res.Solicitudes = new List<SolicitudP>();
                }

                // Requests are added to res.Solicitudes in the order the procedure returned them,
                // each after its child lists and EmpleadosIdLista are filled.
                foreach (var solicitud in sols)
                {
                    solicitud.Documentos = docs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();
                    solicitud.Imagenes = imgs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();
                    solicitud.Logs = logs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();

                    solicitud.EmpleadosIdLista = new List<int>();
                    if (!string.IsNullOrEmpty(solicitud.IdVerificados))
                    {
                        foreach (var empId in solicitud.IdVerificados.Split(',').ToList())
                        {
                            solicitud.EmpleadosIdLista.Add(int.Parse(empId));
                        }
                    }

                    res.Solicitudes.Add(solicitud);
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Inbox counterpart of LeerSolicitudesEmpleadoPaginado. It filters by tipos, estados and
        /// empleados instead of departamentos and calls RRHH.LeerBandejaEntradaPaginada, while
        /// result-set handling is identical.
        /// </summary>
        public PaginaSolicitud LeerBandejaEntradaPaginada(int idEmpleado, string fechaInicio, string fechaFin,
            int pagina, int tampag,
            string tipos, string estados, string empleados)
        {
            PaginaSolicitud res = new PaginaSolicitud();
            List<SolicitudP> sols = new List<SolicitudP>();
            List<DocuSoli> docs = new List<DocuSoli>();
            List<ImagenSoli> imgs = new List<ImagenSoli>();
            List<LogSolicitud> logs = new List<LogSolicitud>();
            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idEmpleado", idEmpleado),
                    new SqlParameter("@fechaInicio", fechaInicio),
                    new SqlParameter("@fechaFin", fechaFin),
                    new SqlParameter("@pagina", pagina),
                    new SqlParameter("@tampag", tampag),
                    new SqlParameter("@tipos", tipos),
                    new SqlParameter("@estados", estados),
                    new SqlParameter("@empleados", empleados)
                };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerBandejaEntradaPaginada",
                    parametros);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (_reader.Read())
                {
                    SolicitudP solicitud = new SolicitudP();
                    RellenarSolicitudP(solicitud);
                    sols.Add(solicitud);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    DocuSoli docu = new DocuSoli();
                    RellenarDocuSoli(docu);
                    docs.Add(docu);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    ImagenSoli imagen = new ImagenSoli();
                    RellenarImagenSoli(imagen);
                    imgs.Add(imagen);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    LogSolicitud log = new LogSolicitud();
                    RellenarLogSoli(log);
                    logs.Add(log);
                }

                _reader.NextResult();
                // As in the employee pagination, the page count and the Solicitudes list depend on
                // this row being returned.
                if (_reader.Read())
                {
                    res.PaginasTotales = AsignaEntero("PaginasTotales");
                    res.Solicitudes = new List<SolicitudP>();
                }

                foreach (var solicitud in sols)
                {
                    solicitud.Documentos = docs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();
                    solicitud.Imagenes = imgs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();
                    solicitud.Logs = logs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();

                    solicitud.EmpleadosIdLista = new List<int>();
                    if (!string.IsNullOrEmpty(solicitud.IdVerificados))
                    {
                        foreach (var empId in solicitud.IdVerificados.Split(',').ToList())
                        {
                            solicitud.EmpleadosIdLista.Add(int.Parse(empId));
                        }
                    }

                    res.Solicitudes.Add(solicitud);
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Date-bounded read for RRHH.LeerSolicitudesCalendario. Unlike the paged methods it takes
        /// DateTime values rather than strings, and it returns a flat list with child rows grouped
        /// per request.
        /// </summary>
        public List<Solicitud> LeerSolicitudesCalendario(int idEmpleado, DateTime fechaInicio, DateTime fechaFin)
        {
            List<Solicitud> res = new List<Solicitud>();
            List<DocuSoli> docs = new List<DocuSoli>();
            List<ImagenSoli> imgs = new List<ImagenSoli>();
            List<LogSolicitud> logs = new List<LogSolicitud>();
            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idEmpleado", idEmpleado),
                    new SqlParameter("@fechaInicio", fechaInicio),
                    new SqlParameter("@fechaFin", fechaFin)
                };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerSolicitudesCalendario",
                    parametros);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (_reader.Read())
                {
                    Solicitud solicitud = new Solicitud();
                    RellenarSolicitud(solicitud);
                    res.Add(solicitud);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    DocuSoli docu = new DocuSoli();
                    RellenarDocuSoli(docu);
                    docs.Add(docu);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    ImagenSoli imagen = new ImagenSoli();
                    RellenarImagenSoli(imagen);
                    imgs.Add(imagen);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    LogSolicitud log = new LogSolicitud();
                    RellenarLogSoli(log);
                    logs.Add(log);
                }

                foreach (var solicitud in res)
                {
                    solicitud.Documentos = docs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();
                    solicitud.Imagenes = imgs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();
                    solicitud.Logs = logs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();

                    solicitud.EmpleadosIdLista = new List<int>();
                    if (!string.IsNullOrEmpty(solicitud.IdVerificados))
                    {
                        foreach (var empId in solicitud.IdVerificados.Split(',').ToList())
                        {
                            solicitud.EmpleadosIdLista.Add(int.Parse(empId));
                        }
                    }
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Returns the requests RRHH.LeerSolicitudesVisiblesEmpleado selects for the employee. The
        /// selection is made by the procedure, and this method only maps the four sets and groups
        /// child rows by IdSolicitud.
        /// </summary>
        public List<Solicitud> LeerSolicitudesVisiblesEmpleado(int idEmpleado)
        {
            List<Solicitud> res = new List<Solicitud>();
            List<DocuSoli> docs = new List<DocuSoli>();
            List<ImagenSoli> imgs = new List<ImagenSoli>();
            List<LogSolicitud> logs = new List<LogSolicitud>();
            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idEmpleado", idEmpleado)
                };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerSolicitudesVisiblesEmpleado",
                    parametros);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (_reader.Read())
                {
                    Solicitud solicitud = new Solicitud();
                    RellenarSolicitud(solicitud);
                    res.Add(solicitud);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    DocuSoli docu = new DocuSoli();
                    RellenarDocuSoli(docu);
                    docs.Add(docu);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    ImagenSoli imagen = new ImagenSoli();
                    RellenarImagenSoli(imagen);
                    imgs.Add(imagen);
                }

                _reader.NextResult();
                while (_reader.Read())
                {
                    LogSolicitud log = new LogSolicitud();
                    RellenarLogSoli(log);
                    logs.Add(log);
                }

                foreach (var solicitud in res)
                {
                    solicitud.Documentos = docs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();
                    solicitud.Imagenes = imgs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();
                    solicitud.Logs = logs.FindAll(f => f.IdSolicitud == solicitud.IDSolicitud).ToList();

                    solicitud.EmpleadosIdLista = new List<int>();
                    if (!string.IsNullOrEmpty(solicitud.IdVerificados))
                    {
                        foreach (var empId in solicitud.IdVerificados.Split(',').ToList())
                        {
                            solicitud.EmpleadosIdLista.Add(int.Parse(empId));
                        }
                    }
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Moves each file lying directly in RutaTmp/&lt;folderDocs&gt; into the image or document
        /// folder, then deletes the emptied folder. It returns one DocuSoli per file, with
        /// OriginalFN, Descripcion, DocSave and the new FullPath set. A missing folder yields an
        /// empty list and touches nothing, and no database call is made here.
        /// </summary>
        public List<DocuSoli> ProcesarDocumentosExternos(Guid folderDocs)
        {
            //Tenemos un folder con docs que no se han validado. Cogemos el contenido y lo movemos a su ruta definitiva
            var pathFolder = Path.Combine(_configuration.GetSection("Configuracion")["RutaTmp"], folderDocs.ToString());
            // pathFolder ends in the GUID's default hyphenated string form, so the folder must
            // have been created under that exact name.
            if (Directory.Exists(pathFolder))
            {
                // EnumerateFiles without a pattern lists only files directly in the folder, not in
                // subfolders. ToList collects them all before any file is moved, so the moves
                // cannot disturb the enumeration.
                var res = Directory.EnumerateFiles(pathFolder).Select(x => new DocuSoli { FullPath = x }).ToList();
                foreach (var docuSoli in res)
                {
                    var mime = GetContentType(docuSoli.FullPath);
                    // Image detection goes by extension only. "Foto.JPG" lowers to ".jpg", maps to
                    // "image/jpeg" and counts as an image, while an unlisted extension such as
                    // ".txt" yields null and the file is treated as a document.
                    docuSoli.EsImagen = mime != null && mime.IndexOf("image") > -1;
                    // Images go to the folder under RutaImagenes and everything else under
                    // RutaDocumentos, each under a new GUID name.
                    ProcesarDocumentoCR(docuSoli, docuSoli.EsImagen ? "RutaImagenes" : "RutaDocumentos");
                }

                // Directory.Delete without the recursive flag throws IOException unless the folder
                // is empty. It succeeds only when every file has been moved and no subfolder
                // remains. Otherwise the exception reaches the caller after the earlier files have
                // already been moved.
                Directory.Delete(pathFolder);
                return res;
            }
            else
            {
                // A folder that does not exist counts as having no documents, not as an error.
                return new List<DocuSoli>();
            }
        }
        
        /// <summary>
        /// Works like ProcesarDocumentosExternos but on an explicit list, which is changed in place
        /// and returned. A file is moved only if its full path lies inside RutaTmp. Otherwise
        /// DocSave is set to null and the file stays where it is, so a null DocSave marks an entry
        /// that was not stored, whether rejected here or missing on disk.
        /// </summary>
        public List<DocuSoli> ProcesarDocumentosExternosEspecificos(List<DocuSoli> docus)
        {
            // Read once before the loop. If RutaTmp is missing or empty, EstaDentroDeCarpeta
            // measures against the current directory instead.
            var rutaTmp = _configuration.GetSection("Configuracion")["RutaTmp"];
            foreach (var docuSoli in docus)
            {
                var mime = GetContentType(docuSoli.FullPath);
                // EsImagen is set for every entry, including those rejected by the folder check
                // below.
                docuSoli.EsImagen = mime != null && mime.IndexOf("image") > -1;
                if (EstaDentroDeCarpeta(docuSoli.FullPath, rutaTmp))
                {
                    ProcesarDocumentoCR(docuSoli, docuSoli.EsImagen ? "RutaImagenes" : "RutaDocumentos");
                }
                else
                {
                    docuSoli.DocSave = null;
                }
            }

            // The same list instance comes back, so callers holding a reference to docus already
            // see the updated entries.
            return docus;
        }

        /// <summary>
        /// Tells whether ruta resolves to a location below carpetaBase. Both paths go through
        /// Path.GetFullPath, which resolves relative paths against the current directory and
        /// collapses "..", and the base is given exactly one trailing separator before the prefix
        /// test.
        /// </summary>
        private static bool EstaDentroDeCarpeta(string ruta, string carpetaBase)
        {
            // Null or empty paths are rejected before GetFullPath, which throws on them.
            if (string.IsNullOrEmpty(ruta))
            {
                return false;
            }

            // An empty or null base stands for the process's current directory.
            var baseCompleta = Path.GetFullPath(string.IsNullOrEmpty(carpetaBase) ? "." : carpetaBase);
            // Trimming and then adding one separator turns both "/data/tmp" and "/data/tmp/" into
            // "/data/tmp/". As a result "/data/tmp2/a.pdf" does not match by prefix, and the base
            // folder "/data/tmp" itself does not count as inside.
            baseCompleta = Path.TrimEndingDirectorySeparator(baseCompleta) + Path.DirectorySeparatorChar;
            // "/data/tmp/../otro/a.pdf" resolves here to "/data/otro/a.pdf" and therefore fails
            // the test below.
            var rutaCompleta = Path.GetFullPath(ruta);
            // Case is ignored on every platform, including those with case-sensitive file systems.
            return rutaCompleta.StartsWith(baseCompleta, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Moves one file into the folder named by configuration key opcion and updates the
        /// DocuSoli. For "informe.pdf" it sets OriginalFN to "informe.pdf", Descripcion to
        /// "informe" and DocSave to a fresh GUID plus ".pdf". OriginalFN and Descripcion are set
        /// even if the file then turns out to be missing.
        /// </summary>
        private void ProcesarDocumentoCR(DocuSoli doc, string opcion = "RutaDocumentos")
        {
            doc.OriginalFN = Path.GetFileName(doc.FullPath);
            // opcion is a key inside Configuracion, not a path. A missing key gives null, and the
            // Path.Combine below then throws ArgumentNullException.
            var path = _configuration.GetSection("Configuracion")[opcion];
            // The stored name keeps only the original extension, so two uploads with the same
            // original name get different names in the target folder.
            doc.DocSave = Guid.NewGuid().ToString() + Path.GetExtension(doc.OriginalFN);
            doc.Descripcion = Path.GetFileNameWithoutExtension(doc.OriginalFN);
            var movePath = Path.Combine(path, doc.DocSave);
            // CreateDirectory also creates any missing parent folders of path.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // If the source file is gone, nothing is moved and DocSave is cleared, while FullPath
            // keeps the old source path.
            if (System.IO.File.Exists(doc.FullPath))
            {
                // File.Move without the overwrite argument throws if movePath already exists.
                // Across volumes it copies the file and then deletes the source.
                File.Move(doc.FullPath, movePath);
                doc.FullPath = movePath;
            }
            else
            {
                // A null DocSave is the signal, in both file methods, that this entry has no
                // stored file.
                doc.DocSave = null;
            }
        }

        /// <summary>
        /// Maps a path's extension to a MIME type from GetMimeTypes, or returns null for an unknown
        /// or missing extension.
        /// </summary>
        private string GetContentType(string path)
        {
            var types = GetMimeTypes();
            // Lowercasing is needed because the dictionary uses the default case-sensitive
            // comparer. The ?. handles Path.GetExtension returning null for a null path.
            var ext = Path.GetExtension(path)?.ToLowerInvariant();
            try
            {
                // An unknown key throws KeyNotFoundException and a null key ArgumentNullException,
                // and the catch below turns both into null.
                return types[ext];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Stores a request's documents by passing them as one XML parameter to
        /// RRHH.Solicitud_InsertarDocumentos. Entries are serialized as they are, so an entry with
        /// a null DocSave is not filtered out here.
        /// </summary>
        public void InsertarDocumentosSoli(int idSolicitud, List<DocuSoli> docs)
        {
            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idSolicitud", idSolicitud),
                    new SqlParameter("@docs", Ayudas.SerializarACadenaXML(docs))
                };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.Solicitud_InsertarDocumentos", parametros);
                // ExecuteReader runs the procedure even though no rows are read, and the finally
                // block then closes the reader and, through CloseConnection, the connection.
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
        }

        /// <summary>
        /// Builds a new dictionary on every call. Only the four image entries contain "image", so
        /// only .png, .jpg, .jpeg and .gif make EsImagen true.
        /// </summary>
        private Dictionary<string, string> GetMimeTypes()
        {
            return new Dictionary<string, string>
            {
                {".bin", "application/octet-stream"},
                {".zip", "application/zip"},
                {".xml", "application/xml"},
                {".pdf", "application/pdf"},
                {".doc", "application/vnd.ms-word"},
                {".docx", "application/vnd.ms-word"},
                {".xls", "application/vnd.ms-excel"},
                {".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"},
                {".png", "image/png"},
                {".jpg", "image/jpeg"},
                {".jpeg", "image/jpeg"},
                {".gif", "image/gif"},
                {".csv", "text/csv"}
            };
        }

        /// <summary>
        /// Copies the request row the reader is on into a Solicitud by column name. The request
        /// procedures have to return all 27 columns named here.
        /// </summary>
        private void RellenarSolicitud(Solicitud res)
        {
            res.IDSolicitud = AsignaEntero("IDSolicitud");
            res.IdTipoSolicitud = AsignaEntero("IdTipoSolicitud");
            res.IdEmpleado = AsignaEntero("IdEmpleado");
            res.IdDepartamento = AsignaEntero("IdDepartamento");
            res.IdRol = AsignaEntero("IdRol");
            res.IdSupervisor = AsignaEntero("IdSupervisor");
            res.IdAusencia = AsignaEntero("IdAusencia");
            res.Descripcion = AsignaCadena("Descripcion");
            res.FechaCreacion = AsignaFecha("FechaCreacion");
            res.FechaInicio = AsignaFecha("FechaInicio");
            res.FechaFin = AsignaFecha("FechaFin");
            res.Dias = AsignaEntero("Dias");
            res.NVerificaciones = AsignaEntero("NVerificaciones");
            res.ReqAprobacion = AsignaBool("ReqAprobacion");
            res.EmailInformativo = AsignaBool("EmailInformativo");
            res.Verificaciones = AsignaEntero("Verificaciones");
            // Kept here as raw text. The calling methods parse it into EmpleadosIdLista after all
            // result sets have been read.
            res.IdVerificados = AsignaCadena("IdVerificados");
            res.IdDenegado = AsignaEntero("IdDenegado");
            res.RazonDenegado = AsignaCadena("RazonDenegado");
            res.Estado = AsignaCadena("Estado");
            res.Libre = AsignaBool("Libre");
            res.DocumentoAdjunto = AsignaBool("DocumentoAdjunto");
            res.ReqAprobacionSupervisor = AsignaBool("ReqAprobacionSupervisor");
            res.AprobacionSupervisor = AsignaBool("AprobacionSupervisor");
            res.IdsDocumentoVisto = AsignaCadena("IdsDocumentoVisto");
            res.NuevoDoc = AsignaBool("NuevoDoc");
            res.IdWhatsapp = AsignaCadenaNull("IdWhatsapp");
        }
        
        /// <summary>
        /// Reads the same 27 columns as RellenarSolicitud into a SolicitudP, the row type of the
        /// paged methods. A column added to one of the two methods has to be added to the other for
        /// both row types to be filled alike.
        /// </summary>
        private void RellenarSolicitudP(SolicitudP res)
        {
            res.IDSolicitud = AsignaEntero("IDSolicitud");
            res.IdTipoSolicitud = AsignaEntero("IdTipoSolicitud");
            res.IdEmpleado = AsignaEntero("IdEmpleado");
            res.IdDepartamento = AsignaEntero("IdDepartamento");
            res.IdRol = AsignaEntero("IdRol");
            res.IdSupervisor = AsignaEntero("IdSupervisor");
            res.IdAusencia = AsignaEntero("IdAusencia");
            res.Descripcion = AsignaCadena("Descripcion");
            res.FechaCreacion = AsignaFecha("FechaCreacion");
            res.FechaInicio = AsignaFecha("FechaInicio");
            res.FechaFin = AsignaFecha("FechaFin");
            res.Dias = AsignaEntero("Dias");
            res.NVerificaciones = AsignaEntero("NVerificaciones");
            res.ReqAprobacion = AsignaBool("ReqAprobacion");
            res.EmailInformativo = AsignaBool("EmailInformativo");
            res.Verificaciones = AsignaEntero("Verificaciones");
            res.IdVerificados = AsignaCadena("IdVerificados");
            res.IdDenegado = AsignaEntero("IdDenegado");
            res.RazonDenegado = AsignaCadena("RazonDenegado");
            res.Estado = AsignaCadena("Estado");
            res.Libre = AsignaBool("Libre");
            res.DocumentoAdjunto = AsignaBool("DocumentoAdjunto");
            res.ReqAprobacionSupervisor = AsignaBool("ReqAprobacionSupervisor");
            res.AprobacionSupervisor = AsignaBool("AprobacionSupervisor");
            res.IdsDocumentoVisto = AsignaCadena("IdsDocumentoVisto");
            res.NuevoDoc = AsignaBool("NuevoDoc");
            res.IdWhatsapp = AsignaCadenaNull("IdWhatsapp");
        }

        /// <summary>
        /// Maps a document row. IdSolicitud is the key the multi-request readers group on, and
        /// DocSave and FullPath are the same fields the file methods set.
        /// </summary>
        private void RellenarDocuSoli(DocuSoli res)
        {
            res.IDDocuSolicitud = AsignaEntero("IDDocuSolicitud");
            res.IdSolicitud = AsignaEntero("IdSolicitud");
            res.DocSave = AsignaCadena("DocSave");
            res.OriginalFN = AsignaCadena("OriginalFN");
            res.Descripcion = AsignaCadena("Descripcion");
            res.FullPath = AsignaCadena("FullPath");
        }

        /// <summary>
        /// Maps an image row. IdSolicitud links it to its request, and Titulo, Url and FullPath are
        /// copied as they come.
        /// </summary>
        private void RellenarImagenSoli(ImagenSoli res)
        {
            res.IDImagenSolicitud = AsignaEntero("IDImagenSolicitud");
            res.IdSolicitud = AsignaEntero("IdSolicitud");
            res.Titulo = AsignaCadena("Titulo");
            res.Url = AsignaCadena("Url");
            res.FullPath = AsignaCadena("FullPath");
        }

        /// <summary>
        /// Maps a log row. FechaCreacion here is the log set's own column, read independently of
        /// the request's FechaCreacion.
        /// </summary>
        private void RellenarLogSoli(LogSolicitud res)
        {
            res.IDLog = AsignaEntero("IDLog");
            res.IdSolicitud = AsignaEntero("IdSolicitud");
            res.Texto = AsignaCadena("Texto");
            res.FechaCreacion = AsignaFecha("FechaCreacion");
        }
    }
}
