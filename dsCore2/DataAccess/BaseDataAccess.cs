/*
 * Shared base for data-access classes: a subclass supplies _conexion, each call keeps its command
 * in _cmd and its reader in _reader, and CerrarObjetosDeBaseDatos closes them in a finally block.
 * The Asigna* methods read columns of the current row, ConstruirClausulaWhere and ValorConComillas
 * produce literal SQL text, and the Ejecutar* methods run a Procedimiento whose parameters
 * ValorParametro converts. Since the fields hold one call's objects, an instance serves one call
 * at a time.
 */
using dsCore.Buscador;
using dsCore.Comun;
using dsCore.Tipos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;

namespace dsCore2.DataAccess
{
    /// <summary>
    /// Base de las clases de acceso a datos: la conexión, el comando y el lector de cada llamada,
    /// los lectores de columnas de la fila actual y la ejecución de procedimientos genéricos.
    /// </summary>
    public abstract class BaseDataAccess
    {
        protected SqlConnection _conexion;
        protected DbCommand _cmd;
        protected IDataReader _reader;

        private object Valor(string columna)
        {
            object valor = _reader[columna];
            return valor == DBNull.Value ? null : valor;
        }

        protected string AsignaCadena(string columna) => Valor(columna)?.ToString() ?? string.Empty;
        protected string AsignaCadenaNull(string columna) => Valor(columna)?.ToString();
        /// <summary>
        /// The non-nullable readers pass NULL on to Convert, which gives false, 0 or
        /// DateTime.MinValue instead of throwing.
        /// </summary>
        protected bool AsignaBool(string columna) => Convert.ToBoolean(Valor(columna));
        protected int AsignaEntero(string columna) => Convert.ToInt32(Valor(columna));
        /// <summary>
        /// 'is object v' matches only non-null values, so NULL stays null in the nullable readers.
        /// </summary>
        protected int? AsignaEnteroNull(string columna) => Valor(columna) is object v ? Convert.ToInt32(v) : null;
        protected short AsignaShort(string columna) => Convert.ToInt16(Valor(columna));
        protected short AsignaSmallint(string columna) => AsignaShort(columna);
        protected byte AsignaByte(string columna) => Convert.ToByte(Valor(columna));
        protected decimal AsignaDecimal(string columna) => Convert.ToDecimal(Valor(columna));
        protected decimal? AsignaDecimalNull(string columna) => Valor(columna) is object v ? Convert.ToDecimal(v) : null;
        protected DateTime AsignaFecha(string columna) => Convert.ToDateTime(Valor(columna));
        protected DateTime? AsignaFechaNull(string columna) => Valor(columna) is object v ? Convert.ToDateTime(v) : null;
        protected Guid AsignaGuid(string columna) => AsignaGuidNull(columna) ?? Guid.Empty;
        protected Guid? AsignaGuidNull(string columna)
        {
            object valor = Valor(columna);
            // A uniqueidentifier column already arrives as Guid; other values are parsed from
            // their text, which throws if it is not a Guid.
            return valor == null ? null : valor is Guid g ? g : Guid.Parse(valor.ToString());
        }
        protected byte[] AsignaArrayByte(string columna) => Valor(columna) as byte[];

        protected void CerrarObjetosDeBaseDatos()
        {
            // Each step is guarded so cleanup also works after a call that failed before the
            // reader or command was set; the connection is closed but kept for reuse.
            if (_reader != null && !_reader.IsClosed)
                _reader.Close();
            _cmd?.Dispose();
            _conexion?.Close();
        }

        protected void ManejarExcepcionSql(SqlException e)
        {
            // Only errors numbered ErrorCodes.ErrorSqlProvocado count as raised by the procedure,
            // split by State into concurrency or validation errors; any other number becomes a
            // generic database error.
            if (e.Number != ErrorCodes.ErrorSqlProvocado)
                throw new ExcepcionErrorGenericoBD(e);
            if (e.State == ErrorCodes.ErrorConcurrencia)
                throw new ExcepcionErrorConcurrencia(e.Message, e);
            throw new ExcepcionErrorValidacionBD(e.Message, e);
        }

        /// <summary>
        /// Condición (sin la palabra WHERE) que reúne los campos de búsqueda del criterio, con sus
        /// hijos entre paréntesis; vacía si no hay campos.
        /// </summary>
        protected string ConstruirClausulaWhere(CriterioBusqueda criterio) => Condicion(criterio.CamposBusqueda);

        /// <summary>
        /// Parts join in order, each after the first preceded by its own Enlace (O gives OR,
        /// anything else AND); a field with children becomes a parenthesised group linked by the
        /// first child's Enlace, and one with no name and no children adds nothing. Example: A = 1,
        /// then B with Mayor, value 2 and Enlace O, gives "A = 1 OR B &gt; 2".
        /// </summary>
        private string Condicion(IEnumerable<CampoBusqueda> campos)
        {
            string sql = string.Empty;
            foreach (CampoBusqueda campo in campos ?? Enumerable.Empty<CampoBusqueda>())
            {
                string parte = string.IsNullOrEmpty(campo.NombreCampo) ? string.Empty : campo.NombreCampo + Operacion(campo);
                if (campo.Hijos != null && campo.Hijos.Count > 0)
                    parte = "(" + (parte == string.Empty ? string.Empty : parte + (campo.Hijos[0].Enlace == TEnlace.O ? " OR " : " AND ")) + Condicion(campo.Hijos) + ")";
                if (parte == string.Empty)
                    continue;
                sql += sql == string.Empty ? parte : (campo.Enlace == TEnlace.O ? " OR " : " AND ") + parte;
            }
            return sql;
        }

        private string Operacion(CampoBusqueda campo)
        {
            // Invariant text of the value, used only by LIKE and IN; LIKE patterns are always
            // quoted as strings whatever the field type.
            string texto = Convert.ToString(campo.Valor, CultureInfo.InvariantCulture);
            switch (campo.Operador)
            {
                case TOperador.Distinto: return " <> " + ValorConComillas(campo.Valor, campo.Tipo);
                case TOperador.Menor: return " < " + ValorConComillas(campo.Valor, campo.Tipo);
                case TOperador.Mayor: return " > " + ValorConComillas(campo.Valor, campo.Tipo);
                case TOperador.MenorOIgual: return " <= " + ValorConComillas(campo.Valor, campo.Tipo);
                case TOperador.MayorOIgual: return " >= " + ValorConComillas(campo.Valor, campo.Tipo);
                case TOperador.Comienza: return " LIKE " + ValorConComillas(texto + "%", DbType.String);
                case TOperador.Contiene: return " LIKE " + ValorConComillas("%" + texto + "%", DbType.String);
                case TOperador.EsNulo: return " IS NULL";
                case TOperador.NoEsNulo: return " IS NOT NULL";
                // The text is split on commas and each trimmed piece is quoted by the field type,
                // so "1, 2" on Int32 gives " IN (1,2)".
                case TOperador.Esta_En: return " IN (" + string.Join(",", texto.Split(',').Select(v => ValorConComillas(v.Trim(), campo.Tipo))) + ")";
                default: return " = " + ValorConComillas(campo.Valor, campo.Tipo);
            }
        }

        /// <summary>
        /// Literal SQL del valor: cadenas, fechas y guids entre comillas simples (las comillas
        /// internas dobladas), lógicos como 1/0, números en formato invariante, null como NULL.
        /// </summary>
        protected string ValorConComillas(object valor, DbType tipo)
        {
            if (valor == null)
                return "NULL";
            switch (tipo)
            {
                case DbType.Boolean:
                    return Convert.ToBoolean(valor, CultureInfo.InvariantCulture) ? "1" : "0";
                case DbType.Byte: case DbType.SByte: case DbType.Int16: case DbType.Int32: case DbType.Int64:
                case DbType.UInt16: case DbType.UInt32: case DbType.UInt64: case DbType.Decimal:
                case DbType.Double: case DbType.Single: case DbType.Currency: case DbType.VarNumeric:
                    // Numbers pass through decimal, so 1.5 as Double gives 1.5 in any culture, and
                    // values beyond decimal's range throw.
                    return Convert.ToDecimal(valor, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case DbType.Date: case DbType.DateTime: case DbType.DateTime2:
                    // Dates keep only whole seconds, in the yyyy-MM-dd HH:mm:ss form.
                    return "'" + Convert.ToDateTime(valor, CultureInfo.InvariantCulture).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
                default:
                    // Strings, Guids and every other type are quoted with inner quotes doubled:
                    // it's becomes 'it''s'.
                    return "'" + Convert.ToString(valor, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
            }
        }

        /// <summary>
        /// DBNull from the procedure is returned as null; cleanup runs even when execution throws.
        /// </summary>
        public object EjecutarProcedimientoEscalar(Procedimiento proc)
        {
            try
            {
                _cmd = PrepararProcedimiento(proc);
                object resultado = SQLHelper.ExecuteScalar(_cmd);
                return resultado == DBNull.Value ? null : resultado;
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
        }

        public int EjecutarProcedimientoAlmacenado(Procedimiento proc)
        {
            try
            {
                _cmd = PrepararProcedimiento(proc);
                return SQLHelper.ExecuteNonQuery(_cmd);
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
        }

        private DbCommand PrepararProcedimiento(Procedimiento proc)
        {
            // A null list runs the procedure with no parameters; Salida maps to Output,
            // EntradaSalida to InputOutput and every other TipoParametro, Xml included, to Input.
            SqlParameter[] parametros = (proc.ListaParametros ?? new List<ParametroProc>()).Select(p => new SqlParameter(p.NombreParametro, ValorParametro(p))
            {
                Direction = p.TipoParametro == TTipoParametro.Salida ? ParameterDirection.Output
                    : p.TipoParametro == TTipoParametro.EntradaSalida ? ParameterDirection.InputOutput : ParameterDirection.Input
            }).ToArray();
            return SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, proc.NombreProcedimiento, parametros, proc.TimeOut);
        }

        /// <summary>
        /// Los parámetros Xml, y los objetos que no son un valor simple, viajan serializados en XML;
        /// los simples se convierten al TipoDato indicado.
        /// </summary>
        private static object ValorParametro(ParametroProc p)
        {
            // A Newtonsoft JValue is unwrapped to its plain value, so a null token also becomes
            // DBNull.
            object valor = p.Valor is Newtonsoft.Json.Linq.JValue j ? j.Value : p.Valor;
            if (valor == null)
                return DBNull.Value;
            // Xml parameters, and values that are neither IConvertible, Guid nor bytes (a list or
            // an entity, for instance), are sent as XML text.
            if (p.TipoParametro == TTipoParametro.Xml || !(valor is IConvertible || valor is Guid || valor is byte[]))
                return Ayudas.SerializarACadenaXML(valor);
            // The target is TipoDato without Nullable, or the value's own type when TipoDato is
            // missing or object; e.g. TipoDato int? with a long 5 gives int 5 through ChangeType,
            // and text bound for a Guid is parsed.
            Type tipo = p.TipoDato == null || p.TipoDato == typeof(object) ? valor.GetType() : Nullable.GetUnderlyingType(p.TipoDato) ?? p.TipoDato;
            if (tipo == typeof(Guid))
                return valor is Guid ? valor : Guid.Parse(valor.ToString());
            return valor is IConvertible && tipo != valor.GetType() ? Convert.ChangeType(valor, tipo, CultureInfo.InvariantCulture) : valor;
        }
    }
}
