<%-- Stand-in for the host CMS's web application: starts and installs the module at application start. Not the host's code. --%>
<%@ Application Inherits="Host.HostApplication" %>
