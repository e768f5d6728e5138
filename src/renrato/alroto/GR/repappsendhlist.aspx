<%@ Page Language="C#" Codebehind="repappsendhlist.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repappsendhlist" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= Tags["repappsendhlist"] %></title></head>
<body>
<h1><%= Tags["repappsendhlist"] %></h1>
<form id="Form1" method="post">
<input type="hidden" id="leditmode" value="<%= Server.HtmlEncode(leditmode) %>" />
</form>
</body>
</html>
