using System.Runtime.Serialization;

namespace Telerik.Sitefinity.Services.Migration
{
    /// <summary>
    /// Transfer record for a role's right to view a page: granted, or denied when Deny is set.
    /// </summary>
    [DataContract]
    public class MigrationPermission
    {
        [DataMember]
        public string RoleName;

        [DataMember]
        public bool Deny;
    }
}
