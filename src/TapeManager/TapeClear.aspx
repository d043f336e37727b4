<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TapeClear.aspx.cs" Inherits="TapeManager.TapeClear" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>过期节目清理</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="LblTile" runat="server" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                <asp:Label ID="Lbl1" runat="server" ForeColor="Red" /><br />
                频道：<asp:DropDownList ID="DropDownList1" runat="server" />
                播出日期至：<asp:TextBox ID="txtAirDate" runat="server" />
                节目关键字：<asp:TextBox ID="Txtkeyword" runat="server" />
                <asp:RadioButton ID="rb1" runat="server" GroupName="view" Text="磁带记录" Checked="true" />
                <asp:RadioButton ID="rb2" runat="server" GroupName="view" Text="回收站" />
                <asp:Button ID="Btn_Query" runat="server" Text="查询" OnClick="Btn_Query_Click" />
                <asp:Button ID="delcheck" runat="server" Text="删除选中至回收站" OnClick="DelChecked" />
                <asp:Button ID="ClearCheck" runat="server" Text="完全删除选中" OnClick="ClearChecked" />
                <asp:Label ID="Lbl2" runat="server" />
                <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
                    OnRowDataBound="GridView1_RowDataBound" OnPageIndexChanging="GridView1_PageIndexChanging" OnRowDeleting="GridView1_RowDeleting">
                    <Columns>
                        <asp:TemplateField HeaderText="选择"><ItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" /></ItemTemplate></asp:TemplateField>
                        <asp:TemplateField HeaderText="播出日期"><ItemTemplate><%# Eval("tPlayDate", "{0:yyyy-MM-dd}&nbsp;") %></ItemTemplate></asp:TemplateField>
                        <asp:TemplateField HeaderText="节目名称"><ItemTemplate><asp:Label ID="LblClipName" runat="server" Text='<%# Eval("strClipName") %>' /></ItemTemplate></asp:TemplateField>
                        <asp:TemplateField HeaderText="磁带条码"><ItemTemplate><%# Eval("strTapeGuid") %></ItemTemplate></asp:TemplateField>
                        <asp:BoundField DataField="strTapeID" HeaderText="磁带号" />
                        <asp:BoundField DataField="strChnName" HeaderText="所属频道" />
                        <asp:BoundField DataField="strTapeLocation" HeaderText="磁带位置" />
                        <asp:BoundField DataField="TapeInTime" HeaderText="送带时间" DataFormatString="{0:yyyy-MM-dd}" />
                        <asp:TemplateField HeaderText="磁带状态"><ItemTemplate><%# Eval("strTapeState") %></ItemTemplate></asp:TemplateField>
                        <asp:TemplateField HeaderText="节目代码"><ItemTemplate><%# Eval("strLogicID") %></ItemTemplate></asp:TemplateField>
                        <asp:TemplateField HeaderText="编号"><ItemTemplate><%# Eval("ID") %></ItemTemplate></asp:TemplateField>
                        <asp:TemplateField HeaderText="保留日期"><ItemTemplate><%# Eval("tReserveDate", "{0:yyyy-MM-dd}") %></ItemTemplate></asp:TemplateField>
                        <asp:CommandField ShowDeleteButton="true" DeleteText="删除" />
                    </Columns>
                </asp:GridView>
                <asp:Button ID="ButtonCl" runat="server" Text="删除至回收站" OnClick="On_BtnCI_Click" />
                <asp:Button ID="BtnConfirmIn" runat="server" Text="完全删除查询的记录" OnClick="ClearAll" /><br />
                确认人条码：<asp:TextBox ID="txtRecvGuid" runat="server" />
                用户名：<asp:TextBox ID="Username2" runat="server" />
                密码：<asp:TextBox ID="Password2" runat="server" TextMode="Password" />
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:TapeManageConnectionString %>"
            SelectCommand="select * from Channel" />
    </form>
</body>
</html>
