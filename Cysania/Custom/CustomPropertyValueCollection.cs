using System;
using System.Collections;

namespace Cysania.Custom
{
	/// <summary>
	/// 自定义属性值集合：按加入顺序保存，可按属性名或属性ID取值。
	/// </summary>
	[Serializable]
	public class CustomPropertyValueCollection : ICloneable, IEnumerable
	{
		private Hashtable _Names;
		private ArrayList _Values;

		public CustomPropertyValueCollection()
		{
			_Names = new Hashtable();
			_Values = new ArrayList();
		}

		/// <summary>
		/// A null or repeated name throws, and the value is not added.
		/// </summary>
		public void Add(CustomPropertyValue value)
		{
			_Names.Add(value.Name, value);
			_Values.Add(value);
		}

		public int Count
		{
			get { return _Values.Count; }
		}

		/// <summary>
		/// Returns null for an unknown name.
		/// </summary>
		public CustomPropertyValue this[string name]
		{
			get { return (CustomPropertyValue)_Names[name]; }
		}

		/// <summary>
		/// The value of the property with this CustomPropertyID (the ID CustomHelper stores in its
		/// keys), or null when none has it.
		/// </summary>
		public CustomPropertyValue this[int customPropertyID]
		{
			get
			{
				foreach (CustomPropertyValue value in _Values)
				{
					if (value.Property.CustomPropertyID == customPropertyID)
						return value;
				}
				return null;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return _Values.GetEnumerator();
		}

		/// <summary>
		/// Each value is copied, so edits to the clone leave these values as they are.
		/// </summary>
		public object Clone()
		{
			CustomPropertyValueCollection clone = new CustomPropertyValueCollection();
			foreach (CustomPropertyValue value in _Values)
				clone.Add(value.Clone());
			return clone;
		}
	}
}
