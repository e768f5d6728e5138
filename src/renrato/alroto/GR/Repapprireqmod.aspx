<%@ Page Language="C#" Codebehind="Repapprireqmod.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repapprireqmod" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= Tags["Repapprireqmod"] %></title></head>
<body>
<h1><%= Tags["Repapprireqmod"] %></h1>
<form id="Form1" method="post">
<input type="hidden" id="leditmode" value="<%= Server.HtmlEncode(leditmode) %>" />
</form>
</body>
</html>
