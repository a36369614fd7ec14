/*
 * Keeps custom properties in the order they were added in an ArrayList, and maps each property
 * name to its list position in a Hashtable, so a property can be found by name or by position. Add
 * appends the value and then records its index, removing the value again if the name cannot be
 * stored. Remove deletes the value and moves every stored index above it down by one, so the two
 * containers stay in step. After SetReadOnly, Add, Clear and Remove throw NotSupportedException.
 * Clone gives a writable copy of both containers that shares the same CustomProperty objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Cysania.Custom
{
    [Serializable()]
    public class CustomPropertyCollection : System.ICloneable, System.Collections.ICollection, System.Collections.IEnumerable
    {
        #region Private Members
        /// <summary>
        /// Maps each property name to its int position in _Values; every lookup by name depends on
        /// these positions matching the list.
        /// </summary>
        private System.Collections.Hashtable _Properties;
        private bool _ReadOnly;
        /// <summary>
        /// Holds the properties in insertion order; enumeration, CopyTo and the int indexer all
        /// read from here.
        /// </summary>
        private ArrayList _Values;

        #endregion

        #region Constructor

        public CustomPropertyCollection()
        {
            _Properties = new System.Collections.Hashtable();
            _Values = new ArrayList();
        }

        #endregion

        #region Private Constructors

        private CustomPropertyCollection(System.Collections.Hashtable h, ArrayList values)
        {
            // Both Clone calls are shallow, so the original and the copy hold the same
            // CustomProperty instances, and a change to one property shows in both.
            _Properties = (Hashtable)(h.Clone());
            _Values = (ArrayList)values.Clone();
        }

        #endregion

        #region Methods

        public void Add(CustomProperty property)
        {
            if (_ReadOnly)
            {
                throw new System.NotSupportedException();
            }

            // ArrayList.Add returns the new position, so the third property added gets index 2.
            int index = _Values.Add(property);

            try
            {
                // Hashtable.Add throws on a name that is already present or on a null name; the
                // catch then takes back the value appended just before.
                _Properties.Add(property.Name, index);
            }
            catch (Exception)
            {
                // The value was appended at index a moment ago, so removing that slot restores the
                // list to its earlier state before the exception is rethrown.
                _Values.RemoveAt(index);
                throw;
            }
        }

        public void Clear()
        {
            if (_ReadOnly)
            {
                throw new System.NotSupportedException();
            }

            _Values.Clear();
            _Properties.Clear();
        }

        /// <summary>
        /// 得到指定列的自定义属性集合
        /// </summary>
        public CustomPropertyCollection GetColumnProperties(int columnID)
        {
            CustomPropertyCollection list = new CustomPropertyCollection();

            // The result is a new writable collection even when this one is read-only, and it
            // holds the same property objects rather than copies.
            foreach (object value in _Values)
            {
                CustomProperty p = (CustomProperty)value;
                if (p.PropertyColumnID == columnID)
                {
                    list.Add(p);
                }
            }

            return list;
        }

        public object Clone()
        {
            // _ReadOnly is not passed on, so a clone of a read-only collection can still be
            // changed.
            return new CustomPropertyCollection(_Properties, _Values);
        }

        public void CopyTo(Array array, int index)
        {
            _Values.CopyTo(array, index);
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _Values.GetEnumerator();
        }

        public void Remove(string name)
        {
            if (_ReadOnly)
            {
                throw new NotSupportedException();
            }

            // An unknown name gives null here, so Remove quietly does nothing.
            object val = _Properties[name];

            if (val != null && val is int)
            {
                int i = (int)val;
                if (i < _Values.Count)
                {
                    _Values.RemoveAt(i);
                    _Properties.Remove(name);

                    // The keys are gathered first because changing Hashtable values while
                    // enumerating the table breaks the enumerator.
                    ArrayList al = new ArrayList();

                    // All of the indices greater than i need to be
                    // decremented by 1 in order for future look ups 
                    // into the collection's _Properties and _Values
                    // to work properly.
                    foreach (DictionaryEntry entry in _Properties)
                    {
                        // With A at 0, B at 1 and C at 2, removing B moves C to position 1 in the
                        // list, so C's stored index changes from 2 to 1.
                        if ((int)entry.Value > i)
                        {
                            al.Add(entry.Key);
                        }
                    }

                    foreach (string key in al)
                    {
                        _Properties[key] = (int)_Properties[key] - 1;
                    }
                }
            }
        }

        /// <summary>
        /// The switch goes one way only; nothing in the class turns read-only back off.
        /// </summary>
        public void SetReadOnly()
        {
            if (!_ReadOnly)
            {
                _ReadOnly = true;
            }
        }

        #endregion

        #region Property Accessors

        public int Count
        {
            // Read from _Properties, which matches _Values.Count as long as Add and Remove keep
            // the two containers in step.
            get { return _Properties.Count; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public CustomProperty this[string name]
        {
            get
            {
                object val = _Properties[name];

                // A name that is not stored returns null instead of throwing, unlike the int
                // indexer, which throws for an index out of range.
                if (val == null || !(val is int))
                    return null;

                int i = (int)val;

                if (i >= _Values.Count)
                    return null;

                return (CustomProperty)_Values[i];
            }
        }

        public CustomProperty this[int index]
        {
            get { return (CustomProperty)_Values[index]; }
        }

        /// <summary>
        /// Returns the collection itself and does no locking; IsSynchronized reports false.
        /// </summary>
        public object SyncRoot
        {
            get { return this; }
        }

        #endregion
    }
}
