// Replacement for the old site's export service: it serves an old site described by a JSON data
// file over the module's own contract (IMigrationExportService, BasicHttpBinding), answering each
// call from that data. Not the old site's real code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Migration.Migration;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Telerik.Sitefinity.Services.Migration;

namespace ExportService
{
    /// <summary>
    /// The old site: what its data file holds.
    /// </summary>
    public class OldSite
    {
        public List<string> Languages = new List<string>();
        public string DefaultLanguage;
        public List<MigrationRole> Roles = new List<MigrationRole>();
        public List<MigrationUser> Users = new List<MigrationUser>();
        public List<MigrationProvider> ContentProviders = new List<MigrationProvider>();
        public List<MigrationGenericContent> GenericContent = new List<MigrationGenericContent>();
        public List<MigrationGenericContent> News = new List<MigrationGenericContent>();
        public List<MigrationBlog> Blogs = new List<MigrationBlog>();
        public List<MigrationEvent> Events = new List<MigrationEvent>();
        public List<MigrationLibrary> Libraries = new List<MigrationLibrary>();
        public List<MigrationTheme> Themes = new List<MigrationTheme>();
        public List<MigrationTemplate> Templates = new List<MigrationTemplate>();
        public List<MigrationPageGroup> Pages = new List<MigrationPageGroup>();

        /// <summary>
        /// Reads a data file; "$type" names a control's record by its class name.
        /// </summary>
        public static OldSite Load(string path)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, SerializationBinder = new RecordBinder() };
            return JsonConvert.DeserializeObject<OldSite>(System.IO.File.ReadAllText(path), settings);
        }

        private class RecordBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                return typeof(MigrationPage).Assembly.GetType(typeof(MigrationPage).Namespace + "." + typeName, true);
            }
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
    public class MigrationExportService : IMigrationExportService
    {
        private readonly OldSite m_Site;

        public MigrationExportService(OldSite site)
        {
            m_Site = site;
        }

        /// <summary>
        /// Serves the data file at baseAddress + "MigrationExportService.svc" until the host closes.
        /// </summary>
        public static ServiceHost Start(string dataPath, string baseAddress)
        {
            ServiceHost host = new ServiceHost(new MigrationExportService(OldSite.Load(dataPath)), new Uri(baseAddress));
            BasicHttpBinding binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue };
            host.AddServiceEndpoint(typeof(IMigrationExportService), binding, "MigrationExportService.svc");
            host.Open();
            return host;
        }

        /// <summary>
        /// Usage: ExportService.exe DATAFILE BASEADDRESS, e.g. sample-site.json http://127.0.0.1:8091/
        /// </summary>
        public static void Main(string[] args)
        {
            using (Start(args[0], args[1]))
            {
                Console.WriteLine("Serving {0} at {1}MigrationExportService.svc", args[0], args[1]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private static Message Reply(object body)
        {
            OperationContext context = OperationContext.Current;
            return Message.CreateMessage(context.IncomingMessageVersion, context.IncomingMessageHeaders.Action + "Response", body);
        }

        private static Message List(IEnumerable<Guid> ids)
        {
            return Reply(ids.Select(id => new MigrationItemContentDefinition { Id = id }).ToList());
        }

        private static Message Single<T>(Message request, IEnumerable<T> items, Func<T, Guid> id)
        {
            return Reply(Find(items, id, request.GetBody<MigrationItemContentDefinition>().Id));
        }

        /// <summary>
        /// The item with the wanted id; when none has it, the reply is a fault naming the id.
        /// </summary>
        private static T Find<T>(IEnumerable<T> items, Func<T, Guid> id, Guid wanted)
        {
            foreach (T item in items)
                if (id(item) == wanted)
                    return item;
            throw new KeyNotFoundException(String.Format("No {0} has id {1}.", typeof(T).Name, wanted));
        }

        public string Ping()
        {
            return "OK";
        }

        public Message GetMigrationStatistics()
        {
            return Reply(new MigrationItemStatistics
            {
                RolesCount = m_Site.Roles.Count,
                UsersCount = m_Site.Users.Count,
                ImageLibrariesCount = m_Site.Libraries.Count(l => l.TypeName == "Image"),
                DocumentLibrariesCount = m_Site.Libraries.Count(l => l.TypeName == "Document"),
                VideoLibrariesCount = m_Site.Libraries.Count(l => l.TypeName == "Video"),
                GenericContentsCount = m_Site.GenericContent.Count,
                NewsCount = m_Site.News.Count,
                BlogsCount = m_Site.Blogs.Count,
                BlogPostsCount = m_Site.Blogs.Sum(b => b.Posts.Count),
                EventsCount = m_Site.Events.Count,
                ThemesCount = m_Site.Themes.Count,
                TemplatesCount = m_Site.Templates.Count,
                PagesCount = m_Site.Pages.Count,
                ContentLanguages = m_Site.Languages,
                DefaultLanguage = m_Site.DefaultLanguage
            });
        }

        public Message GetRoles() { return Reply(m_Site.Roles); }
        public Message GetContentProviders() { return Reply(m_Site.ContentProviders); }
        public Message GetThemes() { return Reply(m_Site.Themes); }

        public Message GetUsersList() { return List(m_Site.Users.Select(u => new Guid(u.ProviderUserKey))); }
        public Message GetSingleUser(Message request) { return Single(request, m_Site.Users, u => new Guid(u.ProviderUserKey)); }
        public Message GetGenericContentList() { return List(m_Site.GenericContent.Select(c => c.Id)); }
        public Message GetSingleGenericContent(Message request) { return Single(request, m_Site.GenericContent, c => c.Id); }
        public Message GetNewsList() { return List(m_Site.News.Select(c => c.Id)); }
        public Message GetSingleNews(Message request) { return Single(request, m_Site.News, c => c.Id); }
        public Message GetBlogsList() { return List(m_Site.Blogs.Select(b => b.Id)); }
        public Message GetSingleBlog(Message request) { return Single(request, m_Site.Blogs, b => b.Id); }
        public Message GetEventsList() { return List(m_Site.Events.Select(e => e.Id)); }
        public Message GetSingleEvent(Message request) { return Single(request, m_Site.Events, e => e.Id); }
        public Message GetLibrariesList() { return List(m_Site.Libraries.Select(l => l.Id)); }
        public Message GetSingleLibrary(Message request) { return Single(request, m_Site.Libraries, l => l.Id); }
        public Message GetTemplatesList() { return List(m_Site.Templates.Select(t => t.Id)); }
        public Message GetSingleTemplate(Message request) { return Single(request, m_Site.Templates, t => t.Id); }

        public Message GetPagesList()
        {
            return Reply(m_Site.Pages.Where(g => g.Pages.Count > 0).Select(g => new MigrationPageContentDefinition { Id = g.Pages[0].Id }).ToList());
        }

        public Message GetSinglePage(Message request)
        {
            return Reply(Find(m_Site.Pages.Where(g => g.Pages.Count > 0), g => g.Pages[0].Id, request.GetBody<MigrationPageContentDefinition>().Id));
        }

        // The module never calls these.
        public Message GetSecurityDefinitions() { throw new NotSupportedException(); }
        public Message GetContentForProvider(Message request) { throw new NotSupportedException(); }
        public Message GetLists() { throw new NotSupportedException(); }
        public Message GetPolls() { throw new NotSupportedException(); }
        public Message GetForums() { throw new NotSupportedException(); }
    }
}
