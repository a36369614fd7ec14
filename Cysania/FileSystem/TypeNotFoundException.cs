/*
 * Exception for a type that cannot be found; implementing IException lets ErrorModule treat it as
 * a framework error.
 */
using System;
using Cysania.Framework.Exception;

namespace Cysania.FileSystem
{
    /// <summary>
    /// 类型不存在异常．
    /// </summary>
    [Serializable]
    public class TypeNotFoundException : Exception, IException
    {
        public TypeNotFoundException(string message) : base(message) { }
    }
}
