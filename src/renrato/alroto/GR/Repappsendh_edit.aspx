<%@ Page Language="C#" Codebehind="Repappsendh_edit.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repappsendhEdit" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= Tags["Repappsendh_edit"] %></title></head>
<body>
<h1><%= Tags["Repappsendh_edit"] %></h1>
<form id="Form1" method="post">
<input type="hidden" id="repapposno" value="<%= Server.HtmlEncode(repapposno) %>" />
<input type="hidden" id="outqtyover" value="<%= Server.HtmlEncode(outqtyover) %>" />
<input type="hidden" id="outpriceover" value="<%= Server.HtmlEncode(outpriceover) %>" />
<input type="hidden" id="outqtyoversto" value="<%= Server.HtmlEncode(outqtyoversto) %>" />
<input type="hidden" id="basecurcode" value="<%= Server.HtmlEncode(basecurcode) %>" />
<input type="hidden" id="leditmode" value="<%= Server.HtmlEncode(leditmode) %>" />
<input type="hidden" id="flowtype" value="<%= Server.HtmlEncode(flowtype) %>" />
<select id="selvolno"><asp:Repeater id="VolnoList" runat="server"><ItemTemplate><option value="<%# DataBinder.Eval(Container.DataItem, "volno") %>"><%# DataBinder.Eval(Container.DataItem, "volno") %> <%# DataBinder.Eval(Container.DataItem, "voldesc") %></option></ItemTemplate></asp:Repeater></select>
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
