/*
 * Holds one rating item, plus a collection of document ratings that can compute each rating's
 * share. Rate is a plain record whose Path is validated: reading it before it is set throws, and
 * setting it stores the repaired path. DocumentRateCollection keeps DocumentRate objects in an
 * ArrayList in insertion order and can be frozen with SetReadOnly. It sums their Quality values
 * into a total, and Percent turns that total into each item's fraction.
 */
using System;
using System.Data;
using System.IO;
using System.Threading;
using System.ComponentModel;
using System.Collections;
using System.Security.Permissions;
using Cysania.Caching;
using Cysania.Data;
using Cysania.FileSystem;
using Cysania.Security;

using RESXLib = Cysania.Resources.Exceptions;
namespace Cysania.Rates
{
    /// <summary>
    /// 评分项。
    /// </summary>
    [Serializable()]
    public class Rate
    {
        /// <summary>
        /// 默认构造函数。
        /// </summary>
        public Rate()
        { }
        #region 变量
        private int _RateItemID;
        private string _Path;
        private string _ItemName;
        #endregion

        #region 属性
        /// <summary>
        /// 记录ID.
        /// </summary>
        public int RateItemID
        {
            get
            {
                return this._RateItemID;
            }
            set
            {
                this._RateItemID = value;
            }
        }

        /// <summary>
        /// 文档Path
        /// </summary>
        public string Path
        {
            get
            {
                // An unset or empty path throws PathNullityException when read, rather than
                // returning null.
                if (string.IsNullOrEmpty(_Path)) throw new PathNullityException(RESXLib.ResourceManager.GetString("Path_is_null", Thread.CurrentThread.CurrentCulture));
                return _Path;
            }
            set
            {
                // The 256-character limit is checked on the repaired form, and that repaired form,
                // not the raw value, is what gets stored.
                if (!(Cysania.FileSystem.Path.CheckRepairPath(value).Length <= 256)) throw new PathNullityException(RESXLib.ResourceManager.GetString("Path_length_no_more_than_256_characters", Thread.CurrentThread.CurrentCulture));
                if (string.IsNullOrEmpty(value)) throw new PathNullityException(RESXLib.ResourceManager.GetString("Path_is_null", Thread.CurrentThread.CurrentCulture));
                _Path = Cysania.FileSystem.Path.CheckRepairPath(value);
            }
        }

        /// <summary>
        /// 评论的Item名称
        /// </summary>
        public string ItemName
        {
            get
            {
                return this._ItemName;
            }
            set
            {
                this._ItemName = value;
            }
        }

        /// <summary>
        /// A new item starts with a value of 0.
        /// </summary>
        private int _Value = 0;
        /// <summary>
        ///文档质量
        /// </summary>
        public int Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// DocumentRate的集合.
    /// </summary>
    [Serializable]
    public class DocumentRateCollection : System.Collections.ICollection
    {
        private bool _ReadOnly;
        private ArrayList _Values;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DocumentRateCollection()
        {
            _Values = new ArrayList();
        }

        /// <summary>
        /// 添加节点
        /// </summary>
        /// <param name="rate">节点</param>
        public void Add(DocumentRate rate)
        {
            if (rate == null)
                throw new ArgumentNullException("page");
            if (_ReadOnly)
                throw new NotSupportedException();
            _Values.Add(rate);
        }

        /// <summary>
        /// 添加多个节点
        /// </summary>
        /// <param name="rates">DocumentRate组合</param>
        public void Add(DocumentRateCollection rates)
        {
            foreach (DocumentRate rate in rates)
            {
                Add(rate);
            }
        }

        /// <summary>
        /// There is no _ReadOnly check here; after SetReadOnly the wrapped list throws
        /// NotSupportedException instead.
        /// </summary>
        public void Insert(int index, DocumentRate r)
        {
            this._Values.Insert(index, r);
        }

        /// <summary>
        /// 清除所有节点
        /// </summary>
        public void Clear()
        {
            _Values.Clear();
        }
        /// <summary>
        /// 删除指定索引下的节点
        /// </summary>
        public void Remove(int index)
        {
            if (_ReadOnly)
                throw new NotSupportedException();
            // An index at or past Count is ignored; a negative index reaches RemoveAt, which
            // throws ArgumentOutOfRangeException.
            if (index < _Values.Count)
            {
                _Values.RemoveAt(index);
            }
        }

        /// <summary>
        /// 设置为只读集合
        /// </summary>
        public void SetReadOnly()
        {
            if (!_ReadOnly)
            {
                _ReadOnly = true;
                // Wrapping the list also blocks Clear and Insert, which do not check _ReadOnly
                // themselves.
                _Values = ArrayList.ReadOnly(_Values);
            }
        }

        void System.Collections.ICollection.CopyTo(Array array, int index)
        {
            _Values.CopyTo(array, index);
        }
        /// <summary>
        /// 根据索引返回对应的节点
        /// </summary>
        public DocumentRate this[int index]
        {
            get
            {
                // Past the end this returns null instead of throwing; a negative position still
                // throws from ArrayList.
                if (index >= _Values.Count)
                    return null;
                return (DocumentRate)_Values[index];
            }
        }

        /// <summary>
        /// 某个评价内容的百分比
        /// </summary>
        /// <param name="index">指定的DocumentRate对应的索引</param>
        /// <returns>返回百分比</returns>
        public float Percent(int index)
        {
            // Gives the item's Quality as a fraction of the total: qualities 3 and 1 give a total
            // of 4, so Percent(0) is 0.75. A total of zero or less returns 0 instead of dividing
            // by it.
            if (TotalQualities > 0)
                return (float)this[index].Quality / (float)TotalQualities;
            else
                return 0;
        }

        /// <summary>
        /// 只读属性，指定类型的文档总打分数
        /// </summary>
        public int TotalQualities
        {
            get
            {
                // Recomputed on every read by summing Quality over all items, and Percent reads it
                // twice, so each Percent call walks the whole list twice.
                int totalQuality = 0;
                for (int i = 0; i < Count; i++)
                {
                    totalQuality += this[i].Quality;
                }
                return totalQuality;
            }
        }

        #region 基本实现
        public System.Collections.IEnumerator GetEnumerator()
        {
            return _Values.GetEnumerator();
        }

        public void CopyTo(DocumentRate[] array, int index)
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
                // No locking is done; SyncRoot is the collection itself.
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
        #endregion
    }
}
