/*
 * An exception type for a custom property that cannot be found, with the usual four constructors,
 * one of which rebuilds a serialized instance.
 */
using System;
using Cysania.Framework.Exception;
using System.Runtime.Serialization;

namespace Cysania.Custom
{
	[Serializable()]
	public class CustomPropertyNotFoundException : Exception, IException
	{
		public CustomPropertyNotFoundException(string message)
			: base(message) { }
		public CustomPropertyNotFoundException(string message, Exception innerException)
			: base(message, innerException) { }
		protected CustomPropertyNotFoundException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }
		public CustomPropertyNotFoundException() { }
	}
}
