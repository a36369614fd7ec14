/*
 * Serializable data holder for a column's integer Id, Title and Path, each a plain get/set
 * property over its own private field.
 */
using System;

namespace Cysania.Custom
{
    [Serializable]
    public class PropertyColumn
    {
        private int _ID;
        private string _Title;
        private string _Path;

        public int Id
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        public string Path
        {
            get { return _Path; }
            set { _Path = value; }
        }
    }
}
