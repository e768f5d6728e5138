<%@ Page Language="C#" Codebehind="Repapprireqzhuan.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repapprireqzhuan" %>
