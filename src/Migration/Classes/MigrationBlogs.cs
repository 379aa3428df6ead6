using System.Linq;
using Telerik.Sitefinity.Blogs.Model;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Modules.Blogs;
using Telerik.Sitefinity.Services.Migration;

namespace Migration.Classes
{
    /// <summary>
    /// Class that holds all functionality for importing blogs and their posts.
    /// </summary>
    public static class MigrationBlogs
    {
        private static BlogsManager m_BlogsManager;

        /// <summary>
        /// Initializes the <see cref="MigrationBlogs"/> class.
        /// </summary>
        static MigrationBlogs()
        {
            m_BlogsManager = BlogsManager.GetManager(MigrationSettings.BlogsProvider);
        }

        /// <summary>
        /// Checks the blogs manager.
        /// </summary>
        public static void CheckManagers()
        {
            if (m_BlogsManager.Provider == null || MigrationSettings.ApplicationRestarted)
            {
                m_BlogsManager = BlogsManager.GetManager(MigrationSettings.BlogsProvider);
            }
        }

        /// <summary>
        /// Imports a blog, unless it exists, then each of its posts that is missing, publishing
        /// each and adding the posts' comments.
        /// </summary>
        /// <param name="blogData">The migrated blog with its posts</param>
        public static void ImportBlog(MigrationBlog blogData)
        {
            CheckManagers();

            Blog blog = m_BlogsManager.GetItems<Blog>().FirstOrDefault(b => b.Id == blogData.Id);
            if (blog != null)
            {
                MigrationLogger.AppendLogMessage(string.Format("Skipping blog \"<b>{0}</b>\", already exists.<br/>", blogData.Title));
            }
            else
            {
                MigrationLogger.AppendLogMessage(string.Format("Adding blog \"<b>{0}</b>\".<br/>", blogData.Title));

                blog = m_BlogsManager.CreateItem<Blog>(blogData.Id);
                blog.Title = blogData.Title;
                blog.Status = ContentLifecycleStatus.Live;
                m_BlogsManager.SaveChanges();
            }

            foreach (MigrationGenericContent postData in blogData.Posts)
            {
                if (m_BlogsManager.GetItems<BlogPost>().Any(p => p.Id == postData.Id))
                {
                    MigrationLogger.AppendLogMessage(string.Format("Skipping blog post \"<b>{0}</b>\", already exists.<br/>", postData.Title));
                    continue;
                }

                MigrationLogger.AppendLogMessage(string.Format("Adding blog post \"<b>{0}</b>\".<br/>", postData.Title));

                BlogPost blogPost = m_BlogsManager.CreateItem<BlogPost>(postData.Id);
                blogPost.Parent = blog;
                MigrationGenericContents.SetContentValues(blogPost, postData);
                m_BlogsManager.SaveChanges();

                MigrationComments.AddCommentsToBlogPost(blogPost.Id, postData.Comments, postData.Language);
            }
        }
    }
}
