<%@ Page Language="C#" Inherits="FlashBack.Web.SendPassword" AutoEventWireup="false" %>
<html>
<head><title>FlashBack - Forgotten password</title></head>
<body>
<form id="SendPasswordForm" runat="server">
  <h2>Forgotten password</h2>
  <asp:Label id="InvalidEmail" runat="server" Visible="false" ForeColor="Red">There is no user with this e-mail address.</asp:Label><br />
  E-mail: <asp:TextBox id="userEmail" runat="server" />
  <asp:Button id="SendPw" runat="server" Text="Send my password" OnCommand="SendMyPassword" />
</form>
</body>
</html>
