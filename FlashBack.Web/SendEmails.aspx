<%@ Page Language="C#" Inherits="FlashBack.Web.SendEmails" AutoEventWireup="false" %>
<html>
<head><title>FlashBack - Send e-mails</title></head>
<body>
<form id="EmailsForm" runat="server">
  <h3>Send e-mails</h3>
  <asp:Label id="ErrorText" runat="server" ForeColor="Red" Visible="false" />
  <asp:DataGrid id="UsersGrid" runat="server" AutoGenerateColumns="false" OnItemDataBound="onRowBound">
    <Columns>
      <asp:TemplateColumn><ItemTemplate><asp:CheckBox id="select" runat="server" /></ItemTemplate></asp:TemplateColumn>
      <asp:BoundColumn DataField="Name" HeaderText="Name" />
      <asp:BoundColumn DataField="Email" HeaderText="Email" />
      <asp:BoundColumn DataField="Can Upload" HeaderText="Can Upload" />
      <asp:BoundColumn DataField="Role" HeaderText="Role" />
    </Columns>
  </asp:DataGrid>
  Subject: <asp:TextBox id="subject" runat="server" Columns="60" /><br />
  <asp:TextBox id="body" runat="server" TextMode="MultiLine" Rows="12" Columns="70" /><br />
  <asp:Button id="send" runat="server" Text="Send" OnCommand="Sendmail" />
</form>
</body>
</html>
