/*
 * Wraps a page of search results with the total row count and a page count that the parameterised
 * constructor derives once from that total and the page size; the generic form holds any sequence
 * of T, the other a list of objects. Setting ContadorResultados afterwards does not recompute
 * NumeroPaginas.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace dsCore.Buscador
{
    [DataContract]
    [Serializable]
    public class ResultadoBusqueda<T>
    {
        #region constructor

        /// <summary>
        /// Leaves the empty list from the field initializer and zero for both count and pages.
        /// </summary>
        public ResultadoBusqueda()
        {
        }

        /// <summary>
        /// Constructor con parámetros
        /// </summary>
        /// <param name="listaEntidades"></param>
        /// <param name="contadorResultados"></param>
        /// <param name="tamanoPagina"></param>
        public ResultadoBusqueda(IEnumerable<T> listaEntidades, int contadorResultados, int tamanoPagina)
        {
            // The sequence is kept as passed, without being enumerated.
            _listaResultados = listaEntidades;
            _contadorResultados = contadorResultados;
            
            // A page size of zero gives one page and substitutes 20 only for the remainder test
            // below, so the result is 1 or 2 pages whatever the total: 45 rows gives 1 plus 1
            // because 45 % 20 = 5, while 40 rows gives 1.
            if ( tamanoPagina == 0)
            {
                _numeroPaginas = 1;
                tamanoPagina = 20;
            }
            else
            {
                // Integer division counts the full pages: 45 rows at 20 per page gives 2.
                _numeroPaginas = contadorResultados / tamanoPagina;
            }

            // A partial last page adds one, so 45 rows at 20 per page end with 3 pages, while 0
            // rows give 0 pages.
            if (contadorResultados % tamanoPagina > 0)
            {
                _numeroPaginas++;
            }
        }

        #endregion

        #region variable privadas

        /// <summary>
        /// Initialized so an instance built with the default constructor has an empty list rather
        /// than null.
        /// </summary>
        private IEnumerable<T> _listaResultados = new List<T>();
        private int _contadorResultados;
        private int _numeroPaginas;

        #endregion

        #region Propiedades

        /// <summary>
        /// Lista pública de los registros
        /// </summary>
        [DataMember]
        public IEnumerable<T> ListaResultados
        {
            get { return _listaResultados; }
            set { _listaResultados = value; }
        }

        /// <summary>
        /// Registros públicos totales de la consulta
        /// </summary>
        [DataMember]
        public int ContadorResultados
        {
            get { return _contadorResultados; }
            set { _contadorResultados = value; }
        }

        /// <summary>
        /// Número de páginas en la que se pagina la consulta
        /// </summary>
        [DataMember]
        public int NumeroPaginas
        {
            get { return _numeroPaginas; }
            set { _numeroPaginas = value; }
        }

        #endregion
    }

    /// <summary>
    /// Same page-count rules as the generic form, with the rows held as a List&lt;object&gt;
    /// reference.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ResultadoBusqueda
    {
        #region constructor

        public ResultadoBusqueda()
        {
        }

        /// <summary>
        /// Constructor con parámetros
        /// </summary>
        /// <param name="listaEntidades"></param>
        /// <param name="contadorResultados"></param>
        /// <param name="tamanoPagina"></param>
        public ResultadoBusqueda(List<object> listaEntidades, int contadorResultados, int tamanoPagina)
        {
            _listaResultados = listaEntidades;
            _contadorResultados = contadorResultados;

            if (tamanoPagina == 0)
            {
                _numeroPaginas = 1;
                tamanoPagina = 20;
            }
            else
            {
                _numeroPaginas = contadorResultados / tamanoPagina;
            }

            // Rounds up for a partial final page: 21 rows at 10 per page are 2 full pages plus 1.
            if (contadorResultados % tamanoPagina > 0)
            {
                _numeroPaginas++;
            }
        }

        #endregion

        #region variable privadas

        private List<object> _listaResultados = new List<object>();
        private int _contadorResultados;
        private int _numeroPaginas;

        #endregion

        #region Propiedades

        /// <summary>
        /// Lista pública de los registros
        /// </summary>
        [DataMember]
        public List<object> ListaResultados
        {
            get { return _listaResultados; }
            set { _listaResultados = value; }
        }

        /// <summary>
        /// Registros públicos totales de la consulta
        /// </summary>
        [DataMember]
        public int ContadorResultados
        {
            get { return _contadorResultados; }
            set { _contadorResultados = value; }
        }

        /// <summary>
        /// Número de páginas en la que se pagina la consulta
        /// </summary>
        [DataMember]
        public int NumeroPaginas
        {
            get { return _numeroPaginas; }
            set { _numeroPaginas = value; }
        }

        #endregion
    }
}
