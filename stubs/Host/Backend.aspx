<%@ Page Language="C#" Inherits="Host.BackendPage" %>
<!DOCTYPE html>
<html>
<head><title>Migration - Backend</title></head>
<body>
<asp:PlaceHolder ID="Content" runat="server" />
</body>
</html>
