<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="login.aspx.cs" Inherits="TapeManager.login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>磁带管理系统 - 登录</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>磁带管理系统</h3>
        <table>
            <tr><td>用户条码：</td><td><asp:TextBox ID="txtUserGuid" runat="server" /></td></tr>
            <tr><td>用户名：</td><td><asp:TextBox ID="txtUserName" runat="server" /></td></tr>
            <tr><td>密码：</td><td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></td></tr>
            <tr><td></td><td><asp:Button ID="BtnLogin" runat="server" Text="登录" OnClick="BtnLogin_Click" /></td></tr>
        </table>
        <asp:Label ID="LblMsg" runat="server" ForeColor="Red" />
    </form>
</body>
</html>
