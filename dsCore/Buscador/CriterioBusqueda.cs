using System;
using System.Runtime.Serialization;

namespace dsCore.Buscador
{
    /// <summary>
    /// Clase Describe el criterio de búsqueda
    /// </summary>
    [DataContract]
    [Serializable]
    public class CriterioBusqueda
    {
        #region constructores

        /// <summary>
        /// CamposBusqueda and BaseDatos are not set here and start as null. Callers must assign a
        /// list before adding filters.
        /// </summary>
        public CriterioBusqueda()
        {
            ValorFuncion = "";
            ValorClave = "";
            CampoClave = null;
            Valor = "";
            // T is the default operation. Other operation codes are chosen by the caller via
            // Operacion.
            Operacion = "T";
            Paginacion = true;
            EntidadFuncion = "";
            EntidadVista = "";
            Entidad = "";
            SqlWhere = "";
            // The default is 20 rows per page, starting at page 1, so the first page is rows 1 to
            // 20.
            TamanoPagina = 20;
            NumPagina = 1;
            TipoOrden = "ASC";
            CampoOrdenacion = "";
            // The default language is es, and sorting is ascending with no sort field.
            IdISOLang = "es";
            // A null warehouse or delegation means no filter on that value.
            idAlmacen = null;
            idDelegacion = null;
            // 0 is passed unchanged to the query command as its timeout.
            TimeOut = 0;
            // BBDD and BaseDatos are separate properties, and the constructor only sets BBDD.
            BBDD = null;
        }

        #endregion

        /// <summary>
        /// Base de datos de la consulta
        /// </summary>
        [DataMember]
        public string BBDD { get; set; }

        /// <summary>
        /// Idioma
        /// </summary>
        [DataMember]
        public string IdISOLang { get; set; }

        /// <summary>
        /// Ordenar por
        /// </summary>       
        [DataMember]
        public string CampoOrdenacion { get; set; }

        /// <summary>
        /// Tipo de orden (Ascendente, Decendente)
        /// </summary>
        [DataMember]
        public string TipoOrden { get; set; }

        /// <summary>
        /// Número de página
        /// </summary>
        [DataMember]
        public int NumPagina { get; set; }

        /// <summary>
        /// Número de registros por página
        /// </summary>
        [DataMember]
        public int TamanoPagina { get; set; }

        /// <summary>
        /// Lista de campos a filtrar
        /// </summary>
        [DataMember]
        public ListaCamposBusqueda CamposBusqueda { get; set; }

        /// <summary>
        /// Cadena Where en formato SQL
        /// </summary>
        [DataMember]
        public string SqlWhere { get; set; }

        /// <summary>
        /// Nombre de la entidad a buscar, es la colección/ tabla/ vista 
        /// </summary>
        [DataMember]
        public string Entidad { get; set; }

        /// <summary>
        /// Nombre de la vista de la tabla Entidad
        /// </summary>
        [DataMember]
        public string EntidadVista { get; set; }

        /// <summary>
        /// Nombre de la función de la tabla Entidad
        /// </summary>
        [DataMember]
        public string EntidadFuncion { get; set; }

        /// <summary>
        /// ¿Pagina la consulta?
        /// </summary>
        [DataMember]
        public bool Paginacion { get; set; }

        /// <summary>
        /// Tipo de acción (Tabla/Funcion/Vista)
        /// </summary> 
        [DataMember]
        public string Operacion { get; set; }

        /// <summary>
        /// Valor a buscar cuando la operación es función
        /// </summary>
        [DataMember]
        public string Valor { get; set; }

        /// <summary>
        /// Nombre del campo clave de una función
        /// </summary>
        [DataMember]
        public string CampoClave { get; set; }

        /// <summary>
        /// Valor a filtrar del campo clave de una función
        /// </summary>
        [DataMember]
        public string ValorClave { get; set; }

        /// <summary>
        /// Valor adicional que necesitan las funciones
        /// </summary>
        [DataMember]
        public string ValorFuncion { get; set; }

        /// <summary>
        /// Base de datos de origen, si no se informa se coge la por defecto
        /// </summary>
        [DataMember]
        public string BaseDatos { get; set; }

        /// <summary>
        /// código de almacén || null
        /// </summary>
        [DataMember]
        public int? idAlmacen { get; set; }

        /// <summary>
        /// código de Delegación || null
        /// </summary>
        [DataMember]
        public int? idDelegacion { get; set; }
        
        /// <summary>
        /// Time-Out pasado directamente al comando de consulta
        /// </summary>
        [DataMember]
        public int TimeOut { get; set; }

    }
}
