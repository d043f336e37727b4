<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TapeIn.aspx.cs" Inherits="TapeManager.TapeIn" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>从Excel导入</title>
    <script type="text/javascript">
        function checkform() {
            if (document.getElementById('txtUserGuid').value == '' && (document.getElementById('txtusername').value == '' || document.getElementById('txtstrPassword').value == '')) {
                alert('请输入收带人条码或用户名和密码！'); return false;
            }
            if (document.getElementById('txtSenderGuid').value == '' && (document.getElementById('txtSenderName').value == '' || document.getElementById('txtPassword').value == '')) {
                alert('请输入送带人条码或用户名和密码！'); return false;
            }
            return true;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="LblTitle" runat="server" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div>
            <asp:FileUpload ID="FileUpload1" runat="server" />
            <asp:Button ID="Button1" runat="server" Text="导入" OnClick="Button1_Click" />
            <asp:RadioButton ID="Rb1" runat="server" GroupName="mode" Text="常规入库" Checked="true" />
            <asp:RadioButton ID="Rb2" runat="server" GroupName="mode" Text="更新已有节目" />
            <asp:Label ID="Label1" runat="server" ForeColor="Red" />
        </div>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                <asp:Button ID="delcheck" runat="server" Text="删除选中记录" OnClick="DelChecked" />
                <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false"
                    OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting" OnRowEditing="GridView1_RowEditing"
                    OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnSelectedIndexChanged="GridView1_SelectedIndexChanged">
                    <Columns>
                        <asp:TemplateField HeaderText="选择"><ItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" /></ItemTemplate></asp:TemplateField>
                        <asp:TemplateField HeaderText="磁带号">
                            <ItemTemplate><%# Eval("磁带号") %></ItemTemplate>
                            <EditItemTemplate><asp:TextBox ID="txtTapeID" runat="server" Text='<%# Eval("磁带号") %>' /></EditItemTemplate>
                        </asp:TemplateField>
                        <asp:TemplateField HeaderText="节目代码">
                            <ItemTemplate><%# Eval("节目代码") %></ItemTemplate>
                            <EditItemTemplate><asp:TextBox ID="txtstrLogicID" runat="server" Text='<%# Eval("节目代码") %>' ReadOnly="true" /></EditItemTemplate>
                        </asp:TemplateField>
                        <asp:TemplateField HeaderText="计划播出时间">
                            <ItemTemplate><%# Eval("计划播出时间") %></ItemTemplate>
                            <EditItemTemplate><asp:TextBox ID="txttPlayTime" runat="server" Text='<%# Eval("计划播出时间") %>' /></EditItemTemplate>
                        </asp:TemplateField>
                        <asp:TemplateField HeaderText="素材名称">
                            <ItemTemplate><%# Eval("素材名称") %></ItemTemplate>
                            <EditItemTemplate><asp:TextBox ID="txtStrClipName" runat="server" Text='<%# Eval("素材名称") %>' /></EditItemTemplate>
                        </asp:TemplateField>
                        <asp:TemplateField HeaderText="时长">
                            <ItemTemplate><%# Eval("时长") %></ItemTemplate>
                            <EditItemTemplate><asp:TextBox ID="txtStrDuration" runat="server" Text='<%# Eval("时长") %>' /></EditItemTemplate>
                        </asp:TemplateField>
                        <asp:TemplateField HeaderText="频道名称">
                            <ItemTemplate><%# Eval("频道名称") %></ItemTemplate>
                            <EditItemTemplate>
                                <asp:DropDownList ID="txtChnName" runat="server" DataSourceID="SqlDataSource1" DataTextField="strChnName" DataValueField="strChnName" />
                                <asp:Label ID="LbChnName" runat="server" Text='<%# Eval("频道名称") %>' Visible="false" />
                            </EditItemTemplate>
                        </asp:TemplateField>
                        <asp:TemplateField HeaderText="播出日期">
                            <ItemTemplate><%# Eval("播出日期", "{0:yyyy-MM-dd}") %></ItemTemplate>
                            <EditItemTemplate><asp:TextBox ID="txtAirDate" runat="server" Text='<%# Eval("播出日期", "{0:yyyy-MM-dd}") %>' /></EditItemTemplate>
                        </asp:TemplateField>
                        <asp:TemplateField HeaderText="保留日期">
                            <ItemTemplate><%# Eval("保留日期", "{0:yyyy-MM-dd}") %></ItemTemplate>
                            <EditItemTemplate><asp:TextBox ID="txtReserveDate" runat="server" Text='<%# Eval("保留日期", "{0:yyyy-MM-dd}") %>' /></EditItemTemplate>
                        </asp:TemplateField>
                        <asp:TemplateField HeaderText="磁带条码">
                            <ItemTemplate><%# Eval("磁带条码") %></ItemTemplate>
                            <EditItemTemplate><asp:TextBox ID="strTapeGuid" runat="server" Text='<%# Eval("磁带条码") %>' /></EditItemTemplate>
                        </asp:TemplateField>
                        <asp:CommandField ShowEditButton="true" EditText="编辑" UpdateText="更新" CancelText="取消" />
                        <asp:CommandField ShowDeleteButton="true" DeleteText="删除" />
                    </Columns>
                </asp:GridView>
                <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UpdatePanel1">
                    <ProgressTemplate>正在处理，请稍候……</ProgressTemplate>
                </asp:UpdateProgress>
                送带人条码：<asp:TextBox ID="txtSenderGuid" runat="server" />
                用户名：<asp:TextBox ID="txtSenderName" runat="server" />
                密码：<asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /><br />
                收带人条码：<asp:TextBox ID="txtUserGuid" runat="server" />
                用户名：<asp:TextBox ID="txtusername" runat="server" />
                密码：<asp:TextBox ID="txtstrPassword" runat="server" TextMode="Password" /><br />
                <asp:Button ID="Btn_Verify" runat="server" Text="校验" OnClick="Btn_Verify_Click" />
                <asp:Button ID="Btn_Reset" runat="server" Text="重置" OnClick="Btn_Reset_Click" />
                <asp:Button ID="Btn_Submit" runat="server" Text="提交入库" OnClick="Btn_Submit_Click" />
                <asp:Label ID="Label2" runat="server" />
            </ContentTemplate>
            <Triggers><asp:PostBackTrigger ControlID="Btn_Submit" /></Triggers>
        </asp:UpdatePanel>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:TapeManageConnectionString %>"
            SelectCommand="select * from Channel" OnSelecting="SqlDataSource1_Selecting" />
    </form>
</body>
</html>
