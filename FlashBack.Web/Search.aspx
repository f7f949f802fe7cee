<%@ Page Language="C#" Inherits="FlashBack.Web.Search" AutoEventWireup="false" %>
<html>
<head><title>FlashBack - Search</title></head>
<body>
  <asp:DataList id="searchList" runat="server">
    <ItemTemplate>
      <a class="searchBody" href="javascript:top.NavigateMainView('ThumbNails.aspx?qu=<%# HttpUtility.UrlEncode((string)DataBinder.Eval(Container.DataItem, "Query")) %>')"><%# DataBinder.Eval(Container.DataItem, "Name") %></a>
    </ItemTemplate>
  </asp:DataList>
</body>
</html>
