/*
 * Maps leave-request types between the TipoSolicitud entity and SQL Server stored procedures in
 * the RRHH schema. Each public method prepares a command on the shared connection, opens a reader,
 * copies rows into entities and then closes the database objects in a finally block. The command,
 * reader and connection are instance fields, so calls on one instance must not overlap.
 * Column-to-property mapping appears twice, in the list loop and in RellenarTipoSolicitud, and
 * both must change together when a column is added or renamed.
 */
using lanbeTor.Entidades;
using dsCore.Comun;
using dsCore2.DataAccess;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace lanbeTor.DataAccess
{
    public class TipoSolicitudDA : BaseDataAccess
    {

        /// <summary>
        /// Opens nothing yet; it only builds the connection from the "DefaultConnection" string,
        /// which later commands reuse.
        /// </summary>
        public TipoSolicitudDA(IConfiguration configuration)
        {
            _conexion = new SqlConnection(configuration.GetConnectionString("DefaultConnection"));
        }

        /// <summary>
        /// Sends the whole entity as one XML string parameter and returns the first row the
        /// procedure yields; if no row comes back, the result keeps the default values of a new
        /// TipoSolicitud.
        /// </summary>
        public TipoSolicitud ProcesarTipoSolicitud(TipoSolicitud tipo)
        {
            TipoSolicitud res = new TipoSolicitud();
            try
            {
                SqlParameter[] arrParam = new SqlParameter[]
                {
                    new SqlParameter("TipoSolicitudXML", Ayudas.SerializarACadenaXML(tipo))
                };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.TipoSolicitud_Procesar", arrParam);
                // CloseConnection ties the connection's lifetime to the reader, so closing the
                // reader also closes the connection.
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                RellenarTipoSolicitud(res);
            }
            finally
            {
                // Runs whether or not the call threw; there is no catch, so SQL errors still reach
                // the caller after cleanup.
                CerrarObjetosDeBaseDatos();
            }
            return res;
        }

        /// <summary>
        /// Returns one entity per row in the procedure's result order; an empty result gives an
        /// empty list, not null.
        /// </summary>
        public List<TipoSolicitud> LeerTiposSolicitud()
        {
            List<TipoSolicitud> lista = new List<TipoSolicitud>();
            try
            {
                SqlParameter[] arrParam = new SqlParameter[] { };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerTiposSolicitud", arrParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (_reader.Read())
                {
                    // IdTipoAusencia is the only field read through the nullable helper; every
                    // other integer and flag uses a non-null helper.
                    lista.Add(new TipoSolicitud()
                    {
                        IDTipoSolicitud = AsignaEntero("IDTipoSolicitud"),
                        IdTipoAusencia = AsignaEnteroNull("IdTipoAusencia"),
                        Descripcion = AsignaCadena("Descripcion"),
                        DiasMinimos = AsignaEntero("DiasMinimos"),
                        DiasMaximos = AsignaEntero("DiasMaximos"),
                        ColorSoli = AsignaCadena("ColorSoli"),
                        Pre = AsignaBool("Pre"),
                        IdDepartamento = AsignaEntero("IdDepartamento"),
                        IdRol = AsignaEntero("IdRol"),
                        NVerificaciones = AsignaEntero("NVerificaciones"),
                        ReqAprobacion = AsignaBool("ReqAprobacion"),
                        EmailInformativo = AsignaBool("EmailInformativo"),
                        Supervisor = AsignaBool("Supervisor"),
                        ReqAprobacionSupervisor = AsignaBool("ReqAprobacionSupervisor"),
                        DocumentoAdjunto = AsignaBool("DocumentoAdjunto"),
                        Libre = AsignaBool("Libre"),
                        DiasEmple = AsignaBool("DiasEmple"),
                        Activo = AsignaBool("Activo")
                    });
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
            return lista;
        }

        /// <summary>
        /// An id with no matching row yields a default TipoSolicitud rather than null, so callers
        /// cannot tell a miss from a row by the return value alone.
        /// </summary>
        public TipoSolicitud LeerTipoSolicitudXId(int idTipoSolicitud)
        {
            TipoSolicitud res = new TipoSolicitud();
            try
            {
                SqlParameter[] arrParam = new SqlParameter[]
                {
                    new SqlParameter("@idTipoSolicitud", idTipoSolicitud)
                };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerTipoSolicitudXId", arrParam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                RellenarTipoSolicitud(res);
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
            return res;
        }

        /// <summary>
        /// Requires _reader to be open; it fills the given object in place rather than returning a
        /// new one.
        /// </summary>
        private void RellenarTipoSolicitud(TipoSolicitud res)
        {
            // Only the first row is read; any further rows are ignored, and with no rows the
            // object is left unchanged.
            if (_reader.Read())
            {
                res.IDTipoSolicitud = AsignaEntero("IDTipoSolicitud");
                res.IdTipoAusencia = AsignaEnteroNull("IdTipoAusencia");
                res.Descripcion = AsignaCadena("Descripcion");
                res.DiasMinimos = AsignaEntero("DiasMinimos");
                res.DiasMaximos = AsignaEntero("DiasMaximos");
                res.ColorSoli = AsignaCadena("ColorSoli");
                res.Pre = AsignaBool("Pre");
                res.IdDepartamento = AsignaEntero("IdDepartamento");
                res.IdRol = AsignaEntero("IdRol");
                res.NVerificaciones = AsignaEntero("NVerificaciones");
                res.ReqAprobacion = AsignaBool("ReqAprobacion");
                res.EmailInformativo = AsignaBool("EmailInformativo");
                res.Supervisor = AsignaBool("Supervisor");
                res.ReqAprobacionSupervisor = AsignaBool("ReqAprobacionSupervisor");
                res.DocumentoAdjunto = AsignaBool("DocumentoAdjunto");
                res.Libre = AsignaBool("Libre");
                res.DiasEmple = AsignaBool("DiasEmple");
                res.Activo = AsignaBool("Activo");
            }
        }
    }
}
