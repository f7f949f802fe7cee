<%@ Page Language="C#" Inherits="FlashBack.Web.PicNavigator" AutoEventWireup="false" %>
<%@ Register TagPrefix="bl" Namespace="BrinoLia.WebControls.BandsControl" Assembly="BrinoLia.WebControls.BandsControl" %>
<html>
<head><title>FlashBack - Navigator</title></head>
<body>
<form id="NavigatorForm" runat="server">
  <bl:BandsControl id="MyBands" runat="server" />
  <asp:Label id="LastModified" runat="server" />
  <a href="LoginPage.aspx?Logout=1" target="_top">Log out</a><br />
  <asp:HyperLink id="UploadLink" runat="server" Visible="false" NavigateUrl="javascript:top.NavigateMainView('UploadPictures.aspx')">Upload pictures</asp:HyperLink>
</form>
</body>
</html>
