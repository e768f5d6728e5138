<%@ Page Language="C#" Codebehind="Repapprido.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repapprido" %>
