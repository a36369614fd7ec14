/*
 * Starts the database with a shell script, copies the site into a temp folder with the test
 * assemblies in its bin, points its connection string at the test port, and opens an ASP.NET
 * application domain on that copy. Tests never touch the site's types directly. Run and Get
 * forward to a Runner proxy, and Runner does the work inside the site's domain. xUnit shares one
 * SiteHost across every class in the "site" collection, and Dispose stops the database at the end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Xunit;

/// <summary>
/// Hosts a copy of the site (site/, its Web.config pointed at the test database) in an ASP.NET
/// application domain, with the SQL Server stand-in and a fresh schema behind it.
/// </summary>
public class SiteHost : IDisposable
{
    /// <summary>
    /// Used both to start the database and to replace the port 14330 written in the site's
    /// Web.config.
    /// </summary>
    public const int Port = 14331;
    public static readonly string Root = FindRoot();
    /// <summary>
    /// A fixed folder that each construction wipes and rebuilds.
    /// </summary>
    public readonly string SiteDir = Path.Combine(Path.GetTempPath(), "cysania-test-site");
    readonly Runner runner;

    public SiteHost()
    {
        // The database starts first. Shell waits for the script and throws if it exits with an
        // error, so the site is never set up without it.
        Shell("bash", "stubs/SqlServer/run.sh " + Port + " .run/test-db");
        // Clearing out the old copy keeps files from a previous run from staying in the site.
        if (Directory.Exists(SiteDir)) Directory.Delete(SiteDir, true);
        Shell("cp", "-r site " + SiteDir);
        string bin = Path.Combine(SiteDir, "bin");
        Directory.CreateDirectory(bin);
        // The application host loads Runner from the site's bin, so the test assemblies (Runner,
        // Users and the test lambdas) must be copied there.
        foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            File.Copy(f, Path.Combine(bin, Path.GetFileName(f)), true);
        string config = Path.Combine(SiteDir, "Web.config");
        // A plain text replace; if Web.config does not contain that exact string, the file is left
        // as it was.
        File.WriteAllText(config, File.ReadAllText(config).Replace("127.0.0.1,14330", "127.0.0.1," + Port));
        // Returns a proxy to a Runner living in the new domain; calls on it cross the domain
        // boundary.
        runner = (Runner)ApplicationHost.CreateApplicationHost(typeof(Runner), "/", SiteDir);
    }

    static string FindRoot()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Cysania.slnx"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    static void Shell(string file, string args)
    {
        // Runs relative to the repository root so the script and site paths resolve; output goes
        // to the test process's console.
        ProcessStartInfo info = new ProcessStartInfo(file, args) { WorkingDirectory = Root, UseShellExecute = false };
        using (Process p = Process.Start(info))
        {
            p.WaitForExit();
            if (p.ExitCode != 0) throw new InvalidOperationException(file + " " + args + " failed");
        }
    }

    /// <summary>Runs code inside the site's domain as a local request by the given user ("" for anonymous).</summary>
    public void Run(string user, Action action)
    {
        // Runner returns the exception text instead of throwing it across the domain boundary, so
        // a failure appears here as the assertion message with the full stack trace.
        string error = runner.Run(user, action);
        Assert.True(error == null, error);
    }

    /// <summary>Runs a request through the site's pipeline; returns the status and the body.</summary>
    public string Get(string page, string query = "", string post = null, string contentType = "application/x-www-form-urlencoded")
    {
        return runner.Get(page, query, post, contentType);
    }

    /// <summary>
    /// Only the database is stopped; the site copy stays until the next construction deletes it.
    /// </summary>
    public void Dispose() { Shell("bash", "stubs/SqlServer/run.sh stop .run/test-db"); }
}

[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<SiteHost> { }

public class Runner : MarshalByRefObject
{
    /// <summary>
    /// Returning null gives the proxy no lease, so it does not expire between tests in a long run.
    /// </summary>
    public override object InitializeLifetimeService() { return null; }

    public string Run(string user, Action action)
    {
        try
        {
            // A minimal context for default.aspx whose output is discarded, so code that reads
            // HttpContext.Current finds a request.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("default.aspx", "", new StringWriter()));
            // An empty name gives an unauthenticated identity, which is how "" runs as anonymous.
            HttpContext.Current.User = new System.Web.Security.RolePrincipal(new System.Security.Principal.GenericIdentity(user));
            Cysania.Context.Create(HttpContext.Current);
            action();
            return null;
        }
        catch (Exception e)
        {
            return e.ToString();
        }
        finally
        {
            // Cleared even on failure, so the next Run does not inherit this request or user.
            HttpContext.Current = null;
        }
    }

    public string Get(string page, string query, string post, string contentType)
    {
        StringWriter writer = new StringWriter();
        Request request = new Request(page, query, writer);
        if (post != null) request.Body = System.Text.Encoding.UTF8.GetBytes(post);
        request.ContentType = contentType;
        // Processing can finish on another thread, so Done is awaited. If it is not set within 60
        // seconds, whatever was written so far is returned.
        HttpRuntime.ProcessRequest(request);
        request.Done.WaitOne(TimeSpan.FromSeconds(60));
        // Status stays 0 if SendStatus was never called.
        return request.Status + "\n" + writer;
    }

    class Request : SimpleWorkerRequest
    {
        public readonly ManualResetEvent Done = new ManualResetEvent(false);
        public int Status;
        public byte[] Body;
        public string ContentType;
        readonly string url;
        readonly TextWriter output;
        /// <summary>
        /// Drops the query and the leading slash: "/a.aspx?x=1" gives "a.aspx".
        /// </summary>
        string GetPage() { return url.Split('?')[0].Substring(1); }
        /// <summary>
        /// An empty query leaves no trailing "?".
        /// </summary>
        public Request(string page, string query, TextWriter output) : base(page, query, output) { this.output = output; url = "/" + page + (query.Length > 0 ? "?" + query : ""); }
        public override string GetUriPath() { return "/" + GetPage(); }
        public override string GetRawUrl() { return url; }
        public override string GetFilePath() { return "/" + GetPage(); }
        public override string GetPathInfo() { return ""; }
        public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; base.SendStatus(statusCode, statusDescription); }
        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            byte[] bytes = File.ReadAllBytes(filename);
            // A negative length means the rest of the file from offset: a 10-byte file with offset
            // 0 and length -1 writes all 10 bytes.
            output.Write(System.Text.Encoding.UTF8.GetString(bytes, (int)offset, length < 0 ? bytes.Length - (int)offset : (int)length));
        }
        /// <summary>
        /// Setting Body is what makes the request a POST.
        /// </summary>
        public override string GetHttpVerbName() { return Body == null ? "GET" : "POST"; }
        public override byte[] GetPreloadedEntityBody() { return Body; }
        public override bool IsEntireEntityBodyIsPreloaded() { return Body != null; }
        public override string GetKnownRequestHeader(int index)
        {
            // Only the content type and length are supplied, and only for a POST; every other
            // header falls back to the base class.
            if (Body != null && index == HeaderContentType) return ContentType;
            if (Body != null && index == HeaderContentLength) return Body.Length.ToString();
            return base.GetKnownRequestHeader(index);
        }
        /// <summary>
        /// Done is set only after the base class ends the request, so Get reads the body once it is
        /// complete.
        /// </summary>
        public override void EndOfRequest() { base.EndOfRequest(); Done.Set(); }
    }
}
