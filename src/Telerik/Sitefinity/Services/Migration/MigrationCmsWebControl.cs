using System;
using System.Runtime.Serialization;

namespace Telerik.Sitefinity.Services.Migration
{
    /// <summary>
    /// Transfer record for a control of a page or template: its placeholder and its type on the
    /// old site. The subtypes below carry what each kind of control holds; the KnownType list lets
    /// a template's Controls carry them too.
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
    public class MigrationCmsWebControl
    {
        [DataMember]
        public string PlaceHolder;

        [DataMember]
        public string TypeName;
    }

    /// <summary>
    /// A block of HTML.
    /// </summary>
    [DataContract]
    public class MigrationCmsGenericContent : MigrationCmsWebControl
    {
        [DataMember]
        public string Content;
    }

    /// <summary>
    /// An image.
    /// </summary>
    [DataContract]
    public class MigrationCmsImage : MigrationCmsWebControl
    {
        [DataMember]
        public string ImageUrl;

        [DataMember]
        public string AlternateText;
    }

    /// <summary>
    /// A gallery of an image library.
    /// </summary>
    [DataContract]
    public class MigrationCmsImageGallery : MigrationCmsWebControl
    {
        [DataMember]
        public Guid LibraryId;
    }

    /// <summary>
    /// A link.
    /// </summary>
    [DataContract]
    public class MigrationCmsDynamicHyperLink : MigrationCmsWebControl
    {
        [DataMember]
        public string NavigateUrl;

        [DataMember]
        public string Text;
    }

    /// <summary>
    /// A download list of a document library.
    /// </summary>
    [DataContract]
    public class MigrationCmsDownloadList : MigrationCmsWebControl
    {
        [DataMember]
        public Guid LibraryId;
    }

    /// <summary>
    /// A list of blog posts.
    /// </summary>
    [DataContract]
    public class MigrationCmsBlogPosts : MigrationCmsWebControl
    {
    }

    /// <summary>
    /// A list of generic content.
    /// </summary>
    [DataContract]
    public class MigrationCmsContentView : MigrationCmsWebControl
    {
    }

    /// <summary>
    /// A list of events.
    /// </summary>
    [DataContract]
    public class MigrationCmsEventsView : MigrationCmsWebControl
    {
    }

    /// <summary>
    /// A list of news.
    /// </summary>
    [DataContract]
    public class MigrationCmsNewsView : MigrationCmsWebControl
    {
    }

    /// <summary>
    /// A user control, by its application-relative path.
    /// </summary>
    [DataContract]
    public class MigrationCmsAscxControl : MigrationCmsWebControl
    {
        [DataMember]
        public string Path;
    }
}
