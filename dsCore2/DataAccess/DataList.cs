/*
 * Reads lists and single records through generic stored procedures and turns the rows into objects
 * with delegates that subclasses assign. Each read stores its request, builds parameters, opens a
 * connection from the configured connection string, runs the procedure and closes the database
 * objects in a finally block. LeerLista and LeerListaObj expect a first result set with a RecCount
 * column, followed by the rows, and create one TipoDato instance per row for MetodoRellenarLista
 * to fill. LeerEntidadGlobal returns a result set as JSON, and LeerUno uses either a generic
 * procedure or a command that a subclass prepares through MetodoLeerUno.
 */
using dsCore.Buscador;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace dsCore2.DataAccess
{
    public abstract class DataList : BaseDataAccess
    {
        /// <summary>
        /// Can be set in AsignarMetodoRelleno; it is called once per row with a new TipoDato
        /// instance while the reader is on that row. When it is null, rows are read but no objects
        /// are added.
        /// </summary>
        protected RellenarListaDelegate MetodoRellenarLista;
        /// <summary>
        /// When AsignarMetodoLeerUno sets it, LeerUno calls it instead of building the
        /// Aplicacion.LeerUno command, so it must leave _cmd ready to execute.
        /// </summary>
        protected LeerUnoDelegate MetodoLeerUno;

        private CriterioBusqueda _criterio;
        private string _nombreEntidad;
        private object _entidad;
        protected readonly IConfiguration _configuration;
        protected readonly string _bbdd;
        public DataList(IConfiguration configuration, string bbdd = null)
        {
            _configuration = configuration;
            // A null database name falls back to the connection string named DefaultConnection.
            _bbdd = bbdd ?? "DefaultConnection";
        }
        public CriterioBusqueda Criterio { get => _criterio;  }
        public string NombreEntidad { get => _nombreEntidad;  }
        public object Entidad { get => _entidad; set => _entidad = value; }
        /// <summary>
        /// Instantiated per row with Activator.CreateInstance, so it needs a public parameterless
        /// constructor; when it is null, no objects are created.
        /// </summary>
        public Type TipoDato { get; set; }
        /// <summary>
        /// Devuelve la Lista de Datos Correspondiente al Criterio de Búsqueda Pasado como parámetro
        /// No hago pre/post-LeerListaObj () como sí se hace con las entidades para no complicar la construcción de las clases aplicación
        /// </summary>
        /// <param name="criterioBusqueda">Criterio</param>
        /// <returns>ResultadoBusqueda</returns>
        public ResultadoBusqueda<object> LeerListaObj(CriterioBusqueda criterioBusqueda)
        {
            // Stored first so that the subclass hook and the fill delegate can read the current
            // criterion through Criterio.
            _criterio = criterioBusqueda;
            // Runs the subclass hook before any query, so the fill delegate is in place when rows
            // arrive.
            AsignarMetodoRelleno();
            List<object> lista = new List<object>();
            int numRows = 0;
            try
            {
                SqlParameter[] parms = InicializarParaRellenarLista(criterioBusqueda);

                var connectionString = _configuration.GetConnectionString(_bbdd);
                _conexion = new SqlConnection(connectionString);
                // Every list read goes through the same generic procedure; PrepareCommand opens
                // the connection and applies the criterion's TimeOut, where 0 means no time limit.
                _cmd = SQLHelper.PrepareCommand(_conexion, null, System.Data.CommandType.StoredProcedure, "Aplicacion.LecturaGenerica", parms, criterioBusqueda.TimeOut);
                // CloseConnection ties the connection to the reader, so closing the reader closes
                // the connection.
                _reader = _cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                if (_reader.Read())
                {
                    // The first result set carries only the total record count; numRows stays 0
                    // when it has no row, and no data rows are read.
                    numRows = AsignaEntero("RecCount");
                    if (numRows > 0)
                    {
                        // Moves to the second result set, which holds the rows; unlike LeerLista,
                        // this method does not check the return value.
                        _reader.NextResult();
                        while (_reader.Read())
                        {
                            if (TipoDato != null)
                            {
                                var elemento = Activator.CreateInstance(TipoDato);
                                if (MetodoRellenarLista != null)
                                {
                                    MetodoRellenarLista(elemento);
                                    lista.Add(elemento);
                                }

                            }
                        }
                    }
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
            // Reports the RecCount total rather than the list size, so a count of 57 can arrive
            // with a list holding only the rows of the second result set.
            return new ResultadoBusqueda<object>(lista, numRows, criterioBusqueda.TamanoPagina);
        }
        /// <summary>
        /// Devuelve la Lista de Datos Correspondiente al Criterio de Búsqueda Pasado como parámetro
        /// No hago pre/post-LeerListaObj () como sí se hace con las entidades para no complicar la construcción de las clases aplicación
        /// </summary>
        /// <param name="criterioBusqueda">Criterio</param>
        /// <returns>ResultadoBusqueda</returns>
        public ResultadoBusqueda LeerLista(CriterioBusqueda criterioBusqueda)
        {
            _criterio = criterioBusqueda;
            AsignarMetodoRelleno();
            List<object> lista = new List<object>();
            int numRows=0;
            try
            {
                SqlParameter[] parms = InicializarParaRellenarLista(criterioBusqueda);

                var connectionString = _configuration.GetConnectionString(_bbdd);
                _conexion = new SqlConnection(connectionString);
                _cmd = SQLHelper.PrepareCommand(_conexion, null, System.Data.CommandType.StoredProcedure, "Aplicacion.LecturaGenerica", parms, criterioBusqueda.TimeOut);
                _reader = _cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                if (_reader.Read())
                {
                    numRows = AsignaEntero("RecCount");
                    // Rows are read only when the count is positive and a second result set
                    // exists; NextResult must run after the count check so that it is skipped for
                    // a count of 0.
                    if (numRows>0 && _reader.NextResult())
                    {
                        while (_reader.Read())
                        {
                            if (TipoDato != null)
                            {
                                var elemento = Activator.CreateInstance(TipoDato);
                                if (MetodoRellenarLista != null)
                                {
                                    MetodoRellenarLista(elemento);
                                    lista.Add(elemento);
                                }

                            }
                        }
                    }
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
            // Same steps as LeerListaObj, except that it returns the non-generic result type and
            // checks NextResult.
            return new ResultadoBusqueda(lista, numRows, criterioBusqueda.TamanoPagina);
        }
        /// <summary>
        /// Devuelve un string con la respuesta JSON del paquete de datos
        /// solicitado en el criterioBusqueda.
        /// </summary>
        /// <param name="criterioBusqueda"></param>
        /// <returns>string</returns>
        public string LeerEntidadGlobal(CriterioBusqueda criterioBusqueda, bool doble = false)
        {
            _criterio = criterioBusqueda;
            try
            {
                SqlParameter[] parms = InicializarParaRellenarLista(criterioBusqueda);

                var connectionString = _configuration.GetConnectionString(_bbdd);
                _conexion = new SqlConnection(connectionString);
                _cmd = SQLHelper.PrepareCommand(_conexion, null, System.Data.CommandType.StoredProcedure, "Aplicacion.LecturaGenerica", parms, criterioBusqueda.TimeOut);
                _reader = _cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                // With doble set, the first result set is skipped and the second one is
                // serialized.
                if (doble)
                    _reader.NextResult();
                
                // The JSON is built from the reader before the finally block closes it; a result
                // set with no rows gives [].
                return (_reader as SqlDataReader).ToJsonString();
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
        }

        private SqlParameter[] InicializarParaRellenarLista(CriterioBusqueda criterioBusqueda)
        {
            // Writes the built WHERE clause back into the caller's criterion, so SqlWhere is
            // replaced on every read.
            criterioBusqueda.SqlWhere = ConstruirClausulaWhere(criterioBusqueda);

            List<SqlParameter> parms = new List<SqlParameter>();
            parms.Add(new SqlParameter("@IdISOLang", criterioBusqueda.IdISOLang));
            parms.Add(new SqlParameter("@orderBy", criterioBusqueda.CampoOrdenacion));
            parms.Add(new SqlParameter("@tipoOrden", criterioBusqueda.TipoOrden));
            parms.Add(new SqlParameter("@pagina", criterioBusqueda.NumPagina));
            parms.Add(new SqlParameter("@tamanoPagina", criterioBusqueda.TamanoPagina));
            parms.Add(new SqlParameter("@sqlWhere", criterioBusqueda.SqlWhere));
            // EntidadFuncion takes precedence, and EntidadVista is used only when EntidadFuncion
            // is null or empty.
            parms.Add(new SqlParameter("@entidad", (string.IsNullOrEmpty(criterioBusqueda.EntidadFuncion)) ? criterioBusqueda.EntidadVista : criterioBusqueda.EntidadFuncion));
            parms.Add(new SqlParameter("@paginacion", criterioBusqueda.Paginacion));
            parms.Add(new SqlParameter("@operacion", criterioBusqueda.Operacion));
            parms.Add(new SqlParameter("@claveUnica", criterioBusqueda.CampoClave));

            // Single quotes are removed before ValorConComillas, so O'Brien is sent as OBrien.
            if (criterioBusqueda.Valor != null)
                parms.Add(new SqlParameter("valor", ValorConComillas(criterioBusqueda.Valor.Replace("'", ""), System.Data.DbType.String)));

            if (criterioBusqueda.ValorClave != null)
                parms.Add(new SqlParameter("valorClave", ValorConComillas(criterioBusqueda.ValorClave.Replace("'", ""), System.Data.DbType.String)));

            // Only an empty ValorFuncion goes through ValorConComillas; any non-empty text, such
            // as 1,2, is sent exactly as given.
            if (criterioBusqueda.ValorFuncion != null)
                parms.Add(new SqlParameter("valorFuncion", (string.IsNullOrEmpty(criterioBusqueda.ValorFuncion)) ?
                    ValorConComillas(criterioBusqueda.ValorFuncion, System.Data.DbType.String)
                    : criterioBusqueda.ValorFuncion));

            // Optional filters are added only when they have a value, so a null id sends no
            // parameter at all.
            if (criterioBusqueda.idAlmacen.HasValue)
                parms.Add(new SqlParameter("idAlmacen", criterioBusqueda.idAlmacen));

            if (criterioBusqueda.idDelegacion.HasValue)
                parms.Add(new SqlParameter("idDelegacion", criterioBusqueda.idDelegacion));

            return parms.ToArray();
        }

        /// <summary>
        /// Hook for subclasses to set MetodoRellenarLista and TipoDato before a list read; the base
        /// version does nothing.
        /// </summary>
        protected virtual void AsignarMetodoRelleno() { }


        /// <summary>
        /// Lee el Objeto al que hace referencia la EntidadBusqueda
        /// </summary>
        /// <param name="entidadBusqueda"></param>
        /// <returns></returns>
        public virtual object LeerUno(EntidadBusqueda entidadBusqueda)
        {
            // Name and entity are stored before the null check, so NombreEntidad and Entidad
            // reflect this request even when null is returned.
            _nombreEntidad = entidadBusqueda.NombreEntidad;
            _entidad = entidadBusqueda.Entidad;

            if (_nombreEntidad == null) return null;

            AsignarMetodoLeerUno();

            // Generic path: with no subclass command, Aplicacion.LeerUno is called with the entity
            // name and, when given, the key value and key field.
            if (MetodoLeerUno == null)
            {
                List<SqlParameter> parms = new List<SqlParameter>();
                parms.Add(new SqlParameter("@entidad", entidadBusqueda.NombreEntidad));
                // @valor and @campoClave are sent only together; a null value or a blank key field
                // sends the entity name alone.
                if (entidadBusqueda.Valor != null && !string.IsNullOrWhiteSpace(entidadBusqueda.CampoClave))
                {
                    // Guid is checked first because its TypeCode is Object, so the switch below
                    // would not match it.
                    if (entidadBusqueda.Valor.GetType() == typeof(Guid))
                    {
                        parms.Add(new SqlParameter("@valor", ((Guid)entidadBusqueda.Valor)));
                    }
                    else
                    {
                        // Each listed type is unboxed to its own type; any other type, such as
                        // double, adds no @valor, but @campoClave is still added.
                        switch (Type.GetTypeCode(entidadBusqueda.Valor.GetType()))
                        {
                            case TypeCode.Decimal:
                                parms.Add(new SqlParameter("@valor", (Decimal?)entidadBusqueda.Valor));
                                break;
                            case TypeCode.Boolean:
                                parms.Add(new SqlParameter("@valor", (Boolean)entidadBusqueda.Valor));
                                break;
                            case TypeCode.Int64:
                                parms.Add(new SqlParameter("@valor", (Int64)entidadBusqueda.Valor));
                                break;
                            case TypeCode.Int32:
                                parms.Add(new SqlParameter("@valor", (Int32)entidadBusqueda.Valor));
                                break;
                            case TypeCode.Int16:
                                parms.Add(new SqlParameter("@valor", (Int16)entidadBusqueda.Valor));
                                break;
                            case TypeCode.Byte:
                                parms.Add(new SqlParameter("@valor", (Byte)entidadBusqueda.Valor));
                                break;
                            case TypeCode.DateTime:
                                parms.Add(new SqlParameter("@valor", (DateTime?)entidadBusqueda.Valor));
                                break;
                            case TypeCode.String:
                                parms.Add(new SqlParameter("@valor", (String)entidadBusqueda.Valor));
                                break;
                        }
                    }

                    parms.Add(new SqlParameter("@campoClave", entidadBusqueda.CampoClave));
                }
                SqlParameter[] parametros = parms.ToArray();
                try
                {
                    var connectionString = _configuration.GetConnectionString(_bbdd);
                    _conexion = new SqlConnection(connectionString);
                    _cmd = SQLHelper.PrepareCommand(_conexion, null, System.Data.CommandType.StoredProcedure, "Aplicacion.LeerUno", parametros, 0);
                    _reader = _cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    // With no row, or with TipoDato unset, the entity passed in entidadBusqueda is
                    // returned unchanged.
                    if (_reader.Read() && entidadBusqueda.NombreEntidad != null)
                    {
                        if (TipoDato != null)
                        {
                            // A new instance replaces the passed entity, and MetodoRellenarLista,
                            // when set, fills it from the current row.
                            _entidad = Activator.CreateInstance(TipoDato);
                            if (MetodoRellenarLista != null)
                                MetodoRellenarLista(_entidad);
                        }
                    }
                }
                finally
                {
                    CerrarObjetosDeBaseDatos();
                }
                return _entidad;
            }

            try
            {
                // The subclass method must prepare _cmd and an open connection, because the
                // command is executed directly afterwards.
                MetodoLeerUno();
                _reader = _cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                if (_reader.Read() && entidadBusqueda.NombreEntidad != null)
                {
                    if (TipoDato != null)
                    {
                        _entidad = Activator.CreateInstance(TipoDato);
                        if (MetodoRellenarLista != null)
                            MetodoRellenarLista(_entidad);
                    }
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
            return _entidad;
        }

        /// <summary>
        /// The default clears the delegate so that LeerUno takes the generic path; override it to
        /// supply a custom command.
        /// </summary>
        protected virtual void AsignarMetodoLeerUno() { MetodoLeerUno = null; }
    }

    /// <summary>
    /// Takes no arguments, so it works only through the class's shared command state.
    /// </summary>
    public delegate void LeerUnoDelegate();
    /// <summary>
    /// Receives the object to fill but no reader, so any row data must come from the class's shared
    /// reader.
    /// </summary>
    public delegate void RellenarListaDelegate(object entidadLista);
}
