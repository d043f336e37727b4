<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="LogClear.aspx.cs" Inherits="TapeManager.LogClear" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>日志清理</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                频道：<asp:DropDownList ID="DropDownList1" runat="server" OnDataBound="DropDownList1_DataBound" />
                记录类型：<asp:DropDownList ID="DpType" runat="server">
                    <asp:ListItem>调拨记录</asp:ListItem>
                    <asp:ListItem>操作记录</asp:ListItem>
                    <asp:ListItem>入库批次</asp:ListItem>
                </asp:DropDownList>
                操作时间截止：<asp:TextBox ID="txtAirDate" runat="server" />
                <asp:Button ID="Btn_Query" runat="server" Text="查询" OnClick="Btn_Query_Click" />
                <asp:Button ID="BtnConfirmIn" runat="server" Text="清除查询的记录" OnClick="On_BtnCI_Click" />
                <asp:Button ID="delcheck" runat="server" Text="删除选中记录" OnClick="DelChecked" />
                <asp:Label ID="Lbl3" runat="server" />
                <br /><asp:Label ID="Lbl1" runat="server" /> <asp:Label ID="Lbl2" runat="server" />
                <asp:GridView ID="GridView1" runat="server" AllowPaging="true" PageSize="20"
                    OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting"
                    OnPageIndexChanging="GridView1_PageIndexChanging" OnSelectedIndexChanged="GridView1_SelectedIndexChanged">
                    <Columns>
                        <asp:CommandField ShowDeleteButton="true" DeleteText="删除" />
                        <asp:TemplateField HeaderText="选择">
                            <ItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" /></ItemTemplate>
                        </asp:TemplateField>
                    </Columns>
                </asp:GridView>
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:TapeManageConnectionString %>"
            SelectCommand="select * from Channel" />
    </form>
</body>
</html>
