using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Migration.Migration
{
    [ServiceContract(ConfigurationName = "Migration.IMigrationExportService")]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public interface IMigrationExportService
    {
        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/Ping", ReplyAction = "http://tempuri.org/IMigrationExportService/PingResponse")]
        string Ping();

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetMigrationStatistics", ReplyAction = "GetMigrationStatistics")]
        Message GetMigrationStatistics();

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetRoles", ReplyAction = "GetRolesResponse")]
        Message GetRoles();

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetSecurityDefinitions", ReplyAction = "GetSecurityDefinitionsResponse")]
        Message GetSecurityDefinitions();

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetUsersList", ReplyAction = "GetUsersListResponse")]
        Message GetUsersList();

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetSingleUser", ReplyAction = "GetUsersResponse")]
        Message GetSingleUser(Message request);

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetContentProviders", ReplyAction = "GetContentProvidersResponse")]
        Message GetContentProviders();

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetContentForProvider", ReplyAction = "GetContentForProviderResponse")]
        Message GetContentForProvider(Message request);

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetGenericContentList", ReplyAction = "GetGenericContentListResponse")]
        Message GetGenericContentList();

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetSingleGenericContent", ReplyAction = "GetSingleGenericContentResponse")]
        Message GetSingleGenericContent(Message request);

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetNewsList", ReplyAction = "GetNewsListResponse")]
        Message GetNewsList();

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetSingleNews", ReplyAction = "GetSingleNewsResponse")]
        Message GetSingleNews(Message request);

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetBlogsList", ReplyAction = "GetBlogsListResponse")]
        Message GetBlogsList();

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetSingleBlog", ReplyAction = "GetSingleBlogResponse")]
        Message GetSingleBlog(Message request);

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetEventsList", ReplyAction = "GetEventsListResponse")]
        Message GetEventsList();

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetSingleEvent", ReplyAction = "GetSingleEventResponse")]
        Message GetSingleEvent(Message request);

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetLibrariesList", ReplyAction = "GetLibrariesListResponse")]
        Message GetLibrariesList();

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetSingleLibrary", ReplyAction = "GetSingleLibraryResponse")]
        Message GetSingleLibrary(Message request);

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetLists", ReplyAction = "GetListsResponse")]
        Message GetLists();

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetPolls", ReplyAction = "GetPollsResponse")]
        Message GetPolls();

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetForums", ReplyAction = "GetForumsResponse")]
        Message GetForums();

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetThemes", ReplyAction = "GetThemesResponse")]
        Message GetThemes();

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetTemplatesList", ReplyAction = "GetTemplatesListResponse")]
        Message GetTemplatesList();

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetSingleTemplate", ReplyAction = "GetSingleTemplateResponse")]
        Message GetSingleTemplate(Message request);

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetPagesList", ReplyAction = "GetPagesListResponse")]
        Message GetPagesList();

        [OperationContract(Action = "http://tempuri.org/IMigrationExportService/GetSinglePage", ReplyAction = "GetSinglePageResponse")]
        Message GetSinglePage(Message request);
    }
}
