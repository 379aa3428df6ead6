/*
 * Checks the templates and pages from the fixture's first run: their place in the tree, widgets,
 * permissions, the home page, and links rewritten to the new page URLs. Two further tests import
 * one extra page each, directly through MigrationPages.ImportPage, to exercise the page options.
 * ImportUserControlPage sets the static MigrationSettings flags before every import. Those values
 * remain after the test.
 */
using System;
using System.IO;
using System.Linq;
using Migration.Classes;
using Telerik.Sitefinity.Abstractions;
using Telerik.Sitefinity.Blogs.Model;
using Telerik.Sitefinity.Configuration;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Modules.Blogs;
using Telerik.Sitefinity.Modules.GenericContent;
using Telerik.Sitefinity.Modules.Pages;
using Telerik.Sitefinity.Modules.Pages.Configuration;
using Telerik.Sitefinity.Pages.Model;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;
using Telerik.Sitefinity.Services.Migration;
using Telerik.Sitefinity.Web.UI.PublicControls;
using Xunit;

namespace Migration.Tests
{
    [Collection("Site")]
    public class PageTests
    {
        /// <summary>
        /// The shared fixture, whose first run imported every section with both page options on.
        /// </summary>
        private readonly Site m_Site;

        public PageTests(Site site)
        {
            m_Site = site;
        }

        /// <summary>
        /// Looks up a page node by GUID text. Single fails when no node or several nodes match.
        /// </summary>
        private static PageNode Page(string id)
        {
            return PageManager.GetManager().GetPageNodes().Single(n => n.Id == new Guid(id));
        }

        private static string[] Types(PageData page)
        {
            // Turns each control's stored ObjectType into a short type name, in stored order.
            // Type.GetType returns null for a name it cannot resolve, and .Name then throws.
            return page.Controls.Select(c => Type.GetType(c.ObjectType).Name).ToArray();
        }

        [Fact]
        public void TemplatesAreAddedWithTheirControls()
        {
            PageTemplate main = PageManager.GetManager().GetTemplates().Single(t => t.Name == "Main");

            // The template keeps the Id it had on the source site.
            Assert.Equal(new Guid("07000000-0000-0000-0000-000000000001"), main.Id);
            Assert.Equal("Corporate", main.Theme);
            Assert.Equal("~/App_Master/Main.master", main.MasterPage);
            // The template holds exactly one control, in the Header placeholder.
            Assert.Equal("Header", Assert.Single(main.Controls).PlaceHolder);
        }

        [Fact]
        public void PagesFormATreeWithWidgetsPermissionsAndTheHomePage()
        {
            PageNode home = Page("0a0a0000-0000-0000-0000-000000000001");
            PageNode about = Page("0a0a0000-0000-0000-0000-000000000002");
            RoleManager roleManager = RoleManager.GetManager();

            // Home sits directly under the frontend root, and About sits under Home.
            Assert.Equal(SiteInitializer.FrontendRootNodeId, home.Parent.Id);
            Assert.Same(home, about.Parent);
            // The page title is stored for both content languages.
            Assert.Equal("Welcome", home.Page.HtmlTitle["en"]);
            Assert.Equal("Willkommen", home.Page.HtmlTitle["de"]);
            Assert.Equal("Main", home.Page.Template.Name);
            Assert.Equal(ContentLifecycleStatus.Live, home.Page.Status);
            // This list and the placeholder list on the next line pair up by index: the first
            // three widgets go to Content and the last three to Sidebar.
            Assert.Equal(new[] { "ContentBlock", "ImageControl", "LinkControl", "NewsView", "EventsView", "ContentBlock" }, Types(home.Page));
            Assert.Equal(new[] { "Content", "Content", "Content", "Sidebar", "Sidebar", "Sidebar" }, home.Page.Controls.Select(c => c.PlaceHolder));
            // The sixth control is a ContentBlock whose Html mentions a user control path. This is
            // how a user control that could not be loaded is kept when CreateContentBlocksOnErrors
            // is on, as it was in the first run.
            Assert.Contains("~/UserControls/Weather.ascx", home.Page.Controls[5].Properties["Html"]);
            Assert.Equal(new[] { "ImageGallery", "DownloadList", "BlogPostsView", "ContentView" }, Types(about.Page));
            // The gallery refers to its library by Id, stored as a string property.
            Assert.Equal("0f000000-0000-0000-0000-000000000001", about.Page.Controls[0].Properties["LibraryId"]);

            // Home carries a single allow entry for Editors. About carries a single deny entry for
            // Anonymous.
            Permission editors = Assert.Single(home.Permissions);
            Assert.Equal(roleManager.GetRole("Editors").Id, editors.PrincipalId);
            Assert.False(editors.Deny);
            Permission anonymous = Assert.Single(about.Permissions);
            Assert.Equal(roleManager.GetRole("Anonymous").Id, anonymous.PrincipalId);
            Assert.True(anonymous.Deny);

            Assert.Equal(home.Id, ConfigManager.GetManager().GetSection<PagesConfig>().HomePageId);
            // Pages created by the run are recorded in the static CreatedPages list.
            Assert.Contains(about.Page, MigrationSettings.CreatedPages);
        }

        [Fact]
        public void LinksToOldPageUrlsAreRewritten()
        {
            ContentItem welcome = ContentManager.GetManager().GetItems<ContentItem>().Single(i => i.Title["en"] == "Welcome");
            BlogPost second = BlogsManager.GetManager().GetItems<BlogPost>().Single(i => i.Title["en"] == "Second post");

            // Links that pointed at old page URLs now use the new paths, for example
            // "/Home/About-Us".
            Assert.Equal("<p>Read <a href=\"/Home/About-Us\">about us</a>.</p>", welcome.Content["en"]);
            Assert.Equal("<p>See <a href=\"/Home\">home</a>.</p>", second.Content["en"]);
            // Rewriting reaches template controls as well, not only content and blog posts.
            Assert.Equal("<a href=\"/Home\">Home</a> | <a href=\"/Home/About-Us\">About us</a>",
                PageManager.GetManager().GetTemplates().Single(t => t.Name == "Main").Controls[0].Properties["Html"]);
            Assert.Equal("<p>Start at <a href=\"/Home/About-Us\">about us</a>.</p>", Page("0a0a0000-0000-0000-0000-000000000001").Page.Controls[0].Properties["Html"]);
        }

        /// <summary>
        /// Imports a page holding only the given user control, with the two page options.
        /// </summary>
        private PageData ImportUserControlPage(string path, bool createContentBlocksOnErrors, bool rewriteRegisterTags)
        {
            // The log is cleared so a caller's GetLog sees only this import.
            m_Site.Service().ClearLog();
            // Both flags are static and keep these values after the call returns.
            MigrationSettings.CreateContentBlocksOnErrors = createContentBlocksOnErrors;
            MigrationSettings.RewriteRegisterTags = rewriteRegisterTags;
            // A fresh Guid makes repeated calls create separate pages, so the lookup at the end
            // finds just this one.
            MigrationPage page = new MigrationPage { Id = Guid.NewGuid(), Name = "UserControl", LangID = 9 };
            page.Controls.Add(new MigrationCmsAscxControl { Path = path, PlaceHolder = "Content" });
            // The page is imported directly, without starting a service run.
            MigrationPages.ImportPage(new MigrationPageGroup { Pages = { page } });
            return Page(page.Id.ToString()).Page;
        }

        [Fact]
        public void AUserControlThatCannotLoadBecomesAContentBlockOnlyWhenTheOptionIsOn()
        {
            // With the option off, the unloadable control is dropped, the page has no controls,
            // and the skip is logged.
            Assert.Empty(ImportUserControlPage("~/UserControls/Missing.ascx", false, false).Controls);
            Assert.Contains("Skipping user control \"<b>~/UserControls/Missing.ascx</b>\"", m_Site.Service().GetLog());

            // With the option on, the same path becomes a single content block whose Html mentions
            // it.
            PageControl block = Assert.Single(ImportUserControlPage("~/UserControls/Missing.ascx", true, false).Controls);
            Assert.Contains("~/UserControls/Missing.ascx", block.Properties["Html"]);
        }

        [Fact]
        public void RegisterDirectivesOfReplacedControlsAreRewrittenOnlyWhenTheOptionIsOn()
        {
            // Request.MapPath turns "~/UserControls/Old.ascx" into this file under the fixture
            // root.
            string file = Path.Combine(m_Site.Root, "UserControls", "Old.ascx");
            // The first Register directive names the namespace being replaced. The second one is
            // unrelated and must stay as it is.
            string markup = "<%@ Register TagPrefix=\"cms\" Namespace=\"Cms.Engine.WebControls\" Assembly=\"Cms.Engine\" %>\n"
                + "<%@ Register TagPrefix=\"x\" Namespace=\"Other.Controls\" Assembly=\"Other\" %>\n<cms:GenericContent runat=\"server\"/>";
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, markup);

            ImportUserControlPage("~/UserControls/Old.ascx", false, false);
            // With the option off, the file is left byte for byte unchanged.
            Assert.Equal(markup, File.ReadAllText(file));

            ImportUserControlPage("~/UserControls/Old.ascx", false, true);
            // With the option on, only the first directive's namespace and assembly change, to
            // those of ContentBlock. The other directive and the tag stay.
            Assert.Equal(markup.Replace("Namespace=\"Cms.Engine.WebControls\" Assembly=\"Cms.Engine\"",
                "Namespace=\"" + typeof(ContentBlock).Namespace + "\" Assembly=\"" + typeof(ContentBlock).Assembly.GetName().Name + "\""), File.ReadAllText(file));
        }
    }
}
