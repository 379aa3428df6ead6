/*
 * Registers each migrated theme as a frontend theme in the appearance configuration and writes its
 * CSS files into a folder tree under App_Data/Sitefinity/WebsiteTemplates. ImportThemes first
 * makes sure the "Basic" frontend theme and the "Default" backend theme are configured. It then
 * skips any theme whose name is already configured or resolves outside the templates folder,
 * creates that theme's folders, and writes each CSS file after renaming certain "_Default"
 * selectors. The configuration section is saved once, after all themes. IsInsideFolder checks
 * every theme name and file name before it is used in a path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using Telerik.Sitefinity;
using Telerik.Sitefinity.Configuration;
using Telerik.Sitefinity.Pages.Model;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;
using Telerik.Sitefinity.Taxonomies.Model;
using Telerik.Sitefinity.Web.Configuration;
using Telerik.Sitefinity.Services.Migration;
using Telerik.Sitefinity.Modules.Pages;

namespace Migration.Classes
{
    /// <summary>
    /// Class that holds fuctionality for adding themes
    /// </summary>
    public static class MigrationThemes
    {
        /// <summary>
        /// Kept between calls; ImportThemes replaces it only when its provider is null.
        /// </summary>
        private static ConfigManager m_ConfigManager;
        /// <summary>
        /// Selector prefixes whose "_Default" class names in the imported CSS are renamed to use
        /// the theme's lowercase name.
        /// </summary>
        private static string[] m_ReplacedCssSelector;

        /// <summary>
        /// Initializes the <see cref="MigrationThemes"/> class.
        /// </summary>
        static MigrationThemes()
        {
            m_ReplacedCssSelector = new[] { "RadPanelBar", "RadTabString", "RadGrid", "GridHeader", "GridRow", "GridAltRow", "SelectedRow", "ActiveRow" };
            m_ConfigManager = ConfigManager.GetManager();
        }

        /// <summary>
        /// Migrates the themes from the old site to locally defined themes on this site
        /// </summary>
        /// <param name="themeContents">The theme contents.</param>
        public static void ImportThemes(List<MigrationTheme> themeContents)
        {
            if (m_ConfigManager.Provider == null)
            {
                m_ConfigManager = ConfigManager.GetManager();
            }

            AppearanceConfig appearanceConfig = m_ConfigManager.GetSection<AppearanceConfig>();

            // The built-in themes are added only when missing, so existing entries are never
            // overwritten.
            if (!appearanceConfig.FrontendThemes.ContainsKey("Basic"))
            {
                ThemeElement themeElement = new ThemeElement(appearanceConfig.FrontendThemes);
                themeElement.Name = "Basic";
                themeElement.Namespace = "Telerik.Sitefinity.Resources.Themes.Basic";
                themeElement.AssemblyInfo = "Telerik.Sitefinity.Resources.Reference, Telerik.Sitefinity.Resources";
                appearanceConfig.FrontendThemes.Add(themeElement);
            }

            if (!appearanceConfig.BackendThemes.ContainsKey("Default"))
            {
                ThemeElement themeElement = new ThemeElement(appearanceConfig.BackendThemes);
                themeElement.Name = "Default";
                themeElement.Namespace = "Telerik.Sitefinity.Resources.Themes.Default";
                themeElement.AssemblyInfo = "Telerik.Sitefinity.Resources.Reference, Telerik.Sitefinity.Resources";
                appearanceConfig.BackendThemes.Add(themeElement);
            }

            // The trailing backslash lets a theme name be appended directly to form a child folder
            // path.
            string themesPath = HttpContext.Current.Server.MapPath("~/App_Data/Sitefinity/WebsiteTemplates") + "\\";

            for (int index = 0; index < themeContents.Count; index++)
            {
                string theme = themeContents[index].ThemeName;
                // A theme that is already configured is skipped entirely, so none of its files are
                // written or replaced.
                if (appearanceConfig.FrontendThemes.ContainsKey(theme))
                {
                    MigrationLogger.AppendLogMessage(string.Format("Skipping \"<b>{0}</b>\", already exists.<br/>", theme));
                    continue;
                }

                // A name such as "..\Other" or an absolute path resolves outside the templates
                // folder and is skipped; an empty name resolves to the folder itself and is
                // rejected as well.
                if (!IsInsideFolder(themesPath, themesPath + theme))
                {
                    MigrationLogger.AppendLogMessage(string.Format("Skipping \"<b>{0}</b>\", invalid theme name.<br/>", theme));
                    continue;
                }

                MigrationLogger.AppendLogMessage(string.Format("Importing \"<b>{0}</b>\".<br/>", theme));

                ThemeElement element = new ThemeElement(appearanceConfig.FrontendThemes);
                element.Name = theme;
                element.Path = String.Format("~/App_Data/Sitefinity/WebsiteTemplates/{0}/App_Themes/{0}/", theme);
                appearanceConfig.FrontendThemes.Add(element);

                // CreateDirectory also creates missing parent folders and does nothing when a
                // folder already exists.
                Directory.CreateDirectory(themesPath + theme);
                Directory.CreateDirectory(themesPath + theme + "\\App_Master");
                Directory.CreateDirectory(themesPath + theme + "\\App_Themes");
                Directory.CreateDirectory(themesPath + theme + "\\App_Themes\\" + theme);
                Directory.CreateDirectory(themesPath + theme + "\\App_Themes\\" + theme + "\\Global");
                Directory.CreateDirectory(themesPath + theme + "\\App_Themes\\" + theme + "\\Images");
                Directory.CreateDirectory(themesPath + theme + "\\App_Themes\\" + theme + "\\Styles");
                Directory.CreateDirectory(themesPath + theme + "\\ControlTemplates");

                for (int j = 0; j < themeContents[index].CssFiles.Count; j++)
                {
                    string fileName = themeContents[index].CssFiles[j].FileName;
                    string fileContents = themeContents[index].CssFiles[j].FileContents;
                    string globalFolder = themesPath + theme + "\\App_Themes\\" + theme + "\\Global\\";

                    // File names are checked the same way, so a CSS file can only land inside the
                    // theme's Global folder.
                    if (!IsInsideFolder(globalFolder, globalFolder + fileName))
                    {
                        MigrationLogger.AppendLogMessage(string.Format("Skipping file \"<b>{0}</b>\", invalid file name.<br/>", fileName));
                        continue;
                    }

                    //Adds the theme name to fix an issue in Sitefinity; their implementation of RadPanelBar 
                    //is based on the theme and when we replace the default theme CSS with a custom CSS the panel is not working properly.
                    // Same happens with RadTabString
                    foreach (var cssSelector in m_ReplacedCssSelector)
                    {
                        // Example: for theme "Blue", ".RadGrid_Default" becomes ".RadGrid_blue".
                        // String.Replace is ordinal and case-sensitive, so ".radgrid_Default"
                        // stays unchanged.
                        fileContents = fileContents.Replace("." + cssSelector + "_Default", "." + cssSelector + "_" + theme.ToLower());
                    }

                    // Any existing file with the same name is overwritten.
                    File.WriteAllText(globalFolder + fileName, fileContents);
                }
            }

            // The section is saved only here, so an exception earlier in the loop leaves the
            // folders and files already written on disk while none of the new theme entries are
            // saved.
            m_ConfigManager.SaveSection(appearanceConfig);
        }

        /// <summary>
        /// Determines whether the given path lies below the given folder.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string basePath = Path.GetFullPath(folder);
            // Adding the separator keeps a sibling such as "WebsiteTemplatesX" from passing the
            // prefix test against "WebsiteTemplates".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            string fullPath = Path.GetFullPath(path);
            // The strict length test excludes the folder itself, and the case-insensitive
            // comparison suits Windows paths.
            return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
