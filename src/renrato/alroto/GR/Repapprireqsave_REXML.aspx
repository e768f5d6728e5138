<%@ Page Language="C#" Codebehind="Repapprireqsave_REXML.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repapprireqsaveReXML" %>
