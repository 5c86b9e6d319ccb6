/*
 * Reads and saves holiday calendars and their days through stored procedures in the RRHH schema,
 * mapping result rows into CalendarioFestivo and DiaFestivo objects. Each public method builds its
 * SqlParameter array, stores the command and reader in the inherited _cmd and _reader fields, and
 * calls CerrarObjetosDeBaseDatos in a finally block, so that call runs even when mapping throws.
 * ProcesarCalendarioFestivo and LeerCalendarioFestivoXId share RellenarCalendario, which expects
 * two result sets in order: the calendar header first, then its days.
 */
using System;
using System.Collections.Generic;
using lanbeTor.Entidades;
using Microsoft.Extensions.Configuration;
using System.Data;
using System.Data.SqlClient;
using static lanbeTor.Entidades.CalendarioFestivo;
using dsCore2.DataAccess;
using System.Data.Common;

namespace lanbeTor.DataAccess
{
    public class CalendarioFestivoDA:BaseDataAccess
    {
		/// <summary>
		/// The connection is built once per instance from the DefaultConnection string, and every
		/// call on this object reuses it.
		/// </summary>
		public CalendarioFestivoDA(IConfiguration configuration) : base()
		{
			_conexion = new SqlConnection(configuration.GetConnectionString("DefaultConnection"));
		}

        /// <summary>
        /// Sends the whole calendario as one XML string. The result is a new object filled from
        /// what the procedure returns, not the instance passed in, and it keeps its default values
        /// if no header row comes back.
        /// </summary>
        public CalendarioFestivo ProcesarCalendarioFestivo(CalendarioFestivo calendario)
        {
			CalendarioFestivo res = new CalendarioFestivo();
			try
			{
				SqlParameter[] prm = new SqlParameter[]
				{
					new SqlParameter("CalendarioXML", dsCore.Comun.Ayudas.SerializarACadenaXML(calendario))
				};
				_cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.CalendarioFestivo_Procesar", prm);
				// CommandBehavior.CloseConnection ties the closing of the connection to the
				// closing of the reader.
				_reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
				RellenarCalendario(res);
			}
			finally
			{
				CerrarObjetosDeBaseDatos();
			}
			return res;
		}

		public List<CalendarioFestivo> LeerCalendariosFestivos()
		{
			List<CalendarioFestivo> listaRes = new List<CalendarioFestivo>();
			try
			{
				SqlParameter[] prm = new SqlParameter[0];
				_cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerCalendariosFestivos", prm);
				_reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
				while (_reader.Read())
				{
					CalendarioFestivo calendario = new CalendarioFestivo()
					{
						IDCalendarioFestivo = AsignaEntero("IDCalendarioFestivo"),
						IdPeriodo = AsignaEntero("IdPeriodo"),
						Descripcion = AsignaCadena("Descripcion")
					};
					listaRes.Add(calendario);
				}
			}
			finally
			{
				CerrarObjetosDeBaseDatos();
			}
			return listaRes;
		}

		public List<DiaFestivo> LeerFestivosXFecha(int idEmpleado, DateTime fechaIni, DateTime fechaFin)
		{
			List<DiaFestivo> listaRes = new List<DiaFestivo>();
			try
			{
				SqlParameter[] prm = new SqlParameter[3]
				{
					new SqlParameter("@idEmpleado", idEmpleado),
					new SqlParameter("@fecha", fechaIni),
					new SqlParameter("@fecha2", fechaFin)
				};
				_cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerFestivosXFecha", prm);
				_reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
				while (_reader.Read())
				{
					DiaFestivo festivo = new DiaFestivo()
					{
						IDDiaFestivo = AsignaEntero("IDDiaFestivo"),
						IdCalendarioFestivo = AsignaEntero("IdCalendarioFestivo"),
						Descripcion = AsignaCadena("Descripcion"),
						FechaInicio = AsignaFecha("FechaInicio"),
						FechaFin = AsignaFecha("FechaFin")
					};
					listaRes.Add(festivo);
				}
			}
			finally
			{
				CerrarObjetosDeBaseDatos();
			}
			return listaRes;
		}

		/// <summary>
		/// Has the same two-result-set shape as ProcesarCalendarioFestivo. An id with no header row
		/// gives a default calendar, but any day rows returned are still added to it.
		/// </summary>
		public CalendarioFestivo LeerCalendarioFestivoXId(int id)
        {
			CalendarioFestivo res = new CalendarioFestivo();
			try
			{
				SqlParameter[] prm = new SqlParameter[1]
				{
					new SqlParameter("@id", id)
				};
				_cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerCalendarioFestivoXId", prm);
				_reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
				RellenarCalendario(res);
			}
			finally
			{
				CerrarObjetosDeBaseDatos();
			}
			return res;
		}

		/// <summary>
		/// Reads at most one header row. It must call NextResult before the loop because the day
		/// rows come in the second result set; without that call the loop would keep reading the
		/// header set. Days are added even when no header row was found.
		/// </summary>
		private void RellenarCalendario(CalendarioFestivo res)
        {
			if (_reader.Read())
			{
				res.IDCalendarioFestivo = AsignaEntero("IDCalendarioFestivo");
				res.IdPeriodo = AsignaEntero("IdPeriodo");
				res.Descripcion = AsignaCadena("Descripcion");
			}
			_reader.NextResult();
			while (_reader.Read())// bucle para rellenar festivos
            {
				DiaFestivo festivo = new DiaFestivo
				{
					IDDiaFestivo = AsignaEntero("IDDiaFestivo"),
					IdCalendarioFestivo = AsignaEntero("IdCalendarioFestivo"),
					Descripcion = AsignaCadena("Descripcion"),
					FechaInicio = AsignaFecha("FechaInicio"),
					FechaFin = AsignaFecha("FechaFin")
				};
				res.ListaFestivos.Add(festivo);
			}
		}
    }
}
