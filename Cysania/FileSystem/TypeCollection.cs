/*
 * Keeps TypeInfo items both in insertion order and by name. An ArrayList holds the items, and a
 * Hashtable maps each name to its position in that list, so every change must keep the two in
 * step. Lookups by name return null instead of throwing, and SetReadOnly freezes the collection
 * for good.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections;

namespace Cysania.FileSystem
{
	/// <summary>
	/// 类型集合
	/// </summary>
	[Serializable]
	public sealed class TypeCollection : ICollection
	{
		/// <summary>
		/// Maps each name to its position in _Values.
		/// </summary>
		private Hashtable _Indices;

		private bool _ReadOnly;

		private ArrayList _Values;

		/// <summary>
		/// 建立一个类型集合对象
		/// </summary>
		public TypeCollection()
		{
			// Names are compared ignoring case under the current culture, so "Doc" and "doc" count
			// as the same name.
			this._Indices = new Hashtable(10, StringComparer.CurrentCultureIgnoreCase);
			this._Values = new ArrayList();
		}

		/// <summary>
		/// 增加一个元素
		/// </summary>
		/// <param name="type"></param>
		public void Add(TypeInfo type)
		{
			int index;
			if(type == null)
				throw new ArgumentNullException("TypeInfo");
			if(this._ReadOnly)
				throw new NotSupportedException();
			index = this._Values.Add(type);
			// The item is appended first to learn its index; if Hashtable.Add throws on a
			// duplicate or null name, the append is undone so no item sits in the list without a
			// name entry.
			try
			{
				this._Indices.Add(type.Name, index);
			}
			catch
			{
				this._Values.RemoveAt(index);
				throw;
			}
		}

		/// <summary>
		/// 清除所有元素
		/// </summary>
		public void Clear()
		{
			this._Values.Clear();
			this._Indices.Clear();
		}

		/// <summary>
		/// 删除指定的类型
		/// </summary>
		/// <param name="name"></param>
		public void Remove(string name)
		{
			if(this._ReadOnly)
				throw new NotSupportedException();
			// An unknown name yields null, so Remove does nothing.
			object oIndex = this._Indices[name];
			if (oIndex != null && oIndex is int) // 添加类型检查
			{
				int index = (int)oIndex;
				if(index < this._Values.Count) 
				{
					this._Values.RemoveAt(index);
					this._Indices.Remove(name);
					// Later positions shift down by one, for example A,B,C at 0,1,2: removing B
					// (1) moves C from 2 to 1. The keys are gathered first because a Hashtable
					// cannot be changed while it is being enumerated.
					ArrayList al = new ArrayList();
					foreach(System.Collections.DictionaryEntry ide in this._Indices)
					{
						if((int)ide.Value > index)
							al.Add(ide.Key);
					}
					foreach(string indexName in al)
						this._Indices[indexName] = (int)this._Indices[indexName] - 1;
				}
			}
 
		}

		/// <summary>
		/// 只可读，不可删除、添加操作
		/// </summary>
		public void SetReadOnly()
		{
			// This cannot be undone. After the wrapper is in place, Clear throws
			// NotSupportedException from the ArrayList, which happens before _Indices is cleared.
			if(!this._ReadOnly)
			{
				this._ReadOnly = true;
				this._Values = ArrayList.ReadOnly(this._Values);
			}
		}
		void ICollection.CopyTo(Array array, int index)
		{
			this._Values.CopyTo(array, index);
		}

		/// <summary>
		/// 根据类型名查找类型
		/// </summary>
		public TypeInfo this[string name]
		{
            // 处理获取indexid错误
            get 
            {
                object oIndex = this._Indices[name];
                if (oIndex != null && oIndex is int)
                {
                    int index = (int)oIndex;
                    if (index < this._Values.Count)
                        return this._Values[index] as TypeInfo;
                }
                return null;
            }
		}

		public IEnumerator GetEnumerator()
		{
			return this._Values.GetEnumerator();
		}

		public void CopyTo(TypeInfo[] array, int index)
		{
			this._Values.CopyTo(array, index);
		}

		/// <summary>
		/// 获取文档类型的数量
		/// </summary>
		public int Count
		{
			get {return this._Values.Count; }
		}

		public bool IsSynchronized
		{
			get{ return false; }
		}

		public object SyncRoot
		{
			get { return this; }
		}
	}
}
