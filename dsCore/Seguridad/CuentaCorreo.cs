namespace dsCore.Seguridad
{
    /// <summary>
    /// Mail account settings for an employee. Clave and ClaveSMTP hold secrets in plain string
    /// properties; avoid logging or serializing this object carelessly. Ports are nullable, so an
    /// unset port must be handled by the consumer rather than read as 0. Defecto marks the default
    /// account, and nothing here prevents several accounts from claiming it.
    /// </summary>
    public class CuentaCorreo
    {
        /// <summary>
        /// ID de la Cuenta
        ///</summary>
        public int IDCuenta { get; set; }

        /// <summary>
        /// Id del empleado
        ///</summary>
        public int IdEmpleado { get; set; }

        /// <summary>
        /// Nombre de la cuenta
        ///</summary>
        public string NombreCuenta { get; set; }

        /// <summary>
        /// Campo Usuario
        ///</summary>
        public string Usuario { get; set; }

        /// <summary>
        /// Campo Clave
        ///</summary>
        public string Clave { get; set; }

        /// <summary>
        /// Campo Tipo
        ///</summary>
        public string Tipo { get; set; }

        /// <summary>
        /// Servidor de correo de entrada
        ///</summary>
        public string ServCorreoEnt { get; set; }

        /// <summary>
        /// Puerto del servidor de correo de entrada
        ///</summary>
        public int? PuertoCorreoEnt { get; set; }

        /// <summary>
        /// Servidor de correo de salida
        ///</summary>
        public string ServCorreoSal { get; set; }

        /// <summary>
        /// Puerto del servidor de correo de salida
        ///</summary>
        public int? PuertoCorreoSal { get; set; }

        /// <summary>
        /// Usuario del servidor SMTP
        ///</summary>
        public string UsuarioSMTP { get; set; }

        /// <summary>
        /// Contraseña del servidor SMTP
        ///</summary>
        public string ClaveSMTP { get; set; }

        /// <summary>
        /// Nombre de tipo en el servidor de correo de entrada
        ///</summary>
        public string TipoSegE { get; set; }

        /// <summary>
        /// Tipo en el servidor de correo de salida
        ///</summary>
        public string TipoSegS { get; set; }

        /// <summary>
        /// Cuenta por defecto
        ///</summary>
        public bool Defecto { get; set; }

        /// <summary>
        /// Firma del correo
        ///</summary>
        public string Firma { get; set; }

    }
}
