using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telerik.Sitefinity.Services.Migration
{
    /// <summary>
    /// Transfer record for a page template with the controls it holds.
    /// </summary>
    [DataContract]
    public class MigrationTemplate
    {
        [DataMember]
        public Guid Id;

        [DataMember]
        public string Name;

        [DataMember]
        public string MasterPage;

        [DataMember]
        public string Theme;

        [DataMember]
        public List<MigrationCmsWebControl> Controls;

        /// <summary>
        /// Controls starts empty so a template with no controls needs no null check.
        /// </summary>
        public MigrationTemplate()
        {
            this.Controls = new List<MigrationCmsWebControl>();
        }
    }
}
