using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telerik.Sitefinity.Services.Migration
{
    /// <summary>
    /// Transfer record for a blog with its posts.
    /// </summary>
    [DataContract]
    public class MigrationBlog
    {
        [DataMember]
        public Guid Id;

        [DataMember]
        public string Title;

        [DataMember]
        public List<MigrationGenericContent> Posts;

        /// <summary>
        /// Posts starts empty so a blog with no posts needs no null check.
        /// </summary>
        public MigrationBlog()
        {
            this.Posts = new List<MigrationGenericContent>();
        }
    }
}
