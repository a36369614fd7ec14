/*
 * Serializable record that ties one editor description to a custom property. CustomPropertyID
 * selects the property, and ControlXMLData carries the XML that the property stage loads to choose
 * and build the editor.
 */
using System;

namespace Cysania.Custom.CustomPropertyControl
{
    [Serializable]
    public class CustomPropertyControlInfo
    {
        private int _ID;
        private string _Path;
        private int _CustomPropertyID;
        private string _ControlXMLData;

        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public string Path
        {
            get { return _Path; }
            set { _Path = value; }
        }

        public int CustomPropertyID
        {
            get { return _CustomPropertyID; }
            set { _CustomPropertyID = value; }
        }

        public string ControlXMLData
        {
            get { return _ControlXMLData; }
            set { _ControlXMLData = value; }
        }
    }
}
