<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TapeAdmin.aspx.cs" Inherits="TapeManager.admin.TapeAdmin" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>磁带管理</title>
    <script type="text/javascript">
        function $id(id) { return document.getElementById(id); }
        function checkform() {
            if ($id('txtID').value == '') { alert('请先在列表中点击要编辑的磁带！'); return false; }
            if ($id('txtstrClipName').value == '' || $id('txttPlayDate').value == '' || $id('txttReserveDate').value == '') {
                alert('请填写节目名称、播出日期和保留日期！'); return false;
            }
            return true;
        }
        function setHMS(prefix, text) {
            var p = (text || '').split(':');
            $id(prefix + 'H').value = p[0] || ''; $id(prefix + 'M').value = p[1] || ''; $id(prefix + 'S').value = p[2] || '';
        }
        // 特殊字段（磁带条码、状态、送带时间、送带人）被修改时需管理员确认
        function special() { $id('hf1').value = '3'; $id('adv').style.display = ''; }
        // 点击列表行：以该磁带信息填写编辑框
        function selectx(row) {
            var c = row.cells;
            function t(i) { return c[i].innerText.trim(); }
            $id('txtTapeID').value = t(1); $id('txtstrClipName').value = t(2); $id('txtstrLogicID').value = t(3);
            $id('DrpChnName').value = t(4); $id('txtTapeGuid').value = t(5); $id('txttPlayDate').value = t(6);
            setHMS('txttPlayTime', t(7)); setHMS('txtstrDuration', t(8)); $id('txttReserveDate').value = t(9);
            $id('DrpTapeLocation').value = t(11); $id('tapestate').value = t(12); $id('txtID').value = t(13);
            $id('TapeInTime').value = t(14); $id('hf1').value = '1';
        }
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
                        <td>节目代码：<asp:TextBox ID="txtstrLogicID" runat="server" /></td>
                        <td>节目时长：<asp:TextBox ID="txtstrDurationH" runat="server" Width="2em" />:<asp:TextBox ID="txtstrDurationM" runat="server" Width="2em" />:<asp:TextBox ID="txtstrDurationS" runat="server" Width="2em" /></td>
                        <td>所属频道：<asp:DropDownList ID="DrpChnName" runat="server" DataSourceID="SqlDataSource1" DataTextField="strChnName" DataValueField="strChnName" /></td>
                        <td>计划播出时间：<asp:TextBox ID="txttPlayTimeH" runat="server" Width="2em" />:<asp:TextBox ID="txttPlayTimeM" runat="server" Width="2em" />:<asp:TextBox ID="txttPlayTimeS" runat="server" Width="2em" /></td>
                    </tr>
                    <tr>
                        <td>磁带位置：<asp:DropDownList ID="DrpTapeLocation" runat="server" DataSourceID="SqlDataSource3" DataTextField="strTapeLocation" DataValueField="strTapeLocation" /></td>
                        <td>磁带条码：<asp:TextBox ID="txtTapeGuid" runat="server" onchange="special()" /></td>
                        <td>磁带状态：<asp:DropDownList ID="tapestate" runat="server" onchange="special()">
                            <asp:ListItem>待处理</asp:ListItem><asp:ListItem>可调拨</asp:ListItem><asp:ListItem>问题带</asp:ListItem>
                            <asp:ListItem>已退带</asp:ListItem><asp:ListItem>已删除</asp:ListItem>
                        </asp:DropDownList></td>
                        <td>送带时间：<asp:TextBox ID="TapeInTime" runat="server" onchange="special()" /></td>
                    </tr>
                    <tr>
                        <td>编号：<asp:TextBox ID="txtID" runat="server" Width="4em" /><asp:HiddenField ID="hf1" runat="server" Value="1" /></td>
                        <td colspan="3"><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td>
                    </tr>
                </table>
                <table id="adv" runat="server" style="display:none">
                    <tr><td>
                        送带人条码：<asp:TextBox ID="txtSenderGuid" runat="server" />
                        用户名：<asp:TextBox ID="txtUserName" runat="server" />
                        密码：<asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
                    </td></tr>
                    <tr><td>
                        管理员条码：<asp:TextBox ID="txtRecvGuid" runat="server" />
                        用户名：<asp:TextBox ID="Username2" runat="server" />
                        密码：<asp:TextBox ID="Password2" runat="server" TextMode="Password" />
                    </td></tr>
                </table>
                磁带条码：<asp:TextBox ID="TapeGuid2" runat="server" />
                频道：<asp:DropDownList ID="DropDownList1" runat="server" OnDataBound="DropDownList1_DataBound" />
                节目关键字：<asp:TextBox ID="Txtkeyword" runat="server" />
                状态：<asp:DropDownList ID="DropDownList2" runat="server">
                    <asp:ListItem>全部</asp:ListItem><asp:ListItem>待处理</asp:ListItem><asp:ListItem>可调拨</asp:ListItem>
                    <asp:ListItem>问题带</asp:ListItem><asp:ListItem>已退带</asp:ListItem><asp:ListItem>已删除</asp:ListItem>
                </asp:DropDownList>
                <asp:CheckBox ID="ck1" runat="server" Text="含回收站" /><br />
                播出日期从：<asp:TextBox ID="txtAirDate" runat="server" /> 到：<asp:TextBox ID="EBDate" runat="server" />
                送带人：<asp:DropDownList ID="DplSender" runat="server" DataSourceID="SqlDataSource2" DataTextField="username" DataValueField="username" OnDataBound="DS_DataBound" />
                磁带号：<asp:TextBox ID="txtTID" runat="server" />
                <asp:Button ID="Btn_Query" runat="server" Text="查询" OnClick="Btn_Query_Click" /><br />
                送带日期从：<asp:TextBox ID="SendDate" runat="server" /> 到：<asp:TextBox ID="SLDate" runat="server" />
                保留日期至：<asp:TextBox ID="RSDate" runat="server" />
                位置：<asp:DropDownList ID="DpLocation" runat="server" DataSourceID="SqlDataSource3" DataTextField="strTapeLocation" DataValueField="strTapeLocation" OnDataBound="DpL_DataBound" />
                <asp:Button ID="delcheck" runat="server" Text="删除选中记录" OnClick="DelChecked" />
                <asp:Label ID="Label1" runat="server" />
                <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UpdatePanel1">
                    <ProgressTemplate>正在处理，请稍候……</ProgressTemplate>
                </asp:UpdateProgress>
                <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowPaging="true" PageSize="20"
                    OnPageIndexChanging="GridView1_PageIndexChanging" OnRowDataBound="GridView1_RowDataBound" OnRowCreated="GridView1_RowCreated"
                    OnRowEditing="GridView1_RowEditing" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowDeleting="GridView1_RowDeleting"
                    OnSelectedIndexChanged="GridView1_SelectedIndexChanged" OnSelectedIndexChanging="GridView1_SelectedIndexChanging">
                    <Columns>
                        <asp:TemplateField HeaderText="选择">
                            <ItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" /> <asp:LinkButton ID="LinkEdit" runat="server" CommandName="Edit" Text="查看" /></ItemTemplate>
                            <EditItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" /> <asp:LinkButton ID="LinkCancel" runat="server" CommandName="Cancel" Text="返回" /></EditItemTemplate>
                        </asp:TemplateField>
                        <asp:TemplateField HeaderText="磁带号"><ItemTemplate><%# Eval("strTapeID") %></ItemTemplate></asp:TemplateField>
                        <asp:TemplateField HeaderText="节目名称"><ItemTemplate><asp:Label ID="LblClipName" runat="server" Text='<%# Eval("strClipName") %>' /></ItemTemplate></asp:TemplateField>
                        <asp:TemplateField HeaderText="节目代码"><ItemTemplate><%# Eval("strLogicID") %></ItemTemplate></asp:TemplateField>
                        <asp:TemplateField HeaderText="所属频道">
                            <ItemTemplate><asp:Label ID="LbChnName" runat="server" Text='<%# Eval("strChnName") %>' /></ItemTemplate>
                            <EditItemTemplate>
                                <asp:DropDownList ID="txtChnName" runat="server" DataSourceID="SqlDataSource1" DataTextField="strChnName" DataValueField="strChnName" />
                                <asp:Label ID="LbChnName" runat="server" Text='<%# Eval("strChnName") %>' Visible="false" />
                            </EditItemTemplate>
                        </asp:TemplateField>
                        <asp:TemplateField HeaderText="磁带条码"><ItemTemplate><%# Eval("strTapeGuid") %></ItemTemplate></asp:TemplateField>
                        <asp:TemplateField HeaderText="播出日期"><ItemTemplate><%# Eval("tPlayDate", "{0:yyyy-MM-dd}") %></ItemTemplate></asp:TemplateField>
                        <asp:TemplateField HeaderText="计划播出时间"><ItemTemplate><%# Eval("tPlayTime") %></ItemTemplate></asp:TemplateField>
                        <asp:TemplateField HeaderText="节目时长"><ItemTemplate><%# Eval("strDuration") %></ItemTemplate></asp:TemplateField>
                        <asp:TemplateField HeaderText="保留日期"><ItemTemplate><%# Eval("tReserveDate", "{0:yyyy-MM-dd}") %></ItemTemplate></asp:TemplateField>
                        <asp:TemplateField HeaderText="送带人"><ItemTemplate><%# Eval("sendusername") %></ItemTemplate></asp:TemplateField>
                        <asp:TemplateField HeaderText="磁带位置"><ItemTemplate><%# Eval("strTapeLocation") %></ItemTemplate></asp:TemplateField>
                        <asp:TemplateField HeaderText="磁带状态"><ItemTemplate><%# Eval("strTapeState") %></ItemTemplate></asp:TemplateField>
                        <asp:TemplateField HeaderText="编号"><ItemTemplate><%# Eval("ID") %></ItemTemplate></asp:TemplateField>
                        <asp:TemplateField HeaderText="送带时间"><ItemTemplate><%# Eval("TapeInTime", "{0:yyyy-MM-dd HH:mm:ss}") %></ItemTemplate></asp:TemplateField>
                        <asp:CommandField ShowDeleteButton="true" DeleteText="删除" />
                    </Columns>
                </asp:GridView>
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:TapeManageConnectionString %>"
            SelectCommand="select * from Channel" />
        <asp:SqlDataSource ID="SqlDataSource2" runat="server" ConnectionString="<%$ ConnectionStrings:TapeManageConnectionString %>"
            SelectCommand="select username from users" />
        <asp:SqlDataSource ID="SqlDataSource3" runat="server" ConnectionString="<%$ ConnectionStrings:TapeManageConnectionString %>"
            SelectCommand="select * from TapeLocation" />
    </form>
</body>
</html>
