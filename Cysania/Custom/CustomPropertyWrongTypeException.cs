/*
 * Serializable exception type that also implements IException; each of its four constructors
 * passes its arguments unchanged to System.Exception.
 */
using System;
using System.Runtime.Serialization;
using Cysania.Framework.Exception;

namespace Cysania.Custom
{
    [Serializable()]
    public class CustomPropertyWrongTypeException : Exception, IException
    {
        public CustomPropertyWrongTypeException()
            :base()
        { }

        public CustomPropertyWrongTypeException(string message)
            :base(message)
        { }

        /// <summary>
        /// Serialization constructor, needed so a [Serializable] exception can be rebuilt from
        /// SerializationInfo when it is deserialized.
        /// </summary>
        protected CustomPropertyWrongTypeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }


        public CustomPropertyWrongTypeException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
