<%@ Page Language="C#" Codebehind="Repapprireqapsitem.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repapprireqapsitem" %>
