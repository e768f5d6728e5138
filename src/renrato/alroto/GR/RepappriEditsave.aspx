<%@ Page Language="C#" Codebehind="RepappriEditsave.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repapprieditsave" %>
