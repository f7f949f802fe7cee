<%@ Application Language="C#" Inherits="FlashBack.Web.Global" %>
