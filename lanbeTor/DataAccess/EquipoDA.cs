/*
 * Reads and writes team records through stored procedures, mapping result rows to Equipo objects.
 * Each public method builds a command on the inherited connection and stores it in the inherited
 * command and reader fields. It runs the command, maps the rows, and then always calls the shared
 * cleanup. ProcesarEquipo and LeerEquipoXId both use RellenarEquipo to fill one object from the
 * first row.
 */
using lanbeTor.Entidades;
using dsCore2.DataAccess;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace lanbeTor.DataAccess
{
    public class EquipoDA : BaseDataAccess
    {
        public EquipoDA(IConfiguration configuration)
        {
            // This one connection object is reused by every command this instance prepares.
            _conexion = new SqlConnection(configuration.GetConnectionString("DefaultConnection"));
        }
        public Equipo ProcesarEquipo(Equipo equipo) 
        {
            Equipo res = new Equipo();

            try
            {
                // The whole entity travels as a single XML string parameter.
                SqlParameter[] SQLParams = { new SqlParameter("EquipoXML", dsCore.Comun.Ayudas.SerializarACadenaXML(equipo)) };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.Equipo_Procesar", SQLParams);
                // With CloseConnection, closing the reader also closes the connection.
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                RellenarEquipo(res);
            }
            finally
            {
                // Runs whether or not the procedure or the mapping throws, and any exception still
                // reaches the caller.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }
        public List<Equipo> LeerEquipos() 
        {
            List<Equipo> res = new List<Equipo>();

            try
            {
                SqlParameter[] SQLParams = { };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerEquipos", SQLParams);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // Adds one Equipo per row, so a procedure returning no rows yields an empty list.
                while (_reader.Read())
                {
                    res.Add(new Equipo()
                    {
                        IDEquipo = AsignaEntero("IDEquipo"),
                        Nombre = AsignaCadena("Nombre"),
                    });
                }

            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }


            return res;
        }
        public Equipo LeerEquipoXId(int idEquipo)
        {
            Equipo res = new Equipo();

            try
            {
                SqlParameter[] SQLParams = { new SqlParameter("@idEquipo", idEquipo) };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerEquipoXId", SQLParams);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                RellenarEquipo(res);

            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }
        private void RellenarEquipo(Equipo res)
        {
            // Only the first row is read. When there is none, the caller's Equipo keeps its
            // default values.
            if (_reader.Read())
            {
                res.IDEquipo = AsignaEntero("IDEquipo");
                res.Nombre = AsignaCadena("Nombre");
            }
        }
    }
}
