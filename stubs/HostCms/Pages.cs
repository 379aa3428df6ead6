// Stand-in for the host CMS: its pages, templates, widgets and module base, kept in memory for the
// life of the process.
// Written from the calls that the migration module makes; not the host's real code.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using Telerik.Sitefinity.Abstractions;
using Telerik.Sitefinity.Configuration;
using Telerik.Sitefinity.Data;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Model;
using Telerik.Sitefinity.Pages.Model;
using Telerik.Sitefinity.Security.Model;

namespace Telerik.Sitefinity.Pages.Model
{
    /// <summary>
    /// A node of the site map: a page group, or a page when Page is set.
    /// </summary>
    public class PageNode : IDataItem
    {
        public Guid Id { get; set; }
        public string Name;
        public Lstring UrlName = new Lstring();
        public Lstring Title = new Lstring();
        public Lstring Description = new Lstring();
        public bool ShowInNavigation;
        public Dictionary<string, string> Attributes = new Dictionary<string, string>();
        public PageNode Parent;
        public PageData Page;
        public List<Permission> Permissions = new List<Permission>();

        /// <summary>
        /// The application-relative URL made of the URL names from below the root to this node.
        /// </summary>
        public string GetFullUrl()
        {
            string url = String.Empty;
            for (PageNode node = this; node.Parent != null; node = node.Parent)
                url = "/" + node.UrlName + url;
            return "~" + url;
        }
    }

    public class PageData : IDataItem
    {
        public Guid Id { get; set; }
        public Lstring HtmlTitle = new Lstring();
        public Lstring Keywords = new Lstring();
        public PageTemplate Template;
        public List<PageControl> Controls = new List<PageControl>();
        public ContentLifecycleStatus Status;
    }

    public class PageDraft
    {
        public Guid TemplateId;
        public List<PageControl> Controls = new List<PageControl>();
    }

    public class PageTemplate : IDataItem
    {
        public Guid Id { get; set; }
        public string Name;
        public string MasterPage;
        public string Theme;
        public List<PageControl> Controls = new List<PageControl>();
    }

    /// <summary>
    /// A control kept on a page or template: its type (or a user control's path), its
    /// placeholder and the values of its own public properties.
    /// </summary>
    public class PageControl
    {
        public string ObjectType;
        public string PlaceHolder;
        public Dictionary<string, string> Properties = new Dictionary<string, string>();
    }
}

namespace Telerik.Sitefinity.Modules.Pages
{
    public class PageManager : ManagerBase<PageManager>
    {
        /// <summary>
        /// A new site holds the root of its pages, the backend's Modules node and the
        /// "DefaultBackend" template.
        /// </summary>
        protected override void Seed()
        {
            CreateItem<PageNode>(SiteInitializer.FrontendRootNodeId).Name = "FrontendSiteMap";
            CreateItem<PageNode>(SiteInitializer.ModulesNodeId).Name = "Modules";
            CreateItem<PageTemplate>(Guid.Empty).Name = "DefaultBackend";
        }

        public IQueryable<PageNode> GetPageNodes()
        {
            return GetItems<PageNode>();
        }

        public IQueryable<PageTemplate> GetTemplates()
        {
            return GetItems<PageTemplate>();
        }

        /// <summary>
        /// Makes a page group under the parent.
        /// </summary>
        public PageNode CreatePageNode(PageNode parent, Guid id)
        {
            PageNode node = CreateItem<PageNode>(id);
            node.Parent = parent;
            return node;
        }

        /// <summary>
        /// Makes a page, its node and its data, under the parent.
        /// </summary>
        public PageNode CreatePage(PageNode parent, Guid id)
        {
            PageNode node = CreatePageNode(parent, id);
            node.Page = CreateItem<PageData>(Guid.Empty);
            return node;
        }

        public PageControl CreateControl(Control control, string placeHolder)
        {
            UserControl userControl = control as UserControl;
            PageControl pageControl = new PageControl { PlaceHolder = placeHolder };
            if (userControl != null)
            {
                pageControl.ObjectType = userControl.AppRelativeVirtualPath;
                return pageControl;
            }

            pageControl.ObjectType = control.GetType().AssemblyQualifiedName;
            foreach (PropertyInfo property in control.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                object value = property.CanWrite ? property.GetValue(control, null) : null;
                if (value != null)
                    pageControl.Properties[property.Name] = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return pageControl;
        }

        /// <summary>
        /// Makes the control that a page keeps, for the given page to render.
        /// </summary>
        public Control LoadControl(PageControl pageControl, TemplateControl container)
        {
            if (pageControl.ObjectType.StartsWith("~/"))
                return container.LoadControl(pageControl.ObjectType);

            Type type = Type.GetType(pageControl.ObjectType, true);
            Control control = (Control)Activator.CreateInstance(type);
            foreach (KeyValuePair<string, string> property in pageControl.Properties)
            {
                PropertyInfo info = type.GetProperty(property.Key);
                info.SetValue(control, TypeDescriptor.GetConverter(info.PropertyType).ConvertFromInvariantString(property.Value), null);
            }
            return control;
        }
    }
}

namespace Telerik.Sitefinity.Abstractions
{
    public class SiteInitializer
    {
        public static readonly Guid FrontendRootNodeId = new Guid("F669D9A7-009D-4D83-DDAA-000000000002");
        public static readonly Guid ModulesNodeId = new Guid("F669D9A7-009D-4D83-DDAA-000000000008");
    }
}

namespace Telerik.Sitefinity.Services
{
    public class ModuleSettings
    {
    }

    /// <summary>
    /// What the host calls on a module: Initialize when it starts, Install once it is added.
    /// </summary>
    public abstract class ModuleBase
    {
        public abstract Type[] Managers { get; }

        public abstract Guid LandingPageId { get; }

        public virtual void Initialize(ModuleSettings settings)
        {
        }

        public abstract void Install(SiteInitializer initializer);

        public abstract void Upgrade(SiteInitializer initializer, Version upgradeFrom);

        protected abstract ConfigSection GetModuleConfig();
    }
}

namespace Telerik.Sitefinity.Web.UI.PublicControls
{
    // The widgets that a page of the host holds; the pages keep their property values.
    public class ContentBlock : Control
    {
        public string Html { get; set; }
    }

    public class ImageControl : Control
    {
        public string ImageUrl { get; set; }
        public string AlternateText { get; set; }
    }

    public class ImageGallery : Control
    {
        public Guid LibraryId { get; set; }
    }

    public class LinkControl : Control
    {
        public string NavigateUrl { get; set; }
        public string Text { get; set; }
    }

    public class DownloadList : Control
    {
        public Guid LibraryId { get; set; }
    }

    public class BlogPostsView : Control
    {
        public string ProviderName { get; set; }
    }

    public class ContentView : Control
    {
        public string ProviderName { get; set; }
    }

    public class EventsView : Control
    {
        public string ProviderName { get; set; }
    }

    public class NewsView : Control
    {
        public string ProviderName { get; set; }
    }
}
