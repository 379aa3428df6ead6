/*
 * Holds the counts of the source site's items and the languages its content uses, sent as a data
 * contract so that each DataMember field travels under its own name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telerik.Sitefinity.Services.Migration
{
    /// <summary>
    /// Counts of the source site's items, with the languages its content is kept in.
    /// </summary>
    [DataContract]
    public class MigrationItemStatistics
    {
        /// <summary>
        /// The migration screen looks counts up by these exact field names, so renaming one leaves
        /// its cell on the screen empty.
        /// </summary>
        [DataMember]
        public int RolesCount;

        [DataMember]
        public int UsersCount;

        [DataMember]
        public int ImageLibrariesCount;

        [DataMember]
        public int DocumentLibrariesCount;

        [DataMember]
        public int VideoLibrariesCount;

        [DataMember]
        public int GenericContentsCount;

        [DataMember]
        public int NewsCount;

        [DataMember]
        public int BlogsCount;

        [DataMember]
        public int BlogPostsCount;

        [DataMember]
        public int EventsCount;

        [DataMember]
        public int ThemesCount;

        [DataMember]
        public int TemplatesCount;

        [DataMember]
        public int PagesCount;

        [DataMember]
        public List<string> ContentLanguages;

        [DataMember]
        public string DefaultLanguage;
    }
}
