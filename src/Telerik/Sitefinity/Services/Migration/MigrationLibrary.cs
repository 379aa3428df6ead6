using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telerik.Sitefinity.Services.Migration
{
    /// <summary>
    /// Transfer record for an image, document or video library (TypeName "Image", "Document" or
    /// "Video") with its files.
    /// </summary>
    [DataContract]
    public class MigrationLibrary
    {
        [DataMember]
        public Guid Id;

        [DataMember]
        public string Title;

        [DataMember]
        public string TypeName;

        [DataMember]
        public List<MigrationLibraryItem> Items;

        /// <summary>
        /// Items starts empty so an empty library needs no null check.
        /// </summary>
        public MigrationLibrary()
        {
            this.Items = new List<MigrationLibraryItem>();
        }
    }

    /// <summary>
    /// A file of a library, with its bytes.
    /// </summary>
    [DataContract]
    public class MigrationLibraryItem
    {
        [DataMember]
        public Guid Id;

        [DataMember]
        public string Title;

        [DataMember]
        public string Extension;

        [DataMember]
        public byte[] Data;
    }
}
