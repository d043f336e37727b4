<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="TapeManager.Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>磁带管理系统</title>
</head>
<body style="margin:0">
    <form id="form1" runat="server">
        <iframe src="menu.aspx" name="menu" style="width:18%;height:95vh;border:0;float:left"></iframe>
        <iframe name="main" style="width:80%;height:95vh;border:0"></iframe>
    </form>
</body>
</html>
