/*
 * Keeps ConfigControl objects in a Hashtable keyed by ControlName, while enumeration and CopyTo
 * yield only the controls. Once SetReadOnly has been called, Add, Clear and Remove throw
 * NotSupportedException. A Clone starts writable because the private constructor leaves _ReadOnly
 * false.
 */
using System;
using System.Collections;

namespace Cysania.Custom.CustomPropertyControl
{
	[Serializable]
	public class ConfigControlCollection : ICloneable, ICollection, IEnumerable
	{
		private Hashtable _Controls;

		private bool _ReadOnly;

		public ConfigControlCollection()
		{
			_Controls = new Hashtable();
		}

	   private ConfigControlCollection(Hashtable h)
	   {
		  // Hashtable.Clone copies only the table, so the clone shares the same ConfigControl
		  // objects.
		  _Controls = (Hashtable) h.Clone();
	   }

	   public void Add(ConfigControl control)
	   {
		  if( _ReadOnly)
		  {
			 throw new NotSupportedException();
		  }
		  // Hashtable.Add throws if another control already uses this ControlName.
		  _Controls.Add(control.ControlName, control);
	   }

	   public void Clear()
	   {
		  if( _ReadOnly)
		  {
			 throw new NotSupportedException();
		  }
		  _Controls.Clear();
	   }

	   public object Clone()
	   {
		  return new ConfigControlCollection(_Controls);
	   }

	   public void CopyTo(Array array,int index)
	   {
		  _Controls.Values.CopyTo(array,index);
	   }

	   public IEnumerator GetEnumerator()
	   {
		  // Items come back in hash order, not in the order they were added.
		  return _Controls.Values.GetEnumerator();
	   }

	   public void Remove(string name)
	   {
		  if( _ReadOnly)
		  {
			 throw new NotSupportedException();
		  }
		  // Removing a name that is not present does nothing.
		  ConfigControl record = (ConfigControl) _Controls[name];
		  if( record != null)
		  {
			 _Controls.Remove(name);
		  }
	   }

	   public void SetReadOnly()
	   {
		  if( ! _ReadOnly)
		  {
			 // No member resets this flag, so read-only is permanent.
			 _ReadOnly = true;
		  }
	   }

	   // Properties
	   public int Count
	   {
		  get
		  {
			 return _Controls.Count;
		  }
	   }

	   public bool IsSynchronized
	   {
		  get
		  {
			 return false;
		  }
	   }

		// Indexer (parameterized property) for name
		public ConfigControl this[string name]
		{
		  get
		  {
			 // Returns null for an unknown name.
			 return (_Controls[name] as ConfigControl);
		  }
		  set
		  {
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
