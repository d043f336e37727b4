<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ChannelManage.aspx.cs" Inherits="TapeManager.admin.ChannelManage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>频道管理</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ListView ID="ListView1" runat="server" DataSourceID="SqlDataSource1" DataKeyNames="ID"
            InsertItemPosition="LastItem" OnItemDataBound="ListView1_ItemDataBound">
            <LayoutTemplate>
                <table>
                    <tr><th>编号</th><th>频道名称</th><th></th></tr>
                    <tr id="itemPlaceholder" runat="server" />
                </table>
            </LayoutTemplate>
            <ItemTemplate>
                <tr>
                    <td><%# Eval("ID") %></td>
                    <td><%# Eval("strChnName") %></td>
                    <td>
                        <asp:Button ID="EditButton" runat="server" CommandName="Edit" Text="编辑" />
                        <asp:Button ID="DeleteButton" runat="server" CommandName="Delete" Text="删除" />
                    </td>
                </tr>
            </ItemTemplate>
            <EditItemTemplate>
                <tr>
                    <td><%# Eval("ID") %></td>
                    <td><asp:TextBox ID="strChnNameTextBox" runat="server" Text='<%# Bind("strChnName") %>' /></td>
                    <td>
                        <asp:Button ID="UpdateButton" runat="server" CommandName="Update" Text="更新" />
                        <asp:Button ID="CancelButton" runat="server" CommandName="Cancel" Text="取消" />
                    </td>
                </tr>
            </EditItemTemplate>
            <InsertItemTemplate>
                <tr>
                    <td></td>
                    <td><asp:TextBox ID="strChnNameTextBox" runat="server" Text='<%# Bind("strChnName") %>' /></td>
                    <td><asp:Button ID="InsertButton" runat="server" CommandName="Insert" Text="添加" /></td>
                </tr>
            </InsertItemTemplate>
        </asp:ListView>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:TapeManageConnectionString %>"
            SelectCommand="select * from Channel order by ID"
            InsertCommand="insert into Channel (strChnName) values (@strChnName)"
            UpdateCommand="update Channel set strChnName=@strChnName where ID=@ID"
            DeleteCommand="delete from Channel where ID=@ID">
            <InsertParameters><asp:Parameter Name="strChnName" Type="String" /></InsertParameters>
            <UpdateParameters><asp:Parameter Name="strChnName" Type="String" /><asp:Parameter Name="ID" Type="Int32" /></UpdateParameters>
            <DeleteParameters><asp:Parameter Name="ID" Type="Int32" /></DeleteParameters>
        </asp:SqlDataSource>
    </form>
</body>
</html>
