<%@ Page Language="C#" Inherits="FlashBack.Web.Browser" AutoEventWireup="false" %>
<html>
<head>
<title>FlashBack</title>
<script language="javascript">
// Opens url in the main frame.
function NavigateMainView(url) {
  window.frames['Main'].location.href = url;
}
// Opens an album; DirectoryItem escapes ' as %%.
function OnNewPath(path) {
  path = path.replace(/%%/g, "'");
  var page = path.indexOf("Movie") != -1 ? "MovieShow.aspx" : "ThumbNails.aspx";
  NavigateMainView(page + "?path=" + encodeURIComponent(path));
}
</script>
</head>
<frameset cols="250,*">
  <%= NavigatorFrame %>
  <frame name="Main" src="Welcome.aspx">
</frameset>
</html>
