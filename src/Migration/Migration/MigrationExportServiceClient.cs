using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Migration.Migration
{
    /// <summary>
    /// Client of the source site's export service, in the style of a generated WCF proxy.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public partial class MigrationExportServiceClient : ClientBase<IMigrationExportService>, IMigrationExportService
    {
        public MigrationExportServiceClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public string Ping()
        {
            return base.Channel.Ping();
        }

        public Message GetMigrationStatistics()
        {
            return base.Channel.GetMigrationStatistics();
        }

        public Message GetRoles()
        {
            return base.Channel.GetRoles();
        }

        public Message GetSecurityDefinitions()
        {
            return base.Channel.GetSecurityDefinitions();
        }

        public Message GetUsersList()
        {
            return base.Channel.GetUsersList();
        }

        public Message GetSingleUser(Message request)
        {
            return base.Channel.GetSingleUser(request);
        }

        public Message GetContentProviders()
        {
            return base.Channel.GetContentProviders();
        }

        public Message GetContentForProvider(Message request)
        {
            return base.Channel.GetContentForProvider(request);
        }

        public Message GetGenericContentList()
        {
            return base.Channel.GetGenericContentList();
        }

        public Message GetSingleGenericContent(Message request)
        {
            return base.Channel.GetSingleGenericContent(request);
        }

        public Message GetNewsList()
        {
            return base.Channel.GetNewsList();
        }

        public Message GetSingleNews(Message request)
        {
            return base.Channel.GetSingleNews(request);
        }

        public Message GetBlogsList()
        {
            return base.Channel.GetBlogsList();
        }

        public Message GetSingleBlog(Message request)
        {
            return base.Channel.GetSingleBlog(request);
        }

        public Message GetEventsList()
        {
            return base.Channel.GetEventsList();
        }

        public Message GetSingleEvent(Message request)
        {
            return base.Channel.GetSingleEvent(request);
        }

        public Message GetLibrariesList()
        {
            return base.Channel.GetLibrariesList();
        }

        public Message GetSingleLibrary(Message request)
        {
            return base.Channel.GetSingleLibrary(request);
        }

        public Message GetLists()
        {
            return base.Channel.GetLists();
        }

        public Message GetPolls()
        {
            return base.Channel.GetPolls();
        }

        public Message GetForums()
        {
            return base.Channel.GetForums();
        }

        public Message GetThemes()
        {
            return base.Channel.GetThemes();
        }

        public Message GetTemplatesList()
        {
            return base.Channel.GetTemplatesList();
        }

        public Message GetSingleTemplate(Message request)
        {
            return base.Channel.GetSingleTemplate(request);
        }

        public Message GetPagesList()
        {
            return base.Channel.GetPagesList();
        }

        public Message GetSinglePage(Message request)
        {
            return base.Channel.GetSinglePage(request);
        }
    }
}
