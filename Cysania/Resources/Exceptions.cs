/*
 * Holds one shared ResourceManager for exception message text. It is created once, when the class
 * is first used, and reads from this class's own assembly.
 */
using System.Resources;

namespace Cysania.Resources
{
    /// <summary>
    /// 异常消息资源（Exceptions.resx，嵌入为 Cysania.Resources.Exceptions.resources）。
    /// </summary>
    public class Exceptions
    {
        private static readonly ResourceManager _resourceManager =
            new ResourceManager("Cysania.Resources.Exceptions", typeof(Exceptions).Assembly);

        /// <summary>
        /// 读取异常消息的 ResourceManager。
        /// </summary>
        public static ResourceManager ResourceManager
        {
            get { return _resourceManager; }
        }
    }
}
