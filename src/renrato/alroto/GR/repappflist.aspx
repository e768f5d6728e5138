<%@ Page Language="C#" Codebehind="repappflist.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repappflist" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= Tags["repappflist"] %></title></head>
<body>
<h1><%= Tags["repappflist"] %></h1>
<form id="Form1" method="post">
<input type="hidden" id="leditmode" value="<%= Server.HtmlEncode(leditmode) %>" />
</form>
</body>
</html>
