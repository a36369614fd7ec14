/*
 * Ordered list of TypeColumn items, reached only by position. Add does not check for duplicates,
 * and SetReadOnly wraps the list so that later changes are refused.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using System.Collections;

namespace Cysania.FileSystem
{
	/// <summary>
	/// 属性栏集合
	/// </summary>
	[Serializable]
	public class TypeColumnCollection : ICollection
	{
		bool _ReadOnly;

		ArrayList _Values;

		/// <summary>
		/// 建立一个集合
		/// </summary>
		public TypeColumnCollection()
		{
			this._Values = new ArrayList();
		}

		/// <summary>
		/// 添加一个 属性栏
		/// </summary>
		/// <param name="typeColumn"></param>
		/// <remarks>
		/// 在添加属性栏之前请预先检查属性栏是否已经在 集合中。
		/// </remarks>
		public void Add(TypeColumn typeColumn)
		{
			if(typeColumn == null)
				throw new ArgumentNullException("propertyColumn");
			if(this._ReadOnly)
				throw new NotSupportedException();
			this._Values.Add(typeColumn);
		}
		
		/// <summary>
		/// 在指定的索引处添加一个属性。
		/// </summary>
		/// <param name="index"></param>
		/// <param name="tc"></param>
		public void Insert(int index, TypeColumn tc)
		{
			// Unlike Add, Insert has no null or read-only check. After SetReadOnly the wrapper
			// itself throws NotSupportedException, and an index past Count throws
			// ArgumentOutOfRangeException.
			this._Values.Insert(index, tc); 
		}


		/// <summary>
		/// 清除所有元素
		/// </summary>
		public void Clear()
		{
			// After SetReadOnly this throws NotSupportedException from the read-only wrapper.
			this._Values.Clear();
		}


		/// <summary>
		/// 删除指定位置的TypeColumn
		/// </summary>
		/// <param name="index"></param>
		public void Remove(int index)
		{
			if(this._ReadOnly)
				throw new NotSupportedException();
			// An index at or past Count is silently ignored; a negative index reaches RemoveAt and
			// throws.
			if(index < this._Values.Count)
				this._Values.RemoveAt(index);
		}

		/// <summary>
		/// 只可读，不可删除、添加操作
		/// </summary>
		public void SetReadOnly()
		{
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
		/// 索引
		/// </summary>
		public TypeColumn this[int index]
		{
			get
			{
				// An index past the end returns null; a negative index throws from ArrayList.
				return index < this._Values.Count 
					? this._Values[index] as TypeColumn
					: null;
			}
		}

		public IEnumerator GetEnumerator() 
		{
			return this._Values.GetEnumerator();
		}

		public void CopyTo(TypeColumn[] array, int index) 
		{
			this._Values.CopyTo(array, index);
		}

		/// <summary>
		/// 获取属性栏的总数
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
