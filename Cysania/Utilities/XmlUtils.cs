/*
 * Converts objects to and from XML strings with XmlSerializer. Serialize builds a serializer for
 * the object's runtime type and writes into a StringWriter; a null object gives null. Deserialize
 * reads such a string back into the type the caller gives, and a null string gives null. The type
 * given to Deserialize must match the type that produced the XML, or the serializer rejects the
 * root element.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Xml.Serialization;
using System.Globalization;

namespace Cysania.Utilities
{
    public class XmlUtils
    {
        /// <summary>
        /// 序列化一个对象为XML字符串，如要序列化保存一个对象在XML文件中，直接File.WriteAllText(filename,xml);
        /// </summary>
        public static string Serialize(object obj)
        {
            string serializedValue = null;

            if (obj != null)
            {
                // The runtime type is used, so a derived object is written with its own members;
                // XmlSerializer requires that type to be public and to have a parameterless
                // constructor.
                Type objType = obj.GetType();
                XmlSerializer serializer = new XmlSerializer(objType);

                // The invariant culture makes the writer format the same way on every machine.
                using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
                {
                    serializer.Serialize(writer, obj);
                    serializedValue = writer.ToString();
                    writer.Close();
                }
            }

            return serializedValue;
        }

        /// <summary>
        /// 把 Serialize 得到的XML字符串还原为指定类型的对象；null 得到 null。
        /// </summary>
        public static object Deserialize(string xml, Type type)
        {
            // Only null is caught here; an empty string or malformed XML makes XmlSerializer throw
            // InvalidOperationException.
            if (xml == null)
                return null;
            using (StringReader reader = new StringReader(xml))
            {
                // A new serializer is built for the given type on every call.
                return new XmlSerializer(type).Deserialize(reader);
            }
        }
    }
}
