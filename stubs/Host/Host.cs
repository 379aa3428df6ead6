// Stand-in for the host CMS's web application: the part that starts the module, shows its backend
// page and gives WCF calls the request context that the real host gives them. Not the host's code.
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using Migration;
using Telerik.Sitefinity.Abstractions;
using Telerik.Sitefinity.Modules.Pages;
using Telerik.Sitefinity.Pages.Model;
using Telerik.Sitefinity.Services;

namespace Host
{
    /// <summary>
    /// At application start the host starts the module and installs it.
    /// </summary>
    public class HostApplication : HttpApplication
    {
        protected void Application_Start()
        {
            MigrationModule module = new MigrationModule();
            module.Initialize(new ModuleSettings());
            module.Install(new SiteInitializer());
        }
    }

    /// <summary>
    /// The module's backend page: the controls that Install put on it, in their placeholders.
    /// </summary>
    public class BackendPage : Page
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            PageManager pageManager = PageManager.GetManager();
            Guid subPageId = new MigrationModule().SubPageId;
            PageNode node = pageManager.GetPageNodes().Single(n => n.Id == subPageId);
            foreach (PageControl control in node.Page.Controls)
                FindControl(control.PlaceHolder).Controls.Add(pageManager.LoadControl(control, this));
        }
    }

    /// <summary>
    /// Gives each service call an HttpContext mapped under the site root, which Mono's WCF
    /// leaves null, and gives a void call's empty reply a body, since Mono's response stream
    /// fails on an empty write and its fault reply then ends the server.
    /// </summary>
    public class HttpContextBehavior : BehaviorExtensionElement, IEndpointBehavior, IDispatchMessageInspector
    {
        public override Type BehaviorType
        {
            get { return typeof(HttpContextBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new HttpContextBehavior();
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
        }

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            if (HttpContext.Current == null)
                HttpContext.Current = new HttpContext(new SimpleWorkerRequest("", "", TextWriter.Null));
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            if (reply == null || reply.ToString().Length > 0)
                return;

            Message withBody = Message.CreateMessage(reply.Version, reply.Headers.Action, string.Empty);
            withBody.Properties.CopyProperties(reply.Properties);
            reply = withBody;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
