<%@ Page Language="C#" Codebehind="pickrepappf.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.pickrepappf" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= Tags["pickrepappf"] %></title></head>
<body>
<h1><%= Tags["pickrepappf"] %></h1>
<form id="Form1" method="post">
<input type="hidden" id="custno" value="<%= Server.HtmlEncode(custno) %>" />
<input type="hidden" id="curcode" value="<%= Server.HtmlEncode(curcode) %>" />
<input type="hidden" id="leditmode" value="<%= Server.HtmlEncode(leditmode) %>" />
</form>
</body>
</html>
