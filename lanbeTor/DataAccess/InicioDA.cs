/*
 * Reads and saves the start-up settings (style values plus the company and operation lists) and
 * looks up a web user by employee id. All of this goes through stored procedures on the
 * DefaultConnection connection. Each public method sets the inherited _cmd and _reader fields,
 * fills its result from the reader and calls CerrarObjetosDeBaseDatos in a finally block, so one
 * instance serves one call at a time. Saving and reading share RellenarValoresInicio, which relies
 * on the procedure returning three result sets in a fixed order.
 */
using System.Collections.Generic;
using System.Reflection;
using lanbeTor.Entidades;
using dsCore.Comun;
using dsCore2.DataAccess;
using Microsoft.Extensions.Configuration;

namespace lanbeTor.DataAccess
{
    public class InicioDA : BaseDataAccess
    {
        public InicioDA(IConfiguration configuration)
        {
            _conexion = new System.Data.SqlClient.SqlConnection(configuration.GetConnectionString("DefaultConnection"));
        }

        /// <summary>
        /// Collects every public property of estilos marked with EstiloCssAttribute as a name/value
        /// pair and sends the list as XML to the save procedure. It returns a new object filled
        /// from what the procedure reads back, not the input object.
        /// </summary>
        public ValoresInicio ProcesarValoresInicio(ValoresInicio estilos)
        {
            ValoresInicio res = new ValoresInicio();
            //Convertimos en XML los valores de los estilos
            PropertyInfo[] propiedades;
            propiedades = estilos.GetType().GetProperties();
            List<AtributoInicio> listaAtributos = new List<AtributoInicio>();
            foreach (PropertyInfo p in propiedades)
            {
                if (p.IsDefined(typeof(EstiloCssAttribute)))
                {
                    // A marked property that is not a string yields a null Valor instead of its
                    // value, because of the as cast.
                    string v = p.GetValue(estilos) as string;
                    listaAtributos.Add(
                        new AtributoInicio
                        {
                            Nombre = p.Name,
                            Valor = v
                        }
                    );
                }
            }

            try
            {
                System.Data.SqlClient.SqlParameter[] p = {
                    new System.Data.SqlClient.SqlParameter("Valores",Ayudas.SerializarACadenaXML(listaAtributos))
                 };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, System.Data.CommandType.StoredProcedure, "WebB.ValoresInicio_Procesar", p);
                // CloseConnection ties the connection's lifetime to the reader, so closing the
                // reader also closes the connection.
                _reader = _cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                RellenarValoresInicio(res);
            }
            finally
            {
                // Runs in finally so the cleanup happens whether or not the procedure call or the
                // filling throws.
                CerrarObjetosDeBaseDatos();
            }
            return res;
        }

        /// <summary>
        /// Same flow as ProcesarValoresInicio but with no parameters, using the read procedure
        /// instead of the save one.
        /// </summary>
        public ValoresInicio LeerValoresInicio()
        {
            ValoresInicio res = new ValoresInicio();
           
            try
            {
                System.Data.SqlClient.SqlParameter[] p = {
                 };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, System.Data.CommandType.StoredProcedure, "WebB.ValoresInicio_Leer", p);
                _reader = _cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                RellenarValoresInicio(res);

            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
            return res;
        }

        /// <summary>
        /// Fills id, user name and GUID from the first row only. When the employee has no web user,
        /// the caller gets a new UserDataB2B with its default values, not null.
        /// </summary>
        public UserDataB2B LeerUsuarioB2BPorIdEmpleado(int IdEmpleado)
        {
            UserDataB2B res = new UserDataB2B();

            try
            {
                System.Data.SqlClient.SqlParameter[] p = {
                    new System.Data.SqlClient.SqlParameter("@idEmpleado",IdEmpleado)
                 };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, System.Data.CommandType.StoredProcedure, "WebC.UsuarioWeb_LeerXIdEmpleado", p);
                _reader = _cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                if (_reader.Read())
                {
                    res.IdUsuario = AsignaEntero("IdUsuarioWeb");
                    res.UserName = AsignaCadena("Usuario");
                    res.UserId = AsignaGuid("Identi");

                }

            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
            return res;
        }




        /// <summary>
        /// Consumes three result sets in order: one row of style values, then one row per company,
        /// then one row per operation.
        /// </summary>
        void RellenarValoresInicio(ValoresInicio res)
        {
            // The lists are created before reading so they are empty, not null, when their result
            // set has no rows.
            res.Empresas = new List<Empresa>();
            res.Operaciones = new List<Operacion>();
            // Only the first row is read. If the set is empty, the style properties keep their
            // defaults, but the method still moves on to the next sets.
            if (_reader.Read())
            {
                res.FondoInicio = AsignaCadena("FondoInicio");
                res.LogoInicio = AsignaCadena("LogoInicio");
                res.NombreEmpresa = AsignaCadena("NombreEmpresa");

                res.HeaderLoginColor1 = AsignaCadena("HeaderLoginColor1");
                res.HeaderLoginColor2 = AsignaCadena("HeaderLoginColor2");

                res.BtnBackgroundInicio = AsignaCadena("BtnBackgroundInicio");
                res.BtnColorInicio = AsignaCadena("BtnColorInicio");

                res.LogoIcono = AsignaCadena("LogoIcono");
                res.LogoFondoPantalla = AsignaCadena("LogoFondoPantalla");

                res.FondoNav = AsignaCadena("FondoNav");
                res.FondoNavSup = AsignaCadena("FondoNavSup");
                res.ColorFontSup = AsignaCadena("ColorFontSup");
                res.ColorFont = AsignaCadena("ColorFont");

                res.CardBorder = AsignaCadena("CardBorder");
                res.CardBackgroundHeader = AsignaCadena("CardBackgroundHeader");
                res.CardTextHeader = AsignaCadena("CardTextHeader");
                res.CardTextColor = AsignaCadena("CardTextColor");
                res.CardBorderInterior = AsignaCadena("CardBorderInterior");
                res.CardH2Color = AsignaCadena("CardH2Color");
                res.CalendTextColor = AsignaCadena("CalendTextColor");
                res.Border = AsignaCadena("Border");
                res.BtnBackground = AsignaCadena("BtnBackground");
                res.BtnColor = AsignaCadena("BtnColor");
                res.BtnColorBorder = AsignaCadena("BtnColorBorder");
                res.BtnBackgroundCancelar = AsignaCadena("BtnBackgroundCancelar");
                res.BtnColorCancelar = AsignaCadena("BtnColorCancelar");
                res.BtnColorBorderCancelar = AsignaCadena("BtnColorBorderCancelar");
            }
            // NextResult must run before each list loop; skipping it would make the company loop
            // read company columns from the style row set.
            _reader.NextResult();
            while (_reader.Read())
            {
                res.Empresas.Add(new Empresa
                {
                    IDEmpresa = AsignaEntero("IDEmpresa"),
                    RazonSocial = AsignaCadena("RazonSocial"),
                    Cif = AsignaCadena("CIF"),
                    IdEmpresaArticulos = AsignaEntero("IdEmpresaArticulos")
                });
            }
            _reader.NextResult();
            while (_reader.Read())
            {
                res.Operaciones.Add(new Operacion
                {
                    Id = AsignaEntero("IdOperacion"),
                    CV = AsignaCadena("CV"),
                    Descripcion = AsignaCadena("Descripcion"),
                    Visible = AsignaCadena("Visible"),
                    Contrato = AsignaCadena("Contrato"),
                    SirveProv = AsignaBool("SirveProv")
                });
            }
        }
    }
}
