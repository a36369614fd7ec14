/*
 * Binds custom properties to documents through the identifier "documents"; Instance builds a new
 * controller on every call.
 */
using System;

namespace Cysania.Custom
{
	/// <summary>
	/// 文档的自定义属性，以 "documents" 为标识符存储。
	/// </summary>
	public class DocumentCustomPropertyController : PropertyControllerBase
	{
		public static DocumentCustomPropertyController Instance()
		{
			return new DocumentCustomPropertyController();
		}

		protected internal override string Identifier
		{
			get { return "documents"; }
		}
	}
}
