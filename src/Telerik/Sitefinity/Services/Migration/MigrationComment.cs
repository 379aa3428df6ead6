using System.Runtime.Serialization;

namespace Telerik.Sitefinity.Services.Migration
{
    /// <summary>
    /// Transfer record for a comment on a content item.
    /// </summary>
    [DataContract]
    public class MigrationComment
    {
        [DataMember]
        public string Author;

        [DataMember]
        public string Text;

        [DataMember]
        public string Email;

        [DataMember]
        public string WebSite;

        [DataMember]
        public string IpAddress;

        [DataMember]
        public bool Visible;
    }
}
