<%@ Page Language="C#" Codebehind="Repapprisumlist.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repapprisumlist" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= Tags["Repapprisumlist"] %></title></head>
<body>
<h1><%= Tags["Repapprisumlist"] %></h1>
<form id="Form1" method="post">
<input type="hidden" id="leditmode" value="<%= Server.HtmlEncode(leditmode) %>" />
</form>
</body>
</html>
