using System.Linq;
using Telerik.Sitefinity.Modules.News;
using Telerik.Sitefinity.News.Model;
using Telerik.Sitefinity.Services.Migration;

namespace Migration.Classes
{
    /// <summary>
    /// Class that holds all functionality for importing news.
    /// </summary>
    public static class MigrationNews
    {
        private static NewsManager m_NewsManager;

        /// <summary>
        /// Initializes the <see cref="MigrationNews"/> class.
        /// </summary>
        static MigrationNews()
        {
            m_NewsManager = NewsManager.GetManager(MigrationSettings.NewsProvider);
        }

        /// <summary>
        /// Checks the news manager.
        /// </summary>
        public static void CheckManagers()
        {
            if (m_NewsManager.Provider == null || MigrationSettings.ApplicationRestarted)
            {
                m_NewsManager = NewsManager.GetManager(MigrationSettings.NewsProvider);
            }
        }

        /// <summary>
        /// Imports a news item, publishes it and adds its comments.
        /// </summary>
        /// <param name="newsData">The migrated news item</param>
        public static void ImportNews(MigrationGenericContent newsData)
        {
            CheckManagers();

            if (m_NewsManager.GetItems<NewsItem>().Any(i => i.Id == newsData.Id))
            {
                MigrationLogger.AppendLogMessage(string.Format("Skipping news \"<b>{0}</b>\", already exists.<br/>", newsData.Title));
                return;
            }

            MigrationLogger.AppendLogMessage(string.Format("Adding news \"<b>{0}</b>\".<br/>", newsData.Title));

            NewsItem newsItem = m_NewsManager.CreateItem<NewsItem>(newsData.Id);
            MigrationGenericContents.SetContentValues(newsItem, newsData);
            m_NewsManager.SaveChanges();

            MigrationComments.AddCommentsToNewsItem(newsItem.Id, newsData.Comments, newsData.Language);
        }
    }
}
