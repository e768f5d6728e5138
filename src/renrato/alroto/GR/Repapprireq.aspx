<%@ Page Language="C#" Codebehind="Repapprireq.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repapprireq" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= Tags["Repapprireq"] %></title></head>
<body>
<h1><%= Tags["Repapprireq"] %></h1>
<form id="Form1" method="post">
<input type="hidden" id="odno" value="<%= Server.HtmlEncode(odno) %>" />
<input type="hidden" id="leditmode" value="<%= Server.HtmlEncode(leditmode) %>" />
<select id="selcur"><asp:Repeater id="selcurList" runat="server"><ItemTemplate><option value="<%# DataBinder.Eval(Container.DataItem, "curcode") %>"><%# DataBinder.Eval(Container.DataItem, "curcode") %> <%# DataBinder.Eval(Container.DataItem, "curdesc") %></option></ItemTemplate></asp:Repeater></select>
<select id="selcur1"><asp:Repeater id="selcurList1" runat="server"><ItemTemplate><option value="<%# DataBinder.Eval(Container.DataItem, "curcode") %>"><%# DataBinder.Eval(Container.DataItem, "curcode") %> <%# DataBinder.Eval(Container.DataItem, "curdesc") %></option></ItemTemplate></asp:Repeater></select>
</form>
</body>
</html>
