<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="menu.aspx.cs" Inherits="TapeManager.menu" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>菜单</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Repeater ID="Repeater1" runat="server" OnItemDataBound="Repeater1_ItemDataBound">
            <ItemTemplate>
                <h4><%# Eval("NodeName") %></h4>
                <ul>
                    <asp:Repeater ID="RepLinkItem" runat="server">
                        <ItemTemplate>
                            <li><a href='<%# Eval("LinkUrl") %>' target="main"><%# Eval("LinkName") %></a></li>
                        </ItemTemplate>
                    </asp:Repeater>
                </ul>
            </ItemTemplate>
        </asp:Repeater>
    </form>
</body>
</html>
