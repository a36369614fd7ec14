/*
 * A serializable exception that carries only a message and is marked with the framework's
 * IException interface.
 */
using System;
using Cysania.Framework.Exception;

namespace Cysania.Rates
{
    /// <summary>
    /// 文档不存在异常．
    /// </summary>
    [Serializable]
    public class DocumentNotFoundException : Exception, IException
    {
        public DocumentNotFoundException(string message) : base(message) { }
    }
}
