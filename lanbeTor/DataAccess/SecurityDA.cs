/*
 * Checks user credentials and reads a user's basic identity against the database named by
 * CoreConnection, while the other data-access classes here use DefaultConnection. The credential
 * check goes through the base class's EjecutarProcedimientoEscalar with a Procedimiento
 * descriptor. The user read prepares a command directly and maps one row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using lanbeTor.Entidades;
using dsCore.Seguridad;
using dsCore.Tipos;
using dsCore2.DataAccess;

namespace lanbeTor.DataAccess
{
    public class SecurityDA : BaseDataAccess
    {
        public SecurityDA(IConfiguration configuration)
        {
            _conexion = new SqlConnection(configuration.GetConnectionString("CoreConnection"));
        }

        /// <summary>
        /// Reports success only when the scalar result unboxes to a Guid; idUsuario is assigned on
        /// every path and is null on each failure path.
        /// </summary>
        public bool ChequearUsuarioyPassword (string nombreUsuario, string password, out Guid? idUsuario)
        {
            Procedimiento datos = new Procedimiento
            {
                NombreProcedimiento = "dbo.sp_Usuarios_VerificarUsuarioyPassword",
                ListaParametros = new List<ParametroProc>
                {
                    new ParametroProc{NombreParametro = "@usuario", TipoDato = typeof(string), TipoParametro = TTipoParametro.Entrada, Valor = nombreUsuario },
                    new ParametroProc{NombreParametro = "@password", TipoDato = typeof(string), TipoParametro = TTipoParametro.Entrada, Valor = password }
                }
            };

            var resultado = EjecutarProcedimientoEscalar(datos);
            if (resultado == null)
            {
                idUsuario = null;
                return false;
            }

            // A non-null result that is not a boxed Guid, such as an int or a string, makes the
            // cast throw, and the catch turns that into false.
            try
            {
                idUsuario = (Guid)resultado;
                return true;
            }
            catch
            {
                idUsuario = null;
                return false;
            }
            
        }

        /// <summary>
        /// With no matching row, the UserData created on entry is returned instead of null; with a
        /// row, only UserId and UserName are filled.
        /// </summary>
        public UserData LeerUsuarioXId(string userId)
        {
            UserData u = new UserData();
            try
            {
                SqlParameter[] sqlparam =
                {
                    new SqlParameter("@idUsuario", userId)
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, storedProc: "Aplicacion.Usuario_LeerXId", sqlparam);
                _reader = _cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);

                if (_reader.Read())
                {
                    u = new UserData
                    {
                        UserId = AsignaGuid("IdUsuario"),
                        UserName = AsignaCadena("NombreUsuario")
                    };
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
            return u;
        }
    }
}
