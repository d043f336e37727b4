<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="UserRoleManage.aspx.cs" Inherits="TapeManager.admin.UserRoleManage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>用户角色管理</title>
    <script type="text/javascript">
        function checkdel() {
            if (document.getElementById('ListUserRole').selectedIndex < 0) { alert('请先选择要删除的角色！'); return false; }
            return confirm('您确定要删除该角色吗？');
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="LblTitle" runat="server" Text="用户角色管理" />
        <table>
            <tr>
                <td style="vertical-align:top">
                    <asp:ListBox ID="ListUserRole" runat="server" Rows="15" AutoPostBack="true" DataTextField="RoleName" DataValueField="RoleName"
                        OnSelectedIndexChanged="ListUserRole_SelectedIndexChanged" /><br />
                    新角色：<asp:TextBox ID="txtNewUserRole" runat="server" />
                    <asp:Button ID="Btb_Add" runat="server" Text="添加" OnClick="Btb_Add_Click" />
                    <asp:Button ID="Btn_Del" runat="server" Text="删除" OnClick="Btn_Del_Click" />
                </td>
                <td style="vertical-align:top">
                    管理频道：<asp:CheckBoxList ID="ChkListChannel" runat="server" DataTextField="strChnName" DataValueField="strChnName"
                        OnDataBinding="ChkListChannel_DataBinding" OnDataBound="ChkListChannel_DataBound" />
                    管理位置：<asp:CheckBoxList ID="ChkListTapeLocation" runat="server" DataTextField="strTapeLocation" DataValueField="strTapeLocation"
                        OnDataBound="ChkListTapeLocation_DataBound" />
                    页面权限：<asp:CheckBoxList ID="ChkListLinkMap" runat="server" DataTextField="LinkName" DataValueField="LinkName" />
                    菜单：<asp:CheckBoxList ID="ChkListMenuNode" runat="server" DataTextField="NodeName" DataValueField="NodeName" />
                    <asp:Button ID="Btn_submit" runat="server" Text="保存" OnClick="Btn_submit_Click" />
                </td>
            </tr>
        </table>
    </form>
</body>
</html>
