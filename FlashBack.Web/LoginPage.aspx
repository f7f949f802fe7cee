<%@ Page Language="C#" Inherits="FlashBack.Web.LoginPage" AutoEventWireup="false" %>
<html>
<head><title>FlashBack - Login</title></head>
<body>
<form id="LoginForm" runat="server">
  <h2>FlashBack</h2>
  <asp:Label id="InvalidLogin" runat="server" Visible="false" ForeColor="Red">Invalid user name or password.</asp:Label>
  <table>
    <tr><td>User name:</td><td><input id="UserName" type="text" runat="server" /></td></tr>
    <tr><td>Password:</td><td><input id="Password" type="password" runat="server" /></td></tr>
    <tr><td></td><td><asp:CheckBox id="Remember" runat="server" Text="Remember me" /></td></tr>
    <tr><td></td><td><asp:Button id="DoLogin" runat="server" Text="Login" OnCommand="Login" /></td></tr>
  </table>
  <asp:LinkButton id="ForgotPassword" runat="server" OnClientClick="location.href='SendPassword.aspx'; return false;">Forgot your password?</asp:LinkButton>
</form>
</body>
</html>
