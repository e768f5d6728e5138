<%@ Page Language="C#" Codebehind="Repapprireqsave.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repapprireqsave" %>
