/*
 * Creates the old site's roles in the roles provider named by MigrationSettings.RolesProvider,
 * skipping any name that is already there. The role manager is held in a static field and is
 * created when the class is first used. CheckManagers replaces it when its provider is gone or the
 * application has restarted, and ImportRoles calls that first. All new roles are then saved
 * together at the end.
 */
using System.Collections.Generic;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;
using Telerik.Sitefinity.Services.Migration;

namespace Migration.Classes
{
    /// <summary>
    /// Class that holds all functionality for importing roles.
    /// </summary>
    public static class MigrationRoles
    {
        private static RoleManager m_RoleManager;

        /// <summary>
        /// Initializes the <see cref="MigrationRoles"/> class.
        /// </summary>
        static MigrationRoles()
        {
            m_RoleManager = RoleManager.GetManager(MigrationSettings.RolesProvider);
        }

        /// <summary>
        /// Checks the managers.
        /// </summary>
        public static void CheckManagers()
        {
            // A manager kept from before an application restart, or one whose provider is gone,
            // would point at an unusable provider, so a new one is fetched for the same provider
            // name.
            if (m_RoleManager.Provider == null || MigrationSettings.ApplicationRestarted)
            {
                m_RoleManager = RoleManager.GetManager(MigrationSettings.RolesProvider);
            }
        }

        /// <summary>
        /// Imports the roles.
        /// </summary>
        /// <param name="rolesContent">List of migrated roles</param>
        public static void ImportRoles(List<MigrationRole> rolesContent)
        {
            CheckManagers();

            foreach (MigrationRole roleContent in rolesContent)
            {
                Role role = m_RoleManager.GetRole(roleContent.Name);
                // A role that already exists is only logged and is left unchanged, so running the
                // import twice creates no duplicates.
                if (role != null)
                {
                    MigrationLogger.AppendLogMessage(string.Format("Skipping role \"<b>{0}</b>\", already exists.<br/>", roleContent.Name));
                    continue;
                }

                MigrationLogger.AppendLogMessage(string.Format("Adding role \"<b>{0}</b>\".<br/>", roleContent.Name));

                m_RoleManager.CreateRole(roleContent.Name);
            }

            // One SaveChanges commits every role created in the loop; with an empty list it still
            // runs but has nothing new to commit.
            m_RoleManager.SaveChanges();
        }
    }
}
