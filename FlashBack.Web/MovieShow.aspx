<%@ Page Language="C#" Inherits="FlashBack.Web.MovieShow" AutoEventWireup="false" %>
<html>
<head><title>FlashBack - Movies</title></head>
<body>
<form id="MovieForm" runat="server">
  <asp:Label id="title" runat="server" /><br />
  <asp:DataList id="movieList" runat="server">
    <ItemTemplate>
      <asp:LinkButton runat="server" OnCommand="SelectMovie" CommandName='<%# DataBinder.Eval(Container.DataItem, "OrgPath") %>' Text='<%# DataBinder.Eval(Container.DataItem, "ShortName") %>' />
      <%# DataBinder.Eval(Container.DataItem, "MovieSize") %>, <%# DataBinder.Eval(Container.DataItem, "MovieDate") %>
    </ItemTemplate>
  </asp:DataList>
  <%= m_PlayerRendering %><br />
  <%= m_DownloadPlayer %>
  <asp:Panel id="DownloadLink" runat="server">
    <a href="<%= m_download %>">Download the movies</a>
  </asp:Panel>
</form>
</body>
</html>
