<%@ Page Language="C#" Codebehind="default.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR._default" %>
