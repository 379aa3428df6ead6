using Telerik.Sitefinity.Modules.Pages;
using Telerik.Sitefinity.Modules.Pages.Configuration;
using Telerik.Sitefinity.Pages.Model;
using Telerik.Sitefinity.Publishing;
using Telerik.Sitefinity.Search;
using Telerik.Sitefinity.Search.Configuration;
using Telerik.Sitefinity.Search.Indexing;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;
using Telerik.Sitefinity.Services.Migration;
using Telerik.Sitefinity.Workflow;
using Telerik.Sitefinity.Utilities.PathLocalization;

namespace Migration.Classes
{
    /// <summary>
    /// Class that holds functionality for exporting and importig pages
    /// </summary>
    public static class MigrationPages
    {
        private static PageManager m_PageManager;
        private static RoleManager m_RoleManager;

        /// <summary>
        /// Initializes the <see cref="MigrationPages"/> class.
        /// </summary>
        static MigrationPages()
        {
            m_PageManager = PageManager.GetManager();
            m_RoleManager = RoleManager.GetManager(MigrationSettings.RolesProvider);
        }

        /// <summary>
        /// Checks the page and role managers.
        /// </summary>
        private static void CheckManagers()
        {
            // Each manager is fetched again when its provider is gone or the application has
            // restarted, since static fields keep managers across requests.
            if (m_PageManager.Provider == null || MigrationSettings.ApplicationRestarted)
            {
                m_PageManager = PageManager.GetManager();
            }

            if (m_RoleManager.Provider == null || MigrationSettings.ApplicationRestarted)
            {
                m_RoleManager = RoleManager.GetManager(MigrationSettings.RolesProvider);
            }
        }
    }
}
