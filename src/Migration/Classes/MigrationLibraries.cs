using System;
using System.Linq;
using Telerik.Sitefinity.Libraries.Model;
using Telerik.Sitefinity.Modules.Libraries;
using Telerik.Sitefinity.Services.Migration;

namespace Migration.Classes
{
    /// <summary>
    /// Class that holds all functionality for importing image, document and video libraries.
    /// </summary>
    public static class MigrationLibraries
    {
        private static LibrariesManager m_LibrariesManager;

        /// <summary>
        /// Initializes the <see cref="MigrationLibraries"/> class.
        /// </summary>
        static MigrationLibraries()
        {
            m_LibrariesManager = LibrariesManager.GetManager(MigrationSettings.LibrariesProvider);
        }

        /// <summary>
        /// Checks the libraries manager.
        /// </summary>
        public static void CheckManagers()
        {
            if (m_LibrariesManager.Provider == null || MigrationSettings.ApplicationRestarted)
            {
                m_LibrariesManager = LibrariesManager.GetManager(MigrationSettings.LibrariesProvider);
            }
        }

        /// <summary>
        /// Gets the image, document or video library with the given id, or null.
        /// </summary>
        /// <param name="id">The library id</param>
        public static Library GetLibrary(Guid id)
        {
            CheckManagers();

            return m_LibrariesManager.GetItems<Library>().FirstOrDefault(l => l.Id == id);
        }

        /// <summary>
        /// Imports a library of typeName's kind ("Image", "Document" or "Video") with its files.
        /// </summary>
        /// <param name="libraryData">The migrated library</param>
        /// <param name="typeName">The kind of library</param>
        public static void ImportLibrary(MigrationLibrary libraryData, string typeName)
        {
            CheckManagers();

            Library library;
            Func<Guid, MediaContent> createItem;
            switch (typeName)
            {
                case "Image":
                    library = m_LibrariesManager.CreateItem<Album>(libraryData.Id);
                    createItem = id => m_LibrariesManager.CreateItem<Image>(id);
                    break;
                case "Document":
                    library = m_LibrariesManager.CreateItem<DocumentLibrary>(libraryData.Id);
                    createItem = id => m_LibrariesManager.CreateItem<Document>(id);
                    break;
                case "Video":
                    library = m_LibrariesManager.CreateItem<VideoLibrary>(libraryData.Id);
                    createItem = id => m_LibrariesManager.CreateItem<Video>(id);
                    break;
                default:
                    throw new ArgumentException(string.Format("Unknown library type \"{0}\".", typeName));
            }

            MigrationLogger.AppendLogMessage(string.Format("Adding {0} library \"<b>{1}</b>\".<br/>", typeName.ToLower(), libraryData.Title));

            library.Title = libraryData.Title;

            foreach (MigrationLibraryItem itemData in libraryData.Items)
            {
                MigrationLogger.AppendLogMessage(string.Format("Adding file \"<b>{0}{1}</b>\".<br/>", itemData.Title, itemData.Extension));

                MediaContent item = createItem(itemData.Id);
                item.Title = itemData.Title;
                item.Parent = library;
                item.Extension = itemData.Extension;
                item.Data = itemData.Data;
            }

            m_LibrariesManager.SaveChanges();
        }
    }
}
