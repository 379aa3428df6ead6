/*
 * Pulls content from a remote migration export service over WCF and recreates it in the local
 * Sitefinity site. The module also installs a backend page that hosts the migration screen. At run
 * time the caller first runs CheckService, which builds and pings the shared export client. It
 * then calls DoMigration once per step key; each step fetches a list of item definitions, requests
 * every item's full data in turn, and passes it to a matching importer class. EndMigration sets
 * the home page, rewrites item URLs and closes the client. The steps share the logger, the
 * statistics counts and a cancel flag that is re-read from a file after each imported item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Web;
using System.Web.Security;
using System.Xml;
using Migration.Classes;
using Migration.Migration;
using Telerik.Sitefinity;
using Telerik.Sitefinity.Abstractions;
using Telerik.Sitefinity.Configuration;
using Telerik.Sitefinity.Data;
using Telerik.Sitefinity.Fluent;
using Telerik.Sitefinity.Fluent.Pages;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Libraries.Model;
using Telerik.Sitefinity.Modules.Pages;
using Telerik.Sitefinity.Modules.Pages.Configuration;
using Telerik.Sitefinity.Model;
using Telerik.Sitefinity.Pages.Model;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;
using Telerik.Sitefinity.Services;
using Telerik.Sitefinity.Services.Migration;
using Telerik.Sitefinity.Taxonomies;
using Telerik.Sitefinity.Taxonomies.Model;
using Migration.PublicControls;

namespace Migration
{
    /// <summary>
    /// Sitefinity module with no managers and no configuration section. It keeps one export client
    /// between calls, so a single instance must see CheckService, then the DoMigration calls, then
    /// EndMigration, in that order.
    /// </summary>
    public class MigrationModule : ModuleBase
    {
        #region Properties
        /// <summary>
        /// Used in Install as the name, URL name, title and "ModuleName" attribute of both backend
        /// pages.
        /// </summary>
        public const string ModuleName = "Migration";

        /// <summary>
        /// Created by InitServiceClient. It stays null until CheckService has run, so any import
        /// step called before that fails with a NullReferenceException on the first service call.
        /// </summary>
        MigrationExportServiceClient m_ExportClient;

        /// <summary>
        /// Maps step keys to import methods. DoMigration rebuilds it on every call.
        /// </summary>
        Dictionary<string, DelegateMigrationMethod> m_ImportMethods;
        
        /// <summary>
        /// Filled by ImportContentProviders from the service reply and read only by that method's
        /// loop.
        /// </summary>
        List<MigrationProvider> m_MigrationContentProviders;

        /// <summary>
        /// Reused by GetFaultMessageDetails for every fault. Each LoadXml call replaces the
        /// previous content, so nothing carries over between faults.
        /// </summary>
        XmlDocument m_XmlDocument;
        /// <summary>
        /// Holds the "ex" prefix that the fault XPath queries depend on; it is bound to this
        /// document's name table in the constructor.
        /// </summary>
        XmlNamespaceManager m_XmlNamespaceManager;
        #endregion
        /// <summary>
        /// Returning null means the module registers no data managers of its own.
        /// </summary>
        public override Type[] Managers
        {
            get { return null; }
        }


        

        /// <summary>
        /// Initializes the module.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public override void Initialize(ModuleSettings settings)
        {
            // No module-specific setup is done here; everything is created in Install.
            base.Initialize(settings);
        }

        /// <summary>
        /// Fixed id, so Install can find the landing page on a later run and skip creating it
        /// again.
        /// </summary>
        public static readonly Guid landingPageId = new Guid("7994C8E1-6C95-4ECD-AFEA-E436ECF61A0D");
        /// <summary>
        /// Fixed id of the hidden child page that holds the migration control; Install looks it up
        /// by this value for the same reason.
        /// </summary>
        public static readonly Guid subPageId = new Guid("ADF63708-1931-4794-BC7E-49E27C05CD0C");

        /// <summary>
        /// Gets the Id of the landing page of the module
        /// </summary>
        /// <value>The landing page id.</value>
        public override Guid LandingPageId
        {
            get
            {
                return landingPageId;
            }
        }

        /// <summary>
        /// Gets the Id of the landing page that is referenced in the navigation
        /// </summary>
        public Guid SubPageId
        {
            get
            {
                return subPageId;
            }
        }


        #region Install
        /// <summary>
        /// Safe to run more than once only because each page is created only when a lookup by its
        /// fixed id finds nothing. A page that already exists is left as it is.
        /// </summary>
        public override void Install(SiteInitializer initializer)
        {
            using (var sf = App.WorkWith())
            {
                var pageManager = sf.Page().PageManager;
                // Turned on so that the page creation below runs without the permission checks
                // that would apply to the current user.
                pageManager.Provider.SuppressSecurityChecks = true;

                // The built-in modules node becomes the parent of the landing page group.
                var modulesNode = sf.Page(SiteInitializer.ModulesNodeId).Get();


                // SingleOrDefault yields null when no page has this id, which triggers creation.
                // It would throw if more than one matched.
                var landingPage = sf.Pages().Where((PageNode p) => p.Id == LandingPageId).Get().SingleOrDefault();
                if (landingPage == null)
                {
                    // A page group acts as a container node in navigation. It is shown there and
                    // its only child is the standard page created below.
                    sf.Page().CreateNewPageGroup(modulesNode, LandingPageId).Do((PageNode p) =>
                        {
                            p.Name = ModuleName;
                            p.UrlName = ModuleName;
                            p.ShowInNavigation = true;
                            p.Attributes["ModuleName"] = ModuleName;
                            p.Title = ModuleName;
                            p.UrlName = ModuleName;
                        });
                }


                // Same existence check as above, for the child page.
                var subPage = sf.Pages().Where((PageNode p) => p.Id == SubPageId).Get().SingleOrDefault();
                if (subPage == null)
                {
                    // The new page is created under the landing group and hidden from navigation.
                    // It is then checked out as a draft, given the backend template and the
                    // overview control, and published. These calls must run in this order because
                    // the template and the control can only be set on the draft.
                    sf.Page().CreateNewStandardPage(LandingPageId, SubPageId).Do((PageNode p) =>
                    {
                        p.Name = ModuleName;
                        p.UrlName = ModuleName;
                        p.Description = "Migration Tool";
                        p.ShowInNavigation = false;
                        p.Attributes["ModuleName"] = ModuleName;
                    }).CheckOut().Do(draft =>
                        {
                            // If no template is named "DefaultBackend", SingleOrDefault returns
                            // null and reading Id throws, so install fails on a site without that
                            // template.
                            draft.TemplateId = sf.Page().PageManager.GetTemplates().Where(t => t.Name == "DefaultBackend").SingleOrDefault().Id;

                        }).Control().CreateNew(new BackendOverviewControl(), "Content").Done().Publish();
                }
            }
        }
        #endregion
        
        
        /// <summary>
        /// Null means the module has no configuration section.
        /// </summary>
        protected override ConfigSection GetModuleConfig()
        {
            return null;
        }

        /// <summary>
        /// Nothing is migrated between module versions; an upgrade leaves the installed pages as
        /// they are.
        /// </summary>
        public override void Upgrade(Telerik.Sitefinity.Abstractions.SiteInitializer initializer, Version upgradeFrom)
        {
        }

        

        #region Constructors


        /// <summary>
        /// Prepares the XML document and namespace manager once, so each fault message can be
        /// parsed without new setup.
        /// </summary>
        public MigrationModule()
        {
            m_XmlDocument = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities referenced by the
            // fault XML.
            m_XmlDocument.XmlResolver = null;
            m_XmlNamespaceManager = new XmlNamespaceManager(m_XmlDocument.NameTable);
            // Binds the "ex" prefix to the data-contract namespace of System.ServiceModel, where
            // WCF places ExceptionDetail elements. The XPath queries in GetFaultMessageDetails use
            // this prefix.
            m_XmlNamespaceManager.AddNamespace("ex", "http://schemas.datacontract.org/2004/07/System.ServiceModel");
        }
        #endregion


        #region Private Methods

        /// <summary>
        /// Sets the shared cancel flag from a marker file. The flag is first cleared, so it is true
        /// only while the file exists and holds exactly "CANCELLED". Example: content "CANCELLED"
        /// gives true; "CANCELLED" followed by a line break, or "cancelled", gives false because
        /// there is no trimming or case folding.
        /// </summary>
        private void CheckIfMigrationCancelled()
        {
            MigrationSettings.MigrationCancelled = false;

            // Resolves the path through the current HTTP request, so this works only while a
            // request context exists.
            string migrationCancelLogFilePath = HttpContext.Current.Server.MapPath("~/App_Data/Sitefinity/Logs/MigrationCancel.txt");
            if (File.Exists(migrationCancelLogFilePath))
            {
                // FileShare.ReadWrite lets the file be opened even while another process or
                // request holds it open for writing.
                FileStream fileStream = new FileStream(migrationCancelLogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                StreamReader streamReader = new StreamReader(fileStream);
                string value = streamReader.ReadToEnd();
                // Closing the reader also closes the underlying file stream.
                streamReader.Close();
                if (value == "CANCELLED")
                    MigrationSettings.MigrationCancelled = true;
            }
        }

        /// <summary>
        /// Turns a fault reply into a two-entry dictionary. The keys "Message" and "StackTrace" are
        /// always present, so callers can index them directly.
        /// </summary>
        private Dictionary<string, string> GetFaultMessageDetails(Message m)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();

            // The message's string form is the full SOAP envelope, which the XPath queries then
            // search.
            m_XmlDocument.LoadXml(m.ToString());
            
            // The leading "//" finds ExceptionDetail anywhere in the envelope. It is present only
            // when the service sends exception details with its faults.
            XmlNode faultMessage = m_XmlDocument.SelectSingleNode("//ex:ExceptionDetail/ex:Message", m_XmlNamespaceManager);
            XmlNode faultStackTrace = m_XmlDocument.SelectSingleNode("//ex:ExceptionDetail/ex:StackTrace", m_XmlNamespaceManager);

            // A missing node becomes an empty string rather than null, so the log lines built from
            // the result always format cleanly.
            d["Message"] = faultMessage != null ? faultMessage.InnerText : String.Empty;
            d["StackTrace"] = faultStackTrace != null ? faultStackTrace.InnerText : String.Empty;

            return d;
        }

        /// <summary>
        /// Builds the export client for the given source site and checks it with a Ping. It returns
        /// false after logging the cause, and leaves m_ExportClient set even on failure so
        /// CheckService can abort it.
        /// </summary>
        private bool InitServiceClient(string sourceUrl)
        {
            // Ensures exactly one separator before the service file name. For example, "site" and
            // "site/" both become "site/MigrationExportService.svc".
            if (!sourceUrl.EndsWith("/"))
                sourceUrl = sourceUrl + "/";

            // Each TimeSpan(1, 0, 0) is one hour. The size and quota limits are raised to
            // int.MaxValue so large lists, long strings and library file contents are not rejected
            // by the default binding limits.
            BasicHttpBinding serverBinding = new BasicHttpBinding()
            {
                OpenTimeout = new TimeSpan(1, 0, 0),
                ReceiveTimeout = new TimeSpan(1, 0, 0),
                SendTimeout = new TimeSpan(1, 0, 0),
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
                ReaderQuotas =
                {
                    MaxStringContentLength = int.MaxValue,
                    MaxArrayLength = int.MaxValue
                }

            };
            EndpointAddress address = new EndpointAddress(sourceUrl + "MigrationExportService.svc");
            m_ExportClient = new MigrationExportServiceClient(serverBinding, address);

            try
            {
                // The first real round trip; a failure here reports the source site as unreachable
                // before any import step runs.
                m_ExportClient.Ping();
            }
            catch (System.TimeoutException)
            {
                MigrationLogger.AppendLogMessage("<b class=\"ErrorMessage\">Migration export service exists but timed out.</b>");

                return false;
            }
            // exception due to the real port missing or because the service is not running
            catch (System.ServiceModel.EndpointNotFoundException)
            {
                MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Error:</b> Could not find <b>{0}</b> on the source site.<br/>", address.Uri.AbsoluteUri));

                return false;
            }

            catch (System.ServiceModel.CommunicationException ce) //catch any generic communication exception that did not fit the previous two cathces
            {
                MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Error:</b> Could not find <b>{0}</b> on the source site.<br/>Error details:<br/><pre>{1}</pre>", address.Uri.AbsoluteUri, ce.Message));

                return false;

            }
           
            return true;
        }

        #region Content
        /// <summary>
        /// Fetches item counts from the source site. It returns null after logging on a timeout, a
        /// communication error, a fault reply or a body that cannot be deserialized, so callers
        /// must check for null before using the counts.
        /// </summary>
        public MigrationItemStatistics GetContentStatistics()
        {
            MigrationLogger.AppendLogMessage("<b>Getting content counts...</b><br/><br/>");

            Message messageWebMethodResult;

            try
            {
                messageWebMethodResult = m_ExportClient.GetMigrationStatistics();
            }
            catch (System.TimeoutException)
            {
                MigrationLogger.AppendLogMessage("<b class=\"ErrorMessage\">Service timed out</b><br/>");
                return null;
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Communication error:</b><br/><pre>{0}<br/>{1}</pre>", ce.Message, ce.StackTrace));

                return null;
            }
            
            // The contract returns raw Message objects, so a service-side error can arrive as a
            // reply with IsFault set rather than as an exception.
            if (messageWebMethodResult.IsFault)
            {
                Dictionary<string, string> faultMessage = GetFaultMessageDetails(messageWebMethodResult);
                MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Error retrieving content counts:</b><br/><pre>{0}<br/>{1}</pre>", faultMessage["Message"], faultMessage["StackTrace"]));

                return null;
            }
            else
            {
                try
                {
                    // GetBody reads the message body, which can be read only once per Message
                    // instance.
                    return messageWebMethodResult.GetBody<MigrationItemStatistics>();
                }
                catch (SerializationException se)
                {
                    MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Failed with exception:</b><br/><pre>{0}<br/>{1}</pre>", se.Message, se.StackTrace));

                    return null;
                }
            }
        }
        #endregion

        #region Calling Web Methods
        /// <summary>
        /// Shared wrapper for list calls that take no argument. It returns the reply, or null after
        /// logging a timeout, a communication error or a fault. The retrievedContent text is
        /// inserted into the fault log line, for example "Error retrieving users:".
        /// </summary>
        private Message CallWebMethod(DelegateNoParameterWebMethod callMethod, string retrievedContent)
        {
            Message messageWebMethodResult;

            try
            {
                // Any exception other than the two caught below escapes to the import step, which
                // does not catch it either.
                messageWebMethodResult = callMethod();
            }
            catch (System.TimeoutException)
            {
                MigrationLogger.AppendLogMessage("<b class=\"ErrorMessage\">Service timed out</b><br/>");
                return null;
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Communication error:</b><br/><pre>{0}<br/>{1}</pre>", ce.Message, ce.StackTrace));

                return null;
            }
            
            if (messageWebMethodResult.IsFault)
            {
                Dictionary<string, string> faultMessage = GetFaultMessageDetails(messageWebMethodResult);
                MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Error retrieving {0}:</b><br/><pre>{1}<br/>{2}</pre>", retrievedContent, faultMessage["Message"], faultMessage["StackTrace"]));

                return null;
            }
            else
                return messageWebMethodResult;
        }

        /// <summary>
        /// Same wrapper for calls that take a request message. Every per-item import goes through
        /// this overload.
        /// </summary>
        private Message CallWebMethod(DelegateOneParameterWebMethod callMethod, Message param, string retrievedContent)
        {
            Message messageWebMethodResult;

            try
            {
                messageWebMethodResult = callMethod(param);
            }
            catch (System.TimeoutException)
            {
                MigrationLogger.AppendLogMessage("<b class=\"ErrorMessage\">Service timed out</b><br/>");
                return null;
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Communication error:</b><br/><pre>{0}<br/>{1}</pre>", ce.Message, ce.StackTrace));

                return null;
            }

            if (messageWebMethodResult.IsFault)
            {
                Dictionary<string, string> faultMessage = GetFaultMessageDetails(messageWebMethodResult);
                MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Error retrieving {0}:</b><br/><pre>{1}<br/>{2}</pre>", retrievedContent, faultMessage["Message"], faultMessage["StackTrace"]));

                return null;
            }
            else
                return messageWebMethodResult;
        }
        #endregion

        #region Taxonomies
        /// <summary>
        /// Fetches all roles in one call and imports them as a batch. Unlike the per-item steps, it
        /// has no cancellation check, and any importer exception ends the step with false.
        /// </summary>
        private bool ImportRoles()
        {
            // The count in the log comes from MigrationStatistics, not from the list returned
            // below, so the two can differ.
            MigrationLogger.AppendLogMessage(String.Format("<b>Importing {0} role(s)...</b><br/>", MigrationStatistics.RolesCount));

            // Passing the method group lets CallWebMethod invoke the client call inside its own
            // error handling.
            Message messageWebMethodResult = CallWebMethod(m_ExportClient.GetRoles, "role(s)");

            if (messageWebMethodResult == null) return false;

            List<MigrationRole> roleDtoList;

            try
            {
                roleDtoList = messageWebMethodResult.GetBody<List<MigrationRole>>();
            }
            catch (SerializationException se)
            {
                MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Failed with exception:</b><br/><pre>{0}<br/>{1}</pre>", se.Message, se.StackTrace));

                return false;
            }

            try
            {
                // Any failure inside the batch import is logged once, and the whole role step
                // reports failure.
                MigrationRoles.ImportRoles(roleDtoList);
            }
            catch (Exception e)
            {
                MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Error migrating roles:</b><br/><pre>{0}<br/>{1}</pre>", e.Message, e.StackTrace));
                MigrationLogger.AppendNewLine();

                return false;
            }
            MigrationLogger.AppendNewLine();

            return true;
        }
        #endregion

        #region Users
        /// <summary>
        /// Two-phase import: it first fetches the list of user definitions, then fetches and
        /// imports each user. A failed fetch or an unreadable body stops the step with false. An
        /// importer exception only skips that user. A cancel request ends the step with true, so a
        /// cancelled run is not reported as a failure.
        /// </summary>
        private bool ImportUsers()
        {
            MigrationLogger.AppendLogMessage(String.Format("<b>Importing {0} user(s)...</b><br/>", MigrationStatistics.UsersCount));

            Message messageWebMethodResult = CallWebMethod(m_ExportClient.GetUsersList, "users");

            if (messageWebMethodResult == null) return false;

            List<MigrationItemContentDefinition> migrationItemDefinitionList;

            try
            {
                migrationItemDefinitionList = messageWebMethodResult.GetBody<List<MigrationItemContentDefinition>>();  
            }
            catch (SerializationException se)
            {
                MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Failed with exception:</b><br/><pre>{0}<br/>{1}</pre>", se.Message, se.StackTrace));

                return false;
            }

            foreach (MigrationItemContentDefinition contentDefinition in migrationItemDefinitionList)
            {
                // Each definition is sent back as the request body of the single-user call.
                // Reusing the list reply's Version keeps the SOAP and addressing version in line
                // with the binding. The action string names the service operation.
                Message serviceMethodArgument = Message.CreateMessage(messageWebMethodResult.Version, "http://tempuri.org/IMigrationExportService/GetSingleUser", contentDefinition);

                Message messageUserResult = CallWebMethod(m_ExportClient.GetSingleUser, serviceMethodArgument, "user");

                // One failed fetch abandons the remaining users, unlike an import error, which
                // continues with the next one.
                if (messageUserResult == null)
                    return false;

                MigrationUser userDto;

                try
                {
                    userDto = messageUserResult.GetBody<MigrationUser>();
                }
                catch (SerializationException se)
                {
                    MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Failed with exception:</b><br/><pre>{0}<br/>{1}</pre>", se.Message, se.StackTrace));

                    return false;
                }
                
                try
                {
                    MigrationUsers.ImportUser(userDto);
                }
                catch (Exception e)
                {
                    // Example: with three users, if the second one's import throws, this line logs
                    // its username and the loop moves on to fetch the third.
                    MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Error migrating user {0}:</b><br/><pre>{1}<br/>{2}</pre>", userDto.Username, e.Message, e.StackTrace));
                    MigrationLogger.AppendNewLine();

                    // Skipping with continue also bypasses the cancellation check, so a cancel
                    // request is noticed only after the next user that imports without error.
                    continue;
                }

                MigrationLogger.AppendNewLine();

                // Re-reads the marker file after each successful user, so a cancel takes effect
                // between items rather than in the middle of one.
                CheckIfMigrationCancelled();
                if(MigrationSettings.MigrationCancelled)
                {
                    MigrationLogger.AppendLogMessage("<br/><b>Migration cancelled.</b>");

                    return true;
                }
            }
            MigrationLogger.AppendNewLine();
            
            return true;
        }
        #endregion

        #region MetaData
        /// <summary>
        /// Fetches the content providers with their metadata definitions and imports each
        /// provider's fields. The list is kept in m_MigrationContentProviders. Errors and
        /// cancellation follow the same rules as the user step, but no per-item fetch is needed
        /// because the list already carries the full data.
        /// </summary>
        private bool ImportContentProviders()
        {
            MigrationLogger.AppendLogMessage("<b>Importing metadata definitions...</b><br/>");

            Message messageWebMethodResult = CallWebMethod(m_ExportClient.GetContentProviders, "metaData definitions");

            if (messageWebMethodResult == null) return false;
            
            try
            {
                m_MigrationContentProviders = messageWebMethodResult.GetBody<List<MigrationProvider>>();
            }
            catch (SerializationException se)
            {
                MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Failed with exception:</b><br/><pre>{0}<br/>{1}</pre>", se.Message, se.StackTrace));

                return false;
            }
            
            foreach(MigrationProvider migrationContentProvider in m_MigrationContentProviders)
            {
                try
                {
                    // An exception for one provider is logged with that provider's name, and the
                    // loop continues with the next provider.
                    MigrationMetaDataDefinitions.ImportMetaDataFields(migrationContentProvider);
                }
                catch (Exception e)
                {
                    MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Error importing metadata definitions for {0}:</b><br/><pre>{1}<br/>{2}</pre>", migrationContentProvider.Name, e.Message, e.StackTrace));
                    MigrationLogger.AppendNewLine();

                    continue;
                }
                MigrationLogger.AppendNewLine();

                CheckIfMigrationCancelled();
                if (MigrationSettings.MigrationCancelled)
                {
                    MigrationLogger.AppendLogMessage("<br/><b>Migration cancelled.</b>");

                    return true;
                }
            }
            MigrationLogger.AppendNewLine();
            
            return true;
        }
        #endregion

        #region Content
        #region GenericContent
        /// <summary>
        /// Same two-phase pattern as ImportUsers, with each item's body read as
        /// MigrationGenericContent.
        /// </summary>
        private bool ImportGenericContent()
        {
            MigrationLogger.AppendLogMessage(String.Format("<b>Importing {0} generic content(s)...</b><br/>", MigrationStatistics.GenericContentsCount));

            Message messageWebMethodResult = CallWebMethod(m_ExportClient.GetGenericContentList, "generic content");

            if (messageWebMethodResult == null) return false;

            List<MigrationItemContentDefinition> migrationItemDefinitionList;
            
            try
            {
                migrationItemDefinitionList = messageWebMethodResult.GetBody<List<MigrationItemContentDefinition>>();
            }
            catch (SerializationException se)
            {
                MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Failed with exception:</b><br/><pre>{0}<br/>{1}</pre>", se.Message, se.StackTrace));

                return false;
            }

            foreach (MigrationItemContentDefinition contentDefinition in migrationItemDefinitionList)
            {
                // Builds the per-item request from the list entry; the action must match the
                // single generic content operation of the service.
                Message serviceMethodArgument = Message.CreateMessage(messageWebMethodResult.Version, "http://tempuri.org/IMigrationExportService/GetSingleGenericContent", contentDefinition);

                Message messageGenericContentResult = CallWebMethod(m_ExportClient.GetSingleGenericContent, serviceMethodArgument, "generic content");

                // A failed fetch ends the whole step with false, and the remaining items are not
                // imported.
                if (messageGenericContentResult == null) return false;
                
                MigrationGenericContent genericContentData;

                try
                {
                    genericContentData = messageGenericContentResult.GetBody<MigrationGenericContent>();
                }
                catch (SerializationException se)
                {
                    MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Failed with exception:</b><br/><pre>{0}<br/>{1}</pre>", se.Message, se.StackTrace));

                    return false;
                }

                try
                {
                    MigrationGenericContents.ImportGenericContent(genericContentData);
                }
                catch (Exception e)
                {
                    // No item name is available here, so the log line holds only the exception
                    // text.
                    MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Error migrating generic content:</b><br/><pre>{0}<br/>{1}</pre>", e.Message, e.StackTrace));
                    MigrationLogger.AppendNewLine();

                    continue;
                }
                MigrationLogger.AppendNewLine();

                CheckIfMigrationCancelled();
                if (MigrationSettings.MigrationCancelled)
                {
                    MigrationLogger.AppendLogMessage("<br/><b>Migration cancelled.</b>");

                    return true;
                }
            }
            MigrationLogger.AppendNewLine();

            return true;
        }
        #endregion

        #region News
        /// <summary>
        /// Same two-phase pattern as the generic content step. Each news item's body is also read
        /// as MigrationGenericContent and then passed to the news importer.
        /// </summary>
        private bool ImportNews()
        {
            MigrationLogger.AppendLogMessage(String.Format("<b>Importing {0} news...</b><br/>", MigrationStatistics.NewsCount));

            Message messageWebMethodResult = CallWebMethod(m_ExportClient.GetNewsList, "news");

            if (messageWebMethodResult == null) return false;

            List<MigrationItemContentDefinition> migrationItemDefinitionList;
            
            try
            {
                migrationItemDefinitionList = messageWebMethodResult.GetBody<List<MigrationItemContentDefinition>>();
            }
            catch (SerializationException se)
            {
                MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Failed with exception:</b><br/><pre>{0}<br/>{1}</pre>", se.Message, se.StackTrace));

                return false;
            }

            foreach (MigrationItemContentDefinition contentDefinition in migrationItemDefinitionList)
            {
                // The action here targets the single-news operation, and the definition sent is
                // the one from the news list.
                Message serviceMethodArgument = Message.CreateMessage(messageWebMethodResult.Version, "http://tempuri.org/IMigrationExportService/GetSingleNews", contentDefinition);

                Message messageNewsResult = CallWebMethod(m_ExportClient.GetSingleNews, serviceMethodArgument, "news");

                if (messageNewsResult == null) return false;
                
                MigrationGenericContent newsData;

                try
                {
                    newsData = messageNewsResult.GetBody<MigrationGenericContent>();
                }
                catch (SerializationException se)
                {
                    MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Failed with exception:</b><br/><pre>{0}<br/>{1}</pre>", se.Message, se.StackTrace));

                    return false;
                }

                try
                {
                    MigrationNews.ImportNews(newsData);
                }
                catch (Exception e)
                {
                    MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Error migrating news:</b><br/><pre>{0}<br/>{1}</pre>", e.Message, e.StackTrace));
                    MigrationLogger.AppendNewLine();

                    continue;
                }
                MigrationLogger.AppendNewLine();

                CheckIfMigrationCancelled();
                if (MigrationSettings.MigrationCancelled)
                {
                    MigrationLogger.AppendLogMessage("<br/><b>Migration cancelled.</b>");

                    return true;
                }
            }
            MigrationLogger.AppendNewLine();

            return true;
        }
        #endregion

        #region Blogs
        /// <summary>
        /// Fetches the blog list, then each blog with its data, and imports it. The error and
        /// cancel rules match the other per-item steps. This step, like the template and page
        /// steps, adds no closing blank line to the log.
        /// </summary>
        private bool ImportBlogs()
        {
            // Both counts come from MigrationStatistics; a blog reply's posts are handled inside
            // the blog importer.
            MigrationLogger.AppendLogMessage(String.Format("<b>Importing {0} blog(s) with {1} blog post(s)...</b><br/>", MigrationStatistics.BlogsCount, MigrationStatistics.BlogPostsCount));

            Message messageWebMethodResult = CallWebMethod(m_ExportClient.GetBlogsList, "blogs");

            if (messageWebMethodResult == null) return false;

            List<MigrationItemContentDefinition> migrationItemDefinitionList;

            try
            {
                migrationItemDefinitionList = messageWebMethodResult.GetBody<List<MigrationItemContentDefinition>>();
            }
            catch (SerializationException se)
            {
                MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Failed with exception:</b><br/><pre>{0}<br/>{1}</pre>", se.Message, se.StackTrace));

                return false;
            }
            foreach (MigrationItemContentDefinition contentDefinition in migrationItemDefinitionList)
            {
                Message serviceMethodArgument = Message.CreateMessage(messageWebMethodResult.Version, "http://tempuri.org/IMigrationExportService/GetSingleBlog", contentDefinition);

                Message messageBlogResult = CallWebMethod(m_ExportClient.GetSingleBlog, serviceMethodArgument, "blog");

                if (messageBlogResult == null) return false;

                MigrationBlog blogData;

                try
                {
                    blogData = messageBlogResult.GetBody<MigrationBlog>();
                }
                catch (SerializationException se)
                {
                    MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Failed with exception:</b><br/><pre>{0}<br/>{1}</pre>", se.Message, se.StackTrace));

                    return false;
                }
                
                try
                {
                    // Each blog is imported as one unit, so an exception here skips that blog
                    // together with whatever the importer would have handled for it.
                    MigrationBlogs.ImportBlog(blogData);
                }
                catch (Exception e)
                {
                    MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Error migrating blog:</b><br/><pre>{0}<br/>{1}</pre>", e.Message, e.StackTrace));
                    MigrationLogger.AppendNewLine();

                    continue;
                }
                MigrationLogger.AppendNewLine();

                CheckIfMigrationCancelled();
                if (MigrationSettings.MigrationCancelled)
                {
                    MigrationLogger.AppendLogMessage("<br/><b>Migration cancelled.</b>");

                    return true;
                }
            }

            return true;
        }
        #endregion

        #region Events
        /// <summary>
        /// Same two-phase pattern for events, with each body read as MigrationEvent.
        /// </summary>
        private bool ImportEvents()
        {
            MigrationLogger.AppendLogMessage(String.Format("<b>Importing {0} event(s)...</b><br/>", MigrationStatistics.EventsCount));

            Message messageWebMethodResult = CallWebMethod(m_ExportClient.GetEventsList, "events");

            if (messageWebMethodResult == null) return false;

            List<MigrationItemContentDefinition> migrationItemDefinitionList;
            
            try
            {
                migrationItemDefinitionList = messageWebMethodResult.GetBody<List<MigrationItemContentDefinition>>();
            }
            catch (SerializationException se)
            {
                MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Failed with exception:</b><br/><pre>{0}<br/>{1}</pre>", se.Message, se.StackTrace));

                return false;
            }

            foreach (MigrationItemContentDefinition contentDefinition in migrationItemDefinitionList)
            {
                // The request carries the definition from the events list; the action targets the
                // single-event operation.
                Message serviceMethodArgument = Message.CreateMessage(messageWebMethodResult.Version, "http://tempuri.org/IMigrationExportService/GetSingleEvent", contentDefinition);

                Message messageEventResult = CallWebMethod(m_ExportClient.GetSingleEvent, serviceMethodArgument, "event");

                if (messageEventResult == null) return false;

                MigrationEvent eventData;

                try
                {
                    eventData = messageEventResult.GetBody<MigrationEvent>();
                }
                catch (SerializationException se)
                {
                    MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Failed with exception:</b><br/><pre>{0}<br/>{1}</pre>", se.Message, se.StackTrace));

                    return false;
                }

                try
                {
                    MigrationEvents.ImportEvent(eventData);
                }
                catch (Exception e)
                {
                    MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Error migrating event:</b><br/><pre>{0}<br/>{1}</pre>", e.Message, e.StackTrace));
                    MigrationLogger.AppendNewLine();

                    continue;
                }
                MigrationLogger.AppendNewLine();

                CheckIfMigrationCancelled();
                if (MigrationSettings.MigrationCancelled)
                {
                    MigrationLogger.AppendLogMessage("<br/><b>Migration cancelled.</b>");

                    return true;
                }
            }
            MigrationLogger.AppendNewLine();

            return true;
        }
        #endregion

        #region Libraries
        /// <summary>
        /// Same two-phase pattern for libraries. A library already present locally under the same
        /// id is skipped before any fetch, so running this step again does not re-download existing
        /// libraries.
        /// </summary>
        private bool ImportLibraries()
        {
            MigrationLogger.AppendLogMessage(String.Format("<b>Importing {0} image, {1} document and {2} video libraries...</b><br/>", MigrationStatistics.ImageLibrariesCount, MigrationStatistics.DocumentLibrariesCount, MigrationStatistics.VideoLibrariesCount));

            Message messageWebMethodResult = CallWebMethod(m_ExportClient.GetLibrariesList, "libraries");

            if (messageWebMethodResult == null) return false;

            List<MigrationItemContentDefinition> migrationItemDefinitionList;
            
            try
            {
                migrationItemDefinitionList = messageWebMethodResult.GetBody<List<MigrationItemContentDefinition>>();
            }
            catch (SerializationException se)
            {
                MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Failed with exception:</b><br/><pre>{0}<br/>{1}</pre>", se.Message, se.StackTrace));

                return false;
            }

            foreach (MigrationItemContentDefinition contentDefinition in migrationItemDefinitionList)
            {
                // The lookup uses the source definition's id, so the match depends on imported
                // libraries keeping their source ids.
                Library library = MigrationLibraries.GetLibrary(contentDefinition.Id);

                if (library != null)
                {
                    // The skip message shows the existing local library's title, and the loop
                    // moves on without a cancellation check.
                    MigrationLogger.AppendLogMessage(String.Format("Skipping \"<b>{0}</b>\", already exists.<br/>", library.Title));
                    continue;
                }

                Message serviceMethodArgument = Message.CreateMessage(messageWebMethodResult.Version, "http://tempuri.org/IMigrationExportService/GetSingleLibrary", contentDefinition);

                Message messageLibraryResult = CallWebMethod(m_ExportClient.GetSingleLibrary, serviceMethodArgument, "library");

                if (messageLibraryResult == null) return false;
                
                MigrationLibrary libraryData;

                try
                {
                    libraryData = messageLibraryResult.GetBody<MigrationLibrary>();
                }
                catch (SerializationException se)
                {
                    MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Failed with exception:</b><br/><pre>{0}<br/>{1}</pre>", se.Message, se.StackTrace));

                    return false;
                }
                
                try
                {
                    // The library's TypeName is passed along so the importer can tell image,
                    // document and video libraries apart, matching the three counts logged above.
                    MigrationLibraries.ImportLibrary(libraryData, libraryData.TypeName);
                }
                catch (Exception e)
                {
                    MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Error migrating library:</b><br/><pre>{0}<br/>{1}</pre>", e.Message, e.StackTrace));
                    MigrationLogger.AppendNewLine();

                    continue;
                }
                MigrationLogger.AppendNewLine();

                CheckIfMigrationCancelled();
                if (MigrationSettings.MigrationCancelled)
                {
                    MigrationLogger.AppendLogMessage("<br/><b>Migration cancelled.</b>");

                    return true;
                }
            }
            MigrationLogger.AppendNewLine();

            return true;
        }
        #endregion

        #region Themes
        /// <summary>
        /// Fetches all themes in one call and imports them as a batch. The cancellation check runs
        /// once, after the batch, and only logs the cancel. The method returns true either way,
        /// because the work has already been done.
        /// </summary>
        private bool ImportThemes()
        {
            MigrationLogger.AppendLogMessage(String.Format("<b>Importing {0} theme(s)...</b><br/>", MigrationStatistics.ThemesCount));

            Message messageWebMethodResult = CallWebMethod(m_ExportClient.GetThemes, "themes");

            if (messageWebMethodResult == null) return false;

            List<MigrationTheme> themeDtoList;
            
            try
            {
                themeDtoList = messageWebMethodResult.GetBody<List<MigrationTheme>>();
            }
            catch (SerializationException se)
            {
                MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Failed with exception:</b><br/><pre>{0}<br/>{1}</pre>", se.Message, se.StackTrace));

                return false;
            }
            
            try
            {
                MigrationThemes.ImportThemes(themeDtoList);
            }
            catch (Exception e)
            {
                MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Error migrating themes:</b><br/><pre>{0}<br/>{1}</pre>", e.Message, e.StackTrace));
                MigrationLogger.AppendNewLine();

                return false;
            }
            MigrationLogger.AppendNewLine();

            CheckIfMigrationCancelled();
            if (MigrationSettings.MigrationCancelled)
            {
                MigrationLogger.AppendLogMessage("<br/><b>Migration cancelled.</b>");
            }

            return true;
        }
        #endregion

        #region Templates
        /// <summary>
        /// Same two-phase pattern for templates. The importer error message includes the template's
        /// name from the deserialized data.
        /// </summary>
        private bool ImportTemplates()
        {
            MigrationLogger.AppendLogMessage(String.Format("<b>Importing {0} template(s)...</b><br/>", MigrationStatistics.TemplatesCount));

            Message messageWebMethodResult = CallWebMethod(m_ExportClient.GetTemplatesList, "templates");

            if (messageWebMethodResult == null) return false;

            List<MigrationItemContentDefinition> migrationItemDefinitionList;
            
            try
            {
                migrationItemDefinitionList = messageWebMethodResult.GetBody<List<MigrationItemContentDefinition>>();
            }
            catch (SerializationException se)
            {
                MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Failed with exception:</b><br/><pre>{0}<br/>{1}</pre>", se.Message, se.StackTrace));

                return false;
            }

            foreach (MigrationItemContentDefinition contentDefinition in migrationItemDefinitionList)
            {
                // The per-item request targets the single-template operation, and the body is the
                // definition from the template list.
                Message serviceMethodArgument = Message.CreateMessage(messageWebMethodResult.Version, "http://tempuri.org/IMigrationExportService/GetSingleTemplate", contentDefinition);

                Message messageTemplateResult = CallWebMethod(m_ExportClient.GetSingleTemplate, serviceMethodArgument, "template");

                if (messageTemplateResult == null) return false;

                MigrationTemplate templateData;

                try
                {
                    templateData = messageTemplateResult.GetBody<MigrationTemplate>();
                }
                catch (SerializationException se)
                {
                    MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Failed with exception:</b><br/><pre>{0}<br/>{1}</pre>", se.Message, se.StackTrace));

                    return false;
                }

                try
                {
                    MigrationTemplates.ImportTemplate(templateData);
                }
                catch (Exception e)
                {
                    MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Error migrating template {0}:</b><br/><pre>{1}<br/>{2}</pre>", templateData.Name, e.Message, e.StackTrace));
                    MigrationLogger.AppendNewLine();

                    continue;
                }
                MigrationLogger.AppendNewLine();

                CheckIfMigrationCancelled();
                if (MigrationSettings.MigrationCancelled)
                {
                    MigrationLogger.AppendLogMessage("<br/><b>Migration cancelled.</b>");

                    return true;
                }
            }

            return true;
        }
        #endregion

        #region Pages
        /// <summary>
        /// Same two-phase pattern for pages. The list entries are page definitions rather than
        /// generic item definitions, and each reply is a page group.
        /// </summary>
        private bool ImportPages()
        {
            MigrationLogger.AppendLogMessage(String.Format("<b>Importing {0} page(s)...</b><br/>", MigrationStatistics.PagesCount));

            Message messageWebMethodResult = CallWebMethod(m_ExportClient.GetPagesList, "pages");

            if (messageWebMethodResult == null) return false;

            List<MigrationPageContentDefinition> migrationPageDefinitionList;
            
            try
            {
                migrationPageDefinitionList = messageWebMethodResult.GetBody<List<MigrationPageContentDefinition>>();
            }
            catch (SerializationException se)
            {
                MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Failed with exception:</b><br/><pre>{0}<br/>{1}</pre>", se.Message, se.StackTrace));

                return false;
            }

            foreach (MigrationPageContentDefinition contentDefinition in migrationPageDefinitionList)
            {
                // The page definition is sent as the request body of the single-page operation.
                Message serviceMethodArgument = Message.CreateMessage(messageWebMethodResult.Version, "http://tempuri.org/IMigrationExportService/GetSinglePage", contentDefinition);

                Message messagePageResult = CallWebMethod(m_ExportClient.GetSinglePage, serviceMethodArgument, "page");

                if (messagePageResult == null) return false;

                MigrationPageGroup pageData;

                try
                {
                    pageData = messagePageResult.GetBody<MigrationPageGroup>();
                }
                catch (SerializationException se)
                {
                    MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Failed with exception:</b><br/><pre>{0}<br/>{1}</pre>", se.Message, se.StackTrace));

                    return false;
                }

                try
                {
                    MigrationPages.ImportPage(pageData);
                }
                catch (Exception e)
                {
                    // The log reads the first entry of Pages, so a page group is expected to hold
                    // at least one page for this message to be built.
                    MigrationLogger.AppendLogMessage(String.Format("<b class=\"ErrorMessage\">Error migrating page {0}:</b><br/><pre>{1}<br/>{2}</pre>", pageData.Pages[0].MenuName, e.Message, e.StackTrace));
                    MigrationLogger.AppendNewLine();

                    continue;
                }
                
                MigrationLogger.AppendNewLine();

                CheckIfMigrationCancelled();
                if (MigrationSettings.MigrationCancelled)
                {
                    MigrationLogger.AppendLogMessage("<br/><b>Migration cancelled.</b>");

                    return true;
                }
            }

            return true;
        }
        #endregion

        #endregion

        #endregion

        #region Public Methods
        
        /// <summary>
        /// On failure the client is aborted here. On success it stays open for DoMigration and
        /// EndMigration.
        /// </summary>
        public bool CheckService(string sourceUrl)
        {
            // Builds and pings the client; the result decides whether the client is kept or
            // aborted.
            bool serviceOk = InitServiceClient(sourceUrl);

            if (!serviceOk)
            {
                // Abort drops the channel without the close handshake, which is the only way to
                // release a client whose Ping failed.
                m_ExportClient.Abort();

                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs exactly one import step, chosen by key; the caller decides which steps run and in
        /// what order. The step's true/false result is discarded, so failures show up only in the
        /// log.
        /// </summary>
        public void DoMigration(string sourceUrl, string checkedModule)
        {
            // The keys must match checkedModule exactly, case included. For example,
            // "Migrate_News" runs ImportNews.
            this.m_ImportMethods = new Dictionary<string, DelegateMigrationMethod>()
            {
                {"Migrate_Roles", new DelegateMigrationMethod(ImportRoles)},
                {"Migrate_Users", new DelegateMigrationMethod(ImportUsers)},
                {"Migrate_MetaDataDefinitions", new DelegateMigrationMethod(ImportContentProviders)},
                {"Migrate_GenericContent", new DelegateMigrationMethod(ImportGenericContent)},
                {"Migrate_News", new DelegateMigrationMethod(ImportNews)},
                {"Migrate_Blogs", new DelegateMigrationMethod(ImportBlogs)},
                {"Migrate_Events", new DelegateMigrationMethod(ImportEvents)},
                {"Migrate_Libraries", new DelegateMigrationMethod(ImportLibraries)},
                {"Migrate_Themes", new DelegateMigrationMethod(ImportThemes)},
                {"Migrate_Templates", new DelegateMigrationMethod(ImportTemplates)},
                {"Migrate_Pages", new DelegateMigrationMethod(ImportPages)},
            };

            // A key not in the map throws KeyNotFoundException, and no step runs.
            m_ImportMethods[checkedModule]();
        }

        /// <summary>
        /// Finishing actions after all chosen steps have run. These actions work on local data
        /// only, and the service is not called again before the client is closed.
        /// </summary>
        public void EndMigration()
        {
            MigrationLogger.AppendLogMessage("<b>Performing post migration actions...</b>");
            MigrationLogger.AppendNewLine();
            MigrationLogger.AppendNewLine();

            // set home page
            if(MigrationSettings.HomePageId != Guid.Empty)
            {
                var configurationManager = ConfigManager.GetManager();
                var pagesConfig = configurationManager.GetSection<PagesConfig>();

                pagesConfig.HomePageId = MigrationSettings.HomePageId;
                // Without saving the section, the new home page id would not be stored in the
                // configuration.
                configurationManager.SaveSection(pagesConfig);
            }

            // rewrite generic content item urls
            string rewriteLogMessage = MigrationUrlRewriter.RewriteGenericContentItemsUrls();
            MigrationLogger.AppendLogMessage(rewriteLogMessage);
            MigrationLogger.AppendNewLine();

            // rewrite news urls
            rewriteLogMessage = MigrationUrlRewriter.RewriteNewsItemsUrls();
            MigrationLogger.AppendLogMessage(rewriteLogMessage);
            MigrationLogger.AppendNewLine();

            // rewrite blog item urls
            rewriteLogMessage = MigrationUrlRewriter.RewriteBlogItemsUrls();
            MigrationLogger.AppendLogMessage(rewriteLogMessage);
            MigrationLogger.AppendNewLine();

            // rewrite event item urls
            rewriteLogMessage = MigrationUrlRewriter.RewriteEventItemsUrls();
            MigrationLogger.AppendLogMessage(rewriteLogMessage);
            MigrationLogger.AppendNewLine();

            // rewrite template urls
            rewriteLogMessage = MigrationUrlRewriter.RewriteTemplateUrls();
            MigrationLogger.AppendLogMessage(rewriteLogMessage);
            MigrationLogger.AppendNewLine();

            // rewrite pages urls
            rewriteLogMessage = MigrationUrlRewriter.RewritePageUrls();
            MigrationLogger.AppendLogMessage(rewriteLogMessage);
            MigrationLogger.AppendNewLine();

            // After this close, a further DoMigration needs a fresh CheckService. A client faulted
            // by an earlier communication error can only be aborted.
            if (m_ExportClient.State == CommunicationState.Faulted)
                m_ExportClient.Abort();
            else
                m_ExportClient.Close();
        }
        #endregion

        #region Nested Types
        /// <summary>
        /// Matches the client's list methods, so a method group such as m_ExportClient.GetRoles
        /// converts to it for CallWebMethod.
        /// </summary>
        private delegate Message DelegateNoParameterWebMethod();
        /// <summary>
        /// Matches the client's single-item methods, which take the request message built from a
        /// definition.
        /// </summary>
        private delegate Message DelegateOneParameterWebMethod(Message param);
        /// <summary>
        /// Signature of every import step: true for success or cancel, false for a failure that
        /// stopped the step.
        /// </summary>
        private delegate bool DelegateMigrationMethod();
        #endregion
    }
}
