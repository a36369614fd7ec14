/*
 * An exception type that adds no members, and each of its constructors passes its arguments
 * straight to the base Exception. Because the class is marked Serializable, the protected
 * constructor lets the runtime rebuild an instance from serialized data.
 */
using System;
using System.Runtime.Serialization;
using Cysania.Framework.Exception;

namespace Cysania.Custom
{
    [Serializable()]
    public class CustomPropertyExistsException : Exception, IException
    {
        public CustomPropertyExistsException()
        { }

        public CustomPropertyExistsException(string message)
            : base(message)
        { }

        protected CustomPropertyExistsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        public CustomPropertyExistsException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
