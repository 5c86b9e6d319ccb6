using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace dsCore2.DataAccess
{
    public class SQLHelper
    {
        #region ExecuteNonQuery
        /// <summary>
        /// Ejecuta una sentencia sql sin resultado
        /// </summary>
        /// <param name="cmd">DbCommand que contiene CommantText, CommandType, parámetros </param>
        /// <returns> Número de filas afectadas</returns>
        public static int ExecuteNonQuery(DbCommand cmd)
        {
            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Ejecuta una sentencia sql sin resultado
        /// </summary>
        /// <param name="conn">SqlConnection</param>
        /// <param name="cmdType">CommandType </param>
        /// <param name="cmdText">CommandText </param>
        /// <param name="cmdParms">Parámetros </param>
        /// <returns>Número de filas afectadas</returns>
        public static int ExecuteNonQuery(SqlConnection conn, CommandType cmdType, string cmdText, SqlParameter[] cmdParms)
        {
            using (conn)
            {
                SqlCommand cmd = (SqlCommand)PrepareCommand(conn, null, cmdType, cmdText, cmdParms, 0);
                return cmd.ExecuteNonQuery();
            }
        }
        #endregion ExecuteNonQuery
        #region ExecuteReader
        /// <summary>
        /// Ejecuta una Select-Sentence que devuelve un DataReader
        /// </summary>
        /// <param name="cmd">DbCommand</param>
        /// <returns>IDataReader</returns>
        public static IDataReader ExecuteReader(DbCommand cmd)
        {
            return cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }
        #endregion ExecuteReader
        #region ExecuteScalar

        /// <summary>
        /// Ejecuta la sentencia sql que devuelve una columna
        /// </summary>
        /// <param name="cmd">DbCommand</param>
        public static object ExecuteScalar(DbCommand cmd)
        {
            object devolver = cmd.ExecuteScalar();
            cmd.Parameters.Clear();
            return devolver;
        }

        #endregion ExecuteScalar
        #region Metodos Privados

        #region PrepareCommand
        /// <summary>
        /// Este método se utiliza para preparar un comando SQL
        /// </summary>
        /// <param name="conn">Parámetros connection</param>
        /// <param name="trans">Parámetros transaction</param>
        /// <param name="cmdType">Parámetros tipo de comando</param>
        /// <param name="storedProc">Texto del comando</param>
        /// <param name="commandParameters">Parámetros</param>
        /// <returns></returns>
        public static DbCommand PrepareCommand(SqlConnection conn, SqlTransaction trans, CommandType cmdType, string storedProc, SqlParameter[] commandParameters = null, int timeOut = 0)
        {
            if (conn.State != ConnectionState.Open)
                conn.Open();

            SqlCommand cmd = conn.CreateCommand();
            cmd.Connection = conn;
            cmd.CommandText = storedProc;

            if (trans != null)
                cmd.Transaction = trans;

            cmd.CommandType = cmdType;

            if (commandParameters != null)
            {
                AttachParameters(cmd, commandParameters);
            }

            cmd.CommandTimeout = timeOut;
            return cmd;
        }
        #endregion

        private static void AttachParameters(SqlCommand command, SqlParameter[] commandParameters)
        {
            foreach (SqlParameter p in commandParameters)
            {
                if ((p.Direction == ParameterDirection.InputOutput) && (p.Value == null))
                    p.Value = DBNull.Value;

                command.Parameters.Add(p);
            }
        }
        #endregion Metodos Privados


    }
}
