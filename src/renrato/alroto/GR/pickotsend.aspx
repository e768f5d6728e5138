<%@ Page Language="C#" Codebehind="pickotsend.aspx.cs" AutoEventWireup="false" Inherits="renrato.alroto.GR.pickotsend" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>选择委外出货</title></head>
<body>
<h1>选择委外出货</h1>
<form id="Form1" method="post">
</form>
</body>
</html>
