using System;

namespace Cysania.IndexEngine
{
    /// <summary>
    /// 搜索结果集合。
    /// </summary>
    [Serializable]
    public class ResultCollection : System.Collections.ObjectModel.Collection<ResultInfo>
    {
    }
}
