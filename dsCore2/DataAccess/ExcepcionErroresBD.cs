/*
 * Declares two exceptions that derive from ExcepcionGenerica. The generic database error can wrap
 * an inner exception under a fixed message, and the concurrency error offers only the standard
 * constructors.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace dsCore2.DataAccess
{
    [Serializable]
    public class ExcepcionErrorGenericoBD : ExcepcionGenerica
    {
        public ExcepcionErrorGenericoBD() { }
        public ExcepcionErrorGenericoBD(string message) : base(message) { }
        public ExcepcionErrorGenericoBD(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// string.Format has no placeholders here, so the fixed text is returned unchanged and only
        /// the inner exception differs between instances.
        /// </summary>
        public ExcepcionErrorGenericoBD(Exception inner)
            : base(string.Format(CultureInfo.CurrentCulture, "Error inespereado en el servidor de base de datos"), inner) { }
        protected ExcepcionErrorGenericoBD(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }


    }
    /// <summary>
    /// Raised as a distinct type, so callers can catch concurrency conflicts separately from other
    /// database errors.
    /// </summary>
    [Serializable]
    public class ExcepcionErrorConcurrencia : ExcepcionGenerica
    {
        public ExcepcionErrorConcurrencia() { }
        public ExcepcionErrorConcurrencia(string message) : base(message) { }
        public ExcepcionErrorConcurrencia(string message, Exception inner) : base(message, inner) { }
        protected ExcepcionErrorConcurrencia(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
    }
}
