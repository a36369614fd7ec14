/*
 * Binds custom properties to categories by giving the shared base controller the identifier
 * "categories".
 */
using System;

namespace Cysania.Custom
{
	/// <summary>
	/// 栏目的自定义属性，以 "categories" 为标识符存储。
	/// </summary>
	public class CategoryCustomPropertyController : PropertyControllerBase
	{
		protected internal override string Identifier
		{
			get { return "categories"; }
		}
	}
}
