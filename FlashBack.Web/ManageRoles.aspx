<%@ Page Language="C#" Inherits="FlashBack.Web.ManageRoles" AutoEventWireup="false" %>
<html>
<head><title>FlashBack - Manage roles</title></head>
<body>
<form id="RolesForm" runat="server">
  <h3>Roles</h3>
  <asp:Label id="ErrorText" runat="server" ForeColor="Red" Visible="false" />
  <asp:DataGrid id="RolesGrid" runat="server" AutoGenerateColumns="false"
    OnItemCommand="ItemCommand" OnItemDataBound="onRowBound">
    <Columns>
      <asp:BoundColumn DataField="Name" HeaderText="Name" />
      <asp:BoundColumn DataField="Note" HeaderText="Description" />
      <asp:TemplateColumn><ItemTemplate><asp:LinkButton id="delete" runat="server" CommandName="DeleteRole" Text="Delete" /></ItemTemplate></asp:TemplateColumn>
      <asp:TemplateColumn><ItemTemplate><asp:LinkButton id="access" runat="server" CommandName="ManageAccess" Text="Manage access" /></ItemTemplate></asp:TemplateColumn>
    </Columns>
  </asp:DataGrid>
  <h3>New role</h3>
  Name: <asp:TextBox id="newRoleName" runat="server" />
  Description: <asp:TextBox id="newRoleDescription" runat="server" />
  <asp:Button id="newRole" runat="server" Text="Add role" OnCommand="AddRole" />
</form>
</body>
</html>
