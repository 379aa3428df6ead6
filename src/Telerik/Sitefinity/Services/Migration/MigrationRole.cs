/*
 * Serializable role record that carries only the role's name.
 */
using System.Runtime.Serialization;

namespace Telerik.Sitefinity.Services.Migration
{
    [DataContract]
    public class MigrationRole
    {
        [DataMember]
        public string Name;

    }
}
