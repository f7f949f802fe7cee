<%@ Page Language="C#" Inherits="FlashBack.Web.ManageAccess" AutoEventWireup="false" %>
<%@ Register TagPrefix="bl" Namespace="BrinoLia.WebControls.TreeControl" Assembly="BrinoLia.WebControls.TreeControl" %>
<html>
<head><title>FlashBack - Manage access</title></head>
<body>
<form id="Form1" runat="server">
  <h3><asp:Label id="title" runat="server" /></h3>
  <bl:TreeControl id="MyTree" runat="server" ExpandIcon="images/plus.gif" CollapseIcon="images/minus.gif" EmptyIcon="images/empty.gif" />
</form>
</body>
</html>
