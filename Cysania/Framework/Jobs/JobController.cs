/*
 * Starts and stops recurring background jobs read from the jobs configuration. Each job is created
 * by its type name and run on System.Threading timers. Start and Stop share the timer list under a
 * lock, so a second Start returns early, and after Stop a new Start builds the timers again. The
 * state of each timer is its own list of jobs, and that list also serves as the lock that stops
 * overlapping runs of the same timer.
 */
using System.Collections.Generic;
using System.Threading;
using System.Xml;

namespace Cysania.Framework.Jobs
{
    /// <summary>
    /// 按 cysania/Jobs 配置定时运行各作业：singleThread 时一个定时器每 minutes 分钟依次运行全部作业，
    /// 否则每个作业一个定时器，间隔取作业自己的 minutes 属性（缺省 15）。
    /// </summary>
    public class JobController
    {
        private static readonly JobController _instance = new JobController();
        /// <summary>
        /// Also the lock for Start and Stop; a list that is not empty means the jobs are already
        /// running.
        /// </summary>
        private readonly List<Timer> _timers = new List<Timer>();

        private JobController()
        {
        }

        /// <summary>
        /// 唯一实例。
        /// </summary>
        public static JobController Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 启动作业定时器；已启动时不再重复启动。
        /// </summary>
        public void Start()
        {
            lock (_timers)
            {
                if (_timers.Count > 0) return;
                JobsConfiguration config = JobsConfiguration.GetJobsConfiguration();
                // With no configuration, nothing starts and the list stays empty, so a later Start
                // tries again.
                if (config == null) return;

                List<KeyValuePair<IJob, XmlNode>> jobs = new List<KeyValuePair<IJob, XmlNode>>();
                foreach (XmlNode node in config.JobsList)
                {
                    // enabled="false" 的作业不运行。
                    if (node.NodeType != XmlNodeType.Element) continue;
                    XmlAttribute enabled = node.Attributes["enabled"];
                    // Compared case-insensitively; a missing attribute or any other value leaves
                    // the job enabled.
                    if (enabled != null && string.Compare(enabled.Value, "false", true) == 0) continue;
                    // A node without a type attribute throws here, before any timer is added.
                    IJob job = (IJob)Reflection.CreateObject(node.Attributes["type"].Value);
                    jobs.Add(new KeyValuePair<IJob, XmlNode>(job, node));
                }

                if (config.SingleThread)
                {
                    AddTimer(jobs, config.Minutes);
                }
                else
                {
                    foreach (KeyValuePair<IJob, XmlNode> job in jobs)
                    {
                        XmlAttribute minutes = job.Value.Attributes["minutes"];
                        // A missing or non-numeric minutes attribute falls back to 15; minutes="5"
                        // gives a five-minute period.
                        AddTimer(new List<KeyValuePair<IJob, XmlNode>> { job }, Globals.SafeInt(minutes == null ? null : minutes.Value, 15));
                    }
                }
            }
        }

        /// <summary>
        /// 停止并释放全部定时器。
        /// </summary>
        public void Stop()
        {
            lock (_timers)
            {
                foreach (Timer timer in _timers)
                    timer.Dispose();
                _timers.Clear();
            }
        }

        private void AddTimer(List<KeyValuePair<IJob, XmlNode>> jobs, int minutes)
        {
            System.TimeSpan period = System.TimeSpan.FromMinutes(minutes);
            // The due time equals the period, so the first run comes one full period after Start,
            // not at once.
            _timers.Add(new Timer(Run, jobs, period, period));
        }

        private static void Run(object state)
        {
            List<KeyValuePair<IJob, XmlNode>> jobs = (List<KeyValuePair<IJob, XmlNode>>)state;
            // 上一轮还在运行时跳过本轮。
            if (!Monitor.TryEnter(jobs)) return;
            try
            {
                foreach (KeyValuePair<IJob, XmlNode> job in jobs)
                {
                    try
                    {
                        job.Key.Execute(job.Value);
                    }
                    catch (System.Exception e)
                    {
                        // 一个作业出错不影响其它作业，也不让定时器线程的异常终止进程。
                        System.Diagnostics.Trace.WriteLine(e.ToString());
                    }
                }
            }
            finally
            {
                // Released in finally, so the next tick can enter even if the loop ends
                // abnormally.
                Monitor.Exit(jobs);
            }
        }
    }
}
