<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="logQuery.aspx.cs" Inherits="TapeManager.WebForm1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>日志查询</title>
    <script type="text/javascript">
        function checkdate() {
            var ids = ['BDate', 'txtAirDate'];
            for (var i = 0; i < ids.length; i++) {
                var v = document.getElementById(ids[i]).value;
                if (v != '' && isNaN(Date.parse(v.replace(/-/g, '/')))) alert('日期格式输入有误，请检查！');
            }
        }
        function selectx(row) {
            document.getElementById('hf1').value = row.cells[0].innerText;
            document.getElementById('hf2').value = row.cells[1].innerText;
            document.getElementById('bc1').click();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:RadioButton ID="rb1" runat="server" GroupName="logtype" Text="入库批次" Checked="true" AutoPostBack="true" OnCheckedChanged="Rb_Changed" />
        <asp:RadioButton ID="rb2" runat="server" GroupName="logtype" Text="操作记录" AutoPostBack="true" OnCheckedChanged="Rb_Changed" />
        <table>
            <tr><td id="sp1" runat="server" visible="false">
                磁带条码：<asp:TextBox ID="txtstrTapeGuid" runat="server" />
                操作类型：<asp:DropDownList ID="DrpOpcls" runat="server" OnSelectedIndexChanged="DrpOpcls_SelectedIndexChanged">
                    <asp:ListItem>所有</asp:ListItem>
                    <asp:ListItem>审核</asp:ListItem>
                    <asp:ListItem>修改</asp:ListItem>
                    <asp:ListItem>删除</asp:ListItem>
                </asp:DropDownList>
                操作者：<asp:TextBox ID="Txtkeyword" runat="server" />
            </td></tr>
        </table>
        频道：<asp:DropDownList ID="DrpChnName" runat="server" OnDataBound="DrpChnName_DataBound" />
        日期从：<asp:TextBox ID="BDate" runat="server" />
        到：<asp:TextBox ID="txtAirDate" runat="server" />
        <asp:Button ID="Btn_Query" runat="server" Text="查询" OnClick="Btn_Query_Click" />
        <asp:Label ID="header" runat="server" Text="磁带入库批次记录" />
        <asp:GridView ID="GridView1" runat="server" AllowPaging="true" PageSize="20"
            OnRowDataBound="GridView1_RowDataBound" OnPageIndexChanging="GridView1_PageIndexChanging" />
        <table id="tbTape" runat="server">
            <tr><td>
                <asp:GridView ID="GridView2" runat="server" AutoGenerateColumns="false">
                    <Columns>
                        <asp:BoundField DataField="strTapeGuid" HeaderText="磁带条码" />
                        <asp:BoundField DataField="strTapeID" HeaderText="磁带号" />
                        <asp:BoundField DataField="strClipName" HeaderText="节目名称" />
                        <asp:BoundField DataField="strChnName" HeaderText="所属频道" />
                        <asp:BoundField DataField="tPlayDate" HeaderText="播出日期" DataFormatString="{0:yyyy-MM-dd}" />
                        <asp:BoundField DataField="strTapeState" HeaderText="磁带状态" />
                    </Columns>
                </asp:GridView>
            </td></tr>
        </table>
        <asp:HiddenField ID="hf1" runat="server" />
        <asp:HiddenField ID="hf2" runat="server" />
        <asp:Button ID="bc1" runat="server" Text="查看" OnClick="On_BC" style="display:none" />
        <asp:SqlDataSource ID="SqlDataSource2" runat="server" ConnectionString="<%$ ConnectionStrings:TapeManageConnectionString %>"
            SelectCommand="select * from Channel" />
    </form>
</body>
</html>
