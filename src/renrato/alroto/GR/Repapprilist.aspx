<%@ Page Language="C#" Codebehind="Repapprilist.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repapprilist" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= Tags["Repapprilist"] %></title></head>
<body>
<h1><%= Tags["Repapprilist"] %></h1>
<form id="Form1" method="post">
<input type="hidden" id="leditmode" value="<%= Server.HtmlEncode(leditmode) %>" />
</form>
</body>
</html>
