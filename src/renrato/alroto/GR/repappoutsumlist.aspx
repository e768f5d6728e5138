<%@ Page Language="C#" Codebehind="repappoutsumlist.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repappoutsumlist" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= Tags["repappoutsumlist"] %></title></head>
<body>
<h1><%= Tags["repappoutsumlist"] %></h1>
<form id="Form1" method="post">
<input type="hidden" id="leditmode" value="<%= Server.HtmlEncode(leditmode) %>" />
</form>
</body>
</html>
