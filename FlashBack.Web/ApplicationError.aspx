<%@ Page Language="C#" Inherits="FlashBack.Web.ApplicationError" AutoEventWireup="false" %>
<html>
<head><title>FlashBack - Error</title></head>
<body>
  <h2>An error occurred</h2>
  <asp:Label id="ErrorDescription" runat="server" />
</body>
</html>
