using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telerik.Sitefinity.Services.Migration
{
    /// <summary>
    /// Transfer record for a generic content item, a news item or a blog post, in one language;
    /// MetaData holds its custom field values by field name.
    /// </summary>
    [DataContract]
    public class MigrationGenericContent
    {
        [DataMember]
        public Guid Id;

        [DataMember]
        public string Title;

        [DataMember]
        public string Content;

        [DataMember]
        public string Language;

        [DataMember]
        public string Owner;

        [DataMember]
        public DateTime DateCreated;

        [DataMember]
        public DateTime DateModified;

        [DataMember]
        public string Category;

        [DataMember]
        public List<string> Tags;

        [DataMember]
        public List<MigrationComment> Comments;

        [DataMember]
        public Dictionary<string, string> MetaData;

        /// <summary>
        /// Collections start empty so an item without tags, comments or custom fields needs no null check.
        /// </summary>
        public MigrationGenericContent()
        {
            this.Tags = new List<string>();
            this.Comments = new List<MigrationComment>();
            this.MetaData = new Dictionary<string, string>();
        }
    }
}
