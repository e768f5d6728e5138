<%@ Page Language="C#" Codebehind="pickresapssave.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.pickresapssave" %>
