using System;
using System.Data;

namespace dsCore.Buscador
{
    public class AyudaBusquedas
    {

        #region METODOS PUBLICOS

        /// <summary>
        /// Crear criterio de búsqueda
        /// </summary>
        /// <param name="idISOLang"></param>
        /// <param name="campoOrdenacion"></param>
        /// <param name="tipoOrden"></param>
        /// <param name="paginaActual"></param>
        /// <param name="tamanoPagina"></param>
        /// <param name="camposBusqueda"></param>
        /// <param name="entidad"></param>
        /// <param name="paginacion"></param>
        /// <param name="operacion"></param>
        /// <returns></returns>
        public static CriterioBusqueda CreaContextoBusqueda(string idISOLang, string campoOrdenacion, string tipoOrden, int paginaActual, int tamanoPagina, ListaCamposBusqueda camposBusqueda, string entidad, bool paginacion, string operacion)
        {
            // Only the listed values are set; every other property keeps the default from the
            // CriterioBusqueda constructor (for example BBDD null, TimeOut 0, SqlWhere empty).
            // A new instance is returned on each call, but camposBusqueda is assigned by
            // reference, so later changes to that list are seen through the criterion.
            return new CriterioBusqueda
            {
                IdISOLang = idISOLang,
                CampoOrdenacion = campoOrdenacion,
                TipoOrden = tipoOrden,
                NumPagina = paginaActual,
                TamanoPagina = tamanoPagina,
                CamposBusqueda = camposBusqueda,
                Entidad = entidad,
                Paginacion = paginacion,
                Operacion = operacion
            };
        }

        /// <summary>
        /// Asignar el tipo de dato del campo y limpiar su valor
        /// </summary>
        /// <param name="tipo"></param>
        /// <param name="campo"></param>
        public static void AsignarDatosCampo(string tipo, CampoBusqueda campo)
        {
            // Maps a type name to a DbType. Matching is exact and case-sensitive. An unlisted
            // name, including null, leaves the current Tipo unchanged instead of failing.
            switch (tipo)
            {
                case "String":
                    campo.Tipo = DbType.String;
                    break;
                // Char has no separate mapping and is handled as a string parameter.
                case "Char":
                    campo.Tipo = DbType.String;
                    break;
                case "Integer":
                    campo.Tipo = DbType.Int32;
                    break;
                case "Long":
                    campo.Tipo = DbType.Int64;
                    break;
                case "Short":
                    campo.Tipo = DbType.Int16;
                    break;
                case "Double":
                    campo.Tipo = DbType.Double;
                    break;
                case "Single":
                    campo.Tipo = DbType.Single;
                    break;
                case "Decimal":
                    campo.Tipo = DbType.Decimal;
                    break;
                // Date and DateTime both map to DbType.DateTime, so a date-only field is still
                // typed with a time component.
                case "Date":
                    campo.Tipo = DbType.DateTime;
                    break;
                case "Boolean":
                    campo.Tipo = DbType.Boolean;
                    break;
                case "DateTime":
                    campo.Tipo = DbType.DateTime;
                    break;
            }
            // The value is cleared on every call, even when the type name was not recognised. If
            // Padre is set, a non-null old value causes one more list change notification.
            campo.Valor = null;
        }

        #endregion

    }
}
