namespace Cysania.IndexEngine
{
    /// <summary>
    /// 标记全文索引任务：实现它的任务所在的路径有自己的索引。
    /// </summary>
    public interface IIndex
    {
    }
}
