/*
 * Exception thrown when access to a document is denied; it is marked with IException, and each
 * constructor passes straight to Exception.
 */
using System;
using System.Runtime.Serialization;
using Cysania.Framework.Exception;

namespace Cysania.FileSystem
{
    [Serializable]
    public class DocumentAccessDeniedException:Exception, IException
    {
        public DocumentAccessDeniedException()
            : base()
        {

        }

        public DocumentAccessDeniedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// A [Serializable] exception needs this constructor to be rebuilt when it is deserialized.
        /// </summary>
        protected DocumentAccessDeniedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public DocumentAccessDeniedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
