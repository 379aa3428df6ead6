using System.Collections.Generic;
using System.Linq;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Modules.GenericContent;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;
using Telerik.Sitefinity.Services.Migration;

namespace Migration.Classes
{
    /// <summary>
    /// Class that holds all functionality for importing generic content, and the values that
    /// news, blog posts and events share with it.
    /// </summary>
    public static class MigrationGenericContents
    {
        private static ContentManager m_ContentManager;
        private static UserManager m_UserManager;

        /// <summary>
        /// Initializes the <see cref="MigrationGenericContents"/> class.
        /// </summary>
        static MigrationGenericContents()
        {
            m_ContentManager = ContentManager.GetManager(MigrationSettings.GenericContentProvider);
            m_UserManager = UserManager.GetManager(MigrationSettings.UsersProvider);
        }

        /// <summary>
        /// Checks the content and user managers.
        /// </summary>
        public static void CheckManagers()
        {
            if (m_ContentManager.Provider == null || MigrationSettings.ApplicationRestarted)
            {
                m_ContentManager = ContentManager.GetManager(MigrationSettings.GenericContentProvider);
            }

            if (m_UserManager.Provider == null || MigrationSettings.ApplicationRestarted)
            {
                m_UserManager = UserManager.GetManager(MigrationSettings.UsersProvider);
            }
        }

        /// <summary>
        /// Imports a generic content item, publishes it and adds its comments.
        /// </summary>
        /// <param name="contentData">The migrated generic content item</param>
        public static void ImportGenericContent(MigrationGenericContent contentData)
        {
            CheckManagers();

            if (m_ContentManager.GetItems<ContentItem>().Any(i => i.Id == contentData.Id))
            {
                MigrationLogger.AppendLogMessage(string.Format("Skipping generic content \"<b>{0}</b>\", already exists.<br/>", contentData.Title));
                return;
            }

            MigrationLogger.AppendLogMessage(string.Format("Adding generic content \"<b>{0}</b>\".<br/>", contentData.Title));

            ContentItem contentItem = m_ContentManager.CreateItem<ContentItem>(contentData.Id);
            SetContentValues(contentItem, contentData);
            m_ContentManager.SaveChanges();

            MigrationComments.AddCommentsToGenericContent(contentItem.Id, contentData.Comments, contentData.Language);
        }

        /// <summary>
        /// Sets the title and content in the item's language (the invariant one on a single
        /// language site), the dates, the owner, the custom fields that exist on the item's type,
        /// the tags and the category, and publishes the item.
        /// </summary>
        /// <param name="item">The new item</param>
        /// <param name="contentData">The migrated item</param>
        public static void SetContentValues(HtmlContent item, MigrationGenericContent contentData)
        {
            CheckManagers();

            string language = MigrationCultures.IsMultilingual ? contentData.Language : string.Empty;
            item.Title[language] = contentData.Title;
            item.Content[language] = contentData.Content;
            item.DateCreated = contentData.DateCreated;
            item.PublicationDate = contentData.DateCreated;
            item.LastModified = contentData.DateModified;

            User owner = m_UserManager.GetUser(contentData.Owner);
            if (owner != null)
                item.Owner = owner.Id;

            foreach (KeyValuePair<string, string> field in contentData.MetaData)
            {
                if (MigrationMetaDataDefinitions.FieldExists(item.GetType(), field.Key))
                    item.SetValue(field.Key, field.Value);
            }

            MigrationTaxonomies.AddTagsToOrganizer(contentData.Tags, item.Organizer, contentData.Language);
            MigrationTaxonomies.AddCategoryToOrganizer(contentData.Category, item.Organizer, contentData.Language);

            item.Status = ContentLifecycleStatus.Live;
        }
    }
}
