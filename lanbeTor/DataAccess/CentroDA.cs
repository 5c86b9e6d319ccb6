/*
 * Reads and saves work centres through RRHH stored procedures, mapping rows into Centro objects.
 * ProcesarCentro and LeerCentroXId share RellenarCentro, which reads one row from the inherited
 * _reader field. LeerCentros maps every row of a single result set. Each method calls
 * CerrarObjetosDeBaseDatos in finally.
 */
using System.Collections.Generic;
using lanbeTor.Entidades;
using Microsoft.Extensions.Configuration;
using System.Data;
using System.Data.SqlClient;
using static lanbeTor.Entidades.Centro;
using dsCore2.DataAccess;
using System.Data.Common;

namespace lanbeTor.DataAccess
{
    public class CentroDA:BaseDataAccess
    {
		/// <summary>
		/// Each instance gets one SqlConnection, from the DefaultConnection string.
		/// </summary>
		public CentroDA(IConfiguration configuration) : base()
		{
			_conexion = new SqlConnection(configuration.GetConnectionString("DefaultConnection"));
		}

        /// <summary>
        /// Serializes the centre to XML as the single CentroXML parameter. It returns a new Centro
        /// built from the first row returned, or a default Centro when no row comes back.
        /// </summary>
        public Centro ProcesarCentro(Centro centro)
        {
			Centro res = new Centro();
			try
			{
				SqlParameter[] prm = new SqlParameter[]
				{
					new SqlParameter("CentroXML", dsCore.Comun.Ayudas.SerializarACadenaXML(centro))
				};
				_cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.Centro_Procesar", prm);
				_reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
				RellenarCentro(res);
			}
			finally
			{
				CerrarObjetosDeBaseDatos();
			}
			return res;
		}

		public List<Centro> LeerCentros()
		{
			List<Centro> listaRes = new List<Centro>();
			try
			{
				SqlParameter[] prm = new SqlParameter[0];
				_cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerCentros", prm);
				_reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
				while (_reader.Read())
				{
					// IdCalendarioFestivo is read with AsignaEnteroNull, unlike the other integer
					// columns, so a centre can come back with no calendar.
					listaRes.Add(new Centro()
					{
						IDCentro = AsignaEntero("IDCentro"),
						Nombre = AsignaCadena("Nombre"),
						Direccion = AsignaCadena("Direccion"),
						Municipio = AsignaCadena("Municipio"),
						Provincia = AsignaCadena("Provincia"),
						IdCalendarioFestivo = AsignaEnteroNull("IdCalendarioFestivo")
                    });
				}
			}
			finally
			{
				CerrarObjetosDeBaseDatos();
			}
			return listaRes;
		}

		public Centro LeerCentroXId(int idCentro)
		{
			Centro res = new Centro();
			try
			{
				SqlParameter[] prm = new SqlParameter[1]
				{
					new SqlParameter("@idCentro", idCentro)
				};
				_cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerCentroXId", prm);
				_reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
				RellenarCentro(res);
			}
			finally
			{
				CerrarObjetosDeBaseDatos();
			}
			return res;
		}

		/// <summary>
		/// Reads only the first row and ignores any further rows. With no row, res stays as it was
		/// constructed.
		/// </summary>
		private void RellenarCentro(Centro res)
        {
			if (_reader.Read())
			{
				res.IDCentro = AsignaEntero("IDCentro");
				res.Nombre = AsignaCadena("Nombre");
				res.Direccion = AsignaCadena("Direccion");
				res.Municipio = AsignaCadena("Municipio");
				res.Provincia = AsignaCadena("Provincia");
				res.IdCalendarioFestivo = AsignaEnteroNull("IdCalendarioFestivo");
			}
		}
	}
}
