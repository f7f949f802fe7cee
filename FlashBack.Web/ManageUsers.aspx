<%@ Page Language="C#" Inherits="FlashBack.Web.ManageUsers" AutoEventWireup="false" %>
<html>
<head><title>FlashBack - Manage users</title></head>
<body>
<form id="UsersForm" runat="server">
  <h3>Users</h3>
  <asp:Label id="ErrorText" runat="server" ForeColor="Red" Visible="false" />
  <asp:DataGrid id="UsersGrid" runat="server" AutoGenerateColumns="false"
    OnItemCommand="ItemCommand" OnItemDataBound="onRowBound">
    <Columns>
      <asp:BoundColumn DataField="Name" HeaderText="Name" />
      <asp:BoundColumn DataField="Email" HeaderText="Email" />
      <asp:BoundColumn DataField="Can Upload" HeaderText="Can Upload" />
      <asp:BoundColumn DataField="Role" HeaderText="Role" />
      <asp:TemplateColumn><ItemTemplate>
        <asp:LinkButton id="delete" runat="server" CommandName="DeleteUser" Text="Delete" />
        <asp:HyperLink id="sendEmail" runat="server" Text="E-mail" NavigateUrl='<%# "mailto:" + DataBinder.Eval(Container.DataItem, "Email") %>' />
      </ItemTemplate></asp:TemplateColumn>
    </Columns>
  </asp:DataGrid>
  <h3>New user</h3>
  <table>
    <tr><td>Name:</td><td><asp:TextBox id="newUserName" runat="server" /></td></tr>
    <tr><td>E-mail:</td><td><asp:TextBox id="newUseremail" runat="server" /></td></tr>
    <tr><td>Password:</td><td><input id="newUserPassword" type="password" runat="server" /></td></tr>
    <tr><td>Repeat password:</td><td><input id="repeatPassword" type="password" runat="server" /></td></tr>
    <tr><td>Role:</td><td><asp:DropDownList id="newUserRole" runat="server" /></td></tr>
    <tr><td></td><td><asp:CheckBox id="newCanUpload" runat="server" Text="Can upload" /></td></tr>
    <tr><td></td><td><asp:Button id="newRole" runat="server" Text="Add user" OnCommand="AddUser" /></td></tr>
  </table>
</form>
</body>
</html>
