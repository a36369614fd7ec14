namespace Cysania.Framework.Exception
{
    /// <summary>
    /// 框架异常标记接口：ErrorModule 按全名识别实现它的异常，并以 admin/error.html 显示。
    /// </summary>
    public interface IException
    {
    }
}
