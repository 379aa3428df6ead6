using System;
using System.Runtime.Serialization;

namespace Telerik.Sitefinity.Services.Migration
{
    /// <summary>
    /// Names one item of a list call; a GetSingle... call takes it back to fetch that item.
    /// </summary>
    [DataContract]
    public class MigrationItemContentDefinition
    {
        [DataMember]
        public Guid Id;
    }
}
