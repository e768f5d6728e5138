<%@ Page Language="C#" Codebehind="repappfeditsave.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repappfeditsave" %>
