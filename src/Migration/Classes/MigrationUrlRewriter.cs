using System.Collections.Generic;
using System.Linq;
using Telerik.Sitefinity.Blogs.Model;
using Telerik.Sitefinity.Events.Model;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Modules.Blogs;
using Telerik.Sitefinity.Modules.Events;
using Telerik.Sitefinity.Modules.GenericContent;
using Telerik.Sitefinity.Modules.News;
using Telerik.Sitefinity.Modules.Pages;
using Telerik.Sitefinity.News.Model;
using Telerik.Sitefinity.Pages.Model;

namespace Migration.Classes
{
    /// <summary>
    /// Rewrites links to the source site's old page URLs (MigrationSettings.PageNameMappings) to
    /// the new pages' URLs, after all the sections have run.
    /// </summary>
    public static class MigrationUrlRewriter
    {
        private static ContentManager m_ContentManager;
        private static NewsManager m_NewsManager;
        private static BlogsManager m_BlogsManager;
        private static EventsManager m_EventsManager;
        private static PageManager m_PageManager;

        /// <summary>
        /// Initializes the <see cref="MigrationUrlRewriter"/> class.
        /// </summary>
        static MigrationUrlRewriter()
        {
            m_ContentManager = ContentManager.GetManager(MigrationSettings.GenericContentProvider);
            m_NewsManager = NewsManager.GetManager(MigrationSettings.NewsProvider);
            m_BlogsManager = BlogsManager.GetManager(MigrationSettings.BlogsProvider);
            m_EventsManager = EventsManager.GetManager(MigrationSettings.EventsProvider);
            m_PageManager = PageManager.GetManager();
        }

        /// <summary>
        /// Checks the managers.
        /// </summary>
        public static void CheckManagers()
        {
            if (m_ContentManager.Provider == null || MigrationSettings.ApplicationRestarted)
                m_ContentManager = ContentManager.GetManager(MigrationSettings.GenericContentProvider);

            if (m_NewsManager.Provider == null || MigrationSettings.ApplicationRestarted)
                m_NewsManager = NewsManager.GetManager(MigrationSettings.NewsProvider);

            if (m_BlogsManager.Provider == null || MigrationSettings.ApplicationRestarted)
                m_BlogsManager = BlogsManager.GetManager(MigrationSettings.BlogsProvider);

            if (m_EventsManager.Provider == null || MigrationSettings.ApplicationRestarted)
                m_EventsManager = EventsManager.GetManager(MigrationSettings.EventsProvider);

            if (m_PageManager.Provider == null || MigrationSettings.ApplicationRestarted)
                m_PageManager = PageManager.GetManager();
        }

        /// <summary>
        /// Rewrites the links in the generic content items.
        /// </summary>
        /// <returns>The log line with the number of items changed</returns>
        public static string RewriteGenericContentItemsUrls()
        {
            CheckManagers();
            int count = RewriteItems(m_ContentManager.GetItems<ContentItem>());
            m_ContentManager.SaveChanges();
            return string.Format("Rewrote links in <b>{0}</b> generic content item(s).<br/>", count);
        }

        /// <summary>
        /// Rewrites the links in the news items.
        /// </summary>
        /// <returns>The log line with the number of items changed</returns>
        public static string RewriteNewsItemsUrls()
        {
            CheckManagers();
            int count = RewriteItems(m_NewsManager.GetItems<NewsItem>());
            m_NewsManager.SaveChanges();
            return string.Format("Rewrote links in <b>{0}</b> news item(s).<br/>", count);
        }

        /// <summary>
        /// Rewrites the links in the blog posts.
        /// </summary>
        /// <returns>The log line with the number of posts changed</returns>
        public static string RewriteBlogItemsUrls()
        {
            CheckManagers();
            int count = RewriteItems(m_BlogsManager.GetItems<BlogPost>());
            m_BlogsManager.SaveChanges();
            return string.Format("Rewrote links in <b>{0}</b> blog post(s).<br/>", count);
        }

        /// <summary>
        /// Rewrites the links in the events.
        /// </summary>
        /// <returns>The log line with the number of events changed</returns>
        public static string RewriteEventItemsUrls()
        {
            CheckManagers();
            int count = RewriteItems(m_EventsManager.GetItems<Event>());
            m_EventsManager.SaveChanges();
            return string.Format("Rewrote links in <b>{0}</b> event(s).<br/>", count);
        }

        /// <summary>
        /// Rewrites the links in the content blocks of the templates.
        /// </summary>
        /// <returns>The log line with the number of templates changed</returns>
        public static string RewriteTemplateUrls()
        {
            CheckManagers();
            int count = 0;
            foreach (PageTemplate template in m_PageManager.GetTemplates())
            {
                if (RewriteControls(template.Controls))
                    count++;
            }

            m_PageManager.SaveChanges();
            return string.Format("Rewrote links in <b>{0}</b> template(s).<br/>", count);
        }

        /// <summary>
        /// Rewrites the links in the content blocks of the pages created by the migration.
        /// </summary>
        /// <returns>The log line with the number of pages changed</returns>
        public static string RewritePageUrls()
        {
            CheckManagers();
            int count = 0;
            foreach (PageData page in MigrationSettings.CreatedPages)
            {
                if (RewriteControls(page.Controls))
                    count++;
            }

            m_PageManager.SaveChanges();
            return string.Format("Rewrote links in <b>{0}</b> page(s).<br/>", count);
        }

        /// <summary>
        /// Rewrites each item's content in each kept culture; returns how many items changed.
        /// </summary>
        private static int RewriteItems<T>(IQueryable<T> items) where T : HtmlContent
        {
            List<string> cultures = MigrationCultures.IsMultilingual ? MigrationSettings.Cultures : new List<string> { string.Empty };
            int count = 0;

            foreach (T item in items)
            {
                bool changed = false;
                foreach (string culture in cultures)
                {
                    string content = item.Content[culture];
                    string rewritten = RewriteUrls(content);
                    if (rewritten != content)
                    {
                        item.Content[culture] = rewritten;
                        changed = true;
                    }
                }

                if (changed)
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Rewrites the HTML of the content blocks among the controls; returns true on a change.
        /// </summary>
        private static bool RewriteControls(List<PageControl> controls)
        {
            bool changed = false;

            foreach (PageControl control in controls)
            {
                string html;
                if (!control.Properties.TryGetValue("Html", out html))
                    continue;

                string rewritten = RewriteUrls(html);
                if (rewritten != html)
                {
                    control.Properties["Html"] = rewritten;
                    changed = true;
                }
            }

            return changed;
        }

        /// <summary>
        /// Replaces each old URL by its new one, longest first so that no shorter old URL
        /// matches inside a longer one.
        /// </summary>
        private static string RewriteUrls(string html)
        {
            if (string.IsNullOrEmpty(html))
                return html;

            foreach (KeyValuePair<string, string> mapping in MigrationSettings.PageNameMappings.OrderByDescending(m => m.Key.Length))
                html = html.Replace(mapping.Key, mapping.Value);

            return html;
        }
    }
}
