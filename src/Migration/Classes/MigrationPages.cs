using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using Telerik.Sitefinity.Abstractions;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Modules.Pages;
using Telerik.Sitefinity.Modules.Pages.Configuration;
using Telerik.Sitefinity.Pages.Model;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;
using Telerik.Sitefinity.Services.Migration;
using Telerik.Sitefinity.Web.UI.PublicControls;

namespace Migration.Classes
{
    /// <summary>
    /// Class that holds functionality for exporting and importig pages
    /// </summary>
    public static class MigrationPages
    {
        private static PageManager m_PageManager;
        private static RoleManager m_RoleManager;

        /// <summary>
        /// The namespace of each old control type that the import replaced by a widget, with that
        /// widget's type; Register directives that name such a namespace are rewritten to it.
        /// </summary>
        private static Dictionary<string, Type> m_ReplacedNamespaces = new Dictionary<string, Type>();

        /// <summary>
        /// Initializes the <see cref="MigrationPages"/> class.
        /// </summary>
        static MigrationPages()
        {
            m_PageManager = PageManager.GetManager();
            m_RoleManager = RoleManager.GetManager(MigrationSettings.RolesProvider);
        }

        /// <summary>
        /// Checks the page and role managers.
        /// </summary>
        private static void CheckManagers()
        {
            // Each manager is fetched again when its provider is gone or the application has
            // restarted, since static fields keep managers across requests.
            if (m_PageManager.Provider == null || MigrationSettings.ApplicationRestarted)
            {
                m_PageManager = PageManager.GetManager();
            }

            if (m_RoleManager.Provider == null || MigrationSettings.ApplicationRestarted)
            {
                m_RoleManager = RoleManager.GetManager(MigrationSettings.RolesProvider);
            }
        }

        /// <summary>
        /// Imports the pages of one group as one page in their languages, under its parent (the
        /// site's root when the parent isn't there), with its template, controls and permissions.
        /// Its old URLs are mapped to its new one for the URL rewriter, and a home page is kept
        /// for EndMigration. A group with no pages imports nothing.
        /// </summary>
        /// <param name="pageGroup">The migrated page group</param>
        public static void ImportPage(MigrationPageGroup pageGroup)
        {
            if (pageGroup.Pages.Count == 0)
                return;

            CheckManagers();

            MigrationPage pageData = pageGroup.Pages[0];
            if (m_PageManager.GetPageNodes().Any(n => n.Id == pageData.Id))
            {
                MigrationLogger.AppendLogMessage(string.Format("Skipping page \"<b>{0}</b>\", already exists.<br/>", pageData.MenuName));
                return;
            }

            MigrationLogger.AppendLogMessage(string.Format("Adding page \"<b>{0}</b>\".<br/>", pageData.MenuName));

            PageNode parent = m_PageManager.GetPageNodes().FirstOrDefault(n => n.Id == pageData.ParentId)
                ?? m_PageManager.GetPageNodes().Single(n => n.Id == SiteInitializer.FrontendRootNodeId);
            PageNode pageNode = m_PageManager.CreatePage(parent, pageData.Id);
            pageNode.Name = pageData.Name;
            pageNode.ShowInNavigation = pageData.Navigable;

            foreach (MigrationPage page in pageGroup.Pages)
            {
                string culture = MigrationCultures.IsMultilingual ? CultureInfo.GetCultureInfo(page.LangID).Name : string.Empty;
                pageNode.UrlName[culture] = page.Name;
                pageNode.Title[culture] = page.MenuName;
                pageNode.Description[culture] = page.Description;
                pageNode.Page.HtmlTitle[culture] = page.Title;
                pageNode.Page.Keywords[culture] = page.Keywords;

                if (page.IsHomePage)
                    MigrationSettings.HomePageId = pageNode.Id;
            }

            pageNode.Page.Template = m_PageManager.GetTemplates().FirstOrDefault(t => t.Id == pageData.TemplateId);

            foreach (MigrationCmsWebControl controlData in pageData.Controls)
            {
                PageControl control = ImportControl(controlData);
                if (control != null)
                    pageNode.Page.Controls.Add(control);
            }

            if (pageData.DenyAnonymous)
                AddPermission(pageNode, "Anonymous", true);
            foreach (MigrationPermission permission in pageData.Permissions)
                AddPermission(pageNode, permission.RoleName, permission.Deny);

            if (pageData.Status == "Published")
                pageNode.Page.Status = ContentLifecycleStatus.Live;

            m_PageManager.SaveChanges();

            MigrationSettings.CreatedPages.Add(pageNode.Page);

            string newUrl = VirtualPathUtility.ToAbsolute(pageNode.GetFullUrl());
            foreach (MigrationPage page in pageGroup.Pages)
            {
                foreach (string oldUrl in page.Urls.Concat(new[] { page.DefaultUrl }))
                {
                    if (!string.IsNullOrEmpty(oldUrl))
                        MigrationSettings.PageNameMappings[oldUrl] = newUrl;
                }
            }
        }

        /// <summary>
        /// Grants or denies viewing the page to a role of the roles provider.
        /// </summary>
        private static void AddPermission(PageNode pageNode, string roleName, bool deny)
        {
            Role role = m_RoleManager.GetRole(roleName);
            if (role == null)
            {
                MigrationLogger.AppendLogMessage(string.Format("Skipping permission of role \"<b>{0}</b>\", role not found.<br/>", roleName));
                return;
            }

            Permission permission = new Permission();
            permission.PrincipalId = role.Id;
            permission.Action = "View";
            permission.Deny = deny;
            pageNode.Permissions.Add(permission);
        }

        /// <summary>
        /// Converts a control of the old site to the widget that replaces it, or to a user
        /// control. Returns null when the control is skipped.
        /// </summary>
        /// <param name="controlData">The migrated control</param>
        public static PageControl ImportControl(MigrationCmsWebControl controlData)
        {
            CheckManagers();

            MigrationCmsAscxControl ascxControl = controlData as MigrationCmsAscxControl;
            Control control = ascxControl != null ? ImportUserControl(ascxControl.Path) : CreateWidget(controlData);
            if (control == null)
                return null;

            if (ascxControl == null && !string.IsNullOrEmpty(controlData.TypeName) && controlData.TypeName.Contains("."))
                m_ReplacedNamespaces[controlData.TypeName.Substring(0, controlData.TypeName.LastIndexOf('.'))] = control.GetType();

            return m_PageManager.CreateControl(control, controlData.PlaceHolder);
        }

        private static Control CreateWidget(MigrationCmsWebControl controlData)
        {
            switch (controlData)
            {
                case MigrationCmsGenericContent c:
                    return new ContentBlock { Html = c.Content };
                case MigrationCmsImage c:
                    return new ImageControl { ImageUrl = c.ImageUrl, AlternateText = c.AlternateText };
                case MigrationCmsImageGallery c:
                    return new ImageGallery { LibraryId = c.LibraryId };
                case MigrationCmsDynamicHyperLink c:
                    return new LinkControl { NavigateUrl = c.NavigateUrl, Text = c.Text };
                case MigrationCmsDownloadList c:
                    return new DownloadList { LibraryId = c.LibraryId };
                case MigrationCmsBlogPosts c:
                    return new BlogPostsView { ProviderName = MigrationSettings.BlogsProvider };
                case MigrationCmsContentView c:
                    return new ContentView { ProviderName = MigrationSettings.GenericContentProvider };
                case MigrationCmsEventsView c:
                    return new EventsView { ProviderName = MigrationSettings.EventsProvider };
                case MigrationCmsNewsView c:
                    return new NewsView { ProviderName = MigrationSettings.NewsProvider };
                default:
                    throw new ArgumentException(string.Format("No widget replaces control \"{0}\".", controlData.TypeName));
            }
        }

        /// <summary>
        /// Loads a user control through MigrationSettings.ModulePage. When its markup fails and
        /// RewriteRegisterTags is on, its Register directives are rewritten and it is loaded
        /// again. When it still fails, CreateContentBlocksOnErrors decides between a content
        /// block that names it and skipping it.
        /// </summary>
        private static Control ImportUserControl(string path)
        {
            Control control;
            UserControlLoadState loadState = LoadUserControl(path, out control);

            if (loadState == UserControlLoadState.AscxError && MigrationSettings.RewriteRegisterTags && RewriteRegisterTags(path))
                loadState = LoadUserControl(path, out control);

            if (loadState == UserControlLoadState.NoErrors)
            {
                if (!MigrationSettings.WhiteListedUserControlPaths.Contains(path))
                    MigrationSettings.WhiteListedUserControlPaths.Add(path);

                return control;
            }

            if (MigrationSettings.CreateContentBlocksOnErrors)
            {
                MigrationLogger.AppendLogMessage(string.Format("Replacing user control \"<b>{0}</b>\" with a content block.<br/>", path));

                return new ContentBlock { Html = string.Format("<p>User control {0} could not be migrated.</p>", path) };
            }

            MigrationLogger.AppendLogMessage(string.Format("Skipping user control \"<b>{0}</b>\", could not be loaded.<br/>", path));

            return null;
        }

        private static UserControlLoadState LoadUserControl(string path, out Control control)
        {
            control = null;
            try
            {
                control = MigrationSettings.ModulePage.LoadControl(path);

                return UserControlLoadState.NoErrors;
            }
            catch (HttpCompileException)
            {
                return UserControlLoadState.CodeBehindError;
            }
            catch (Exception)
            {
                return UserControlLoadState.AscxError;
            }
        }

        /// <summary>
        /// Points the Register directives of a user control's file that name a replaced namespace
        /// at the namespace and assembly of the widget that replaced it. Returns true when the
        /// file changed.
        /// </summary>
        private static bool RewriteRegisterTags(string path)
        {
            string filePath = HttpContext.Current.Server.MapPath(path);
            if (!File.Exists(filePath))
                return false;

            string markup = File.ReadAllText(filePath);
            string rewritten = Regex.Replace(markup, @"<%@\s*Register\b.*?%>", directive =>
            {
                Match match = Regex.Match(directive.Value, "Namespace=\"([^\"]*)\"");
                Type widgetType;
                if (!match.Success || !m_ReplacedNamespaces.TryGetValue(match.Groups[1].Value, out widgetType))
                    return directive.Value;

                string result = directive.Value.Replace(match.Value, "Namespace=\"" + widgetType.Namespace + "\"");
                return Regex.Replace(result, "Assembly=\"[^\"]*\"", "Assembly=\"" + widgetType.Assembly.GetName().Name + "\"");
            }, RegexOptions.Singleline);

            if (rewritten == markup)
                return false;

            MigrationLogger.AppendLogMessage(string.Format("Rewriting the Register directives of \"<b>{0}</b>\".<br/>", path));
            File.WriteAllText(filePath, rewritten);

            return true;
        }
    }
}
