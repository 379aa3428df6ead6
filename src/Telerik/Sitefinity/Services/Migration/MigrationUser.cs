/*
 * Data contract for one membership user, carrying account details, status flags, activity dates
 * and the names of the user's roles. The roles are stored as plain strings, not as MigrationRole
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telerik.Sitefinity.Services.Migration
{
    [DataContract]
    public class MigrationUser
    {
        [DataMember]
        public string ApplicationName;

        [DataMember]
        public string Comment;

        [DataMember]
        public DateTime CreationDate;

        [DataMember]
        public string Email;

        [DataMember]
        public bool IsApproved;

        [DataMember]
        public bool IsLockedOut;

        [DataMember]
        public DateTime LastActivityDate;

        [DataMember]
        public DateTime LastLockoutDate;

        [DataMember]
        public DateTime LastLoginDate;

        [DataMember]
        public DateTime LastPasswordChangedDate;

        [DataMember]
        public string Password;

        [DataMember]
        public string PasswordQuestion;

        [DataMember]
        public string ProviderName;

        [DataMember]
        public string ProviderUserKey;

        [DataMember]
        public string Username;

        [DataMember]
        public List<string> Roles;

        /// <summary>
        /// Roles starts as an empty list for objects built in code. Deserialization skips this
        /// constructor, so Roles then holds only what the payload carried.
        /// </summary>
        public MigrationUser()
        {
            this.Roles = new List<string>();
        }


    }
}
