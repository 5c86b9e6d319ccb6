using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace dsCore.Seguridad
{
    /// <summary>
    /// Data contract sent to services. IdEmpresa, IdDelegacion and IdEjercicio are non-nullable
    /// ints, so an unset value serializes as 0 rather than being omitted. Restricciones may arrive
    /// null when absent from the payload, so callers should check it before iterating.
    /// </summary>
    [DataContract]
    public class Usuario
    {
        /// Identificación única del usuario
        [DataMember]
        public Guid? IdUsuario { get; set; }

        /// Identificación única de la aplicación
        [DataMember]
        public Guid? IdAplicacion { get; set; }

        /// Nombre del usuario
        [DataMember]
        public string NombreUsuario { get; set; }

        /// Identificador de la empresa
        [DataMember]
        public int IdEmpresa { get; set; }
        
        /// Identificador de la delegación
        [DataMember]
        public int IdDelegacion { get; set; }

        /// Identificador del ejercicio
        [DataMember]
        public int IdEjercicio { get; set; }
        
        /// Identificador del empleado
        [DataMember]
        public int? IdEmpleado { get; set; }
        
        ///Identificador de la Instalacion
        [DataMember]
        public int? IdInstalacion { get; set; }
        
        /// Nombre de la instalacion
        [DataMember]
        public string Instalacion { get; set; }

        /// EndPoint de las aplicaciones relacionadas
        [DataMember]
        public string EndPoint { get; set; }

        /// Autorizaciones del usuario
        [DataMember]
        public List<Restriccion> Restricciones { get; set; }
    }
}
