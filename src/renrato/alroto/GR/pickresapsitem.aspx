<%@ Page Language="C#" Codebehind="pickresapsitem.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.pickresapsitem" %>
