using System;
using System.IO;
using System.Text;
using System.Web;
using System.Globalization;
using System.Web.UI.WebControls;

namespace Cysania.Custom
{
	public static class CustomHelper
	{
		/// <summary>
		/// Keys come in groups of four: property ID, "S" or "B", start position, length; a partial
		/// final group is ignored.
		/// </summary>
		public static void ParseDataFromDB(string[] keys, string values, byte[] buf, CustomPropertyValueCollection customPropertyValues)
		{
			if ((keys != null) && (values != null) && (buf != null) && (customPropertyValues != null))
			{
				try
				{
					for (int i = 0; i < (keys.Length / 4); i++)
					{
						string propertyID = keys[i * 4];

						CustomPropertyValue customPropertyValue = null;
						int customPropertyID;
						// A numeric ID is tried as a CustomPropertyID first, then as a name if no
						// property has that ID.
						if (int.TryParse(propertyID, out customPropertyID))
						{
							customPropertyValue = customPropertyValues[customPropertyID];
							if (customPropertyValue == null)
							{
								customPropertyValue = customPropertyValues[propertyID];
							}
						}
						else
						{
							customPropertyValue = customPropertyValues[propertyID];
						}

						if (customPropertyValue != null)
						{
							int startPos = int.Parse(keys[i * 4 + 2], CultureInfo.InvariantCulture);
							int length = int.Parse(keys[i * 4 + 3], CultureInfo.InvariantCulture);

							// If we were storing null, reset the value
							if (length == -1 && !customPropertyValue.Property.PropertyType.IsValueType)
							{
								customPropertyValue.PropertyValue = null;
								customPropertyValue.IsDirty = false;
								customPropertyValue.Deserialized = true;
							}
							// Get the serialized value from the correct source
							if ((keys[i * 4 + 1] == "S") && (startPos >= 0) && (length > 0) && (values.Length >= (startPos + length)))
							{
								customPropertyValue.SerializedValue = values.Substring(startPos, length);
							}
							if ((keys[i * 4 + 1] == "B") && (startPos >= 0) && (length > 0) && (buf.Length >= (startPos + length)))
							{
								var binaryValue = new byte[length];
								Buffer.BlockCopy(buf, startPos, binaryValue, 0, length);
								customPropertyValue.SerializedValue = binaryValue;
							}
						}
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Writes the format ParseDataFromDB reads: every key field ends in ':', so "5:S:0:3:"
		/// means property 5, string, offset 0, length 3.
		/// </summary>
		public static void PrepareDataForSaving(ref string keys, ref string values, ref byte[] buf, bool binarySupported, CustomPropertyValueCollection customPropertyValues)
		{
			StringBuilder keysBuilder = new StringBuilder();
			StringBuilder valuesBuilder = new StringBuilder();
			MemoryStream stream = binarySupported ? new MemoryStream() : null;
			try
			{
				foreach (CustomPropertyValue value in customPropertyValues)
				{
					// Properties that are clean and still on their default are not stored at all.
					if (!value.IsDirty && value.UsingDefaultValue)
					{
						continue;
					}
					// Determine type, starting position, and length
					int new_position = 0;
					int new_length = 0;
					string stringData = null;

					// A deserialized null value is stored with length -1
					if (value.Deserialized && value.PropertyValue == null)
					{
						new_length = -1;
					}
					else
					{
						// Get the serialized value
						object serializedValue = value.SerializedValue;
						if (serializedValue == null)
						{
							new_length = -1;
						}
						else
						{
							// If the data is a string (which it should be) or the binary serializer has been disabled, manually convert to base 64 string.
							if (!(serializedValue is string) && !binarySupported)
							{
								serializedValue = Convert.ToBase64String((byte[])serializedValue);
							}

							// If it is a string, write it to the proper builder
							if (serializedValue is string)
							{
								stringData = (string)serializedValue;
								new_length = stringData.Length;
								// Position is taken before appending, so it is the offset of this
								// value in the combined string.
								new_position = valuesBuilder.Length;
							}
							// Otherwise, we will write it to the binary memory stream
							else
							{
								byte[] buffer = (byte[])serializedValue;

								// Position and length count bytes in the binary stream, not
								// characters.
								new_position = (int)stream.Position;
								stream.Write(buffer, 0, buffer.Length);
								stream.Position = new_position + buffer.Length;
								new_length = buffer.Length;
							}
						}
					}
					// Set up the key
					// The ':' is part of the encoding
					// It allows us to know the original position and
					// length, and where we need to read the string
					// or binary value.
					keysBuilder.Append(value.Property.CustomPropertyID + ":" + (stringData != null ? "S" : "B") + ":" +
						new_position.ToString(CultureInfo.InvariantCulture) + ":" +
						new_length.ToString(CultureInfo.InvariantCulture) + ":");

					// Now that we've decoded the information, append the string data if any
					if (stringData != null)
					{
						valuesBuilder.Append(stringData);
					}
				}

				// Finally, grab the binary data
				if (binarySupported)
				{
					// buf is only replaced when binary is supported; otherwise the caller's array
					// is left as it was.
					buf = stream.ToArray();
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}

			keys = keysBuilder.ToString();
			values = valuesBuilder.ToString();
		}
	}
}
