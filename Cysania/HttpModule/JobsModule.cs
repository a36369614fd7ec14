using Cysania.Framework.Jobs;
using System.Web;

namespace Cysania.HttpModule
{
    public class JobsModule : IHttpModule
    {
        // Modules of the application's pooled HttpApplication instances that are initialized and
        // not yet disposed; the jobs stop when the last of them goes.
        private static int instances = 0;
        private static readonly object instancesLock = new object();

        public void Dispose()
        {
            lock (instancesLock)
            {
                if (--instances == 0)
                    JobController.Instance().Stop();
            }
        }
        public void Init(HttpApplication application)
        {
            // ASP.NET may create several HttpApplication instances, each calling Init, so Start
            // can run more than once.
            lock (instancesLock)
            {
                instances++;
                JobController.Instance().Start();
            }
        }
    }
}
