<%@ Page Language="C#" Codebehind="repappribom.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repappribom" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= Tags["repappribom"] %></title></head>
<body>
<h1><%= Tags["repappribom"] %></h1>
<form id="Form1" method="post">
<input type="hidden" id="repapprino" value="<%= Server.HtmlEncode(repapprino) %>" />
<input type="hidden" id="userno" value="<%= Server.HtmlEncode(userno) %>" />
<input type="hidden" id="seqno" value="<%= Server.HtmlEncode(seqno) %>" />
<input type="hidden" id="basecurcode" value="<%= Server.HtmlEncode(basecurcode) %>" />
<input type="hidden" id="sortno" value="<%= Server.HtmlEncode(sortno) %>" />
<input type="hidden" id="unit" value="<%= Server.HtmlEncode(unit) %>" />
<input type="hidden" id="partno" value="<%= Server.HtmlEncode(partno) %>" />
<input type="hidden" id="sizes" value="<%= Server.HtmlEncode(sizes) %>" />
<input type="hidden" id="partdesc" value="<%= Server.HtmlEncode(partdesc) %>" />
<input type="hidden" id="leditmode" value="<%= Server.HtmlEncode(leditmode) %>" />
<select id="selcur"><asp:Repeater id="selcurList" runat="server"><ItemTemplate><option value="<%# DataBinder.Eval(Container.DataItem, "curcode") %>"><%# DataBinder.Eval(Container.DataItem, "curcode") %> <%# DataBinder.Eval(Container.DataItem, "curdesc") %></option></ItemTemplate></asp:Repeater></select>
<select id="selcur1"><asp:Repeater id="selcurList1" runat="server"><ItemTemplate><option value="<%# DataBinder.Eval(Container.DataItem, "curcode") %>"><%# DataBinder.Eval(Container.DataItem, "curcode") %> <%# DataBinder.Eval(Container.DataItem, "curdesc") %></option></ItemTemplate></asp:Repeater></select>
</form>
</body>
</html>
