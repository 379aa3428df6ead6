using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telerik.Sitefinity.Services.Migration
{
    /// <summary>
    /// Transfer record for a content provider and the names of its custom fields.
    /// </summary>
    [DataContract]
    public class MigrationProvider
    {
        [DataMember]
        public string Name;

        [DataMember]
        public List<string> MetaFields;

        /// <summary>
        /// MetaFields starts empty so a provider with no custom fields needs no null check.
        /// </summary>
        public MigrationProvider()
        {
            this.MetaFields = new List<string>();
        }
    }
}
