<%@ Page Language="C#" Inherits="FlashBack.Web.FilmStrip" AutoEventWireup="false" %>
<html>
<head><title>FlashBack - Film strip</title></head>
<body>
<form id="StripForm" runat="server">
  <asp:Label id="MsgLabel1" runat="server" Visible="false" />
  <asp:DataGrid id="PictureGrid" runat="server" AutoGenerateColumns="false" ShowHeader="false" AllowPaging="true" PageSize="5"
    OnPageIndexChanged="ChangePageIndex">
    <Columns>
      <asp:TemplateColumn><ItemTemplate>
        <a target="_new" href='<%# DataBinder.Eval(Container.DataItem, "SlideName") %>' title='<%# DataBinder.Eval(Container.DataItem, "SlideSize") %>'><img class="Thumb" src='<%# DataBinder.Eval(Container.DataItem, "FileName") %>' /></a>
      </ItemTemplate></asp:TemplateColumn>
    </Columns>
  </asp:DataGrid>
</form>
</body>
</html>
