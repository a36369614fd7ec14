/*
 * Keeps ConfigControl entries in a Hashtable keyed by ControlName and exposes the entries as a
 * collection of values. Add, Clear and Remove throw NotSupportedException once SetReadOnly has
 * been called. Clone copies the table shallowly through the private constructor, so the clone
 * shares the ConfigControl objects and starts writable.
 */
using System;
using System.Collections;


namespace Cysania.Custom.CustomPropertyControl.Config
{
	[Serializable]
	public class ConfigControlCollection : ICloneable, ICollection, IEnumerable
	{
		#region Constructors and Private Methods
		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigControlCollection"></see> class.
		/// </summary>
		public ConfigControlCollection()
		{
			_Controls = new Hashtable();
		}

		private ConfigControlCollection(Hashtable h)
		{
			_Controls = (Hashtable)h.Clone();
		}

		#endregion
		
		#region Properties

		public int Count
		{
			get { return _Controls.Count; }
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public ConfigControl this[string name]
		{
			// An unknown name yields null rather than an exception.
			get { return _Controls[name] as ConfigControl; }
			set { }
		}

		public object SyncRoot
		{
			get { return this; }
		}		
		#endregion

		#region Methods

		public void Add(ConfigControl control)
		{
			if (_ReadOnly)
				throw new NotSupportedException();
			// Hashtable.Add throws on a duplicate ControlName and on a null one.
			_Controls.Add(control.ControlName, control);
		}

		public void Clear()
		{
			if (_ReadOnly)
				throw new NotSupportedException();
			_Controls.Clear();
		}

		public object Clone()
		{
			return new ConfigControlCollection(_Controls);
		}

		public void CopyTo(Array array, int index)
		{
			// Copies only the ConfigControl values, in the table's unspecified enumeration order.
			_Controls.Values.CopyTo(array, index);
		}

		public IEnumerator GetEnumerator()
		{
			return _Controls.Values.GetEnumerator();
		}

		public void Remove(string name)
		{
			if (_ReadOnly)
				throw new NotSupportedException();
			ConfigControl record = (ConfigControl)_Controls[name];
			// An unknown name is ignored, so removing twice does nothing.
			if (record != null)
				_Controls.Remove(name);
		}

		/// <summary>
		/// There is no way back: once set, the flag stays true.
		/// </summary>
		public void SetReadOnly()
		{
			if (!_ReadOnly)
				_ReadOnly = true;
		}
		#endregion

		#region Variables
	

		private Hashtable _Controls;
		private bool _ReadOnly;
		#endregion
	}
}
