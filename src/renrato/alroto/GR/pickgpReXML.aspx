<%@ Page Language="C#" Codebehind="pickgpReXML.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.pickgpReXML" %>
