// Stand-in for the host CMS: its fluent API over the in-memory managers.
// Written from the calls that the migration module makes; not the host's real code.
using System;
using System.Linq;
using System.Web.UI;
using Telerik.Sitefinity.Blogs.Model;
using Telerik.Sitefinity.Events.Model;
using Telerik.Sitefinity.Fluent;
using Telerik.Sitefinity.Fluent.ContentFluentApi;
using Telerik.Sitefinity.Fluent.Pages;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Modules.Blogs;
using Telerik.Sitefinity.Modules.Events;
using Telerik.Sitefinity.Modules.GenericContent;
using Telerik.Sitefinity.Modules.News;
using Telerik.Sitefinity.Modules.Pages;
using Telerik.Sitefinity.News.Model;
using Telerik.Sitefinity.Pages.Model;

namespace Telerik.Sitefinity
{
    public static class App
    {
        public static FluentFacade WorkWith()
        {
            return new FluentFacade();
        }
    }
}

namespace Telerik.Sitefinity.Fluent
{
    /// <summary>
    /// Works on the default providers; page changes are saved as they are made and on Dispose.
    /// </summary>
    public class FluentFacade : IDisposable
    {
        private readonly PageManager m_PageManager = PageManager.GetManager();

        public PageFacade Page()
        {
            return new PageFacade(m_PageManager, null);
        }

        public PageFacade Page(Guid pageNodeId)
        {
            return new PageFacade(m_PageManager, m_PageManager.GetPageNodes().Single(n => n.Id == pageNodeId));
        }

        public PagesFacade Pages()
        {
            return new PagesFacade(m_PageManager.GetPageNodes());
        }

        public ContentFacade<ContentItem> ContentItem(Guid id)
        {
            return new ContentFacade<ContentItem>(ContentManager.GetManager().GetItems<ContentItem>().Single(i => i.Id == id));
        }

        public ContentFacade<NewsItem> NewsItem(Guid id)
        {
            return new ContentFacade<NewsItem>(NewsManager.GetManager().GetItems<NewsItem>().Single(i => i.Id == id));
        }

        public ContentFacade<BlogPost> BlogPost(Guid id)
        {
            return new ContentFacade<BlogPost>(BlogsManager.GetManager().GetItems<BlogPost>().Single(i => i.Id == id));
        }

        public ContentFacade<Event> Event(Guid id)
        {
            return new ContentFacade<Event>(EventsManager.GetManager().GetItems<Event>().Single(i => i.Id == id));
        }

        public void Dispose()
        {
            m_PageManager.SaveChanges();
        }
    }
}

namespace Telerik.Sitefinity.Fluent.ContentFluentApi
{
    public class ContentFacade<T> where T : Content
    {
        private readonly T m_Item;

        public ContentFacade(T item)
        {
            m_Item = item;
        }

        /// <summary>
        /// Throws when the item has not been published.
        /// </summary>
        public ContentFacade<T> GetLive()
        {
            if (m_Item.Status != ContentLifecycleStatus.Live)
                throw new InvalidOperationException(String.Format("Item {0} has no live version.", m_Item.Id));
            return this;
        }

        public CommentFacade<T> Comment()
        {
            return new CommentFacade<T>(this, m_Item);
        }
    }

    public class CommentFacade<T> where T : Content
    {
        private readonly ContentFacade<T> m_Parent;
        private readonly T m_Item;
        private Comment m_Comment;

        public CommentFacade(ContentFacade<T> parent, T item)
        {
            m_Parent = parent;
            m_Item = item;
        }

        public CommentFacade<T> CreateNew()
        {
            m_Comment = new Comment();
            m_Item.Comments.Add(m_Comment);
            return this;
        }

        public CommentFacade<T> Do(Action<Comment> action)
        {
            action(m_Comment);
            return this;
        }

        public ContentFacade<T> Done()
        {
            return m_Parent;
        }
    }
}

namespace Telerik.Sitefinity.Fluent.Pages
{
    public class PageFacade
    {
        private readonly PageManager m_PageManager;
        private readonly PageNode m_Node;

        public PageFacade(PageManager pageManager, PageNode node)
        {
            m_PageManager = pageManager;
            m_Node = node;
        }

        public PageManager PageManager
        {
            get { return m_PageManager; }
        }

        public PageNode Get()
        {
            return m_Node;
        }

        public PageFacade CreateNewPageGroup(PageNode parent, Guid pageNodeId)
        {
            return Saved(m_PageManager.CreatePageNode(parent, pageNodeId));
        }

        public PageFacade CreateNewStandardPage(Guid parentId, Guid pageNodeId)
        {
            return Saved(m_PageManager.CreatePage(m_PageManager.GetPageNodes().Single(n => n.Id == parentId), pageNodeId));
        }

        private PageFacade Saved(PageNode node)
        {
            m_PageManager.SaveChanges();
            return new PageFacade(m_PageManager, node);
        }

        public PageFacade Do(Action<PageNode> action)
        {
            action(m_Node);
            return this;
        }

        /// <summary>
        /// Starts a draft of the page's template and controls; Publish puts it live.
        /// </summary>
        public PageDraftFacade CheckOut()
        {
            return new PageDraftFacade(m_PageManager, m_Node.Page);
        }
    }

    public class PagesFacade
    {
        private readonly IQueryable<PageNode> m_Nodes;

        public PagesFacade(IQueryable<PageNode> nodes)
        {
            m_Nodes = nodes;
        }

        public PagesFacade Where(Func<PageNode, bool> predicate)
        {
            return new PagesFacade(m_Nodes.Where(predicate).AsQueryable());
        }

        public IQueryable<PageNode> Get()
        {
            return m_Nodes;
        }
    }

    public class PageDraftFacade
    {
        private readonly PageManager m_PageManager;
        private readonly PageData m_Page;
        private readonly PageDraft m_Draft = new PageDraft();

        public PageDraftFacade(PageManager pageManager, PageData page)
        {
            m_PageManager = pageManager;
            m_Page = page;
            m_Draft.TemplateId = page.Template == null ? Guid.Empty : page.Template.Id;
            m_Draft.Controls.AddRange(page.Controls);
        }

        public PageDraftFacade Do(Action<PageDraft> action)
        {
            action(m_Draft);
            return this;
        }

        public PageControlFacade Control()
        {
            return new PageControlFacade(this, m_PageManager, m_Draft);
        }

        public void Publish()
        {
            m_Page.Template = m_PageManager.GetTemplates().FirstOrDefault(t => t.Id == m_Draft.TemplateId);
            m_Page.Controls = m_Draft.Controls;
            m_Page.Status = ContentLifecycleStatus.Live;
            m_PageManager.SaveChanges();
        }
    }

    public class PageControlFacade
    {
        private readonly PageDraftFacade m_Parent;
        private readonly PageManager m_PageManager;
        private readonly PageDraft m_Draft;

        public PageControlFacade(PageDraftFacade parent, PageManager pageManager, PageDraft draft)
        {
            m_Parent = parent;
            m_PageManager = pageManager;
            m_Draft = draft;
        }

        public PageControlFacade CreateNew(Control control, string placeHolder)
        {
            m_Draft.Controls.Add(m_PageManager.CreateControl(control, placeHolder));
            return this;
        }

        public PageDraftFacade Done()
        {
            return m_Parent;
        }
    }
}
