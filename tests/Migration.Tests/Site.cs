/*
 * Provides the one shared fixture for the "Site" collection. It makes a unique temp root, points
 * the application's virtual and physical paths at it, starts the export service with the sample
 * data on a free loopback port, then runs a full migration and keeps its result and log. The
 * assembly attribute turns off parallel tests, because all tests share static managers,
 * HttpContext.Current and MigrationSettings.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Web;
using System.Web.Hosting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Migration.Tests
{
    /// <summary>
    /// A site folder for the module's files, the export service replacement serving the sample
    /// data on a free loopback port, and one migration of every section with both page options on.
    /// </summary>
    public class Site : IDisposable
    {
        /// <summary>
        /// Every section name, in the order one run migrates them.
        /// </summary>
        public static readonly string AllSections = "Migrate_Roles,Migrate_Users,Migrate_MetaDataDefinitions,Migrate_GenericContent,Migrate_News,Migrate_Blogs,Migrate_Events,Migrate_Libraries,Migrate_Themes,Migrate_Templates,Migrate_Pages";

        /// <summary>
        /// A new folder for every fixture, so runs never see files from an earlier run.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "migration-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Set during field initialisation, before the constructor starts the export service on
        /// this URL.
        /// </summary>
        public readonly string SourceUrl = "http://127.0.0.1:" + FreePort() + "/";
        public readonly string FirstRunResult;
        public readonly string FirstRunLog;
        private readonly ServiceHost m_ExportService;

        public Site()
        {
            Directory.CreateDirectory(Root);
            // Sets the virtual path to "/" and the physical path to Root with a trailing
            // separator. This happens before any request is built.
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", Root + Path.DirectorySeparatorChar);
            m_ExportService = ExportService.MigrationExportService.Start("sample-site.json", SourceUrl);

            // The export service must already be running here. The first run uses all sections
            // with both page options on.
            FirstRunResult = Start(AllSections, true, true);
            FirstRunLog = Service().GetLog();
        }

        public static int FreePort()
        {
            // Port 0 lets the OS pick a free loopback port. The listener is stopped right after
            // reading it, which leaves the port free for the caller.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The service as the host runs it, with a request whose paths map under Root.
        /// </summary>
        public MigrationService Service()
        {
            // Replaces HttpContext.Current on every call, so each new service instance sees a
            // request whose paths map under Root.
            HttpContext.Current = new HttpContext(new Request(Root));
            return new MigrationService();
        }

        public string Start(string sections, bool createContentBlocksOnErrors = true, bool rewriteRegisterTags = true, string siteUrl = null)
        {
            // The seven empty strings fill the remaining parameters. A null siteUrl falls back to
            // the fixture's source URL.
            return Service().MigrationStart(siteUrl ?? SourceUrl, sections, "", "", "", "", "", "", "", createContentBlocksOnErrors, rewriteRegisterTags);
        }

        public string LogFile(string name)
        {
            return Path.Combine(Root, "App_Data", "Sitefinity", "Logs", name);
        }

        public void Dispose()
        {
            // Stops the export service host when xUnit disposes the fixture after the collection.
            m_ExportService.Abort();
        }

        private class Request : SimpleWorkerRequest
        {
            private readonly string m_Root;

            /// <summary>
            /// Empty page and query. Any response output is discarded.
            /// </summary>
            public Request(string root) : base("", "", TextWriter.Null)
            {
                m_Root = root;
            }

            public override string MapPath(string virtualPath)
            {
                // TrimStart removes every leading "~" and "/". For example,
                // "~/UserControls/Old.ascx" becomes Root plus UserControls and Old.ascx, joined
                // with the platform separator.
                return Path.Combine(m_Root, virtualPath.TrimStart('~', '/').Replace('/', Path.DirectorySeparatorChar));
            }
        }
    }

    /// <summary>
    /// Ties the name "Site" to this fixture, so all three test classes receive the same instance.
    /// </summary>
    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }
}
