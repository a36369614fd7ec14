/*
 * Keeps named property values for an object whose allowed properties are defined by the subclass
 * through Properties. SetPropertyValue creates a value entry the first time a name is set and
 * overwrites it afterwards. GetPropertyValue returns the stored value, or a default built from the
 * definition when nothing is stored. Both reject a name without a definition, and the string
 * overload of GetPropertyValue builds on the object overload.
 */
using System;

namespace Cysania.Custom
{
    /// <summary>
    /// CustomBase 的摘要说明。
    /// </summary>
    [Serializable()] 
    public abstract class CustomBase
    {
        private CustomPropertyValueCollection _PropertyValues;

        #region Constructors

        protected CustomBase()
        {
            _PropertyValues = new CustomPropertyValueCollection();
        }

        #endregion
        /// <summary>
        /// Every name passed to the get and set methods is looked up here, so a null or empty
        /// collection makes them all throw.
        /// </summary>
        public abstract CustomPropertyCollection Properties { get; }

        public virtual CustomPropertyValueCollection PropertyValues { get { return _PropertyValues; } }

        #region Methods

        /// <summary>
        /// Values are applied in enumeration order, so if a later name has no definition, the
        /// exception leaves the earlier values already set.
        /// </summary>
        public virtual void SetPropertyValues(CustomPropertyValueCollection propertyValues)
        {
            foreach (CustomPropertyValue value in propertyValues)
            {
                SetPropertyValue(value.Name, value.PropertyValue);
            }
        }

        public virtual void SetPropertyValue(string propertyName, object value)
        {
            // With no definitions at all, the method reports the same not-found error as for an
            // unknown name.
            if (Properties == null || _PropertyValues == null || Properties.Count == 0)
                throw new CustomPropertyNotFoundException(string.Format(Cysania.Resources.Exceptions.ResourceManager.GetString("CustomPropertyNotFound", System.Threading.Thread.CurrentThread.CurrentCulture), propertyName));
            
            CustomProperty Prop = Properties[propertyName];
            if (Prop == null)
                throw new CustomPropertyNotFoundException(string.Format(Cysania.Resources.Exceptions.ResourceManager.GetString("CustomPropertyNotFound", System.Threading.Thread.CurrentThread.CurrentCulture), propertyName));
            // The value entry is created lazily and added once, so later sets for the same name
            // reuse it.
            CustomPropertyValue PropVal = _PropertyValues[propertyName];
            if (PropVal == null)
            {
                PropVal = new CustomPropertyValue(Prop);
                _PropertyValues.Add(PropVal);
            }
            PropVal.PropertyValue = value;
        }


        public virtual object GetPropertyValue(string propertyName)
        {
            if (Properties == null || _PropertyValues == null || Properties.Count == 0)
                throw new CustomPropertyNotFoundException(string.Format(Cysania.Resources.Exceptions.ResourceManager.GetString("CustomPropertyNotFound", System.Threading.Thread.CurrentThread.CurrentCulture), propertyName));
                
            CustomProperty Prop = Properties[propertyName];
            if (Prop == null)
                throw new CustomPropertyNotFoundException(string.Format(Cysania.Resources.Exceptions.ResourceManager.GetString("CustomPropertyNotFound", System.Threading.Thread.CurrentThread.CurrentCulture), propertyName));
            CustomPropertyValue PropVal = _PropertyValues[propertyName];
            if (PropVal == null)
            {
                // An unset property returns the definition's DefaultValue, read as a value of its type.
                return new CustomPropertyValue(Prop).PropertyValue;
            }
            return PropVal.PropertyValue;
        }
        /// <summary>
        /// 返回指定属性名称的属性值，并按照格式化字符窜返回。
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="applyFormatString">是否按格式化字符串返回文本。</param>
        /// <returns></returns>
        public virtual string GetPropertyValue(string propertyName, bool applyFormatString)
        {
            // A null value or default gives an empty string.
            object obj = GetPropertyValue(propertyName);
            if (applyFormatString)
            {
                // This lookup cannot miss, because the call above has already thrown for a name
                // without a definition.
                CustomProperty Prop = Properties[propertyName];
                if (!String.IsNullOrEmpty(Prop.PropertyValueFormatString))
                {
                    // The value keeps its type here, so "{0:N2}" with 5 gives "5.00".
                    return String.Format(Prop.PropertyValueFormatString, obj);
                }
            }

            // Without formatting, or when the format string is empty, the value goes through
            // Convert.ToString, so 5 gives "5".
            return Convert.ToString(obj);
        }

        #endregion
    }
}
