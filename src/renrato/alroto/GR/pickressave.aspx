<%@ Page Language="C#" Codebehind="pickressave.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.pickressave" %>
