/*
 * Checks what the fixture's first full migration left behind. It covers the module's backend
 * pages, users and roles, custom fields, generic content, news, blogs, events, libraries, themes
 * and cultures. The tests read everything back through the platform's static managers and not
 * through the fixture, so they depend on the fixture constructor having finished the whole
 * migration before any of them runs. Only ASecondRunSkipsWhatExists starts another run. It asserts
 * that this run adds nothing, so the other tests hold in whatever order xUnit runs them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Migration.Classes;
using Migration.PublicControls;
using Telerik.Sitefinity.Abstractions;
using Telerik.Sitefinity.Blogs.Model;
using Telerik.Sitefinity.Configuration;
using Telerik.Sitefinity.Events.Model;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Libraries.Model;
using Telerik.Sitefinity.Metadata;
using Telerik.Sitefinity.Metadata.Model;
using Telerik.Sitefinity.Modules.Blogs;
using Telerik.Sitefinity.Modules.Events;
using Telerik.Sitefinity.Modules.GenericContent;
using Telerik.Sitefinity.Modules.Libraries;
using Telerik.Sitefinity.Modules.News;
using Telerik.Sitefinity.Modules.Pages;
using Telerik.Sitefinity.News.Model;
using Telerik.Sitefinity.Pages.Model;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;
using Telerik.Sitefinity.Services;
using Telerik.Sitefinity.Taxonomies;
using Telerik.Sitefinity.Taxonomies.Model;
using Telerik.Sitefinity.Web.Configuration;
using Xunit;

namespace Migration.Tests
{
    /// <summary>
    /// What the sample site's first migration left in the host CMS stand-in.
    /// </summary>
    [Collection("Site")]
    public class ImportTests
    {
        /// <summary>
        /// Injected by xUnit. The "Site" collection shares one instance with every class in it, so
        /// the first run and its log are produced once for all of them.
        /// </summary>
        private readonly Site m_Site;

        public ImportTests(Site site)
        {
            m_Site = site;
        }

        /// <summary>
        /// Finds the item whose Id equals the given GUID text. Single throws when no item or
        /// several items match, so a missing or duplicated import fails the test at this call.
        /// </summary>
        private static T Item<T>(IQueryable<T> items, string id) where T : Content
        {
            return items.Single(i => i.Id == new Guid(id));
        }

        [Fact]
        public void InstallAddsTheModulePagesOnce()
        {
            MigrationModule module = new MigrationModule();
            module.Initialize(new ModuleSettings());
            // Install runs twice. The Single lookups below would throw if the second call had
            // added the landing page or sub page again.
            module.Install(new SiteInitializer());
            module.Install(new SiteInitializer());

            IQueryable<PageNode> nodes = PageManager.GetManager().GetPageNodes();
            PageNode landingPage = nodes.Single(n => n.Id == module.LandingPageId);
            PageNode subPage = nodes.Single(n => n.Id == module.SubPageId);
            // The landing page hangs under the modules node. The sub page hangs under the landing
            // page.
            Assert.Equal(SiteInitializer.ModulesNodeId, landingPage.Parent.Id);
            // Assert.Same compares references, so the parent reached from the sub page must be the
            // very node object returned by the earlier query.
            Assert.Same(landingPage, subPage.Parent);
            Assert.Equal("DefaultBackend", subPage.Page.Template.Name);
            // Assert.Single fails on zero or several controls, so the backend sub page carries
            // exactly one widget.
            PageControl control = Assert.Single(subPage.Page.Controls);
            Assert.Equal("Content", control.PlaceHolder);
            Assert.Equal(typeof(BackendOverviewControl).AssemblyQualifiedName, control.ObjectType);
        }

        [Fact]
        public void UsersAreAddedToTheirRoles()
        {
            User alice = UserManager.GetManager().GetUser("alice");
            RoleManager roleManager = RoleManager.GetManager();

            Assert.Equal("alice@example.org", alice.Email);
            // The second sample user is imported but left unapproved.
            Assert.False(UserManager.GetManager().GetUser("bob").IsApproved);
            // Membership is checked by user Id: the user is in two of the roles and kept out of
            // the third.
            Assert.Contains(alice.Id, roleManager.GetRole("Editors").Users);
            Assert.Contains(alice.Id, roleManager.GetRole("Authors").Users);
            Assert.DoesNotContain(alice.Id, roleManager.GetRole("Members").Users);
        }

        [Fact]
        public void CustomFieldsGoToTheContentTypeOfTheirProvider()
        {
            IQueryable<MetaType> metaTypes = MetadataManager.GetManager().GetItems<MetaType>();

            // The sequence comparison also checks order. ContentItem gets Author then Source,
            // while NewsItem gets only Source, so each field lands on the content type of the
            // provider it was defined for.
            Assert.Equal(new[] { "Author", "Source" }, metaTypes.Single(t => t.TypeName == typeof(ContentItem).FullName).Fields.Select(f => f.FieldName));
            Assert.Equal(new[] { "Source" }, metaTypes.Single(t => t.TypeName == typeof(NewsItem).FullName).Fields.Select(f => f.FieldName));
            // The failing Polls definitions show up in the log captured right after the first run.
            Assert.Contains("Error importing metadata definitions for Polls", m_Site.FirstRunLog);
        }

        [Fact]
        public void GenericContentIsPublishedWithOwnerFieldsTagsCategoryAndComments()
        {
            IQueryable<ContentItem> items = ContentManager.GetManager().GetItems<ContentItem>();
            ContentItem welcome = Item(items, "0c000000-0000-0000-0000-000000000001");
            ContentItem contact = Item(items, "0c000000-0000-0000-0000-000000000002");
            TaxonomyManager taxonomyManager = TaxonomyManager.GetManager();
            // Exactly one "company" tag exists even though both items carry it, so a tag shared by
            // items is not created twice.
            FlatTaxon company = Assert.Single(taxonomyManager.GetTaxa<FlatTaxon>().Where(t => t.Name == "company"));
            HierarchicalTaxon general = Assert.Single(taxonomyManager.GetTaxa<HierarchicalTaxon>().Where(t => t.Name == "General"));

            Assert.Equal("Welcome", welcome.Title["en"]);
            Assert.Equal(ContentLifecycleStatus.Live, welcome.Status);
            Assert.Equal(UserManager.GetManager().GetUser("alice").Id, welcome.Owner);
            // Custom field values come across by field name. Asking for a field that was never
            // defined gives null.
            Assert.Equal("Alice", welcome.GetValue("Author"));
            Assert.Null(welcome.GetValue("Unknown"));
            Assert.True(welcome.Organizer.TaxonExists("Tags", company.Id));
            Assert.True(contact.Organizer.TaxonExists("Tags", company.Id));
            Assert.True(contact.Organizer.TaxonExists("Category", general.Id));
            // The item has exactly one comment, and its text and author name are stored under
            // "en".
            Comment comment = Assert.Single(welcome.Comments);
            Assert.Equal("Nice site!", comment.Content["en"]);
            Assert.Equal("Carol", comment.AuthorName["en"]);
        }

        [Fact]
        public void NewsAreImportedInTheirLanguage()
        {
            IQueryable<NewsItem> items = NewsManager.GetManager().GetItems<NewsItem>();
            NewsItem moved = Item(items, "0e000000-0000-0000-0000-000000000001");
            NewsItem umgezogen = Item(items, "0e000000-0000-0000-0000-000000000002");

            // The German item has its title under "de" and nothing under "en", so each news item
            // keeps only its own language.
            Assert.Equal("Wir sind umgezogen", umgezogen.Title["de"]);
            Assert.Null(umgezogen.Title["en"]);
            // The English item keeps its Source custom field and its single comment.
            Assert.Equal("Press", moved.GetValue("Source"));
            Assert.Equal("Congratulations", Assert.Single(moved.Comments).Content["en"]);
        }

        [Fact]
        public void BlogsHoldTheirPosts()
        {
            BlogsManager blogsManager = BlogsManager.GetManager();
            Blog blog = Assert.Single(blogsManager.GetItems<Blog>());
            // Posts are matched to the blog by reference to the Parent object, and exactly two of
            // them belong to it.
            BlogPost[] posts = blogsManager.GetItems<BlogPost>().Where(p => p.Parent == blog).ToArray();

            Assert.Equal("Team blog", blog.Title.Value);
            Assert.Equal(2, posts.Length);
            // The first post's only comment is imported but not visible.
            Assert.False(Assert.Single(posts.Single(p => p.Title["en"] == "First post").Comments).Visible);
        }

        [Fact]
        public void EventsCarryTheirStartEndAndLocation()
        {
            Event openDay = Item(EventsManager.GetManager().GetItems<Event>(), "0d000000-0000-0000-0000-000000000001");

            // Start and end are compared after conversion to UTC, 9:00 to 17:00 on the same day.
            Assert.Equal(new DateTime(2010, 5, 1, 9, 0, 0), openDay.EventStart.ToUniversalTime());
            Assert.Equal(new DateTime(2010, 5, 1, 17, 0, 0), openDay.EventEnd.ToUniversalTime());
            Assert.Equal("Main office", openDay.Location);
            Assert.Single(openDay.Comments);
        }

        [Fact]
        public void LibrariesAreAddedWithTheirFiles()
        {
            LibrariesManager librariesManager = LibrariesManager.GetManager();
            Image logo = Assert.Single(librariesManager.GetItems<Image>());
            Document priceList = Assert.Single(librariesManager.GetItems<Document>());

            // The image sits in an Album titled "Photos".
            Assert.Equal("Photos", logo.Parent.Title.Value);
            Assert.IsType<Album>(logo.Parent);
            Assert.Equal(".png", logo.Extension);
            // Only the first four bytes of the stored image data are compared.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, logo.Data.Take(4));
            // The document's bytes, read as ASCII, must equal the text exactly, including the
            // trailing newline.
            Assert.Equal("Prices: on request.\n", Encoding.ASCII.GetString(priceList.Data));
            Assert.IsType<DocumentLibrary>(priceList.Parent);
            // The single video sits in a VideoLibrary, just as the document sits in a
            // DocumentLibrary.
            Assert.IsType<VideoLibrary>(Assert.Single(librariesManager.GetItems<Video>()).Parent);
        }

        [Fact]
        public void ThemesAndCulturesGoToTheSiteSettings()
        {
            ConfigManager configManager = ConfigManager.GetManager();
            // The theme's stylesheet is written as a file under the fixture root, at this path
            // inside the website template folder.
            string css = File.ReadAllText(Path.Combine(m_Site.Root, "App_Data/Sitefinity/WebsiteTemplates/Corporate/App_Themes/Corporate/Global/grid.css"));

            Assert.True(configManager.GetSection<AppearanceConfig>().FrontendThemes.ContainsKey("Corporate"));
            Assert.True(configManager.GetSection<ResourcesConfig>().Cultures.ContainsKey("de"));
            // With the "de" culture added next to "en", the migration does not run in
            // single-language mode.
            Assert.False(MigrationSettings.IsSingleLanguage);
            // The file content must match exactly: two rules, each ending with a newline.
            Assert.Equal(".RadGrid_corporate { color: navy; }\n.GridRow_corporate td { padding: 2px; }\n", css);
        }

        [Fact]
        public void ASecondRunSkipsWhatExists()
        {
            // The log is cleared first, so GetLog below returns only this second run's messages.
            m_Site.Service().ClearLog();
            // Runs every section again with both page options on, which are Start's defaults.
            Assert.Equal("SUCCESS", m_Site.Start(Site.AllSections));
            string log = m_Site.Service().GetLog();

            // Not a single "Adding" line may appear, so nothing at all is created again.
            Assert.DoesNotContain("Adding", log);
            // Each entry names one already-imported item from one section. The name is wrapped in
            // bold tags exactly as the log writes it.
            foreach (string skipped in new[] { "role \"<b>Editors</b>\"", "user \"<b>alice</b>\"", "field \"<b>Author</b>\" of ContentItem",
                "generic content \"<b>Welcome</b>\"", "news \"<b>We moved</b>\"", "blog \"<b>Team blog</b>\"", "blog post \"<b>First post</b>\"",
                "event \"<b>Open day</b>\"", "\"<b>Photos</b>\"", "\"<b>Corporate</b>\"", "template \"<b>Main</b>\"", "page \"<b>Home</b>\"" })
                Assert.Contains("Skipping " + skipped + ", already exists.", log);
            // Still two generic content items, not four, which confirms that the skips prevented
            // duplicates.
            Assert.Equal(2, ContentManager.GetManager().GetItems<ContentItem>().Count());
            Assert.Contains("Migration complete.", log);
        }
    }
}
