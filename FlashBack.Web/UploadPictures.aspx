<%@ Page Language="C#" Inherits="FlashBack.Web.UploadPictures" AutoEventWireup="false" %>
<html>
<head><title>FlashBack - Upload pictures</title></head>
<body>
  <h2>Upload pictures</h2>
  Put the pictures of an album in the site's Originals folder, and their thumbnails and slides in
  the same album folder under Thumbnails and Slides.
</body>
</html>
