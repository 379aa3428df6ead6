using System;
using System.Runtime.Serialization;

namespace Telerik.Sitefinity.Services.Migration
{
    /// <summary>
    /// Transfer record for an event: a content item with its start, end and location.
    /// </summary>
    [DataContract]
    public class MigrationEvent : MigrationGenericContent
    {
        [DataMember]
        public DateTime EventStart;

        [DataMember]
        public DateTime EventEnd;

        [DataMember]
        public string Location;
    }
}
