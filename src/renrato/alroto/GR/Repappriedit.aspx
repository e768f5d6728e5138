<%@ Page Language="C#" Codebehind="Repappriedit.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repappriedit" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= Tags["Repappriedit"] %></title></head>
<body>
<h1><%= Tags["Repappriedit"] %></h1>
<form id="Form1" method="post">
<input type="hidden" id="repapprino" value="<%= Server.HtmlEncode(repapprino) %>" />
<input type="hidden" id="basecurcode" value="<%= Server.HtmlEncode(basecurcode) %>" />
<input type="hidden" id="thisfuncno" value="<%= Server.HtmlEncode(thisfuncno) %>" />
<input type="hidden" id="leditmode" value="<%= Server.HtmlEncode(leditmode) %>" />
<input type="hidden" id="flowtype" value="<%= Server.HtmlEncode(flowtype) %>" />
<select id="selcur"><asp:Repeater id="selcurList" runat="server"><ItemTemplate><option value="<%# DataBinder.Eval(Container.DataItem, "curcode") %>"><%# DataBinder.Eval(Container.DataItem, "curcode") %> <%# DataBinder.Eval(Container.DataItem, "curdesc") %></option></ItemTemplate></asp:Repeater></select>
<select id="selcur1"><asp:Repeater id="selcurList1" runat="server"><ItemTemplate><option value="<%# DataBinder.Eval(Container.DataItem, "curcode") %>"><%# DataBinder.Eval(Container.DataItem, "curcode") %> <%# DataBinder.Eval(Container.DataItem, "curdesc") %></option></ItemTemplate></asp:Repeater></select>
<select id="seltax"><asp:Repeater id="seltaxList" runat="server"><ItemTemplate><option value="<%# DataBinder.Eval(Container.DataItem, "taxtype") %>"><%# DataBinder.Eval(Container.DataItem, "taxtype") %> <%# DataBinder.Eval(Container.DataItem, "taxdesc") %></option></ItemTemplate></asp:Repeater></select>
<p id="docstate"><%= dook %> <%= Server.HtmlEncode(nextflow) %></p>
<table id="flowhist">
<% foreach (System.Data.DataRowView r in FlowHist) { %><tr><td><%= r["histdt"] %></td><td><%= r["editmode"] %></td><td><%= r["dook"] %></td><td><%= Server.HtmlEncode(r["dotype"].ToString()) %></td></tr>
<% } %></table>
</form>
</body>
</html>
