using System;
namespace dsCore.Seguridad
{
    /// <summary>
    /// Not a data contract, so plain serializers see every public property. FechaInicio and
    /// FechaFin are nullable, so a token may carry no bounds at all.
    /// </summary>
    public class Token
    {
        /// <summary>
        /// Clave de autorización del token
        /// </summary>
        public Guid? Autorizacion { get; set; }

        /// <summary>
        /// Fecha de fin del token
        /// </summary>
        public DateTime? FechaFin { get; set; }

        /// <summary>
        /// Fecha de inicio del token
        /// </summary>
        public DateTime? FechaInicio { get; set; }
        
        /// <summary>
        /// Codigo del token en la BBDD
        /// </summary>
        public int IdToken { get; set; }

        /// <summary>
        /// Identificador del usuario
        /// </summary>
        public Guid? IdUsuario { get; set; }
    }
}
