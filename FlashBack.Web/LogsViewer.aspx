<%@ Page Language="C#" Inherits="FlashBack.Web.LogsViewer" AutoEventWireup="false" %>
<html>
<head><title>FlashBack - Visitor list</title></head>
<body>
<form id="LogsForm" runat="server">
  <h3>Visitor list</h3>
  <asp:Label id="ErrorMsg" runat="server" ForeColor="Red" Visible="false" />
  <asp:DataGrid id="LogsGrid" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
    OnItemCommand="ItemCommand" OnPageIndexChanged="ChangePageIndex">
    <Columns>
      <asp:BoundColumn DataField="Date" HeaderText="Date" />
      <asp:BoundColumn DataField="User" HeaderText="User" />
      <asp:BoundColumn DataField="Domain Address" HeaderText="Domain Address" />
      <asp:ButtonColumn CommandName="SeeActivity" Text="See activity" />
    </Columns>
  </asp:DataGrid>
</form>
</body>
</html>
