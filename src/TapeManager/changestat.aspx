<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="changestat.aspx.cs" Inherits="TapeManager.changestat" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>磁带调播</title>
    <script type="text/javascript">
        function checkSubmit() {
            var g = document.getElementById('txtConfirmUserGuid').value, u = document.getElementById('txtusername').value, p = document.getElementById('txtstrPassword').value;
            if (g == '' && (u == '' || p == '')) { alert('请输入确认人员条码或用户名和密码！'); return false; }
            return true;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="LblTile" runat="server" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                确认人条码：<asp:TextBox ID="txtConfirmUserGuid" runat="server" />
                用户名：<asp:TextBox ID="txtusername" runat="server" />
                密码：<asp:TextBox ID="txtstrPassword" runat="server" TextMode="Password" />
                <asp:Label ID="Label1" runat="server" ForeColor="Red" /><br />
                磁带条码：<asp:TextBox ID="txtstrTapeGuid" runat="server" AutoPostBack="true" OnTextChanged="TextBox1_TextChanged" />
                <asp:CheckBox ID="ck1" runat="server" Text="审核" AutoPostBack="true" OnCheckedChanged="ck1_CheckedChanged" />
                调往：<asp:DropDownList ID="DropDownList1" runat="server" DataTextField="strTapeLocation" DataValueField="strTapeLocation" OnDataBound="DropDownList1_DataBound" />
                <asp:Button ID="Btn_confirmChangeStat" runat="server" Text="确定调播" OnClick="Btn_confirmChangeStat_Click" />
                <asp:Button ID="delcheck" runat="server" Text="删除选中记录" OnClick="DelChecked" />
                <asp:Label ID="LblClipCount" runat="server" />
                <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UpdatePanel1">
                    <ProgressTemplate>正在处理，请稍候……</ProgressTemplate>
                </asp:UpdateProgress>
                <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false"
                    OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound">
                    <Columns>
                        <asp:CommandField ShowDeleteButton="true" DeleteText="删除" />
                        <asp:TemplateField HeaderText="选择"><ItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" /></ItemTemplate></asp:TemplateField>
                        <asp:BoundField DataField="strTapeGuid" HeaderText="磁带条码" />
                        <asp:BoundField DataField="strClipName" HeaderText="节目名称" />
                        <asp:BoundField DataField="strChnName" HeaderText="所属频道" />
                        <asp:BoundField DataField="tPlayDate" HeaderText="播出日期" DataFormatString="{0:yyyy-MM-dd}" />
                        <asp:BoundField DataField="strTapeState" HeaderText="磁带状态" />
                        <asp:BoundField DataField="strTapeLocation" HeaderText="磁带位置" />
                    </Columns>
                </asp:GridView>
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:TapeManageConnectionString %>" />
    </form>
</body>
</html>
