/*
 * Exception with no data of its own: its constructors forward a message, an inner exception or
 * serialization data to Exception, and the last of these pairs with [Serializable] so serialized
 * instances can be rebuilt.
 */
using System;
using System.Runtime.Serialization;
using Cysania.Framework.Exception;

namespace Cysania.FileSystem
{
    [Serializable]
    public class CategoryAccessDeniedException : Exception, IException
    {
        public CategoryAccessDeniedException() : base() { }
        public CategoryAccessDeniedException(string message) : base(message) { }
        protected CategoryAccessDeniedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public CategoryAccessDeniedException(string message, Exception innerException) : base(message, innerException) { }
    }
}
