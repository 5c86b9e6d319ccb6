using System;
using System.Runtime.Serialization;

namespace dsCore.Seguridad
{
    /// <summary>
    /// One access restriction tied to a user and application. IdRestringido is nullable, so a
    /// restriction may name an environment type without a specific entity.
    /// </summary>
    [DataContract]
    public class Restriccion
    {
        /// Identificación única del usuario
        [DataMember]
        public Guid? IdUsuario { get; set; }

        /// Identificación única de la aplicación relativa a la restricción
        [DataMember]
        public Guid? IdAplicacion { get; set; }

        /// Identificación del entorno restringido
        [DataMember]
        public string TipoRestriccion { get; set; }

        /// IdNumérico de la entidad restringida
        [DataMember]
        public int? IdRestringido { get; set; }

        /// Permiso restringido
        [DataMember]
        public string PermisoRestringido { get; set; }
    }
}
