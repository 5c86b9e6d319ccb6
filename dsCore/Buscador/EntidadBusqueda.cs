using System;
using System.Runtime.Serialization;

namespace dsCore.Buscador
{

    /// <summary>
    /// Clase que describe una entidad de búsqueda
    /// </summary>
    [DataContract]
    [Serializable]
    public class EntidadBusqueda
    {
        /// <summary>
        /// Nombre de la entidad
        /// </summary>
        [DataMember]
        public string NombreEntidad { get; set; }

        /// <summary>
        /// Entidad
        /// </summary>
        [DataMember]
        public object Entidad { get; set; }

        /// <summary>
        /// Valor a filtrar
        /// </summary>
        [DataMember]
        public object Valor { get; set; }

        /// <summary>
        /// Campo Clave de la Entidad
        /// </summary>
        [DataMember]
        public string CampoClave { get; set; }

        /// <summary>
        /// Base de datos de la búsqueda
        /// </summary>
        [DataMember]
        public string BBDD { get; set; }
    }
}
