<%@ Page Language="C#" Inherits="FlashBack.Web.ThumbNails" AutoEventWireup="false" %>
<html>
<head><title>FlashBack - Thumbnails</title></head>
<body>
<form id="ThumbsForm" runat="server">
  <asp:Label id="title" runat="server" />
  <asp:HyperLink id="slideShow" runat="server">Slide show</asp:HyperLink>
  <asp:HyperLink id="details" runat="server">Details</asp:HyperLink>
  <asp:HyperLink id="HomeLink" runat="server" Visible="false" NavigateUrl="WhatIsNew.aspx">Home</asp:HyperLink>
  <asp:Panel id="resizebuttons" runat="server" Visible="false">
    <asp:ImageButton id="left" runat="server" ImageUrl="images/left.gif" ToolTip="Fewer columns" CommandArgument="left" OnCommand="OnResize" />
    <asp:ImageButton id="right" runat="server" ImageUrl="images/right.gif" ToolTip="More columns" CommandArgument="right" OnCommand="OnResize" />
    <asp:ImageButton id="up" runat="server" ImageUrl="images/up.gif" ToolTip="Fewer rows" CommandArgument="up" OnCommand="OnResize" />
    <asp:ImageButton id="down" runat="server" ImageUrl="images/down.gif" ToolTip="More rows" CommandArgument="down" OnCommand="OnResize" />
  </asp:Panel>
  <asp:Panel id="Message" runat="server" Visible="false"><asp:Label id="a" runat="server" /></asp:Panel>
  <asp:DataGrid id="ThumbsGrid" runat="server" ShowHeader="false" AllowPaging="true"
    OnItemDataBound="onRowBound" OnPageIndexChanged="ChangePageIndex" />
</form>
</body>
</html>
