using System.Collections.Generic;
using Telerik.Sitefinity.Configuration;

namespace Migration.Classes
{
    /// <summary>
    /// Brings the source site's cultures to this site.
    /// </summary>
    public static class MigrationCultures
    {
        /// <summary>
        /// True when more than one culture is kept, that is when MigrationSettings.IsSingleLanguage
        /// is false.
        /// </summary>
        public static bool IsMultilingual
        {
            get { return !MigrationSettings.IsSingleLanguage; }
        }

        /// <summary>
        /// Keeps the source site's cultures in MigrationSettings.Cultures and adds each one that
        /// the site's localization settings lack, the default culture included.
        /// </summary>
        /// <param name="languages">The cultures of the source site's content</param>
        /// <param name="defaultLanguage">The source site's default culture</param>
        public static void AddCultures(List<string> languages, string defaultLanguage)
        {
            MigrationSettings.Cultures = languages;

            ConfigManager configManager = ConfigManager.GetManager();
            ResourcesConfig resourcesConfig = configManager.GetSection<ResourcesConfig>();

            List<string> cultures = new List<string>(languages);
            cultures.Add(defaultLanguage);

            foreach (string culture in cultures)
            {
                if (string.IsNullOrEmpty(culture) || resourcesConfig.Cultures.ContainsKey(culture))
                    continue;

                MigrationLogger.AppendLogMessage(string.Format("Adding culture \"<b>{0}</b>\".<br/>", culture));

                CultureElement cultureElement = new CultureElement(resourcesConfig.Cultures);
                cultureElement.Culture = culture;
                resourcesConfig.Cultures.Add(cultureElement);
            }

            configManager.SaveSection(resourcesConfig);
        }
    }
}
