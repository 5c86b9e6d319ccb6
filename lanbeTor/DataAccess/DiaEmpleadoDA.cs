/*
 * Saves and reads single DiaEmpleado records through RRHH stored procedures. Both public methods
 * hand their reader to RellenarDiaEmpleado and finish with CerrarObjetosDeBaseDatos in a finally
 * block.
 */
using lanbeTor.Entidades;
using Microsoft.Extensions.Configuration;
using System.Data;
using System.Data.SqlClient;
using static lanbeTor.Entidades.DiaEmpleado;
using dsCore2.DataAccess;
using System.Data.Common;

namespace lanbeTor.DataAccess
{
    public class DiaEmpleadoDA:BaseDataAccess
    {
		public DiaEmpleadoDA(IConfiguration configuration) : base()
		{
			_conexion = new SqlConnection(configuration.GetConnectionString("DefaultConnection"));
		}

		/// <summary>
		/// The record is sent as one DiaEmpleadoXML string. The result is a new DiaEmpleado read
		/// back from the first row returned, not the argument passed in.
		/// </summary>
		public DiaEmpleado ProcesarDiaEmpleado(DiaEmpleado diaEmpleado)
		{
			DiaEmpleado res = new DiaEmpleado();
			try
			{
				SqlParameter[] prm = new SqlParameter[]
				{
					new SqlParameter("DiaEmpleadoXML", dsCore.Comun.Ayudas.SerializarACadenaXML(diaEmpleado))
				};
				_cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.DiasEmpleado_Procesar", prm);
				_reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
				RellenarDiaEmpleado(res);
			}
			finally
			{
				CerrarObjetosDeBaseDatos();
			}
			return res;
		}

		public DiaEmpleado LeerDiaEmpleadoXId(int idDiaEmpleado)
		{
			DiaEmpleado res = new DiaEmpleado();
			try
			{
				SqlParameter[] prm = new SqlParameter[1]
				{
					new SqlParameter("@idDiaEmpleado", idDiaEmpleado)
				};
				_cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerDiaEmpleadoXId", prm);
				_reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
				RellenarDiaEmpleado(res);
			}
			finally
			{
				CerrarObjetosDeBaseDatos();
			}
			return res;
		}

		/// <summary>
		/// Maps only the first row of the first result set. With no row, res stays as it was
		/// constructed, and any later rows or result sets are ignored.
		/// </summary>
		private void RellenarDiaEmpleado(DiaEmpleado res)
        {
			if (_reader.Read())
			{
				res.IDDiaEmpleado = AsignaEntero("IDDiaEmpleado");
				res.IdEmpleado = AsignaEntero("IdEmpleado");
				res.IdTipo = AsignaEntero("IdTipo");
				res.IdPeriodo = AsignaEntero("IdPeriodo");
				res.DiasMin = AsignaEntero("DiasMin");
				res.DiasMax = AsignaEntero("DiasMax");
				res.DiasPend = AsignaEntero("DiasPend");
				res.DiasUsados = AsignaEntero("DiasUsados");
				res.Informativa = AsignaBool("Informativa");

			}
		}
    }
}
