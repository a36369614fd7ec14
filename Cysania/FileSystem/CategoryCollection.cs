/*
 * Keeps categories in an ArrayList in the order they were added, with adding, index access, a
 * count and enumeration. CategoryController.GetChildCategories puts instances of it into
 * DataCache, so one collection can be returned to many callers.
 */
using System;
using System.Collections;

namespace Cysania.FileSystem
{
    /// <summary>
    /// 栏目集合．
    /// </summary>
    [Serializable]
    public sealed class CategoryCollection : IEnumerable
    {
        private ArrayList _Values = new ArrayList();

        /// <summary>
        /// 添加栏目．
        /// </summary>
        public void Add(Category category)
        {
            _Values.Add(category);
        }

        /// <summary>
        /// 根据索引返回栏目．
        /// </summary>
        public Category this[int index]
        {
            // An index outside 0..Count-1 makes the ArrayList throw ArgumentOutOfRangeException.
            get { return (Category)_Values[index]; }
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
