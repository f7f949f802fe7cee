<%@ Page Language="C#" Inherits="FlashBack.Web.SlideShow" AutoEventWireup="false" %>
<html>
<head><title>FlashBack - Slide show</title></head>
<body>
<form id="SlideForm" runat="server">
  <asp:Label id="title" runat="server" />
  <asp:CheckBox id="UseOriginals" runat="server" AutoPostBack="true" Text="Show originals" />
  <asp:HyperLink id="HomeLink" runat="server" Visible="false" NavigateUrl="WhatIsNew.aspx">Home</asp:HyperLink><br />
  <asp:ImageButton id="Begin" runat="server" ImageUrl="images/begin.gif" ToolTip="First" OnCommand="GoBegin" />
  <asp:ImageButton id="Previous" runat="server" ImageUrl="images/previous.gif" ToolTip="Previous" OnCommand="GoPrevious" />
  <asp:ImageButton id="Slide_Show" runat="server" ImageUrl="images/SlideShow.gif" ToolTip="Click here to start a slide show" CommandArgument="No" OnCommand="ToggleSlideShow" />
  <asp:ImageButton id="Next" runat="server" ImageUrl="images/next.gif" ToolTip="Next" OnCommand="GoNext" />
  <asp:ImageButton id="End" runat="server" ImageUrl="images/end.gif" ToolTip="Last" OnCommand="GoEnd" /><br />
  <asp:Label id="Picturename" runat="server" /><br />
  <img id="slideImage" src="<%= slide %>" alt="" /><br />
  <asp:PlaceHolder id="strippane" runat="server">
    <iframe src="FilmStrip.aspx?<%= m_StripSource %>" width="100%" height="160" frameborder="0"></iframe>
  </asp:PlaceHolder>
</form>
<% if (Slide_Show.CommandArgument == "Yes") { %>
<script language="javascript">
setTimeout(function () { document.getElementById('Next').click(); }, <%= m_Slide_Timeout %>);
</script>
<% } %>
</body>
</html>
