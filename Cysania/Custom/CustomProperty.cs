/*
 * Describes one custom property: identifiers, name, owning column path, default value, value type,
 * serialization mode, description, display format string and search-index settings. Most members
 * are plain stored values. Path is the exception: it stores the repaired form of what it is given
 * and remembers the first such path in OldPath. PropertyType is the other: it falls back to string
 * when unset. The constructor creates the index settings object, so IndexedFieldInfo is not null
 * on a new instance.
 */
using System;

namespace Cysania.Custom
{
    /// <summary>
    /// CustomProperty 自定义属性
    /// </summary>
    [Serializable()]
    public class CustomProperty
    {
        public CustomProperty() {
            this.customPropertyIndexed = new CustomPropertyIndexed();
        }
        private int _CustomPropertyID;
        /// <summary> 
        /// 类型ID。 
        /// </summary> 
        public int CustomPropertyID
        {
            get { return _CustomPropertyID; }
            set { _CustomPropertyID = value; }
        }

        int _PropertyColumnID;
        /// <summary> 
        /// 类型ID。 
        /// </summary> 
        public int PropertyColumnID
        {
            get { return _PropertyColumnID; }
            set { _PropertyColumnID = value; }
        }

        private string _name;
        /// <summary> 
        /// 属性名字。 
        /// </summary> 
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private string _Path = null;
        /// <summary> 
        /// 栏目路径。 
        /// </summary> 
        public string Path
        {
            get
            {
                return this._Path;
            }
            set
            {
                // OldPath is written only while Path is still null or empty, so it keeps the first
                // path assigned. For example, setting "/a" and then "/b" leaves Path at the
                // repaired "/b" and OldPath at the repaired "/a".
                if (string.IsNullOrEmpty(_Path)) _OldPath = Cysania.FileSystem.Path.CheckRepairPath(value);
                this._Path = Cysania.FileSystem.Path.CheckRepairPath(value);
            }
        }
        private string _OldPath = null;
        /// <summary>
        /// Readable only in this assembly or from derived classes; with no setter, it changes only
        /// through the Path setter.
        /// </summary>
        protected internal string OldPath
        {
            get
            {
                return _OldPath;
            }
        }
        private object _defaultValue = null;
        /// <summary>
        /// 属性默认值。
        /// </summary>
        public object DefaultValue
        {
            get { return _defaultValue; }
            set { _defaultValue = value; }
        }
        private Type _propertyType;
        /// <summary>
        /// 属性类型。
        /// </summary>
        public Type PropertyType
        {
            get
            {
                // A null type reads back as System.String, so assigning null restores this
                // default.
                if (_propertyType == null)
                    return Type.GetType("System.String");
                else
                    return _propertyType;
            }
            set { _propertyType = value; }
        }
        private CustomSerializeAs _serializeAs = CustomSerializeAs.String;
        /// <summary>
        /// 序列化方式。
        /// </summary>
        public CustomSerializeAs SerializeAs
        {
            get { return _serializeAs; }
            set { _serializeAs = value; }
        }
        private string _Description = "";
        /// <summary>
        /// 属性说明。
        /// </summary>
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        /// <summary>
        /// Empty by default, which makes CustomBase.GetPropertyValue with formatting fall back to
        /// Convert.ToString.
        /// </summary>
        private string _PropertyValueFormatString = "";
        public string PropertyValueFormatString
        {
            get { return _PropertyValueFormatString; }
            set { _PropertyValueFormatString = value; }
        }
        private bool isIndexField = false;
        
        /// <summary>
        /// 是否作为 Lucene.Net 的索引域。
        /// </summary>
        public bool IsIndexField
        {
            get
            {
                return isIndexField;
            }
            set
            {
                isIndexField = value;
            }
        }

        private CustomPropertyIndexed customPropertyIndexed;
        /// <summary>
        /// Lucene.Net 的索引域信息。
        /// </summary>
        public CustomPropertyIndexed IndexedFieldInfo
        {
            get { return customPropertyIndexed; }
            set { customPropertyIndexed = value; }
        }
    }
}
