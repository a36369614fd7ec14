/*
 * An ordered list of rate items, addressed by position, with a read-only switch. Add checks for
 * null and for the read-only flag. Insert and Clear do not check the flag themselves, but after
 * SetReadOnly the list is a read-only wrapper that refuses them too.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cysania.Rates
{
    [Serializable]
    public class RateCollection : ICollection
    {
        public RateCollection()
        {
            _Values = new ArrayList();
        }

        private bool _ReadOnly;
        private ArrayList _Values;

        public void Add(Rate rate)
        {
            if (rate == null)
            {
                throw new ArgumentNullException("page");
            }

            if (_ReadOnly)
            {
                throw new NotSupportedException();
            }
            _Values.Add(rate);
        }

        /// <summary>
        /// 添加一个集合
        /// </summary>
        /// <param name="rates"></param>
        public void Add(RateCollection rates)
        {
            // Adds one item at a time through Add, so a null item stops part way; passing this
            // same collection throws once the list changes under its own enumerator.
            foreach (Rate m in rates)
            {
                Add(m);
            }
        }

        /// <summary>
        /// 插入某个索引
        /// </summary>
        /// <param name="index">索引位置</param>
        /// <param name="r"></param>
        public void Insert(Int32 index, Rate r)
        {
            // An index outside 0..Count throws ArgumentOutOfRangeException.
            _Values.Insert(index, r);
        }

        public void Clear()
        {
            _Values.Clear();
        }

        /// <summary>
        /// 删除在指定索引
        /// </summary>
        /// <param name="index">索引值</param>
        public void Remove(Int32 index)
        {
            if (_ReadOnly)
            {
                throw new NotSupportedException();
            }

            // An index at or past the end is ignored, but a negative index still reaches RemoveAt
            // and throws.
            if (index < _Values.Count)
            {
                _Values.RemoveAt(index);
            }
        }

        public void SetReadOnly()
        {
            if (!_ReadOnly)
            {
                _ReadOnly = true;
                // The wrapper reads the same underlying items, so everything already added stays
                // visible through the indexer and the enumerator.
                _Values = ArrayList.ReadOnly(_Values);
            }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            _Values.CopyTo(array, index);
        }

        public Rate this[int index]
        {
            get
            {
                // Indexes at or past the end give null rather than an exception; negative ones
                // throw from the list.
                if (index >= _Values.Count)
                {
                    return null;
                }
                return (Rate)_Values[index];
            }
        }

        #region IEnumerable 成员

        public IEnumerator GetEnumerator()
        {
            return _Values.GetEnumerator();
        }

        #endregion

        public void CopyTo(Rate[] array, int index)
        {
            _Values.CopyTo(array, index);
        }

        public int Count
        {
            get
            {
                return _Values.Count;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public object SyncRoot
        {
            get
            {
                return this;
            }
        }
    }
}
