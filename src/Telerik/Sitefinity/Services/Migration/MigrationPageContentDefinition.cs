using System;
using System.Runtime.Serialization;

namespace Telerik.Sitefinity.Services.Migration
{
    /// <summary>
    /// Names one page group of GetPagesList; GetSinglePage takes it back to fetch that group.
    /// </summary>
    [DataContract]
    public class MigrationPageContentDefinition
    {
        [DataMember]
        public Guid Id;
    }
}
