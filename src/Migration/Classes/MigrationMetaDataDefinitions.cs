using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Sitefinity.Blogs.Model;
using Telerik.Sitefinity.Events.Model;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Metadata;
using Telerik.Sitefinity.Metadata.Model;
using Telerik.Sitefinity.News.Model;
using Telerik.Sitefinity.Services.Migration;

namespace Migration.Classes
{
    /// <summary>
    /// Class that holds all functionality for importing the custom fields of content providers.
    /// </summary>
    public static class MigrationMetaDataDefinitions
    {
        private static MetadataManager m_MetadataManager;

        /// <summary>
        /// The content type that each source provider's content is imported into.
        /// </summary>
        private static readonly Dictionary<string, Type> m_ContentTypes = new Dictionary<string, Type>
        {
            { "Generic_Content", typeof(ContentItem) },
            { "News", typeof(NewsItem) },
            { "Blogs", typeof(BlogPost) },
            { "Events", typeof(Event) }
        };

        /// <summary>
        /// Initializes the <see cref="MigrationMetaDataDefinitions"/> class.
        /// </summary>
        static MigrationMetaDataDefinitions()
        {
            m_MetadataManager = MetadataManager.GetManager();
        }

        /// <summary>
        /// Checks the metadata manager.
        /// </summary>
        public static void CheckManagers()
        {
            if (m_MetadataManager.Provider == null || MigrationSettings.ApplicationRestarted)
            {
                m_MetadataManager = MetadataManager.GetManager();
            }
        }

        /// <summary>
        /// Adds each custom field of a provider, once, to the content type its content goes into.
        /// </summary>
        /// <param name="provider">The migrated content provider</param>
        public static void ImportMetaDataFields(MigrationProvider provider)
        {
            CheckManagers();

            Type contentType;
            if (!m_ContentTypes.TryGetValue(provider.Name, out contentType))
                throw new ArgumentException(string.Format("No content type takes the content of provider \"{0}\".", provider.Name));

            MetaType metaType = GetMetaType(contentType);
            if (metaType == null)
            {
                metaType = m_MetadataManager.CreateItem<MetaType>(Guid.Empty);
                metaType.TypeName = contentType.FullName;
            }

            foreach (string fieldName in provider.MetaFields)
            {
                if (metaType.Fields.Any(f => f.FieldName == fieldName))
                {
                    MigrationLogger.AppendLogMessage(string.Format("Skipping field \"<b>{0}</b>\" of {1}, already exists.<br/>", fieldName, contentType.Name));
                    continue;
                }

                MigrationLogger.AppendLogMessage(string.Format("Adding field \"<b>{0}</b>\" to {1}.<br/>", fieldName, contentType.Name));

                MetaField metaField = new MetaField();
                metaField.FieldName = fieldName;
                metaType.Fields.Add(metaField);
            }

            m_MetadataManager.SaveChanges();
        }

        /// <summary>
        /// Determines whether a content type has a custom field of the given name.
        /// </summary>
        public static bool FieldExists(Type contentType, string fieldName)
        {
            CheckManagers();

            MetaType metaType = GetMetaType(contentType);
            return metaType != null && metaType.Fields.Any(f => f.FieldName == fieldName);
        }

        private static MetaType GetMetaType(Type contentType)
        {
            return m_MetadataManager.GetItems<MetaType>().FirstOrDefault(t => t.TypeName == contentType.FullName);
        }
    }
}
