/*
 * Holds settings that describe one configurable control: its name, a settings file, a control type
 * given as a string, a short summary, and the .NET type of the value it holds. HoldType starts as
 * typeof(string), and every other property starts as null until it is set.
 */
using System;

namespace Cysania.Custom.CustomPropertyControl
{
    public class ConfigControl
    {
        private string _ControlName;
        public string ControlName
        {
            get { return _ControlName; }
            set { _ControlName = value; }
        }

        private String _SettingFile;
        public String SettingFile
        {
            get { return _SettingFile; }
            set { _SettingFile = value; }
        }

        private String _ControlType;
        public String ControlType
        {
            get { return _ControlType; }
            set { _ControlType = value; }
        }

        private Type _HoldType = typeof(string);
        public Type HoldType
        {
            get { return _HoldType; }
            set { _HoldType = value; }
        }

        private String _Summary;
        public String Summary
        {
            get { return _Summary; }
            set { _Summary = value; }
        }
    }
}
