using Cysania.Framework.Jobs;
using System.Web;

namespace Cysania.HttpModule
{
    public class JobsModule : IHttpModule
    {
        public void Dispose()
        {
            JobController.Instance().Stop();
        }
        public void Init(HttpApplication application)
        {
            // ASP.NET may create several HttpApplication instances, each calling Init, so Start
            // can run more than once.
            JobController.Instance().Start();
        }
    }
}
