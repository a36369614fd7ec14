/*
 * Exception that adds nothing to Exception: the constructors only forward a message, an inner
 * exception or serialization data, and the protected one lets a serialized instance be rebuilt.
 */
using System;
using System.Runtime.Serialization;
using Cysania.Framework.Exception;

namespace Cysania.FileSystem
{
    [Serializable]
    public class CategoryNotFoundException : Exception, IException
    {
        public CategoryNotFoundException() : base() { }
        public CategoryNotFoundException(string message) : base(message) { }
        protected CategoryNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public CategoryNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }
}
