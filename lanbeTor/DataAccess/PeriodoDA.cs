/*
 * Stores and reads RRHH periods through stored procedures and maps the rows into Periodo objects.
 * ProcesarPeriodo and LeerPeriodoXId execute their procedure and then let RellenarPeriodo fill the
 * result from the reader's first row, while LeerPeriodos maps every row. Cleanup runs in a finally
 * block after each call.
 */
using System.Collections.Generic;

using System.Data;
using System.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using dsCore2.DataAccess;

using dsCore.Comun;
using lanbeTor.Entidades;

namespace lanbeTor.DataAccess
{
    /// <summary>
    /// Follows the BaseDataAccess pattern: each call sets the _cmd and _reader instance fields, so
    /// calls on one instance must not overlap.
    /// </summary>
    public class PeriodoDA : BaseDataAccess
    {
        public PeriodoDA(IConfiguration configuration)
        {
            _conexion = new SqlConnection(
               configuration.GetConnectionString("DefaultConnection"));
        }

        /// <summary>
        /// Sends the period as one XML string and returns the row the procedure sends back. If no
        /// row comes back, the result keeps its default values.
        /// </summary>
        public Periodo ProcesarPeriodo(Periodo periodo)
        {
            Periodo res = new Periodo();

            try
            {
                SqlParameter[] parameters = new SqlParameter[1];
                parameters[0] = new SqlParameter("PeriodoXML", Ayudas.SerializarACadenaXML(periodo));

                _cmd = SQLHelper.PrepareCommand(_conexion, null,
                    CommandType.StoredProcedure, "RRHH.Periodo_Procesar", parameters);
                // RellenarPeriodo must run after ExecuteReader and before the finally block,
                // because it reads the _reader field this call has just set.
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                //Rellenamos el periodo
                RellenarPeriodo(res);

            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        public List<Periodo> LeerPeriodos()
        {
            List<Periodo> res = new List<Periodo>();

            try
            {
                SqlParameter[] parameters = new SqlParameter[0];
                
                _cmd = SQLHelper.PrepareCommand(_conexion, null,
                    CommandType.StoredProcedure, "RRHH.LeerPeriodos", parameters);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                //Rellenamos todos los periodos
                while (_reader.Read())
                {
                    // Maps every row, and an empty result gives an empty list.
                    res.Add(new Periodo()
                    {
                        IDPeriodo = AsignaEntero("IDPeriodo"),
                        FechaIni = AsignaFecha("FechaIni"),
                        FechaFin = AsignaFecha("FechaFin"),
                        Activo = AsignaBool("Activo"),
                    });
                }

            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        public Periodo LeerPeriodoXId(int idPeriodo)
        {
            Periodo res = new Periodo();

            try
            {
                SqlParameter[] parameters = new SqlParameter[1];
                parameters[0] = new SqlParameter("@idPeriodo", idPeriodo);

                _cmd = SQLHelper.PrepareCommand(_conexion, null,
                    CommandType.StoredProcedure, "RRHH.LeerPeriodoXId", parameters);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                //Rellenamos el periodo
                RellenarPeriodo(res);

            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Needs _reader to be an open reader set by the caller. Only the first row is mapped and
        /// later rows are ignored; with no row, res is left untouched.
        /// </summary>
        private void RellenarPeriodo(Periodo res)
        {
            if (_reader.Read())
            {
                res.IDPeriodo = AsignaEntero("IDPeriodo");
                res.FechaIni = AsignaFecha("FechaIni");
                res.FechaFin = AsignaFecha("FechaFin");
                res.Activo = AsignaBool("Activo");
            }
        }
    }
}
