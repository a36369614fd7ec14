/*
 * An ordered list of poll items, addressed by position, that also sums the item values and gives
 * each item's share of that sum. Items are added, inserted and removed by position. SetReadOnly
 * swaps the list for a read-only wrapper. After that, Add and Remove throw NotSupportedException
 * from their flag checks, and Insert and Clear throw from the wrapper.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cysania.Polls
{
    [Serializable]
    public class PollItemCollection : ICollection
    {
        public PollItemCollection()
        {
            _Values = new ArrayList();
        }

        private bool _ReadOnly;
        private ArrayList _Values;

        public void Add(PollItem poll)
        {
            if (poll == null)
            {
                throw new ArgumentNullException("page");
            }

            if (_ReadOnly)
            {
                throw new NotSupportedException();
            }
            _Values.Add(poll);
        }

        /// <summary>
        /// 添加一个集合
        /// </summary>
        /// <param name="polls"></param>
        public void Add(PollItemCollection polls)
        {
            // Adds one item at a time through Add, so a null item stops the copy with the earlier
            // items already added.
            foreach (PollItem pitem in polls)
            {
                Add(pitem);
            }
        }

        /// <summary>
        /// 插入某个索引
        /// </summary>
        /// <param name="index">索引位置</param>
        /// <param name="p"></param>
        public void Insert(Int32 index, PollItem p)
        {
            // Not guarded by the flag, but the read-only wrapper still refuses it; an index
            // outside 0..Count throws ArgumentOutOfRangeException.
            _Values.Insert(index, p);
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
                _Values = ArrayList.ReadOnly(_Values);
            }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            _Values.CopyTo(array, index);
        }
        public PollItem this[int index]
        {
            get
            {
                // Indexes at or past the end give null rather than an exception; negative ones
                // throw from the list.
                if (index >= _Values.Count)
                {
                    return null;
                }
                return (PollItem)_Values[index];
            }
        }

        /// <summary>
        /// Example: items valued 3, 1 and 4 give a total of 8, so Percent(0) is 0.375, a fraction
        /// rather than a value out of 100. A total of zero returns 0 instead of dividing by zero.
        /// </summary>
        public float Percent(int index)
        {
            // TotalQualities is summed anew on each read, so this line walks the list twice.
            if (TotalQualities > 0)
                return (float)this[index].Value / (float)TotalQualities;
            else
                return 0;
        }

        public int TotalQualities
        {
            get
            {
                // Recomputed on every read by adding each item's Value; an empty collection gives
                // 0.
                int sum = 0;
                for (int i = 0; i < Count; i++)
                {
                    sum += this[i].Value;
                }
                return sum;
            }
        }

        #region IEnumerable 成员

        public IEnumerator GetEnumerator()
        {
            return _Values.GetEnumerator();
        }

        #endregion

        public void CopyTo(PollItem[] array, int index)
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
