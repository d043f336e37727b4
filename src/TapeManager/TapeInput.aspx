<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TapeInput.aspx.cs" Inherits="TapeManager.admin.TapeInput" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>磁带入库</title>
    <script type="text/javascript">
        function $id(id) { return document.getElementById(id); }
        function checkform() {
            if ($id('txtTapeGuid').value == '' || $id('txtstrClipName').value == '' || $id('txttPlayDate').value == '' || $id('txttReserveDate').value == '') {
                alert('请填写磁带条码、节目名称、播出日期和保留日期！'); return false;
            }
            return true;
        }
        function setdisplay(n) { $id('tbTape').style.display = n ? '' : 'none'; }
        function setHMS(prefix, text) {
            var p = (text || '').split(':');
            $id(prefix + 'H').value = p[0] || ''; $id(prefix + 'M').value = p[1] || ''; $id(prefix + 'S').value = p[2] || '';
        }
        function fill(c, tapeGuid, clip, tapeId, chn, playDate, reserveDate, playTime, duration) {
            $id('txtTapeGuid').value = c[tapeGuid].innerText.trim(); $id('txtstrClipName').value = c[clip].innerText.trim();
            $id('txtTapeID').value = c[tapeId].innerText.trim(); $id('DrpChnName').value = c[chn].innerText.trim();
            $id('txttPlayDate').value = c[playDate].innerText.trim(); $id('txttReserveDate').value = c[reserveDate].innerText.trim();
            setHMS('txttPlayTime', c[playTime].innerText.trim()); setHMS('txtstrDuration', c[duration].innerText.trim());
            setdisplay(1);
        }
        // 点击查询结果：以该磁带信息填写录入框
        function selectx(row) { $id('txtID').value = ''; fill(row.cells, 0, 2, 1, 3, 4, 5, 6, 7); }
        // 点击待确认列表：填写录入框以便修改该行
        function selecty(row) { $id('txtID').value = row.rowIndex; fill(row.cells, 4, 3, 5, 7, 8, 9, 2, 6); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="LblTile" runat="server" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                <table id="tbTape" runat="server">
                    <tr>
                        <td>磁带号：<asp:TextBox ID="txtTapeID" runat="server" /></td>
                        <td>播出日期：<asp:TextBox ID="txttPlayDate" runat="server" /></td>
                        <td>节目名称：<asp:TextBox ID="txtstrClipName" runat="server" /></td>
                        <td>保留日期：<asp:TextBox ID="txttReserveDate" runat="server" /></td>
                    </tr>
                    <tr>
                        <td>磁带条码：<asp:TextBox ID="txtTapeGuid" runat="server" /></td>
                        <td>节目时长：<asp:TextBox ID="txtstrDurationH" runat="server" Width="2em" />:<asp:TextBox ID="txtstrDurationM" runat="server" Width="2em" />:<asp:TextBox ID="txtstrDurationS" runat="server" Width="2em" /></td>
                        <td>所属频道：<asp:DropDownList ID="DrpChnName" runat="server" DataSourceID="SqlDataSource1" DataTextField="strChnName" DataValueField="strChnName" OnDataBound="DrpChnName_DataBound" /></td>
                        <td>计划播出时间：<asp:TextBox ID="txttPlayTimeH" runat="server" Width="2em" />:<asp:TextBox ID="txttPlayTimeM" runat="server" Width="2em" />:<asp:TextBox ID="txttPlayTimeS" runat="server" Width="2em" /></td>
                    </tr>
                    <tr>
                        <td>行号：<asp:TextBox ID="txtID" runat="server" Width="3em" /></td>
                        <td colspan="3">
                            <asp:Button ID="Button1" runat="server" Text="添加" OnClick="Button1_Click" />
                            <asp:Button ID="Button2" runat="server" Text="修改" OnClick="Button2_Click" />
                        </td>
                    </tr>
                </table>
                频道：<asp:DropDownList ID="DropDownList1" runat="server" OnDataBound="DropDownList1_DataBound" />
                播出日期：<asp:TextBox ID="txtAirDate" runat="server" />
                节目关键字：<asp:TextBox ID="Txtkeyword" runat="server" />
                <asp:Button ID="Btn_Query" runat="server" Text="查询" OnClick="Btn_Query_Click" />
                <asp:Label ID="Label1" runat="server" />
                <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UpdatePanel1">
                    <ProgressTemplate>正在处理，请稍候……</ProgressTemplate>
                </asp:UpdateProgress>
                <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
                    OnPageIndexChanging="GridView1_PageIndexChanging" OnRowDataBound="GridView1_RowDataBound" OnRowCreated="GridView1_RowCreated">
                    <Columns>
                        <asp:BoundField DataField="strTapeGuid" HeaderText="磁带条码" />
                        <asp:BoundField DataField="strTapeID" HeaderText="磁带号" />
                        <asp:BoundField DataField="strClipName" HeaderText="节目名称" />
                        <asp:BoundField DataField="strChnName" HeaderText="所属频道" />
                        <asp:BoundField DataField="tPlayDate" HeaderText="播出日期" DataFormatString="{0:yyyy-MM-dd}" />
                        <asp:BoundField DataField="tReserveDate" HeaderText="保留日期" DataFormatString="{0:yyyy-MM-dd}" />
                        <asp:BoundField DataField="tPlayTime" HeaderText="计划播出时间" />
                        <asp:BoundField DataField="strDuration" HeaderText="节目时长" />
                        <asp:BoundField DataField="strTapeState" HeaderText="磁带状态" />
                    </Columns>
                </asp:GridView>
                <asp:Button ID="delcheck" runat="server" Text="删除选中记录" OnClick="DelChecked" />
                <asp:Label ID="Label2" runat="server" />
                <asp:GridView ID="GridView2" runat="server" AllowPaging="true" PageSize="20"
                    OnPageIndexChanging="GridView2_PageIndexChanging" OnRowDataBound="GridView2_RowDataBound"
                    OnRowDeleting="GridView2_RowDeleting" OnSelectedIndexChanged="GridView2_SelectedIndexChanged">
                    <Columns>
                        <asp:CommandField ShowDeleteButton="true" DeleteText="删除" />
                        <asp:TemplateField HeaderText="选择"><ItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" /></ItemTemplate></asp:TemplateField>
                    </Columns>
                </asp:GridView>
                送带人条码：<asp:TextBox ID="txtSenderGuid" runat="server" />
                用户名：<asp:TextBox ID="txtUserName" runat="server" />
                密码：<asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /><br />
                收带人条码：<asp:TextBox ID="txtRecvGuid" runat="server" />
                用户名：<asp:TextBox ID="Username2" runat="server" />
                密码：<asp:TextBox ID="Password2" runat="server" TextMode="Password" /><br />
                <asp:Button ID="BtnConfirmIn" runat="server" Text="确认入库" OnClick="On_BtnCI_Click" />
                <asp:Button ID="Export" runat="server" Text="导出Excel" OnClick="Btn_ExportClick" />
            </ContentTemplate>
            <Triggers><asp:PostBackTrigger ControlID="Export" /></Triggers>
        </asp:UpdatePanel>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:TapeManageConnectionString %>"
            SelectCommand="select * from Channel" />
    </form>
</body>
</html>
