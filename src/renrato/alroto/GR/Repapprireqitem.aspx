<%@ Page Language="C#" Codebehind="Repapprireqitem.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repapprireqitem" %>
