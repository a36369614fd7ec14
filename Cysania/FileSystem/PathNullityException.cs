using System;
using System.Runtime.Serialization;

using Cysania.Framework.Exception;

namespace Cysania.FileSystem
{
	/// <summary>
	/// 路径空异常．
	/// </summary>
	[Serializable()]
	public class PathNullityException : System.Exception, Cysania.Framework.Exception.IException
    {

		/// <summary>
		/// PathNullityException的构造函数.
		/// </summary>
        public PathNullityException() { }

		/// <summary>
		/// PathNullityException的构造函数.
		/// </summary>
		/// <param name="message"></param>
        public PathNullityException(string message): base (message) { }

		/// <summary>
		/// PathNullityException的构造函数.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
        protected PathNullityException(SerializationInfo info, StreamingContext context):base(info, context) { }

		/// <summary>
		/// PathNullityException的构造函数.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
        public PathNullityException(string message, System.Exception innerException): base(message, innerException){}
    }
}
