using System;

namespace Cysania.FileSystem
{
    /// <summary>
    /// 文档的评论，即存放在评论栏目下的文档．
    /// </summary>
    [Serializable]
    public class Comment : DocumentBase
    {
    }
}
