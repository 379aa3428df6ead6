using System.ServiceModel;
using System.ServiceModel.Web;
using Telerik.Sitefinity.Services.Migration;

/// <summary>
/// The contract of the migration web service
/// </summary>
[ServiceContract]
public interface IMigrationService
{
    /// <summary>
    /// Gets the migration counts.
    /// </summary>
    /// <param name="siteUrl">The site Url to get the counts from</param>
    /// <returns>Statistics about migration items</returns>
    [WebInvoke(Method = "GET", BodyStyle = WebMessageBodyStyle.Wrapped, ResponseFormat = WebMessageFormat.Json)]
    [OperationContract]
    MigrationItemStatistics GetMigrationCounts(string siteUrl);

    /// <summary>
    /// Starts the migration.
    /// </summary>
    /// <param name="siteUrl">The site URL to migrate from</param>
    /// <param name="checkedBoxesToMigrate">A string with the items that should be migrated</param>
    /// <param name="rolesProvider">The selected roles provider</param>
    /// <param name="usersProvider">The selected users provider</param>
    /// <param name="librariesProvider">The selected libraries provider</param>
    /// <param name="genericContentsProvider">The selected generic content provider</param>
    /// <param name="newsProvider">The selected news provider</param>
    /// <param name="blogsProvider">The selected blogs provider</param>
    /// <param name="eventsProvider">The selected events provider</param>
    /// <param name="createContentBlocksOnErrors">When there are user controls that can't be migrated this option defines if content blocks should be created</param>
    /// <param name="rewriteRegisterTags">When there are user controls that can't be migrated this option defines if the Register directive should be changed to point to the migrated controls</param>
    /// <returns>A status</returns>
    [OperationContract]
    [WebInvoke(Method = "GET", BodyStyle = WebMessageBodyStyle.Wrapped, ResponseFormat = WebMessageFormat.Json)]
    string MigrationStart(string siteUrl, string checkedBoxesToMigrate, string rolesProvider, string usersProvider, string librariesProvider, string genericContentsProvider, string newsProvider, string blogsProvider, string eventsProvider, bool createContentBlocksOnErrors, bool rewriteRegisterTags);

    /// <summary>
    /// Clears the log.
    /// </summary>
    [WebInvoke(Method = "GET")]
    [OperationContract]
    void ClearLog();

    /// <summary>
    /// Gets the log.
    /// </summary>
    /// <returns>The recent log messages</returns>
    [WebInvoke(Method = "GET", BodyStyle = WebMessageBodyStyle.Wrapped, ResponseFormat = WebMessageFormat.Json)]
    [OperationContract]
    string GetLog();

    /// <summary>
    /// Cancels the migration.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "GET")]
    void CancelMigration();
}
