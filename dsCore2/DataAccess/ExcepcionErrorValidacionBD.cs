/*
 * Represents a database validation error that records which field failed and why, and builds its
 * message from both values using the current culture. The other constructors mirror the standard
 * exception set and leave both fields null.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace dsCore2.DataAccess
{
    [Serializable]
    public class ExcepcionErrorValidacionBD : ExcepcionGenerica
    {
        private readonly string _campoErroneo;
        private readonly string _motivoError;

        public ExcepcionErrorValidacionBD(string campoErroneo, string motivoError)
            : this(campoErroneo, motivoError, null) { }

        /// <summary>
        /// With campoErroneo set to Nombre and motivoError set to vacío, the message is "Error de
        /// validación Nombre: vacío".
        /// </summary>
        public ExcepcionErrorValidacionBD(string campoErroneo, string motivoError, Exception inner)
            : base(string.Format(CultureInfo.CurrentCulture, "Error de validación {0}: {1}", campoErroneo, motivoError), inner)
        {
            _campoErroneo = campoErroneo;
            _motivoError = motivoError;
        }
        public string CampoErroneo { get => _campoErroneo; }
        public string MotivoError { get => _motivoError; }
        public ExcepcionErrorValidacionBD() { }
        public ExcepcionErrorValidacionBD(string message) : base(message) { }
        public ExcepcionErrorValidacionBD(string message, Exception inner) : base(message, inner) { }
        protected ExcepcionErrorValidacionBD(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
    }
}
