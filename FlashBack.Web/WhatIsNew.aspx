<%@ Page Language="C#" Inherits="FlashBack.Web.WhatIsNew" AutoEventWireup="false" %>
<%@ Register TagPrefix="bl" Namespace="BrinoLia.WebControls.TreeControl" Assembly="BrinoLia.WebControls.TreeControl" %>
<html>
<head><title>FlashBack - Albums</title></head>
<body>
<form id="Form1" runat="server">
  <asp:DropDownList id="TimeSelector" runat="server" AutoPostBack="true">
    <asp:ListItem Value="0" Selected="true">All albums</asp:ListItem>
    <asp:ListItem Value="7">New this week</asp:ListItem>
    <asp:ListItem Value="30">New this month</asp:ListItem>
    <asp:ListItem Value="365">New this year</asp:ListItem>
  </asp:DropDownList>
  <bl:TreeControl id="MyTree" runat="server" ExpandIcon="images/plus.gif" CollapseIcon="images/minus.gif" EmptyIcon="images/empty.gif" />
</form>
</body>
</html>
