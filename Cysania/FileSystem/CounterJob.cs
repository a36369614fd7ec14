/*
 * A scheduled job that ignores its XML node and only calls Counter.SaveQueue.
 */
using System.Xml;

using System.Web;
using System.Web.UI.WebControls;

using Cysania.Framework.Jobs;
namespace Cysania.FileSystem
{
    public class CounterJob : IJob
    {
        public void Execute(XmlNode node)
        {
            Counter.SaveQueue();
        }
    }
}
