/*
 * Reads and writes role records through stored procedures, turning each result row into a Rol made
 * of an identifier, a description and a set of boolean permission flags. Every public method
 * follows the same sequence: build a SqlParameter array, prepare a stored-procedure command on the
 * shared _conexion, open a reader on it, map rows, then call CerrarObjetosDeBaseDatos in a finally
 * block. Single-row reads go through RellenarRol, while LeerRoles maps its rows inline with the
 * same column names. The _cmd and _reader fields are instance state that each call overwrites, so
 * one instance is meant to run one query at a time.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using lanbeTor.Entidades;
using dsCore.Comun;
using dsCore2.DataAccess;

namespace lanbeTor.DataAccess
{
    /// <summary>
    /// The _conexion, _cmd and _reader fields and the Asigna* column readers come from
    /// BaseDataAccess, and every method here stores its command and reader in those shared fields.
    /// </summary>
    public class RolDA : BaseDataAccess
    {
        /// <summary>
        /// The connection is built once per instance from the DefaultConnection string and is
        /// reused by every method; no query runs here.
        /// </summary>
        public RolDA(IConfiguration configuration)
        {
            _conexion = new SqlConnection(configuration.GetConnectionString("DefaultConnection"));
        }

        /// <summary>
        /// Sends the whole role as one XML string, produced by Ayudas.SerializarACadenaXML, in the
        /// single RolXML parameter. The returned Rol is built from the procedure's first result
        /// row, not copied from the argument; if no row comes back, the caller gets a Rol left as
        /// constructed.
        /// </summary>
        public Rol ProcesarRol(Rol rol)
        {
            // Starting from a fresh Rol means a result with no rows still returns a non-null
            // object.
            Rol res = new Rol();
            try
            {
                SqlParameter[] sqlparam = {
                    new SqlParameter("RolXML", Ayudas.SerializarACadenaXML(rol)), 
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, storedProc: "RRHH.Rol_Procesar", sqlparam);
                // CloseConnection ties the connection to the reader, so closing the reader also
                // closes _conexion.
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                RellenarRol(res);
            }
            finally
            {
                // Because this sits in finally, the command and reader are released even when
                // execution or mapping throws; with no catch, the exception still reaches the
                // caller.
                CerrarObjetosDeBaseDatos();
            }
            return res;
        }

        /// <summary>
        /// Returns one Rol for each row of RRHH.LeerRoles, so an empty result set gives an empty
        /// list and never null. The column mapping here repeats RellenarRol field for field, so a
        /// column that is added or renamed must be changed in both places.
        /// </summary>
        public List<Rol> LeerRoles()
        {
            List<Rol> res = new List<Rol>();
            try
            {
                // The procedure takes no arguments, so an empty array is passed instead of null.
                SqlParameter[] sqlparam =
                {
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, storedProc: "RRHH.LeerRoles", sqlparam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (_reader.Read())
                {
                    res.Add(new Rol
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
                        DatosPersoEditTodos = AsignaBool("DatosPersoEditTodos"),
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
                        EditTiempos = AsignaBool("EditTiempos"),
                        EditTurnos = AsignaBool("EditTurnos"),
                        EditTerminales = AsignaBool("EditTerminales"),
                        Activo = AsignaBool("Activo")
                    });
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
            return res;
        }

        public Rol LeerRolXId(int idRol)
        {
            Rol res = new Rol();
            try
            {
                SqlParameter[] sqlparam =
                {
                    new SqlParameter("@idRol", idRol),
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, storedProc: "RRHH.LeerRolXId", sqlparam);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                // Only the first row is mapped; any further rows in the result are ignored.
                RellenarRol(res);
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
            return res;
        }
        
        /// <summary>
        /// Advances the reader once and copies the current row into the caller's Rol, so it expects
        /// _reader to have just been opened. With no row the object is left untouched, which is how
        /// ProcesarRol and LeerRolXId return a default Rol instead of null.
        /// </summary>
        private void RellenarRol(Rol res)
        {
            if (_reader.Read())
            {
                res.IDRol = AsignaEntero("IDRol");
                res.Descripcion = AsignaCadena("Descripcion");
                res.RecibeNotificacion = AsignaBool("RecibeNotificacion");
                res.PerfilPublicoVerSub = AsignaBool("PerfilPublicoVerSub");
                res.PerfilPublicoEditSub = AsignaBool("PerfilPublicoEditSub");
                res.PerfilPublicoEditIndividual = AsignaBool("PerfilPublicoEditIndividual");
                res.PerfilPublicoVerTodos = AsignaBool("PerfilPublicoVerTodos");
                res.PerfilPublicoEditTodos = AsignaBool("PerfilPublicoEditTodos");
                res.InfoRRHHVerSub = AsignaBool("InfoRRHHVerSub");
                res.InfoRRHHEditSub = AsignaBool("InfoRRHHEditSub");
                res.InfoRRHHEditIndividual = AsignaBool("InfoRRHHEditIndividual");
                res.InfoRRHHVerTodos = AsignaBool("InfoRRHHVerTodos");
                res.InfoRRHHEditTodos = AsignaBool("InfoRRHHEditTodos");
                res.DatosPersoVerSub = AsignaBool("DatosPersoVerSub");
                res.DatosPersoEditSub = AsignaBool("DatosPersoEditSub");
                res.DatosPersoEditIndividual = AsignaBool("DatosPersoEditIndividual");
                res.DatosPersoVerTodos = AsignaBool("DatosPersoVerTodos");
                res.DatosPersoEditTodos = AsignaBool("DatosPersoEditTodos");
                res.NominaVerSub = AsignaBool("NominaVerSub");
                res.NominaEditSub = AsignaBool("NominaEditSub");
                res.NominaEditIndividual = AsignaBool("NominaEditIndividual");
                res.NominaVerTodos = AsignaBool("NominaVerTodos");
                res.NominaEditTodos = AsignaBool("NominaEditTodos");
                res.DatosBancaVerSub = AsignaBool("DatosBancaVerSub");
                res.DatosBancaEditSub = AsignaBool("DatosBancaEditSub");
                res.DatosBancaEditIndividual = AsignaBool("DatosBancaEditIndividual");
                res.DatosBancaVerTodos = AsignaBool("DatosBancaVerTodos");
                res.DatosBancaEditTodos = AsignaBool("DatosBancaEditTodos");
                res.EditRoles = AsignaBool("EditRoles");
                res.EditDepartamentos = AsignaBool("EditDepartamentos");
                res.EditCentros = AsignaBool("EditCentros");
                res.EditTipoSolicitud = AsignaBool("EditTipoSolicitud");
                res.EditEquipos = AsignaBool("EditEquipos");
                res.CrearEmpleado = AsignaBool("CrearEmpleado");
                res.EditPeriodos = AsignaBool("EditPeriodos");
                res.EditTiempos = AsignaBool("EditTiempos");
                res.EditTurnos = AsignaBool("EditTurnos");
                res.EditTerminales = AsignaBool("EditTerminales");
                res.Activo = AsignaBool("Activo");
            }
        }

    }
}
