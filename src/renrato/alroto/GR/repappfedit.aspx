<%@ Page Language="C#" Codebehind="repappfedit.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repappfedit" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= Tags["repappfedit"] %></title></head>
<body>
<h1><%= Tags["repappfedit"] %></h1>
<form id="Form1" method="post">
<input type="hidden" id="repappfno" value="<%= Server.HtmlEncode(repappfno) %>" />
<input type="hidden" id="basecurcode" value="<%= Server.HtmlEncode(basecurcode) %>" />
<input type="hidden" id="leditmode" value="<%= Server.HtmlEncode(leditmode) %>" />
<input type="hidden" id="flowtype" value="<%= Server.HtmlEncode(flowtype) %>" />
<select id="selcur1"><asp:Repeater id="selcurList1" runat="server"><ItemTemplate><option value="<%# DataBinder.Eval(Container.DataItem, "curcode") %>"><%# DataBinder.Eval(Container.DataItem, "curcode") %> <%# DataBinder.Eval(Container.DataItem, "curdesc") %></option></ItemTemplate></asp:Repeater></select>
<select id="selcur"><asp:Repeater id="selcurList" runat="server"><ItemTemplate><option value="<%# DataBinder.Eval(Container.DataItem, "curcode") %>"><%# DataBinder.Eval(Container.DataItem, "curcode") %> <%# DataBinder.Eval(Container.DataItem, "curdesc") %></option></ItemTemplate></asp:Repeater></select>
<p id="docstate"><%= dook %> <%= Server.HtmlEncode(nextflow) %></p>
<table id="flowhist">
<% foreach (System.Data.DataRowView r in FlowHist) { %><tr><td><%= r["histdt"] %></td><td><%= r["editmode"] %></td><td><%= r["dook"] %></td><td><%= Server.HtmlEncode(r["dotype"].ToString()) %></td></tr>
<% } %></table>
</form>
</body>
</html>
