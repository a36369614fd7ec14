/*
 * Stores permissions in insertion order in a list and maps each role name to its position in that
 * list, ignoring case under the current culture. Add, Remove and the indexer keep the list and the
 * map in step. SetReadOnly wraps the list so later changes are refused.
 */
using System;
using System.Collections;
namespace Cysania.Security.Permissions
{
	/// <summary>
	/// Manages the permissions catalog.
	/// </summary>	
	[Serializable()]
	public class PermissionCollection  : ICollection
	{
		private Hashtable _Indices;
		private bool _ReadOnly;
		private ArrayList _Values;

		public PermissionCollection()
		{
			_Indices = new Hashtable(10, StringComparer.CurrentCultureIgnoreCase);
			_Values = new ArrayList();
		}

		public void Add(PermissionInfo permissionInfo )
		{
			int index;
			if (permissionInfo == null)
			{
				throw new ArgumentNullException("permissionInfo");
			}
			if (_ReadOnly)
			{
				throw new NotSupportedException();
			}
			// The value goes in first so its position is known. If the map rejects the role name,
			// such as a duplicate differing only in case, the value is taken out again before the
			// exception is rethrown.
			index = _Values.Add(permissionInfo);
			try
			{
				_Indices.Add(permissionInfo.RoleName, index);
			}
			catch
			{
				_Values.RemoveAt(index);
				throw;
			}
		}

		public void Clear()
		{
			_Values.Clear();
			_Indices.Clear();
		}

		public void Remove(string roleName)
		{
			object oIndex;
			int index;
			ArrayList list;
			IDictionaryEnumerator enumerator;
			if (_ReadOnly)
			{
				throw new NotSupportedException();
			}
			oIndex = _Indices[roleName];
			if ((oIndex != null) && (oIndex is int))
			{
				index = (int)oIndex;
				if (index < _Values.Count)
				{
					_Values.RemoveAt(index);
					_Indices.Remove(roleName);
					// Keys are collected first because a Hashtable cannot be changed while it is
					// enumerated. Then every position after the removed one moves down by one:
					// with A at 0, B at 1 and C at 2, removing B leaves C mapped to 1.
					list = new ArrayList();
					enumerator = _Indices.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        DictionaryEntry entry = (DictionaryEntry)enumerator.Current;
                        if (((int)entry.Value) > index)
                        {
                            list.Add(entry.Key);
                        }
                    }
                    foreach (string key in list)
                    {
                        _Indices[key] = ((int)_Indices[key]) - 1;
                    }
                }
			}
		}

		public void SetReadOnly()
		{
			if (_ReadOnly == false)
			{
				_ReadOnly = true;
				_Values = ArrayList.ReadOnly(_Values);
			}
		}

		void ICollection.CopyTo(Array array, int index)
		{
			_Values.CopyTo(array, index);
		}

		public PermissionInfo this[string roleName]
		{
			get
			{
				object oIndex = _Indices[roleName];
				// An unknown role, or a position past the end of the list, gives null instead of
				// throwing.
				if ((oIndex == null) || (oIndex is int) == false)
				{
					return null;
				}
				int index = (int)oIndex;
				if (index >= _Values.Count)
				{
					return null;
				}
				return (PermissionInfo)_Values[index];
			}
		}

		public IEnumerator GetEnumerator()
		{
			return _Values.GetEnumerator();
		}

		public void CopyTo(PermissionInfo[] array, int index)
		{
			_Values.CopyTo(array, index);
		}

		public int Count
		{
			get{ return _Values.Count; }
		}

		public bool IsSynchronized
		{
			get{ return false; }
		}

		public object SyncRoot
		{
			get{ return this; }
		}

	}
}
