<%@ Page Language="C#" Codebehind="Repapprireqaps.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repapprireqaps" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= Tags["Repapprireqaps"] %></title></head>
<body>
<h1><%= Tags["Repapprireqaps"] %></h1>
<form id="Form1" method="post">
<input type="hidden" id="partno" value="<%= Server.HtmlEncode(partno) %>" />
<input type="hidden" id="ppartno" value="<%= Server.HtmlEncode(ppartno) %>" />
<input type="hidden" id="seqno" value="<%= Server.HtmlEncode(seqno) %>" />
<input type="hidden" id="odno" value="<%= Server.HtmlEncode(odno) %>" />
<input type="hidden" id="flowtype" value="<%= Server.HtmlEncode(flowtype) %>" />
<input type="hidden" id="leditmode" value="<%= Server.HtmlEncode(leditmode) %>" />
</form>
</body>
</html>
