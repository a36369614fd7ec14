/*
 * An ordered list of pages backed by an ArrayList. Besides adding, index access, a count and
 * enumeration, it supports Insert, which lets a page be placed before the sub-pages that
 * Document.GetPages adds in creation order.
 */
using System;
using System.Collections;

namespace Cysania.FileSystem
{
    /// <summary>
    /// 文档子页集合．
    /// </summary>
    [Serializable]
    public sealed class PageCollection : IEnumerable
    {
        private ArrayList _Values = new ArrayList();

        /// <summary>
        /// 添加子页．
        /// </summary>
        public void Add(Page page)
        {
            _Values.Add(page);
        }

        /// <summary>
        /// 在指定索引处插入子页．
        /// </summary>
        public void Insert(int index, Page page)
        {
            // The index may equal Count, which appends; a larger or negative index makes the
            // ArrayList throw ArgumentOutOfRangeException.
            _Values.Insert(index, page);
        }

        /// <summary>
        /// 根据索引返回子页．
        /// </summary>
        public Page this[int index]
        {
            get { return (Page)_Values[index]; }
        }

        public int Count
        {
            get { return _Values.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return _Values.GetEnumerator();
        }
    }
}
