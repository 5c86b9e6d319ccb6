/*
 * Issues, validates and refreshes session tokens, and loads a user's company settings and mail
 * accounts. Token writes and credential checks go through the base class's Procedimiento-based
 * helpers. ValidarToken, PruebaConexion and both LeerInformacionUsuario overloads open their own
 * SqlConnection inside a using block. The token lifetime in seconds is read from
 * Configuracion:CaducidadToken whenever it is needed: by GenerarToken when a token is created and
 * by ValidarToken when one is extended. ValidarToken calls ActualizarToken, so a successful
 * validation writes the new end time back to the database.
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
    public class SeguridadDA : BaseDataAccess
    {
        /// <summary>
        /// Kept so that per-call connection strings and the token lifetime can be read after
        /// construction.
        /// </summary>
        readonly IConfiguration _configuration;

        public SeguridadDA(IConfiguration configuration)
        {
             _configuration = configuration;
            _conexion = new SqlConnection(configuration.GetConnectionString("DefaultConnection"));
        }

        /// <summary>
        /// Builds a token with a fresh random Autorizacion Guid and an end time CaducidadToken
        /// seconds after its start, then stores it through sp_TokenGenerar as an XML parameter. It
        /// returns the token only when the store call returns exactly 1; any other result gives
        /// null.
        /// </summary>
        public Token GenerarToken(Guid idUsuario)
        {
            //Vamos a marcar la hora en UTC
            DateTime dt = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc);
            String CaducidadToken = _configuration["Configuracion:CaducidadToken"];
            DateTime dtfin = dt.AddSeconds(Convert.ToDouble(CaducidadToken));
            Token tok = new Token
            {
                IdUsuario = idUsuario,
                Autorizacion = Guid.NewGuid(),
                FechaInicio = dt,
                FechaFin = dtfin
            };

            var datos = new Procedimiento
            {
                NombreProcedimiento = "sp_TokenGenerar",
                ListaParametros = new List<ParametroProc>
                {
                    new ParametroProc{NombreParametro = "@token", TipoDato = typeof(object), TipoParametro = TTipoParametro.Xml, Valor = tok }
                }
            };

            if (EjecutarProcedimientoAlmacenado(datos) != 1)
            {
                return null;
            }
            else
            {
                return tok;
            }
        }

        /// <summary>
        /// Looks up the token by its authorization string and returns true when it exists and has
        /// not ended, extending its end time as a side effect. A missing row or an expired token
        /// returns false without any write.
        /// </summary>
        public bool ValidarToken(string tokenAut)
        {
            Token tok = null;
            // A connection of its own is used here instead of _conexion, and the using block
            // disposes it after the finally cleanup has run.
            using (SqlConnection sqlCon = new SqlConnection(_configuration.GetConnectionString("DefaultConnection")))
            {
                SqlParameter[] sqlparam =
                {
                    new SqlParameter("@autorizacion", tokenAut)
                };

                try
                {
                    _cmd = SQLHelper.PrepareCommand(sqlCon, null, CommandType.StoredProcedure, storedProc: "sp_TokenValidar", sqlparam);
                    _reader = _cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    if (_reader.Read())
                    {
                        tok = new Token
                        {
                            IdUsuario = AsignaGuid("IdUsuario"),
                            Autorizacion = AsignaGuid("Autorizacion"),
                            FechaInicio = AsignaFecha("Inicio"),
                            FechaFin = AsignaFechaNull("Fin")
                        };
                    }
                }
                finally
                {
                    CerrarObjetosDeBaseDatos();
                }
            }

            if (tok != null)
            {
                DateTime ahora = DateTime.Now;
                // The check includes the end instant: a token checked at exactly FechaFin still
                // passes.
                if (!(ahora > tok.FechaFin))
                {
                    // The extension counts from now; for example, with 3600 seconds, a token
                    // ending at 10:00 checked at 9:30 becomes valid until 10:30.
                    tok.FechaFin = ahora.AddSeconds(Convert.ToDouble(_configuration["Configuracion:CaducidadToken"]));
                    // The new end time is stored before returning, and once that call completes
                    // the method returns true whatever value the update procedure gave.
                    ActualizarToken(tok);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs Aplicacion.PruebaConexion with no parameters as a reachability check. LocalCon is 1
        /// on every normal return, whether or not a row comes back; a connection or procedure
        /// failure surfaces as an exception, since there is no catch.
        /// </summary>
        public ParamUsu PruebaConexion()
        {
            ParamUsu pUsu = new ParamUsu { LocalCon = 1 };

            using (SqlConnection sqlCon = new SqlConnection(_configuration.GetConnectionString("DefaultConnection")))
            {
                try
                {
                    _cmd = SQLHelper.PrepareCommand(sqlCon, null, CommandType.StoredProcedure, storedProc: "Aplicacion.PruebaConexion", null);           
                    _reader = _cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    if (_reader.Read())
                    {
                        pUsu.LocalCon = 1;
                    }
                }
                finally
                {
                    CerrarObjetosDeBaseDatos();
                }
            }
            return pUsu;
        }

        /// <summary>
        /// Sends the whole token, including any new FechaFin, to sp_TokenActualizar as an XML
        /// parameter and discards the return value.
        /// </summary>
        public void ActualizarToken(Token token)
        {
            var datos = new Procedimiento
            {
                NombreProcedimiento = "sp_TokenActualizar",
                ListaParametros = new List<ParametroProc>
                {
                    new ParametroProc{NombreParametro = "@token", TipoDato = typeof(object), TipoParametro = TTipoParametro.Xml, Valor = token }
                }
            };

            EjecutarProcedimientoAlmacenado(datos);
        }

        public bool EliminarToken(int tokenId)
        {
            return true;
        }

        public bool BorrarTokensUsuario(int userId)
        {
            return true;
        }

        /// <summary>
        /// Unlike SecurityDA's Guid version, this overload calls Project.VerificarUsuarioyPassword
        /// and expects an int identifier; idUsuario is assigned on every path.
        /// </summary>
        public bool ChequearUsuarioyPassword(string nombreUsuario, string password, out int? idUsuario)
        {
            Procedimiento datos = new Procedimiento
            {
                NombreProcedimiento = "Project.VerificarUsuarioyPassword",
                ListaParametros = new List<ParametroProc>
                {
                    new ParametroProc { NombreParametro = "@usuario", TipoDato = typeof(string), TipoParametro = TTipoParametro.Entrada, Valor = nombreUsuario },
                    new ParametroProc { NombreParametro = "@password", TipoDato = typeof(string), TipoParametro = TTipoParametro.Entrada, Valor = password }
                }
            };

            var resultado = EjecutarProcedimientoEscalar(datos);
            if (resultado == null)
            {
                idUsuario = null;
                return false;
            }

            // The unboxing cast accepts only a boxed int, so a result of any other boxed type, for
            // example a long, throws and is reported as false with a null id.
            try
            {
                idUsuario = (int)resultado;
            }
            catch
            {
                idUsuario = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads two result sets from Project.LeerParametrosUsuarioEmpresa: a single row of
        /// company, branch and decimal-precision settings, then zero or more mail accounts. When
        /// the first set has no row, the method returns null and never moves on to the accounts.
        /// </summary>
        public ParamUsu LeerInformacionUsuario(int idUsuario)
        {
            ParamUsu pu = null;
            using (SqlConnection sqlCon = new SqlConnection(_configuration.GetConnectionString("DefaultConnection")))
            {
                SqlParameter[] sqlparam =
                {
                    new SqlParameter("@idUsuario", idUsuario)
                };
                try
                {
                    _cmd = SQLHelper.PrepareCommand(sqlCon, null, CommandType.StoredProcedure, storedProc: "Project.LeerParametrosUsuarioEmpresa", sqlparam);
                    _reader = _cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    if (_reader.Read())
                    {
                        // Unlike the Guid overload, this reads IdDelegacion as a non-null integer
                        // and fills the Empleado and Empresa names, while IdEjer and IdUsuario are
                        // not set.
                        pu = new ParamUsu
                        {
                            IdEmpresa = AsignaEnteroNull("IdEmpresa"),
                            NumDecUMA = AsignaShort("A_DecimalesCantidadUM"),
                            NumDecUVA = AsignaShort("A_DecimalesCantidadUV"),
                            NumDecUMV = AsignaShort("V_DecimalesCantidadUM"),
                            NumDecUVV = AsignaShort("V_DecimalesCantidadUV"),
                            NumDecPV = AsignaShort("V_DecimalesPrecio"),
                            NumDecPC = AsignaShort("C_DecimalesPrecio"),
                            NumDecPA = AsignaShort("A_DecimalesPrecio"),
                            RazonSocial = AsignaCadena("RazonSocial"),
                            IdDelegacion = AsignaEntero("IdDelegacion"),
                            NombreDelegacion = AsignaCadena("NombreDelegacion"),
                            IdEmpleado = AsignaEntero("IdEmpleado"),
                            Cuentas = new List<Cuenta>(),
                            Empleado = AsignaCadena("Empleado"),
                            Empresa = AsignaCadena("Empresa")
                        };

                        _reader.NextResult();
                        // Each row of the second set becomes one Cuenta; a user with no accounts
                        // keeps the empty list created above instead of null.
                        while (_reader.Read())
                        {
                            pu.Cuentas.Add(new Cuenta
                                {
                                    IDCuenta = AsignaEntero("IDCuenta"),
                                    NombreCuenta = AsignaCadena("NombreCuenta"),
                                    Usuario = AsignaCadena("Usuario"),
                                    Clave = AsignaCadena("Clave"),
                                    Tipo = AsignaCadena("Tipo"),
                                    ServCorreoEnt = AsignaCadena("ServCorreoEnt"),
                                    ServCorreoSal = AsignaCadena("ServCorreoSal"),
                                    PuertoCorreoEnt = AsignaEnteroNull("PuertoCorreoEnt"),
                                    PuertoCorreoSal = AsignaEnteroNull("PuertoCorreoSal"),
                                    TipoSegE = AsignaCadena("TipoSegE"),
                                    TipoSegS = AsignaCadena("TipoSegS"),
                                    Defecto = AsignaBool("Defecto"),
                                    Firma = AsignaCadena("Firma")
                                });
                        }
                    }
                }
                finally
                {
                    CerrarObjetosDeBaseDatos();
                }
                // Because the return sits inside the using, the connection is disposed after
                // CerrarObjetosDeBaseDatos has already run.
                return pu;
            }
        }

        /// <summary>
        /// Like the integer overload, returns null when the user has no row; a failure reaches the
        /// caller as an exception.
        /// </summary>
        public ParamUsu LeerInformacionUsuario(Guid idUsuario)
        {
            // Calls Aplicacion.LeerParametrosUsuarioEmpresa instead of the Project procedure used
            // by the int overload. It also fills IdEjer and IdUsuario, and IdUsuario is copied
            // from the argument instead of being read from a column.
            ParamUsu pu = null;
            string cadenaConexion = _configuration.GetConnectionString("DefaultConnection");
            // Here the try encloses the using, so the connection is disposed before
            // CerrarObjetosDeBaseDatos runs in finally, the reverse of the order in the int
            // overload.
            try
            {
                using (SqlConnection sqlCon = new SqlConnection(cadenaConexion))
                {
                    SqlParameter[] sqlparam =
                    {
                        new SqlParameter("@idUsuario", idUsuario)
                    };
                    _cmd = SQLHelper.PrepareCommand(sqlCon, null, CommandType.StoredProcedure, storedProc: "Aplicacion.LeerParametrosUsuarioEmpresa", sqlparam);
                    _reader = _cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    if (_reader.Read())
                    {
                        pu = new ParamUsu
                        {
                            IdEmpresa = AsignaEnteroNull("IdEmpresa"),
                            IdDelegacion = AsignaEnteroNull("IdDelegacion"),
                            IdEjer = AsignaEnteroNull("IdEjercicio"),
                            NumDecUMA = AsignaShort("A_DecimalesCantidadUM"),
                            NumDecUVA = AsignaShort("A_DecimalesCantidadUV"),
                            NumDecUMV = AsignaShort("V_DecimalesCantidadUM"),
                            NumDecUVV = AsignaShort("V_DecimalesCantidadUV"),
                            NumDecPV = AsignaShort("V_DecimalesPrecio"),
                            NumDecPC = AsignaShort("C_DecimalesPrecio"),
                            NumDecPA = AsignaShort("A_DecimalesPrecio"),
                            RazonSocial = AsignaCadena("RazonSocial"),
                            NombreDelegacion = AsignaCadena("NombreDelegacion"),
                            IdEmpleado = AsignaEntero("IdEmpleado"),
                            IdUsuario = idUsuario,
                            Cuentas = new List<Cuenta>()
                        };
                    }

                    // The accounts are read only when the first result set had a row.
                    _reader.NextResult();
                    while (pu != null && _reader.Read())
                    {
                        pu.Cuentas.Add(new Cuenta
                        {
                            IDCuenta = AsignaEntero("IDCuenta"),
                            NombreCuenta = AsignaCadena("NombreCuenta"),
                            Usuario = AsignaCadena("Usuario"),
                            Clave = AsignaCadena("Clave"),
                            Tipo = AsignaCadena("Tipo"),
                            ServCorreoEnt = AsignaCadena("ServCorreoEnt"),
                            ServCorreoSal = AsignaCadena("ServCorreoSal"),
                            PuertoCorreoEnt = AsignaEnteroNull("PuertoCorreoEnt"),
                            PuertoCorreoSal = AsignaEnteroNull("PuertoCorreoSal"),
                            TipoSegE = AsignaCadena("TipoSegE"),
                            TipoSegS = AsignaCadena("TipoSegS"),
                            Defecto = AsignaBool("Defecto"),
                            Firma = AsignaCadena("Firma")
                        });
                    }
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
            return pu;
        }
    }

}
