using System;
using System.IO;
using System.Web;

namespace Migration.Classes
{
    /// <summary>
    /// Writes the HTML log of a migration to the file that MigrationService.GetLog reads.
    /// </summary>
    public static class MigrationLogger
    {
        const string m_FilePath = "~/App_Data/Sitefinity/Logs/Migration.log.htm";
        static readonly object m_Lock = new object();

        /// <summary>
        /// Appends HTML to the log file, making its folder when missing. The file stays open for
        /// reading while it is written, so GetLog can read it during a run.
        /// </summary>
        /// <param name="message">The HTML to append</param>
        public static void AppendLogMessage(string message)
        {
            string path = HttpContext.Current.Server.MapPath(m_FilePath);

            lock (m_Lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (FileStream stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    writer.Write(message);
                }
            }
        }

        /// <summary>
        /// Appends a line break.
        /// </summary>
        public static void AppendNewLine()
        {
            AppendLogMessage("<br/>");
        }

        /// <summary>
        /// Empties the log file.
        /// </summary>
        public static void ClearLog()
        {
            string path = HttpContext.Current.Server.MapPath(m_FilePath);

            lock (m_Lock)
            {
                if (File.Exists(path))
                    new FileStream(path, FileMode.Truncate, FileAccess.Write, FileShare.ReadWrite).Dispose();
            }
        }
    }
}
