<%@ Page Language="C#" Inherits="FlashBack.Web.DetailList" AutoEventWireup="false" %>
<html>
<head><title>FlashBack - Details</title></head>
<body>
<form id="DetailsForm" runat="server">
  <asp:Label id="detailstitle" runat="server" />
  <asp:HyperLink id="attributeLink" runat="server" Visible="false">Edit attributes</asp:HyperLink><br />
  <asp:Label id="MsgLabel" runat="server" Visible="false" />
  <asp:DataGrid id="DetailsGrid" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
    OnItemDataBound="onRowBound" OnPageIndexChanged="ChangePageIndex">
    <Columns>
      <asp:BoundColumn DataField="tnpath" HeaderText="" />
      <asp:BoundColumn DataField="Name" HeaderText="Name" />
      <asp:BoundColumn DataField="DateTaken" HeaderText="Date" />
      <asp:BoundColumn DataField="Size" HeaderText="Size" />
      <asp:BoundColumn DataField="download" HeaderText="" />
    </Columns>
  </asp:DataGrid>
</form>
</body>
</html>
