/*
 * Service behind the migration screens. It checks a source site, reports item counts, runs the
 * migration one item type at a time, and manages a log file and a cancel marker file under
 * App_Data. GetMigrationCounts and MigrationStart each create a fresh MigrationModule and call
 * CheckService before GetStatistics, which reads from that module and copies the counts into the
 * static MigrationStatistics. MigrationStart also stores the chosen providers and options in the
 * static MigrationSettings, and it checks MigrationSettings.MigrationCancelled between item types.
 * GetLog, ClearLog and CancelMigration work only on the two files.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Web;
using System.IO;
using Migration;
using Migration.Classes;
using Telerik.Sitefinity.Services.Migration;

/// <summary>
/// Every file method uses HttpContext.Current, which is available only when the host runs this
/// service in ASP.NET compatibility mode.
/// </summary>
[AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
public class MigrationService : IMigrationService
{
     /// <summary>
     /// Virtual path, mapped with Server.MapPath on each call. GetLog reads this file and ClearLog
     /// empties it.
     /// </summary>
     const string m_FilePath = "~/App_Data/Sitefinity/Logs/Migration.log.htm";
     /// <summary>
     /// CancelMigration creates this file and ClearLog deletes it.
     /// </summary>
     const string m_CancelFilePath = "~/App_Data/Sitefinity/Logs/MigrationCancel.txt";
     /// <summary>
     /// Set by GetMigrationCounts and MigrationStart. GetStatistics throws a NullReferenceException
     /// if it runs before either of them.
     /// </summary>
     MigrationModule m_MigrationModule;

     /// <summary>
     /// When the module returns counts, they are mirrored into the static MigrationStatistics. On
     /// null the static values keep whatever they held before, and the null is returned to the
     /// caller.
     /// </summary>
     private MigrationItemStatistics GetStatistics()
     {
         MigrationItemStatistics migrationItemStatistics = m_MigrationModule.GetContentStatistics();
         if (migrationItemStatistics != null)
         {
             MigrationStatistics.RolesCount = migrationItemStatistics.RolesCount;
             MigrationStatistics.UsersCount = migrationItemStatistics.UsersCount;
             MigrationStatistics.ImageLibrariesCount = migrationItemStatistics.ImageLibrariesCount;
             MigrationStatistics.DocumentLibrariesCount = migrationItemStatistics.DocumentLibrariesCount;
             MigrationStatistics.VideoLibrariesCount = migrationItemStatistics.VideoLibrariesCount;
             MigrationStatistics.GenericContentsCount = migrationItemStatistics.GenericContentsCount;
             MigrationStatistics.NewsCount = migrationItemStatistics.NewsCount;
             MigrationStatistics.BlogsCount = migrationItemStatistics.BlogsCount;
             MigrationStatistics.BlogPostsCount = migrationItemStatistics.BlogPostsCount;
             MigrationStatistics.EventsCount = migrationItemStatistics.EventsCount;
             MigrationStatistics.ThemesCount = migrationItemStatistics.ThemesCount;
             MigrationStatistics.TemplatesCount = migrationItemStatistics.TemplatesCount;
             MigrationStatistics.PagesCount = migrationItemStatistics.PagesCount;
         }

         return migrationItemStatistics;
     }

    public MigrationItemStatistics GetMigrationCounts(string siteUrl)
    {
        m_MigrationModule = new MigrationModule();

        // The log is cleared here, before the check, so it shows only this run. MigrationStart
        // never clears it, so its messages are appended after these.
        MigrationLogger.ClearLog();

        bool serviceOk = m_MigrationModule.CheckService(siteUrl);

        if (serviceOk)
        {
            // A null from GetStatistics is returned as is.
            MigrationItemStatistics migrationItemStatistics = GetStatistics();

            MigrationLogger.AppendLogMessage("<b>Migration complete.</b>");

            return migrationItemStatistics;
        }
        else
        {
            MigrationLogger.AppendLogMessage("<b>Migration stopped.</b>");
            return null;
        }
    }

    /// <summary>
    /// Returns "FAIL" when the site check fails or no counts come back, and "SUCCESS" otherwise.
    /// </summary>
    public string MigrationStart(string siteUrl, string checkedBoxesToMigrate, string rolesProvider, string usersProvider, 
                                 string librariesProvider, string genericContentsProvider, string newsProvider, string blogsProvider, 
                                 string eventsProvider, bool createContentBlocksOnErrors, bool rewriteRegisterTags)
    {
        m_MigrationModule = new MigrationModule();

        bool serviceOk = m_MigrationModule.CheckService(siteUrl);

        if (serviceOk)
        {
            MigrationItemStatistics migrationItemStatistics = GetStatistics();

            if (migrationItemStatistics == null)
                return "FAIL";

            //Add cultures
            MigrationCultures.AddCultures(migrationItemStatistics.ContentLanguages, migrationItemStatistics.DefaultLanguage);

            //Add settings
            MigrationSettings.RolesProvider = rolesProvider;
            MigrationSettings.UsersProvider = usersProvider;
            MigrationSettings.LibrariesProvider = librariesProvider;
            MigrationSettings.GenericContentProvider = genericContentsProvider;
            MigrationSettings.NewsProvider = newsProvider;
            MigrationSettings.BlogsProvider = blogsProvider;
            MigrationSettings.EventsProvider = eventsProvider;
            MigrationSettings.CreateContentBlocksOnErrors = createContentBlocksOnErrors;
            MigrationSettings.RewriteRegisterTags = rewriteRegisterTags;
            // Reset so a cancel from an earlier run does not stop this one at the first item type.
            MigrationSettings.MigrationCancelled = false;

            // For "roles,users,,news" the split gives four entries. The empty one is skipped, so
            // DoMigration runs for roles, users and news in that order.
            string[] itemsListToMigrate = checkedBoxesToMigrate.Split(",".ToCharArray());
            for (int i = 0; i < itemsListToMigrate.Length; i++)
            {
                // The cancel flag is checked before each entry. Once it is set, every remaining
                // type is skipped.
                if (!string.IsNullOrEmpty(itemsListToMigrate[i]) && !MigrationSettings.MigrationCancelled)
                    m_MigrationModule.DoMigration(siteUrl, itemsListToMigrate[i]);
            }

            // A cancelled run skips EndMigration and the completion message but still returns
            // "SUCCESS".
            if (!MigrationSettings.MigrationCancelled)
            {
                m_MigrationModule.EndMigration();
                MigrationLogger.AppendLogMessage("<br/><b>Migration complete.</b>");
            }

            return "SUCCESS";
        }
        else
        {
            MigrationLogger.AppendLogMessage("<br/><b>Migration stopped.</b>");
            return "FAIL";
        }
    }

    public void ClearLog()
    {
        // The log is emptied in place rather than deleted: StreamWriter overwrites the file with
        // nothing. An IOException, such as a locked file, leaves the content as it was.
        string path = HttpContext.Current.Server.MapPath(m_FilePath);

        if (File.Exists(path))
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(path))
                {
                    writer.Write(String.Empty);
                }
            }
            catch (IOException)
            {
                //Ignore
            }
        }

        // The cancel marker is removed so the next run starts without it.
        path = HttpContext.Current.Server.MapPath(m_CancelFilePath);

        if (File.Exists(path))
        {
            try
            {
                File.Delete(path);
            }
            catch (IOException)
            {
                //Ignore
            }
        }
    }

    public string GetLog()
    {
        string path = HttpContext.Current.Server.MapPath(m_FilePath);
        string response = String.Empty;

        if (File.Exists(path))
        {
            // FileShare.ReadWrite lets the log be read while another handle still has it open for
            // writing.
            FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            StreamReader sr = new StreamReader(stream);
            response = sr.ReadToEnd();
            sr.Close();
        }

        // For a log "<b>x</b>" the caller receives "CANCELLED<b>x</b>", so it can detect
        // cancellation from the prefix even when the log is empty.
        if (MigrationSettings.MigrationCancelled)
            response = "CANCELLED" + response;

        return response;
    }

    public void CancelMigration()
    {
        // The marker is written only if it is absent, so repeated calls leave one file. This
        // method does not change MigrationSettings.MigrationCancelled itself.
        string path = HttpContext.Current.Server.MapPath(m_CancelFilePath);

        if (!File.Exists(path))
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(path))
                {
                    writer.Write("CANCELLED");
                }
            }
            catch (IOException)
            {
                //Ignore
            }
        }
    }
}
