/*
 * Data contracts that carry a page between the two ends of a migration: MigrationPage holds one
 * page's settings, its controls, permissions and URLs, and MigrationPageGroup batches several
 * pages into one payload. Every public field is a data member, so the serialized form is exactly
 * this field set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telerik.Sitefinity.Services.Migration
{
    /// <summary>
    /// Registers each listed type with the data contract serializer, so instances of these types
    /// can be written and read where a member's declared type is less specific, such as entries in
    /// Controls.
    /// </summary>
    [DataContract]
    [KnownType(typeof(MigrationCmsImage))]
    [KnownType(typeof(MigrationCmsImageGallery))]
    [KnownType(typeof(MigrationCmsGenericContent))]
    [KnownType(typeof(MigrationCmsDynamicHyperLink))]
    [KnownType(typeof(MigrationCmsDownloadList))]
    [KnownType(typeof(MigrationCmsBlogPosts))]
    [KnownType(typeof(MigrationCmsContentView))]
    [KnownType(typeof(MigrationCmsEventsView))]
    [KnownType(typeof(MigrationCmsNewsView))]
    [KnownType(typeof(MigrationCmsAscxControl))]
    public class MigrationPage
    {
        [DataMember]
        public int LangID;

        [DataMember]
        public string CmsProviderName;

        [DataMember]
        public bool ContainsUrlSrvc;

        [DataMember]
        public string DefaultUrl;

        [DataMember]
        public DateTime DateCreated;

        [DataMember]
        public DateTime DateModified;

        [DataMember]
        public bool DenyAnonymous;

        [DataMember]
        public bool DenyIndexing;

        [DataMember]
        public string Description;

        [DataMember]
        public bool DisableViewState;

        [DataMember]
        public string ExternalUrl;

        [DataMember]
        public Guid Id;

        [DataMember]
        public bool IsHomePage;

        [DataMember]
        public string Keywords;

        [DataMember]
        public string MasterPage;

        [DataMember]
        public string MenuName;

        [DataMember]
        public string Name;

        [DataMember]
        public bool Navigable;

        [DataMember]
        public int Ordinal;

        [DataMember]
        public string Owner;

        [DataMember]
        public string PageType;

        [DataMember]
        public Guid ParentId;

        [DataMember]
        public bool RequireCaching;

        [DataMember]
        public bool RequireSsl;

        [DataMember]
        public string Status;

        [DataMember]
        public Guid TemplateId;

        [DataMember]
        public string TemplateName;

        [DataMember]
        public string Theme;

        [DataMember]
        public string Title;

        [DataMember]
        public int Version;

        [DataMember]
        public List<MigrationCmsWebControl> Controls;

        [DataMember]
        public List<MigrationPermission> Permissions;

        [DataMember]
        public List<string> Urls;

        /// <summary>
        /// The three lists start empty for objects built in code. The data contract serializer does
        /// not run this constructor when it deserializes, so after a round trip the lists hold only
        /// what the payload carried.
        /// </summary>
        public MigrationPage()
        {
            this.Controls = new List<MigrationCmsWebControl>();
            this.Permissions = new List<MigrationPermission>();
            this.Urls = new List<string>();
        }
    }

    
    /// <summary>
    /// Wraps a list of pages so a batch of them can travel as a single serialized object.
    /// </summary>
    [DataContract]
    public class MigrationPageGroup
    {
        [DataMember]
        public List<MigrationPage> Pages;
        public MigrationPageGroup()
        {
            this.Pages = new List<MigrationPage>();
        }
    }
}
