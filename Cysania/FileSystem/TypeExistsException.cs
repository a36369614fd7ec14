/*
 * Exception for a type that already exists; implementing IException lets ErrorModule treat it as a
 * framework error.
 */
using System;
using Cysania.Framework.Exception;

namespace Cysania.FileSystem
{
    /// <summary>
    /// 类型已存在异常．
    /// </summary>
    [Serializable]
    public class TypeExistsException : Exception, IException
    {
        public TypeExistsException(string message) : base(message) { }
    }
}
