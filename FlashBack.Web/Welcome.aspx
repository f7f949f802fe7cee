<%@ Page Language="C#" Inherits="FlashBack.Web.Welcome" AutoEventWireup="false" %>
<html>
<head><title>FlashBack - Welcome</title></head>
<body>
  <h2>Welcome to FlashBack</h2>
  <asp:Label id="LastModified" runat="server" />
</body>
</html>
