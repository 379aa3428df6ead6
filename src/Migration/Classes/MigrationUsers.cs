/*
 * Imports one migrated user at a time into the users provider and links it to the roles the roles
 * provider already holds. The user and role managers live in static fields shared by every call,
 * built for the providers named in MigrationSettings. ImportUser calls CheckManagers before
 * anything else so that those fields are renewed when needed. A user whose name already exists is
 * logged and skipped, so a second import adds no duplicate and does not update the first.
 */
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;
using Telerik.Sitefinity.Services.Migration;

namespace Migration.Classes
{
    /// <summary>
    /// Class that holds all functionality for importing users.
    /// </summary>
    public static class MigrationUsers
    {
        private static UserManager m_UserManager;
        private static RoleManager m_RoleManager;

        /// <summary>
        /// Initializes the <see cref="MigrationUsers"/> class.
        /// </summary>
        static MigrationUsers()
        {
            m_UserManager = UserManager.GetManager(MigrationSettings.UsersProvider);
            m_RoleManager = RoleManager.GetManager(MigrationSettings.RolesProvider);
        }

        /// <summary>
        /// Checks the user and role managers.
        /// </summary>
        public static void CheckManagers()
        {
            // A null Provider or an application restart makes a new manager. Each manager is
            // checked on its own, so one can be renewed while the other is kept.
            if (m_UserManager.Provider == null || MigrationSettings.ApplicationRestarted)
            {
                m_UserManager = UserManager.GetManager(MigrationSettings.UsersProvider);
            }

            if (m_RoleManager.Provider == null || MigrationSettings.ApplicationRestarted)
            {
                m_RoleManager = RoleManager.GetManager(MigrationSettings.RolesProvider);
            }
        }

        /// <summary>
        /// Imports a user and adds it to each of its roles that the roles provider holds.
        /// </summary>
        /// <param name="userContent">The migrated user</param>
        public static void ImportUser(MigrationUser userContent)
        {
            CheckManagers();

            if (m_UserManager.GetUser(userContent.Username) != null)
            {
                MigrationLogger.AppendLogMessage(string.Format("Skipping user \"<b>{0}</b>\", already exists.<br/>", userContent.Username));
                return;
            }

            MigrationLogger.AppendLogMessage(string.Format("Adding user \"<b>{0}</b>\".<br/>", userContent.Username));

            User user = m_UserManager.CreateUser(userContent.Username);
            user.Password = userContent.Password;
            user.Email = userContent.Email;
            user.PasswordQuestion = userContent.PasswordQuestion;
            user.IsApproved = userContent.IsApproved;
            user.CreationDate = userContent.CreationDate;
            user.LastLoginDate = userContent.LastLoginDate;
            user.LastActivityDate = userContent.LastActivityDate;
            // Saved before the roles loop so the new user exists when it is linked. A role name
            // the roles provider lacks is only logged, and the user stays imported.
            m_UserManager.SaveChanges();

            foreach (string roleName in userContent.Roles)
            {
                Role role = m_RoleManager.GetRole(roleName);
                if (role == null)
                {
                    MigrationLogger.AppendLogMessage(string.Format("Skipping role \"<b>{0}</b>\" of user \"<b>{1}</b>\", role not found.<br/>", roleName, userContent.Username));
                    continue;
                }

                m_RoleManager.AddUserToRole(user, role);
            }

            m_RoleManager.SaveChanges();
        }
    }
}
