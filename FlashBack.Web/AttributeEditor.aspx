<%@ Page Language="C#" Inherits="FlashBack.Web.AttributeEditor" AutoEventWireup="false" %>
<html>
<head><title>FlashBack - Attributes</title></head>
<body>
<form id="AttributesForm" runat="server">
  <asp:Label id="detailstitle" runat="server" /><br />
  <asp:Label id="MsgLabel" runat="server" Visible="false" />
  <asp:DataList id="keywordList" runat="server" RepeatDirection="Horizontal">
    <ItemTemplate><asp:CheckBox id="keyword" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "Name") %>' /></ItemTemplate>
  </asp:DataList>
  <asp:Button id="Apply" runat="server" Text="Apply" OnClick="OnApply" />
  <asp:Button id="Clear" runat="server" Text="Clear" OnClick="OnClear" />
  <asp:DataGrid id="DetailsGrid" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
    OnItemDataBound="onRowBound" OnPageIndexChanged="ChangePageIndex">
    <Columns>
      <asp:TemplateColumn><ItemTemplate><asp:Image runat="server" Width="60" ImageUrl='<%# DataBinder.Eval(Container.DataItem, "tnpath") %>' /></ItemTemplate></asp:TemplateColumn>
      <asp:BoundColumn DataField="tnpath" HeaderText="Thumbnail" />
      <asp:BoundColumn DataField="Title" HeaderText="Title" />
      <asp:BoundColumn DataField="Keywords" HeaderText="Keywords" />
      <asp:BoundColumn DataField="DateTaken" HeaderText="Date" />
    </Columns>
  </asp:DataGrid>
</form>
</body>
</html>
