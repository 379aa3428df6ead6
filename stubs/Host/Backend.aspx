<%-- Stand-in for the host CMS's web application: the backend page that shows the controls Install placed on it. Not the host's code. --%>
<%@ Page Language="C#" Inherits="Host.BackendPage" %>
<!DOCTYPE html>
<html>
<head><title>Migration - Backend</title></head>
<body>
<asp:PlaceHolder ID="Content" runat="server" />
</body>
</html>
