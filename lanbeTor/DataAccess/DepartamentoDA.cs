/*
 * Reads and saves departments through RRHH stored procedures and attaches Rol objects to each
 * Departamento. Both read paths expect two result sets in a fixed order: every role row first,
 * then the department rows. LeerDepartamentos matches roles to each department by parsing its
 * comma-separated Roles text. RellenarDepartamento, used by ProcesarDepartamento and
 * LeerDepartamentoXId, assigns the complete role list to the single department it reads. All
 * public methods work through the inherited _cmd and _reader fields and finish with
 * CerrarObjetosDeBaseDatos in a finally block.
 */
using System;
using System.Collections.Generic;
using lanbeTor.Entidades;
using Microsoft.Extensions.Configuration;
using System.Data;
using System.Data.SqlClient;
using dsCore2.DataAccess;
using System.Data.Common;
using System.Linq;

namespace lanbeTor.DataAccess
{
    public class DepartamentoDA:BaseDataAccess
    {
		/// <summary>
		/// Each instance gets one SqlConnection, from the DefaultConnection string, and every call
		/// reuses it.
		/// </summary>
		public DepartamentoDA(IConfiguration configuration) : base()
		{
			_conexion = new SqlConnection(configuration.GetConnectionString("DefaultConnection"));
		}

        /// <summary>
        /// The department is sent whole as the DepartamentoXML string. The returned object is a new
        /// one filled by RellenarDepartamento, so the procedure must answer with the roles set
        /// followed by the department set.
        /// </summary>
        public Departamento ProcesarDepartamento(Departamento departamento)
        {
			Departamento res = new Departamento();
			try
			{
				SqlParameter[] prm = new SqlParameter[1]
				{
					new SqlParameter("DepartamentoXML", dsCore.Comun.Ayudas.SerializarACadenaXML(departamento))
				};
				_cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.Departamento_Procesar", prm);
				_reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
				RellenarDepartamento(res);
			}
			finally
			{
				CerrarObjetosDeBaseDatos();
			}
			return res;
		}

		public List<Departamento> LeerDepartamentos()
		{
			List<Departamento> res = new List<Departamento>();
			try
			{
				SqlParameter[] prm = new SqlParameter[0];
				_cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerDepartamentos", prm);
				_reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
				// Roles are collected into a local list first, so each department row can pick its
				// own roles from it without another query.
				List<Rol> roles = new List<Rol>();
				// Each role row becomes one Rol, with its permission and activity flags read
				// through AsignaBool.
				while (_reader.Read()) // roles
                {
					Rol r = new Rol()
					{
						IDRol = AsignaEntero("IDRol"),
						Descripcion = AsignaCadena("Descripcion"),
						RecibeNotificacion = AsignaBool("RecibeNotificacion"),
						PerfilPublicoVerSub = AsignaBool("PerfilPublicoVerSub"),
						PerfilPublicoEditSub = AsignaBool("PerfilPublicoEditSub"),
						PerfilPublicoEditIndividual = AsignaBool("PerfilPublicoEditIndividual"),
						PerfilPublicoVerTodos = AsignaBool("PerfilPublicoVerTodos"),
						PerfilPublicoEditTodos = AsignaBool("PerfilPublicoEditTodos"),
						InfoRRHHVerSub = AsignaBool("InfoRRHHVerSub"),
						InfoRRHHEditSub = AsignaBool("InfoRRHHEditSub"),
						InfoRRHHEditIndividual = AsignaBool("InfoRRHHEditIndividual"),
						InfoRRHHVerTodos = AsignaBool("InfoRRHHVerTodos"),
						InfoRRHHEditTodos = AsignaBool("InfoRRHHEditTodos"),
						DatosPersoVerSub = AsignaBool("DatosPersoVerSub"),
						DatosPersoEditSub = AsignaBool("DatosPersoEditSub"),
						DatosPersoEditIndividual = AsignaBool("DatosPersoEditIndividual"),
						DatosPersoVerTodos = AsignaBool("DatosPersoVerTodos"),
						DatosPersoEditTodos = AsignaBool("DatosPesoEditTodos"),
						NominaVerSub = AsignaBool("NominaVerSub"),
						NominaEditSub = AsignaBool("NominaEditSub"),
						NominaEditIndividual = AsignaBool("NominaEditIndividual"),
						NominaVerTodos = AsignaBool("NominaVerTodos"),
						NominaEditTodos = AsignaBool("NominaEditTodos"),
						DatosBancaVerSub = AsignaBool("DatosBancaVerSub"),
						DatosBancaEditSub = AsignaBool("DatosBancaEditSub"),
						DatosBancaEditIndividual = AsignaBool("DatosBancaEditIndividual"),
						DatosBancaVerTodos = AsignaBool("DatosBancaVerTodos"),
						DatosBancaEditTodos = AsignaBool("DatosBancaEditTodos"),
						EditRoles = AsignaBool("EditRoles"),
						EditDepartamentos = AsignaBool("EditDepartamentos"),
						EditCentros = AsignaBool("EditCentros"),
						EditTipoSolicitud = AsignaBool("EditTipoSolicitud"),
						EditEquipos = AsignaBool("EditEquipos"),
						CrearEmpleado = AsignaBool("CrearEmpleado"),
						EditPeriodos = AsignaBool("EditPeriodos"),
						EditTurnos = AsignaBool("EditTurnos"),
						EditTiempos = AsignaBool("EditTiempos"),
						EditTerminales = AsignaBool("EditTerminales"),
						Activo = AsignaBool("Activo"),
					};
					roles.Add(r);
                }
				// Moves to the second result set; without this call the department loop would read
				// role rows.
				_reader.NextResult();
				while (_reader.Read()) // departamentos
				{
					Departamento departamento = new Departamento()
					{
						IDDepartamento = AsignaEntero("IDDepartamento"),
						Descripcion = AsignaCadena("Descripcion"),
						Roles = AsignaCadena("Roles"),
						IdResponsable = AsignaEntero("IdResponsable"),
						RecibeNotificacion = AsignaBool("RecibeNotificacion"),
						Activo = AsignaBool("Activo")
					};
					// Roles holds role ids as comma-separated text. For "1,3" the split gives "1"
					// and "3", and FindAll keeps the roles whose IDRol text equals one of those
					// exactly: roles 1 and 3, in the order of the first result set. An id with no
					// matching role row is simply left out.
					string[] arrayRoles = departamento.Roles.Split(",");
					List<string> rolesList = arrayRoles.ToList();
					//complica la cosa porque es una lista dentro de una lista
					departamento.ListaRoles = roles.FindAll(f => rolesList.Exists(e => e == f.IDRol.ToString())).ToList();
					res.Add(departamento);
				}
			}
			finally
			{
				CerrarObjetosDeBaseDatos();
			}
			return res;
		}

		/// <summary>
		/// Has the same two-result-set shape as ProcesarDepartamento. An id with no department row
		/// gives a default Departamento whose ListaRoles is not set here.
		/// </summary>
		public Departamento LeerDepartamentoXId(int idDepartamento)
		{
			Departamento res = new Departamento();
			try
			{
				SqlParameter[] prm = new SqlParameter[1]
				{
					new SqlParameter("@idDepartamento", idDepartamento)
				};
				_cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.LeerDepartamentoXId", prm);
				_reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
				RellenarDepartamento(res);
			}
			finally
			{
				CerrarObjetosDeBaseDatos();
			}
			return res;
		}

		/// <summary>
		/// Collects every row of the first result set as roles, then fills res from the first row
		/// of the second set.
		/// </summary>
		private void RellenarDepartamento(Departamento res)
        {
			List<Rol> roles = new List<Rol>();
			while (_reader.Read()) // roles
			{
				Rol r = new Rol()
				{
					IDRol = AsignaEntero("IDRol"),
					Descripcion = AsignaCadena("Descripcion"),
					RecibeNotificacion = AsignaBool("RecibeNotificacion"),
					PerfilPublicoVerSub = AsignaBool("PerfilPublicoVerSub"),
					PerfilPublicoEditSub = AsignaBool("PerfilPublicoEditSub"),
					PerfilPublicoEditIndividual = AsignaBool("PerfilPublicoEditIndividual"),
					PerfilPublicoVerTodos = AsignaBool("PerfilPublicoVerTodos"),
					PerfilPublicoEditTodos = AsignaBool("PerfilPublicoEditTodos"),
					InfoRRHHVerSub = AsignaBool("InfoRRHHVerSub"),
					InfoRRHHEditSub = AsignaBool("InfoRRHHEditSub"),
					InfoRRHHEditIndividual = AsignaBool("InfoRRHHEditIndividual"),
					InfoRRHHVerTodos = AsignaBool("InfoRRHHVerTodos"),
					InfoRRHHEditTodos = AsignaBool("InfoRRHHEditTodos"),
					DatosPersoVerSub = AsignaBool("DatosPersoVerSub"),
					DatosPersoEditSub = AsignaBool("DatosPersoEditSub"),
					DatosPersoEditIndividual = AsignaBool("DatosPersoEditIndividual"),
					DatosPersoVerTodos = AsignaBool("DatosPersoVerTodos"),
					DatosPersoEditTodos = AsignaBool("DatosPesoEditTodos"),
					NominaVerSub = AsignaBool("NominaVerSub"),
					NominaEditSub = AsignaBool("NominaEditSub"),
					NominaEditIndividual = AsignaBool("NominaEditIndividual"),
					NominaVerTodos = AsignaBool("NominaVerTodos"),
					NominaEditTodos = AsignaBool("NominaEditTodos"),
					DatosBancaVerSub = AsignaBool("DatosBancaVerSub"),
					DatosBancaEditSub = AsignaBool("DatosBancaEditSub"),
					DatosBancaEditIndividual = AsignaBool("DatosBancaEditIndividual"),
					DatosBancaVerTodos = AsignaBool("DatosBancaVerTodos"),
					DatosBancaEditTodos = AsignaBool("DatosBancaEditTodos"),
					EditRoles = AsignaBool("EditRoles"),
					EditDepartamentos = AsignaBool("EditDepartamentos"),
					EditCentros = AsignaBool("EditCentros"),
					EditTipoSolicitud = AsignaBool("EditTipoSolicitud"),
					EditEquipos = AsignaBool("EditEquipos"),
					CrearEmpleado = AsignaBool("CrearEmpleado"),
					EditPeriodos = AsignaBool("EditPeriodos"),
					EditTurnos = AsignaBool("EditTurnos"),
					EditTiempos = AsignaBool("EditTiempos"),
					EditTerminales = AsignaBool("EditTerminales"),
					Activo = AsignaBool("Activo"),
				};
				roles.Add(r);
			}
			// NextResult switches from the roles set to the department set, so the order of these
			// two reads must match the order of the procedure's output.
			_reader.NextResult();
			if (_reader.Read()) // departamento
			{
				res.IDDepartamento = AsignaEntero("IDDepartamento");
				res.Descripcion = AsignaCadena("Descripcion");
				res.Roles = AsignaCadena("Roles");
				res.RecibeNotificacion = AsignaBool("RecibeNotificacion");
				res.IdResponsable = AsignaEntero("IdResponsable");
				res.Activo = AsignaBool("Activo");
				// Unlike LeerDepartamentos, this assigns the whole role list without filtering by
				// Roles, so the procedure decides which roles appear here. With no department row,
				// the collected roles are dropped.
				res.ListaRoles = roles;
			}
		}
	}
}
