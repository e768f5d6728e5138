<%@ Page Language="C#" Codebehind="Repappsendh_edit_save.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.repappsendhEditSave" %>
