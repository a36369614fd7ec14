/*
 * Static helpers that convert objects to and from BinaryFormatter bytes. The static constructor
 * demands the serialization-formatter permission once and stores the result in CanBinarySerialize.
 * Only ConvertToObject checks that flag; ConvertToBytes serializes either way.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Cysania.Utilities
{
    public class Serializer
    {
        private Serializer() { }

        static Serializer()
        {
            SecurityPermission perms = new SecurityPermission(
                SecurityPermissionFlag.SerializationFormatter);
            try
            {
                // When the permission is missing, Demand throws SecurityException; catching it
                // records false instead of failing type initialization.
                perms.Demand();
                CanBinarySerialize = true;
            }
            catch (SecurityException)
            {
                CanBinarySerialize = false;
            }
        }
        #region 二进制序列化/反序列化
        public static readonly bool CanBinarySerialize;

        public static byte[] ConvertToBytes(object obj)
        {
            byte[] ret;
            MemoryStream ms = new MemoryStream();
            // The stream is closed even when Serialize throws, for example on a type that is not
            // serializable.
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, obj);
                ret = ms.ToArray();
            }
            finally
            {
                ms.Close();
            }
            return ret;
        }

        public static object ConvertToObject(Byte[] byteArray)
        {
            object ret = null;
            // A null or empty array, or a missing permission, returns null.
            if (CanBinarySerialize && byteArray != null && byteArray.Length > 0)
            {
                BinaryFormatter bf = new BinaryFormatter();
                MemoryStream ms = new MemoryStream();
                try
                {
                    ms.Write(byteArray, 0, byteArray.Length);
                    ms.Position = 0;
                    // An array of one to four bytes returns null without being deserialized.
                    if (byteArray.Length > 4)
                        ret = bf.Deserialize(ms);
                    ms.Close();
                }
                finally
                {
                    if (ms != null)
                        ms.Dispose();
                }
            }
            return ret;
        }
        #endregion
    }

}
