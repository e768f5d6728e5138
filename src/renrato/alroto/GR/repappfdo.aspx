<%@ Page Language="C#" Codebehind="repappfdo.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repappfdo" %>
