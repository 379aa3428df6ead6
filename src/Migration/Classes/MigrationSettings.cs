using System;
using System.Collections.Generic;
using Telerik.Sitefinity.Configuration;
using System.Web.UI.WebControls;
using Telerik.Sitefinity.Services.Migration;
using Telerik.Sitefinity.Pages.Model;
using System.Xml.Serialization;
using System.Web.UI;
using Telerik.Sitefinity.Data;
using Telerik.Sitefinity.Modules.Pages.Configuration;

namespace Migration.Classes
{
    /// <summary>
    /// Process-wide settings shared by the whole migration; all members are static, so every
    /// request sees the same values.
    /// </summary>
    public static class MigrationSettings
    {
        public static string GenericContentProvider;
        public static string NewsProvider;
        public static string BlogsProvider;
        public static string EventsProvider;
        public static string LibrariesProvider;
        public static string RolesProvider;
        public static string UsersProvider;

        public static List<string> Cultures;

        public static bool IsSingleLanguage
        {
            get
            {
                // True unless more than one culture is listed. Throws if Cultures has not been
                // assigned, since the static constructor leaves it null.
                return Cultures.Count <= 1;
            }
        }

        public static bool ApplicationRestarted
        {
            get { return applicationRestarted; }
            set { applicationRestarted = value; }
        }

        static MigrationSettings()
        {
            // Providers default to the empty string, not null.
            GenericContentProvider = "";
            NewsProvider = "";
            BlogsProvider = "";
            EventsProvider = "";
            LibrariesProvider = "";
            RolesProvider = "";
            UsersProvider = "";

            // Collections start empty so callers can add without null checks; Cultures is the
            // exception.
            PageNameMappings = new Dictionary<string, string>();
            CreatedPages = new List<PageData>();

            WhiteListedUserControlPaths = new List<string>();

            ApplicationRestarted = false;
        }

        public static System.Web.UI.Page ModulePage
        {
            get { return modulePage; }
            set { modulePage = value; }
        }

        public static Guid HomePageId
        {
            get { return homepageId; }
            set { homepageId = value; }
        }

        public static List<string> WhiteListedUserControlPaths;
        public static Dictionary<string, string> PageNameMappings;

        //This property will create a content block to replace the old control if it is missing.
        public static bool CreateContentBlocksOnErrors
        {
            get { return createContentBlocksOnErrors; }
            set { createContentBlocksOnErrors = value; }
        }

        //This property will rewrite registered tags if their namespaces has been changed in v10
        public static bool RewriteRegisterTags 
        {
            get { return rewriteRegisterTags; }
            set { rewriteRegisterTags = value; }
        }

        // This property could be used during the migrate process and
        // cancel it if needed.
        public static bool MigrationCancelled
        {
            get { return migrationCancelled; }
            set { migrationCancelled = value; }
        }

        private static bool applicationRestarted;
        /// <summary>
        /// Pages created during the run, kept for the whole process life because it is static.
        /// </summary>
        public static List<PageData> CreatedPages;
        private static System.Web.UI.Page modulePage;
        private static Guid homepageId;
        private static bool createContentBlocksOnErrors;
        private static bool rewriteRegisterTags;
        private static bool migrationCancelled;
    }
}
