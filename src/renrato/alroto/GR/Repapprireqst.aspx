<%@ Page Language="C#" Codebehind="Repapprireqst.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repapprireqst" %>
