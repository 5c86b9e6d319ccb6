/*
 * Common base exception for this data-access layer; the validation, generic and concurrency
 * database exceptions derive from it, so a single catch can handle them all.
 */
using System;
using System.Runtime.Serialization;

namespace dsCore2.DataAccess
{
    [Serializable]
    public class ExcepcionGenerica : Exception
    {
        public ExcepcionGenerica() { }
        public ExcepcionGenerica(string message) : base(message) { }
        public ExcepcionGenerica(string message, Exception inner) : base(message, inner) { }
        protected ExcepcionGenerica(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
    }
}
