<%@ Page Language="C#" Inherits="FlashBack.Web.IISLogViewer" AutoEventWireup="false" %>
<html>
<head><title>FlashBack - Visitor activity</title></head>
<body>
<form id="ActivityForm" runat="server">
  <h3>Activity of <%= HttpUtility.HtmlEncode(m_UserName) %></h3>
  <asp:Label id="ErrorText" runat="server" ForeColor="Red" Visible="false" />
  <asp:DataGrid id="LogsGrid" runat="server" AllowPaging="true" PageSize="20" OnPageIndexChanged="ChangePageIndex" />
</form>
</body>
</html>
