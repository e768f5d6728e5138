<%@ Page Language="C#" Codebehind="Repapprireqchk.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repapprireqchk" %>
