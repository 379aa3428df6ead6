using System.Linq;
using Telerik.Sitefinity.Modules.Pages;
using Telerik.Sitefinity.Pages.Model;
using Telerik.Sitefinity.Services.Migration;

namespace Migration.Classes
{
    /// <summary>
    /// Class that holds all functionality for importing page templates.
    /// </summary>
    public static class MigrationTemplates
    {
        private static PageManager m_PageManager;

        /// <summary>
        /// Initializes the <see cref="MigrationTemplates"/> class.
        /// </summary>
        static MigrationTemplates()
        {
            m_PageManager = PageManager.GetManager();
        }

        /// <summary>
        /// Checks the page manager.
        /// </summary>
        public static void CheckManagers()
        {
            if (m_PageManager.Provider == null || MigrationSettings.ApplicationRestarted)
            {
                m_PageManager = PageManager.GetManager();
            }
        }

        /// <summary>
        /// Imports a template with its controls, converted as on pages.
        /// </summary>
        /// <param name="templateData">The migrated template</param>
        public static void ImportTemplate(MigrationTemplate templateData)
        {
            CheckManagers();

            if (m_PageManager.GetTemplates().Any(t => t.Id == templateData.Id))
            {
                MigrationLogger.AppendLogMessage(string.Format("Skipping template \"<b>{0}</b>\", already exists.<br/>", templateData.Name));
                return;
            }

            MigrationLogger.AppendLogMessage(string.Format("Adding template \"<b>{0}</b>\".<br/>", templateData.Name));

            PageTemplate template = m_PageManager.CreateItem<PageTemplate>(templateData.Id);
            template.Name = templateData.Name;
            template.MasterPage = templateData.MasterPage;
            template.Theme = templateData.Theme;

            foreach (MigrationCmsWebControl controlData in templateData.Controls)
            {
                PageControl control = MigrationPages.ImportControl(controlData);
                if (control != null)
                    template.Controls.Add(control);
            }

            m_PageManager.SaveChanges();
        }
    }
}
