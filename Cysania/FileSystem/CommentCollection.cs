/*
 * Keeps comments in insertion order, together with a lookup from each comment's path plus name to
 * its position in the list. Add appends and records the position. Remove deletes by path and name
 * and then lowers the stored positions of later items by one. The string indexer reads through the
 * lookup. SetReadOnly blocks further changes.
 */
using System;
using System.Collections;

namespace Cysania.FileSystem
{
    [Serializable]
    public sealed class CommentCollection : ICollection
    {
        private bool _ReadOnly;
        private Hashtable _Indices;
        private ArrayList _Values;

        public CommentCollection()
        {
            // Keys compare ignoring case under the current culture, so two comments whose path
            // plus name differ only in case cannot both be added.
            _Indices = new Hashtable(10, StringComparer.CurrentCultureIgnoreCase);
            _Values = new ArrayList();
        }

        public void Add(Comment comment)
        {
            if (comment == null)
            {
                throw new ArgumentNullException("comment");
            }
            if (_ReadOnly)
            {
                throw new NotSupportedException();
            }
            // Appended first so that its position is known before it is indexed.
            int pos = _Values.Add(comment);
            try
            {
                // The key is path and name joined with no separator, e.g. "/a/" + "b" gives
                // "/a/b". A duplicate key makes Hashtable.Add throw, and the catch takes the
                // appended value back out so the list and the lookup stay in step.
                _Indices.Add(comment.Path + comment.Name, pos);
            }
            catch
            {
                _Values.RemoveAt(pos);
                throw;
            }
        }

        /// <summary>
        /// 添加整个集合
        /// </summary>
        /// <param name="comments"></param>
        public void Add(CommentCollection comments)
        {
            // Goes through Add one item at a time, so a duplicate stops part way with the earlier
            // items already added.
            foreach (Comment comm in comments)
            {
                Add(comm);
            }
        }

        public void Clear()
        {
            _Values.Clear();
            _Indices.Clear();
        }

        /// <summary>
        /// 根据路径名称删除评论
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="name">名称</param>
        public void Remove(string path, string name)
        {
            if (_ReadOnly)
            {
                throw new NotSupportedException();
            }
            string index = path + name;
            // An unknown key gives null, and nothing is removed.
            object po = _Indices[index];
            if (po != null && po is int)
            {
                int pos = (int)po;
                if (pos < _Values.Count)
                {
                    _Values.RemoveAt(pos);
                    _Indices.Remove(index);
                    // Each lookup entry after the removed position is lowered by one; e.g.
                    // removing position 1 of [a, b, c] turns c's stored 2 into 1. Keys are
                    // gathered first because a Hashtable cannot be changed while it is being
                    // enumerated.
                    ArrayList tempKeys = new ArrayList();
                    foreach (System.Collections.DictionaryEntry kvp in _Indices)
                    {
                        if ((int)kvp.Value > pos)
                        {
                            tempKeys.Add(kvp.Key);
                        }
                    }
                    foreach (string key in tempKeys)
                    {
                        _Indices[key] = (int)_Indices[key] - 1;
                    }
                }
            }
        }

        /// <summary>
        /// 设为只读
        /// </summary>
        public void SetReadOnly()
        {
            if (!_ReadOnly)
            {
                _ReadOnly = true;
                // The list is swapped for a read-only wrapper, so Clear also throws from now on
                // even though it does not check the flag.
                _Values = ArrayList.ReadOnly(_Values);
            }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            _Values.CopyTo(array, index);
        }

        /// <summary>
        /// fullName must be written the way Add built the key, path followed directly by name;
        /// unknown names give null rather than throwing.
        /// </summary>
        public Comment this[string fullName]
        {
            get
            {
                object o = _Indices[fullName];
                if ((o == null) || !(o is int))
                {
                    return null;
                }
                int pos = (int)o;
                if (pos >= _Values.Count)
                {
                    return null;
                }
                return (Comment)_Values[pos];
            }
        }

        #region IEnumerable 成员

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _Values.GetEnumerator();
        }

        #endregion

        public void CopyTo(Comment[] array, int index)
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
                // Locking uses the collection itself; IsSynchronized is false, so callers sharing
                // an instance must lock around it.
                return this;
            }
        }
    }
}
