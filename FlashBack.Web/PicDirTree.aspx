<%@ Page Language="C#" Inherits="FlashBack.Web.PicDirTree" AutoEventWireup="false" %>
<%@ Register TagPrefix="bl" Namespace="BrinoLia.WebControls.TreeControl" Assembly="BrinoLia.WebControls.TreeControl" %>
<html>
<head><title>FlashBack - Albums</title></head>
<body>
<form id="Form1" runat="server">
  <asp:PlaceHolder id="Header" runat="server"><h3>Albums</h3></asp:PlaceHolder>
  <asp:Label id="IfEmptyText" runat="server" />
  <bl:TreeControl id="b" runat="server" ExpandIcon="images/plus.gif" CollapseIcon="images/minus.gif" EmptyIcon="images/empty.gif" />
</form>
</body>
</html>
