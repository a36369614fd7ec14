/*
 * Holds PropertyColumn objects in an ArrayList behind the non-generic ICollection interface, with
 * null-checked adding, insert, clear, index-based removal and lookup, and a one-way switch to
 * read-only. SetReadOnly swaps the list for ArrayList's read-only wrapper, so from then on every
 * mutating call fails with NotSupportedException, either from the explicit _ReadOnly checks or
 * from the wrapper itself. Indexes past the end give null on lookup and are ignored on removal
 * instead of throwing.
 */
using System;
using System.Collections;

namespace Cysania.Custom
{
	
	/// <summary>
	/// 自定义属性集合类;
	/// </summary>
	/// <remarks></remarks>
	[Serializable]
	public class PropertyColumnCollection : ICollection
	{
		/// <summary>
		/// Set once by SetReadOnly and never cleared; Add and Remove test it before touching the
		/// list.
		/// </summary>
		bool _ReadOnly;
		/// <summary>
		/// Starts as a plain ArrayList; SetReadOnly replaces it with a read-only wrapper over the
		/// same items.
		/// </summary>
		ArrayList _Values;

		/// <summary>
		/// 自定义属性集合构造函数；
		/// </summary>
		/// <remarks></remarks>
		public  PropertyColumnCollection()
		{
			_Values = new ArrayList();
		}

		/// <summary>
		/// 增加一个PropertyColumn对象；
		/// </summary>
		/// <remarks></remarks>
		public void Add(PropertyColumn propertyColumn)
		{
			if (propertyColumn == null)
			{
				throw new ArgumentNullException("propertyColumn");
			}
			if (_ReadOnly)
			{
				throw new NotSupportedException();
			}
			_Values.Add(propertyColumn);
		}

        /// <summary>
        /// 插入一个PropertyColumn对象到指定索引处；
        /// </summary>
        /// <param name="pc"></param>
        public void Insert(int index,PropertyColumn pc)
        {
            // There is no null or _ReadOnly check here; after SetReadOnly the read-only wrapper
            // throws NotSupportedException, and an index outside 0..Count throws
            // ArgumentOutOfRangeException.
            _Values.Insert(index,pc);
        }

        /// <summary>
        /// 清除所有对象；
        /// </summary>
        public void Clear()
        {
            _Values.Clear();
        }

		/// <summary>
		/// 删除索引为index的项;
		/// </summary>
		/// <remarks></remarks>
		public void Remove(int index)
		{
			if (_ReadOnly)
			{
				throw new NotSupportedException();
			}
			// An index at or past Count is ignored, so removing index 5 from three items does
			// nothing; a negative index still reaches RemoveAt and throws.
			if (index < _Values.Count)
			{
				_Values.RemoveAt(index);
			}
		}
		/// <summary>
		/// 设置自定义属性集合为只读状态;
		/// </summary>
		/// <remarks></remarks>
		public void SetReadOnly()
		{
			if (!_ReadOnly)
			{
				_ReadOnly = true;
				// Wrapping keeps the items in place while making Insert and Clear, which have no
				// _ReadOnly check, throw as well.
				_Values = ArrayList.ReadOnly(_Values);
			}
		}
		void ICollection.CopyTo(Array array, int index)
		{
			_Values.CopyTo(array, index);
		}

        /// <summary>
        /// 获取索引为index的自定义属性；
        /// </summary>
        /// <value></value>
		public PropertyColumn this[int index]
		{
			get
			{
				// A high out-of-range index gives null, so callers must check the result; a
				// negative index throws from the ArrayList.
				if (index >= _Values.Count)
				{
					return null;
				}
				else
				{
					return (PropertyColumn)_Values[index];
				}
			}
		}

        /// <summary>
        /// 实现IEnumerator 接口；
        /// </summary>
        /// <returns></returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return _Values.GetEnumerator();
        }

		/// <summary>
		/// 拷贝到数组;
		/// </summary>
		/// <remarks></remarks>
		public void CopyTo(PropertyColumn[] array, int index)
		{
			_Values.CopyTo(array, index);
		}

		/// <summary>
		/// 获取自定义属性集合中自定义属性个数;
		/// </summary>
		/// <remarks></remarks>
		public int Count
		{
			get {return _Values.Count;}
		}

        /// <summary>
        /// 是否是同步的；
        /// </summary>
        public bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// 对象；
        /// </summary>
        public object SyncRoot
        {
            // The collection itself is the lock object, and IsSynchronized reports false, so
            // callers that share it must lock on this themselves.
            get { return this; }
        }
	}
}
