/*
 * Stores and reads log entries of a request through three RRHH stored procedures on the
 * DefaultConnection connection. Saving sends the whole log serialized as XML and reads back the
 * stored row. The single-read and list-read paths select by log id or by request id. Each method
 * uses the inherited command and reader fields and calls CerrarObjetosDeBaseDatos in finally.
 */
using System.Collections.Generic;
using lanbeTor.Entidades;
using dsCore.Comun;
using dsCore2.DataAccess;
using Microsoft.Extensions.Configuration;
using System.Data.SqlClient;

namespace lanbeTor.DataAccess
{
    public class LogSolicitudDA : BaseDataAccess
    {
        public LogSolicitudDA(IConfiguration configuration)
        {
            _conexion = new SqlConnection(configuration.GetConnectionString("DefaultConnection"));
        }

        /// <summary>
        /// Returns a new object filled from the procedure's first row, not the log passed in. If
        /// the procedure returns no row, the result keeps its default values.
        /// </summary>
        public LogSolicitud ProcesarLogSolicitud(LogSolicitud log)
        {
            LogSolicitud res = new LogSolicitud();

            try
            {
                SqlParameter[] parametros = {
                    new SqlParameter("LogSolicitudXML", Ayudas.SerializarACadenaXML(log))
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, System.Data.CommandType.StoredProcedure, "RRHH.LogSolicitud_Procesar", parametros);
                _reader = _cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                RellenarLogSolicitud(res);
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
            return res;
        }

        /// <summary>
        /// When no log matches idLog, the caller gets a LogSolicitud with default values rather
        /// than null.
        /// </summary>
        public LogSolicitud LeerLogSolicitudXId(int idLog)
        {
            LogSolicitud res = new LogSolicitud();

            try
            {
                SqlParameter[] parametros = {
                     new SqlParameter("@idLog",idLog)
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, System.Data.CommandType.StoredProcedure, "RRHH.LeerLogSolicitudXId", parametros);
                _reader = _cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                RellenarLogSolicitud(res);
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
            return res;
        }

        /// <summary>
        /// Returns an empty list, not null, when the request has no log rows.
        /// </summary>
        public List<LogSolicitud> LeerLogsSolicitudXIdSolicitud(int idSolicitud)
        {
            List<LogSolicitud> res = new List<LogSolicitud>();

            try
            {
                SqlParameter[] parametros = {
                     new SqlParameter("@idSolicitud",idSolicitud)
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, System.Data.CommandType.StoredProcedure, "RRHH.LeerLogsSolicitudXIdSolicitud", parametros);
                _reader = _cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                while (_reader.Read())
                {
                    LogSolicitud log = new LogSolicitud();
                    // Same column mapping as RellenarLogSolicitud; a column added there must be
                    // added here as well to keep both reads consistent.
                    log.IDLog = AsignaEntero("IDLog");
                    log.IdSolicitud = AsignaEntero("IdSolicitud");
                    log.Texto = AsignaCadena("Texto");
                    log.FechaCreacion = AsignaFecha("FechaCreacion");
                    res.Add(log);
                }                
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
            return res;
        }

        void RellenarLogSolicitud(LogSolicitud res)
        {
            // Reads at most one row; any further rows in the result set are ignored.
            if (_reader.Read())
            {
                res.IDLog = AsignaEntero("IDLog");
                res.IdSolicitud = AsignaEntero("IdSolicitud");
                res.Texto = AsignaCadena("Texto");
                res.FechaCreacion = AsignaFecha("FechaCreacion");
            }
        }
    }
}
