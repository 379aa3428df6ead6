// Stand-in for the host CMS: its content, library, taxonomy, metadata and security models and
// managers, kept in memory for the life of the process.
// Written from the calls that the migration module makes; not the host's real code.
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Sitefinity.Data;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Model;
using Telerik.Sitefinity.Security.Model;
using Telerik.Sitefinity.Taxonomies.Model;

namespace Telerik.Sitefinity.GenericContent.Model
{
    public enum ContentLifecycleStatus
    {
        Master,
        Live
    }

    /// <summary>
    /// What every content item holds. Comments may be added only to a published (live) item.
    /// </summary>
    public abstract class Content : IDataItem
    {
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public Guid Id { get; set; }
        public Lstring Title = new Lstring();
        public DateTime DateCreated;
        public DateTime LastModified;
        public DateTime PublicationDate;
        public Guid Owner;
        public ContentLifecycleStatus Status;
        public OrganizerBase Organizer = new OrganizerBase();
        public List<Comment> Comments = new List<Comment>();

        /// <summary>
        /// Sets a custom field's value.
        /// </summary>
        public void SetValue(string fieldName, object value)
        {
            m_Values[fieldName] = value;
        }

        public object GetValue(string fieldName)
        {
            object value;
            return m_Values.TryGetValue(fieldName, out value) ? value : null;
        }
    }

    /// <summary>
    /// A content item with an HTML body.
    /// </summary>
    public abstract class HtmlContent : Content
    {
        public Lstring Content = new Lstring();
    }

    public class ContentItem : HtmlContent
    {
    }

    public class Comment
    {
        public Lstring Content = new Lstring();
        public Lstring AuthorName = new Lstring();
        public DateTime DateCreated;
        public string IpAddress;
        public string Email;
        public string Website;
        public bool Visible;
    }
}

namespace Telerik.Sitefinity.News.Model
{
    public class NewsItem : HtmlContent
    {
    }
}

namespace Telerik.Sitefinity.Blogs.Model
{
    public class Blog : Content
    {
    }

    public class BlogPost : HtmlContent
    {
        public Blog Parent;
    }
}

namespace Telerik.Sitefinity.Events.Model
{
    public class Event : HtmlContent
    {
        public DateTime EventStart;
        public DateTime EventEnd;
        public string Location;
    }
}

namespace Telerik.Sitefinity.Libraries.Model
{
    public abstract class Library : Content
    {
    }

    public class Album : Library
    {
    }

    public class DocumentLibrary : Library
    {
    }

    public class VideoLibrary : Library
    {
    }

    /// <summary>
    /// A file held by a library.
    /// </summary>
    public abstract class MediaContent : Content
    {
        public Library Parent;
        public string Extension;
        public byte[] Data;
    }

    public class Image : MediaContent
    {
    }

    public class Document : MediaContent
    {
    }

    public class Video : MediaContent
    {
    }
}

namespace Telerik.Sitefinity.Modules.GenericContent
{
    public class ContentManager : ManagerBase<ContentManager>
    {
    }
}

namespace Telerik.Sitefinity.Modules.News
{
    public class NewsManager : ManagerBase<NewsManager>
    {
    }
}

namespace Telerik.Sitefinity.Modules.Blogs
{
    public class BlogsManager : ManagerBase<BlogsManager>
    {
    }
}

namespace Telerik.Sitefinity.Modules.Events
{
    public class EventsManager : ManagerBase<EventsManager>
    {
    }
}

namespace Telerik.Sitefinity.Modules.Libraries
{
    public class LibrariesManager : ManagerBase<LibrariesManager>
    {
    }
}

namespace Telerik.Sitefinity.Metadata.Model
{
    /// <summary>
    /// The custom fields of one content type, named by the type's full name.
    /// </summary>
    public class MetaType : IDataItem
    {
        public Guid Id { get; set; }
        public string TypeName;
        public List<MetaField> Fields = new List<MetaField>();
    }

    public class MetaField
    {
        public string FieldName;
    }
}

namespace Telerik.Sitefinity.Metadata
{
    public class MetadataManager : ManagerBase<MetadataManager>
    {
    }
}

namespace Telerik.Sitefinity.Taxonomies.Model
{
    public abstract class Taxonomy : IDataItem
    {
        public Guid Id { get; set; }
        public string Name;
        public List<Taxon> Taxa = new List<Taxon>();
    }

    public class FlatTaxonomy : Taxonomy
    {
    }

    public class HierarchicalTaxonomy : Taxonomy
    {
    }

    public abstract class Taxon : IDataItem
    {
        public Guid Id { get; set; }
        public string Name;
        public Lstring Title = new Lstring();
    }

    public class FlatTaxon : Taxon
    {
    }

    public class HierarchicalTaxon : Taxon
    {
    }

    /// <summary>
    /// The taxa that an item is classified by, per taxonomy field.
    /// </summary>
    public class OrganizerBase
    {
        private readonly Dictionary<string, List<Guid>> m_Taxa = new Dictionary<string, List<Guid>>();

        public bool TaxonExists(string fieldName, Guid taxonId)
        {
            List<Guid> taxa;
            return m_Taxa.TryGetValue(fieldName, out taxa) && taxa.Contains(taxonId);
        }

        public void AddTaxa(string fieldName, params Guid[] taxonIds)
        {
            List<Guid> taxa;
            if (!m_Taxa.TryGetValue(fieldName, out taxa))
                m_Taxa[fieldName] = taxa = new List<Guid>();
            taxa.AddRange(taxonIds);
        }
    }
}

namespace Telerik.Sitefinity.Taxonomies
{
    /// <summary>
    /// A new site holds one flat taxonomy of tags and one hierarchical taxonomy of categories.
    /// </summary>
    public class TaxonomyManager : ManagerBase<TaxonomyManager>
    {
        protected override void Seed()
        {
            CreateItem<FlatTaxonomy>(Guid.Empty).Name = "Tags";
            CreateItem<HierarchicalTaxonomy>(Guid.Empty).Name = "Categories";
        }

        public IQueryable<T> GetTaxonomies<T>() where T : Taxonomy
        {
            return GetItems<T>();
        }

        public IQueryable<T> GetTaxa<T>() where T : Taxon
        {
            return GetItems<T>();
        }

        public T CreateTaxon<T>() where T : Taxon, new()
        {
            return CreateItem<T>(Guid.Empty);
        }
    }
}

namespace Telerik.Sitefinity.Security.Model
{
    public class Role : IDataItem
    {
        public Guid Id { get; set; }
        public string Name;
        public List<Guid> Users = new List<Guid>();
    }

    public class User : IDataItem
    {
        public Guid Id { get; set; }
        public string UserName;
        public string Password;
        public string Email;
        public string PasswordQuestion;
        public bool IsApproved;
        public DateTime CreationDate;
        public DateTime LastLoginDate;
        public DateTime LastActivityDate;
    }

    /// <summary>
    /// Grants or denies an action on a page to a role.
    /// </summary>
    public class Permission
    {
        public Guid PrincipalId;
        public string Action;
        public bool Deny;
    }
}

namespace Telerik.Sitefinity.Security
{
    /// <summary>
    /// A new roles provider holds the built-in role "Anonymous".
    /// </summary>
    public class RoleManager : ManagerBase<RoleManager>
    {
        protected override void Seed()
        {
            CreateRole("Anonymous");
        }

        /// <summary>
        /// Returns null when no role has that name.
        /// </summary>
        public Role GetRole(string roleName)
        {
            return GetItems<Role>().FirstOrDefault(r => r.Name == roleName);
        }

        public Role CreateRole(string roleName)
        {
            Role role = CreateItem<Role>(Guid.Empty);
            role.Name = roleName;
            return role;
        }

        public void AddUserToRole(User user, Role role)
        {
            if (!role.Users.Contains(user.Id))
                role.Users.Add(user.Id);
        }
    }

    public class UserManager : ManagerBase<UserManager>
    {
        /// <summary>
        /// Returns null when no user has that name.
        /// </summary>
        public User GetUser(string userName)
        {
            return GetItems<User>().FirstOrDefault(u => u.UserName == userName);
        }

        public User CreateUser(string userName)
        {
            User user = CreateItem<User>(Guid.Empty);
            user.UserName = userName;
            return user;
        }
    }
}
