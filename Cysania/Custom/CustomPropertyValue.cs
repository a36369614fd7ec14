using System;
using System.ComponentModel;
using Cysania.Utilities;

namespace Cysania.Custom
{
	/// <summary>
	/// 自定义属性值：属性值与其序列化形式（按 Property.SerializeAs）的一对。
	/// SerializedValue is read back from the store and deserialized on the first read of
	/// PropertyValue; with nothing stored, the property's DefaultValue is used.
	/// </summary>
	[Serializable]
	public class CustomPropertyValue
	{
		private CustomProperty _Property;
		private object _PropertyValue;
		private object _SerializedValue;
		private bool _Deserialized;
		private bool _IsDirty;
		private bool _UsingDefaultValue = true;

		public CustomPropertyValue(CustomProperty property)
		{
			_Property = property;
		}

		public string Name
		{
			get { return _Property.Name; }
		}

		public CustomProperty Property
		{
			get { return _Property; }
		}

		/// <summary>
		/// 值是否已被修改（需要保存）。
		/// </summary>
		public bool IsDirty
		{
			get { return _IsDirty; }
			set { _IsDirty = value; }
		}

		/// <summary>
		/// PropertyValue holds the current value; otherwise it is still to be read from SerializedValue.
		/// </summary>
		public bool Deserialized
		{
			get { return _Deserialized; }
			set { _Deserialized = value; }
		}

		/// <summary>
		/// 是否使用属性的默认值（未设置也未从存储中读出）。
		/// </summary>
		public bool UsingDefaultValue
		{
			get { return _UsingDefaultValue; }
		}

		public object PropertyValue
		{
			get
			{
				if (!_Deserialized)
				{
					if (_SerializedValue != null)
					{
						_PropertyValue = Deserialize(_SerializedValue);
					}
					else
					{
						object defaultValue = _Property.DefaultValue;
						// A stored default is text; it is read like a stored value of a non-string type,
						// and an empty one gives that type's default (0, false, DateTime.MinValue, null).
						Type type = _Property.PropertyType;
						if (defaultValue is string && type != typeof(string))
							defaultValue = ((string)defaultValue).Length > 0 ? Deserialize(defaultValue)
								: (type.IsValueType ? Activator.CreateInstance(type) : null);
						_PropertyValue = defaultValue;
						_UsingDefaultValue = true;
					}
					_Deserialized = true;
				}
				return _PropertyValue;
			}
			set
			{
				_PropertyValue = value;
				_IsDirty = true;
				_Deserialized = true;
				_UsingDefaultValue = false;
			}
		}

		/// <summary>
		/// A copy of this value that can be edited without changing this one.
		/// </summary>
		internal CustomPropertyValue Clone()
		{
			return (CustomPropertyValue)MemberwiseClone();
		}

		/// <summary>
		/// String or Xml give a string, Binary a byte[]; null for a null value.
		/// </summary>
		public object SerializedValue
		{
			get
			{
				if (_Deserialized || _SerializedValue == null)
					return Serialize(PropertyValue);
				return _SerializedValue;
			}
			set
			{
				_SerializedValue = value;
				_Deserialized = false;
				_UsingDefaultValue = false;
			}
		}

		/// <summary>
		/// ProviderSpecific is taken as the data provider takes it: String for primitives and strings, else Xml.
		/// </summary>
		private CustomSerializeAs SerializeAs
		{
			get
			{
				Type type = _Property.PropertyType;
				if (_Property.SerializeAs != CustomSerializeAs.ProviderSpecific)
					return _Property.SerializeAs;
				return (type.IsPrimitive || type == typeof(string)) ? CustomSerializeAs.String : CustomSerializeAs.Xml;
			}
		}

		private object Serialize(object value)
		{
			if (value == null)
				return null;
			switch (SerializeAs)
			{
				case CustomSerializeAs.Binary:
					return Serializer.ConvertToBytes(value);
				case CustomSerializeAs.Xml:
					return XmlUtils.Serialize(value);
				default:
					return (value is string) ? value : TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);
			}
		}

		private object Deserialize(object serializedValue)
		{
			Type type = _Property.PropertyType;
			switch (SerializeAs)
			{
				case CustomSerializeAs.Binary:
					// Without binary support the provider stored the bytes as base 64 text.
					byte[] bytes = serializedValue as byte[] ?? Convert.FromBase64String((string)serializedValue);
					return Serializer.ConvertToObject(bytes);
				case CustomSerializeAs.Xml:
					return XmlUtils.Deserialize((string)serializedValue, type);
				default:
					if (type == typeof(string))
						return serializedValue;
					return TypeDescriptor.GetConverter(type).ConvertFromInvariantString((string)serializedValue);
			}
		}
	}
}
