using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telerik.Sitefinity.Services.Migration
{
    /// <summary>
    /// Transfer record for a theme with its style sheets.
    /// </summary>
    [DataContract]
    public class MigrationTheme
    {
        [DataMember]
        public string ThemeName;

        [DataMember]
        public List<MigrationCssFile> CssFiles;

        /// <summary>
        /// CssFiles starts empty so a theme with no style sheets needs no null check.
        /// </summary>
        public MigrationTheme()
        {
            this.CssFiles = new List<MigrationCssFile>();
        }
    }

    /// <summary>
    /// A style sheet of a theme, by file name.
    /// </summary>
    [DataContract]
    public class MigrationCssFile
    {
        [DataMember]
        public string FileName;

        [DataMember]
        public string FileContents;
    }
}
