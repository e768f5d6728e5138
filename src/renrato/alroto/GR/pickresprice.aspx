<%@ Page Language="C#" Codebehind="pickresprice.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.pickresprice" %>
