<%@ Page Language="C#" Codebehind="Repapptransumlist.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repapptransumlist" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= Tags["Repapptransumlist"] %></title></head>
<body>
<h1><%= Tags["Repapptransumlist"] %></h1>
<form id="Form1" method="post">
<input type="hidden" id="leditmode" value="<%= Server.HtmlEncode(leditmode) %>" />
</form>
</body>
</html>
