/*
 * Reads and writes HR email records through SQL Server stored procedures in the RRHH schema,
 * mapping result rows onto EmailRRHH objects. Every public method follows the same sequence: build
 * its SqlParameter array, prepare a stored-procedure command on the instance connection, open a
 * reader with CommandBehavior.CloseConnection, copy columns through the inherited Asigna helpers,
 * and call CerrarObjetosDeBaseDatos in a finally block. The connection, command and reader are
 * inherited instance fields that all methods share, so one instance must not run two of these
 * calls at once. Single-email results go through RellenarEmail, while the paged readers also read
 * a second result set holding the page count.
 */
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using lanbeTor.Entidades;
using dsCore.Comun;

namespace lanbeTor.DataAccess
{
	public class EmailDA : dsCore2.DataAccess.BaseDataAccess
	{
		/// <summary>
		/// Creates one SqlConnection from the DefaultConnection string and keeps it for the
		/// instance's lifetime. Every method reuses it, and CloseConnection closes it again
		/// whenever the reader is closed.
		/// </summary>
		public EmailDA(IConfiguration configuration)
		{
			_conexion = new SqlConnection(configuration.GetConnectionString("DefaultConnection"));
		}

        /// <summary>
        /// Este método procesa el contenido del objeto, es decir, hace el
        /// INSERT de un email si el ID de este es negativo, el UPDATE si
        /// el ID de este es positivo, y el DELETE de los IDs de Empleado
        /// Destino de este si la propiedad
        /// IdEmpleadosDestinoParaBorrar no está vacía.
        /// </summary>
        public EmailRRHH ProcesarEmail(EmailRRHH mail)
        {
			// Returned even when the procedure yields no row, in which case it keeps EmailRRHH's
			// default values, not those of the mail argument.
			EmailRRHH res = new EmailRRHH();
			try
			{
				// The whole entity goes to the procedure as one XML string, so any change to how
				// EmailRRHH serializes changes what the procedure receives.
				SqlParameter[] parametros = new SqlParameter[]
				{
					new SqlParameter("EmailXML", Ayudas.SerializarACadenaXML(mail))
				};
				_cmd = dsCore2.DataAccess.SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.Email_Procesar", parametros);
				_reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
				// The returned values, including the ID, come from the row the procedure sends
				// back, not from the mail argument.
				RellenarEmail(res);
			}
			finally
			{
				// Runs whether or not the command throws, so the reader and connection opened
				// above are released on every path.
				CerrarObjetosDeBaseDatos();
			}
			return res;
        }

        /// <summary>
        /// Método lee todos los Emails cuyo ID de Empleado (Emisor) es
        /// el especificado.
        /// </summary>
        public List<EmailRRHH> LeerEmailsXIdEmpleado(int idEmpleado)
        {
			List<EmailRRHH> res = new List<EmailRRHH>();
			try
			{
				SqlParameter[] parametros = new SqlParameter[]
				{
					new SqlParameter("@idEmpleado", idEmpleado)
				};
				_cmd = dsCore2.DataAccess.SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerEmailsXIdEmpleado", parametros);
				_reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
				// Each row becomes one EmailRRHH, so an employee with no emails yields an empty
				// list rather than null.
				while (_reader.Read())
				{
					// Every reader in this class maps the same eight columns. A column added to
					// the procedures must therefore be added to each of these initializers and to
					// RellenarEmail.
					EmailRRHH elem = new EmailRRHH
					{
						IDEmail = base.AsignaEntero("IDEmail"),
						IdEmpleado = base.AsignaEntero("IdEmpleado"),
						IdsEmpleadosDestino = base.AsignaCadena("IdsEmpleadosDestino"),
						IdsVerificados = base.AsignaCadena("IdsVerificados"),
						EmailsDestino = base.AsignaCadena("EmailsDestino"),
						Asunto = base.AsignaCadena("Asunto"),
						Mensaje = base.AsignaCadena("Mensaje"),
						FechaCreacion = base.AsignaFecha("FechaCreacion")
					};
					res.Add(elem);
				}
			}
			finally
			{
				CerrarObjetosDeBaseDatos();
			}
			return res;
		}

        /// <summary>
        /// Método que lee los correos recibidos no vistos de un empleado
        /// </summary>
        public List<EmailRRHH> LeerEmailsRecibidosSinVerXIdEmpleado(int idEmpleado)
        {
			List<EmailRRHH> res = new List<EmailRRHH>();
			try
			{
				SqlParameter[] parametros = new SqlParameter[]
				{
					new SqlParameter("@idEmpleado", idEmpleado)
				};
				_cmd = dsCore2.DataAccess.SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerEmailsRecibidosSinVerXIdEmpleado", parametros);
				_reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
				// The row mapping matches LeerEmailsXIdEmpleado. Which emails count as received
				// and unseen is decided entirely by the procedure.
				while (_reader.Read())
				{
					EmailRRHH elem = new EmailRRHH
					{
						IDEmail = base.AsignaEntero("IDEmail"),
						IdEmpleado = base.AsignaEntero("IdEmpleado"),
						IdsEmpleadosDestino = base.AsignaCadena("IdsEmpleadosDestino"),
						IdsVerificados = base.AsignaCadena("IdsVerificados"),
						EmailsDestino = base.AsignaCadena("EmailsDestino"),
						Asunto = base.AsignaCadena("Asunto"),
						Mensaje = base.AsignaCadena("Mensaje"),
						FechaCreacion = base.AsignaFecha("FechaCreacion")
					};
					res.Add(elem);
				}
			}
			finally
			{
				CerrarObjetosDeBaseDatos();
			}
			return res;
		}

        /// <summary>
        /// Método que lee la bandeja de entrada poniendo los elementos en
        /// páginas de máximo el tamaño que se indica.
        /// </summary>
        public PaginaEmail LeerBandejaEntradaEmailsPaginada(int idEmpleado, string fechaInicio, string fechaFin, int pagina, int tampag, string empleados, bool vistos)
        {
			PaginaEmail res = new PaginaEmail();
			List<EmailRRHH> listado = new List<EmailRRHH>();
			try
			{
				// The dates and empleados are passed as plain strings, so their format is whatever
				// RRHH.LeerBandejaEntradaEmailsPaginada expects. The bool vistos and the pagina
				// and tampag values are passed through unchanged.
				SqlParameter[] parametros = new SqlParameter[]
				{
					new SqlParameter("@idEmpleado", idEmpleado),
					new SqlParameter("@fechaInicio", fechaInicio),
					new SqlParameter("@fechaFin", fechaFin),
					new SqlParameter("@pagina", pagina),
					new SqlParameter("@tampag", tampag),
					new SqlParameter("@empleados", empleados),
					new SqlParameter("@vistos", vistos)
				};
				_cmd = dsCore2.DataAccess.SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerBandejaEntradaEmailsPaginada", parametros);
				_reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
				while (_reader.Read())
				{
					EmailRRHH elem = new EmailRRHH
					{
						IDEmail = base.AsignaEntero("IDEmail"),
						IdEmpleado = base.AsignaEntero("IdEmpleado"),
						IdsEmpleadosDestino = base.AsignaCadena("IdsEmpleadosDestino"),
						IdsVerificados = base.AsignaCadena("IdsVerificados"),
						EmailsDestino = base.AsignaCadena("EmailsDestino"),
						Asunto = base.AsignaCadena("Asunto"),
						Mensaje = base.AsignaCadena("Mensaje"),
						FechaCreacion = base.AsignaFecha("FechaCreacion")
					};
					listado.Add(elem);
				}
				// The procedure must return two result sets in this order: first the emails of the
				// requested page, then one row carrying PaginasTotales.
				_reader.NextResult();
				// If the second set has no row, neither PaginasTotales nor emails is assigned. The
				// page then keeps PaginaEmail's defaults even when emails were read above.
				if (_reader.Read())
				{
					res.PaginasTotales = base.AsignaEntero("PaginasTotales");
					res.emails = listado;
				}
			}
			finally
			{
				CerrarObjetosDeBaseDatos();
			}
			return res;
		}

        /// <summary>
        /// Método que lee todos los Emails cuyo ID de Empleado (Emisor) es
        /// el especificado.
        /// </summary>
        public PaginaEmail LeerEmailsXIdEmpleadoPaginado(int idEmpleado, string fechaInicio, string fechaFin, int pagina, int tampag)
        {
			PaginaEmail res = new PaginaEmail();
			List<EmailRRHH> listado = new List<EmailRRHH>();
			try
			{
				SqlParameter[] parametros = new SqlParameter[]
				{
					new SqlParameter("@idEmpleado", idEmpleado),
					new SqlParameter("@fechaInicio", fechaInicio),
					new SqlParameter("@fechaFin", fechaFin),
					new SqlParameter("@pagina", pagina),
					new SqlParameter("@tampag", tampag)
				};
				_cmd = dsCore2.DataAccess.SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerEmailsXIdEmpleadoPaginado", parametros);
				_reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
				while (_reader.Read())
				{
					EmailRRHH elem = new EmailRRHH
					{
						IDEmail = base.AsignaEntero("IDEmail"),
						IdEmpleado = base.AsignaEntero("IdEmpleado"),
						IdsEmpleadosDestino = base.AsignaCadena("IdsEmpleadosDestino"),
						IdsVerificados = base.AsignaCadena("IdsVerificados"),
						EmailsDestino = base.AsignaCadena("EmailsDestino"),
						Asunto = base.AsignaCadena("Asunto"),
						Mensaje = base.AsignaCadena("Mensaje"),
						FechaCreacion = base.AsignaFecha("FechaCreacion")
					};
					listado.Add(elem);
				}
				// This method uses the same two-result-set contract as the inbox query, so the
				// email list is attached only once the PaginasTotales row is found.
				_reader.NextResult();
				if (_reader.Read())
				{
					res.PaginasTotales = base.AsignaEntero("PaginasTotales");
					res.emails = listado;
				}
			}
			finally
			{
				CerrarObjetosDeBaseDatos();
			}
			return res;
		}

        /// <summary>
        /// Método lee un Emails por su ID.
        /// </summary>
        public EmailRRHH LeerEmailXId(int idEmail)
        {
			// An unknown idEmail returns this default instance rather than null.
			EmailRRHH res = new EmailRRHH();
			try
			{
				SqlParameter[] parametros = new SqlParameter[]
				{
					new SqlParameter("@idEmail", idEmail)
				};
				_cmd = dsCore2.DataAccess.SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerEmailXId", parametros);
				_reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
				RellenarEmail(res);
			}
			finally
			{
				CerrarObjetosDeBaseDatos();
			}
			return res;
		}
        /// <summary>
        /// Copies only the first row of the already executed reader into res. Further rows are
        /// ignored, and an empty result leaves res untouched. Callers open the reader before
        /// calling this and close it afterwards in their own finally block.
        /// </summary>
        private void RellenarEmail(EmailRRHH res)
        {
			if (_reader.Read())
			{
				res.IDEmail = base.AsignaEntero("IDEmail");
				res.IdEmpleado = base.AsignaEntero("IdEmpleado");
				res.IdsEmpleadosDestino = base.AsignaCadena("IdsEmpleadosDestino");
				res.IdsVerificados = base.AsignaCadena("IdsVerificados");
				res.EmailsDestino = base.AsignaCadena("EmailsDestino");
				res.Asunto = base.AsignaCadena("Asunto");
				res.Mensaje = base.AsignaCadena("Mensaje");
				res.FechaCreacion = base.AsignaFecha("FechaCreacion");
			}
		}


	}
}
