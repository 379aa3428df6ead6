/*
 * Copies migrated comments onto the live version of content items, with one static method per
 * content type: generic content, news items, blog posts and events. Each method opens one fluent
 * facade for the whole batch. For every MigrationComment it starts from the item's live version,
 * creates a new comment, fills it and finishes the chain with Done. All four methods map fields
 * the same way: text and author name go only under the given language key, the creation time is
 * the moment of migration in UTC, and contact details and visibility are copied as they stand.
 */
using System;
using System.Collections.Generic;
using Telerik.Sitefinity.Services.Migration;
using Telerik.Sitefinity.Fluent.ContentFluentApi;
using Telerik.Sitefinity.GenericContent.Model;

namespace Migration.Classes
{
    /// <summary>
    /// Class used to migrate comments
    /// </summary>
    public static class MigrationComments
    {
        /// <summary>
        /// Adds the comments to a generic content item
        /// </summary>
        /// <param name="id">The content item id</param>
        /// <param name="comments">The comments</param>
        /// <param name="language">The language</param>
        public static void AddCommentsToGenericContent(Guid id, List<MigrationComment> comments, string language)
        {
            // A single facade serves every comment in the list and is disposed after the loop; an
            // empty list opens and disposes it without creating anything.
            using (var fluent = Telerik.Sitefinity.App.WorkWith())
            {
                // Each comment runs its own chain ending in Done. For a list of three comments the
                // item is looked up three times and three separate comments are created.
                foreach (var comment in comments)
                {
                    // The comment is attached through GetLive, so it targets the live version of
                    // the item with this id, not another version of it.
                    fluent.ContentItem(id)
                    .GetLive()
                    .Comment()
                    .CreateNew()
                    .Do(c =>
                        {
                            // Content and AuthorName are written only under the language key, so
                            // other language entries of the comment are left unset.
                            c.Content[language] = comment.Text;
                            // The creation time is the moment of migration in UTC; no date from
                            // the MigrationComment is carried over.
                            c.DateCreated = DateTime.UtcNow;
                            c.AuthorName[language] = comment.Author;
                            c.IpAddress = comment.IpAddress;
                            c.Email = comment.Email;
                            c.Website = comment.WebSite;
                            c.Visible = comment.Visible;
                        })
                    .Done();
                }
            }
        }

        /// <summary>
        /// Adds the comments to a news item
        /// </summary>
        /// <param name="id">The news item id</param>
        /// <param name="comments">The comments</param>
        /// <param name="language">The language</param>
        public static void AddCommentsToNewsItem(Guid id, List<MigrationComment> comments, string language)
        {
            // Opens one facade for the whole list, as AddCommentsToGenericContent does.
            using (var fluent = Telerik.Sitefinity.App.WorkWith())
            {
                foreach (var comment in comments)
                {
                    // Same chain and field mapping as AddCommentsToGenericContent, but it starts
                    // from the news item with this id.
                    fluent.NewsItem(id)
                    .GetLive()
                    .Comment()
                    .CreateNew()
                    .Do(c =>
                    {
                        c.Content[language] = comment.Text;
                        c.DateCreated = DateTime.UtcNow;
                        c.AuthorName[language] = comment.Author;
                        c.IpAddress = comment.IpAddress;
                        c.Email = comment.Email;
                        c.Website = comment.WebSite;
                        c.Visible = comment.Visible;
                    })
                    .Done();
                }
            }
        }

        /// <summary>
        /// Adds the comments to a blog post
        /// </summary>
        /// <param name="id">The blog post id</param>
        /// <param name="comments">The comments</param>
        /// <param name="language">The language</param>
        public static void AddCommentsToBlogPost(Guid id, List<MigrationComment> comments, string language)
        {
            // Opens one facade for the whole list, as AddCommentsToGenericContent does.
            using (var fluent = Telerik.Sitefinity.App.WorkWith())
            {
                foreach (var comment in comments)
                {
                    // Same chain and field mapping as AddCommentsToGenericContent, but it starts
                    // from the blog post with this id.
                    fluent.BlogPost(id)
                    .GetLive()
                    .Comment()
                    .CreateNew()
                    .Do(c =>
                    {
                        c.Content[language] = comment.Text;
                        c.DateCreated = DateTime.UtcNow;
                        c.AuthorName[language] = comment.Author;
                        c.IpAddress = comment.IpAddress;
                        c.Email = comment.Email;
                        c.Website = comment.WebSite;
                        c.Visible = comment.Visible;
                    })
                    .Done();
                }
            }
        }

        /// <summary>
        /// Adds the comments to a event
        /// </summary>
        /// <param name="id">The event id</param>
        /// <param name="comments">The comments</param>
        /// <param name="language">The language</param>
        public static void AddCommentsToEvent(Guid id, List<MigrationComment> comments, string language)
        {
            // Opens one facade for the whole list, as AddCommentsToGenericContent does.
            using (var fluent = Telerik.Sitefinity.App.WorkWith())
            {
                foreach (var comment in comments)
                {
                    // Same chain and field mapping as AddCommentsToGenericContent, but it starts
                    // from the event with this id.
                    fluent.Event(id)
                    .GetLive()
                    .Comment()
                    .CreateNew()
                    .Do(c =>
                    {
                        c.Content[language] = comment.Text;
                        c.DateCreated = DateTime.UtcNow;
                        c.AuthorName[language] = comment.Author;
                        c.IpAddress = comment.IpAddress;
                        c.Email = comment.Email;
                        c.Website = comment.WebSite;
                        c.Visible = comment.Visible;
                    })
                    .Done();
                }
            }
        }
    }
}
