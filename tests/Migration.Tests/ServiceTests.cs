/*
 * Checks the count query against the fixture's export service and against a closed port. Also
 * checks that a cancel issued before a run stops it after its first item, and that ClearLog
 * removes both the log and the cancel marker.
 */
using System.IO;
using Migration.Classes;
using Telerik.Sitefinity.Services.Migration;
using Xunit;

namespace Migration.Tests
{
    [Collection("Site")]
    public class ServiceTests
    {
        private readonly Site m_Site;

        public ServiceTests(Site site)
        {
            m_Site = site;
        }

        [Fact]
        public void CountsComeFromTheSourceSiteOrNullWhenItIsNotThere()
        {
            MigrationItemStatistics counts = m_Site.Service().GetMigrationCounts(m_Site.SourceUrl);

            // Expected counts in the order listed, for example 3 roles, 2 users and 2 pages.
            Assert.Equal(new[] { 3, 2, 1, 1, 1, 2, 2, 1, 2, 2, 1, 1, 2 }, new[] { counts.RolesCount, counts.UsersCount, counts.ImageLibrariesCount,
                counts.DocumentLibrariesCount, counts.VideoLibrariesCount, counts.GenericContentsCount, counts.NewsCount, counts.BlogsCount,
                counts.BlogPostsCount, counts.EventsCount, counts.ThemesCount, counts.TemplatesCount, counts.PagesCount });
            Assert.Equal(new[] { "en", "de" }, counts.ContentLanguages);
            // The query also fills the static MigrationStatistics.
            Assert.Equal(2, MigrationStatistics.BlogPostsCount);

            // A port just found free has nothing listening on it, so the service cannot be reached
            // there.
            string closed = "http://127.0.0.1:" + Site.FreePort() + "/";
            // An unreachable site gives null. The log names the missing service URL and shows that
            // fetching counts never started.
            Assert.Null(m_Site.Service().GetMigrationCounts(closed));
            string log = m_Site.Service().GetLog();
            Assert.Contains("Could not find <b>" + closed + "MigrationExportService.svc</b>", log);
            Assert.DoesNotContain("Getting content counts", log);
            Assert.Equal("FAIL", m_Site.Start("Migrate_Roles", siteUrl: closed));
        }

        [Fact]
        public void CancelStopsARunAfterItsFirstItemAndClearLogEmptiesTheLog()
        {
            m_Site.Service().ClearLog();
            // Cancel is requested before the run starts.
            m_Site.Service().CancelMigration();

            // A cancelled run still reports SUCCESS. Users come first in the section list, so only
            // the first user is logged, and the second user and the roles never are.
            Assert.Equal("SUCCESS", m_Site.Start("Migrate_Users,Migrate_Roles"));

            string log = m_Site.Service().GetLog();
            Assert.StartsWith("CANCELLED", log);
            Assert.Contains("alice", log);
            Assert.DoesNotContain("bob", log);
            Assert.DoesNotContain("role", log);
            Assert.DoesNotContain("Migration complete", log);

            m_Site.Service().ClearLog();
            // ClearLog empties the log file and deletes the cancel marker file.
            Assert.Equal("", File.ReadAllText(m_Site.LogFile("Migration.log.htm")));
            Assert.False(File.Exists(m_Site.LogFile("MigrationCancel.txt")));
        }
    }
}
