<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="QueryTapeInfo.aspx.cs" Inherits="TapeManager.QueryTapeInfo" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>磁带状态查询</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="LblTile" runat="server" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                磁带条码：<asp:TextBox ID="txtstrTapeGuid" runat="server" />
                频道：<asp:DropDownList ID="DropDownList1" runat="server" AppendDataBoundItems="true">
                    <asp:ListItem Value="全部频道">全部频道</asp:ListItem>
                </asp:DropDownList>
                播出日期：<asp:TextBox ID="txtAirDate" runat="server" />
                节目关键字：<asp:TextBox ID="Txtkeyword" runat="server" />
                <asp:Button ID="Btn_Query" runat="server" Text="查询" OnClick="Btn_Query_Click" />
                <asp:Label ID="Label1" runat="server" />
                <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UpdatePanel1">
                    <ProgressTemplate>正在查询，请稍候……</ProgressTemplate>
                </asp:UpdateProgress>
                <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
                    OnPageIndexChanging="GridView1_PageIndexChanging" OnRowDataBound="GridView1_RowDataBound">
                    <Columns>
                        <asp:BoundField DataField="strTapeGuid" HeaderText="磁带条码" />
                        <asp:BoundField DataField="strTapeID" HeaderText="磁带号" />
                        <asp:BoundField DataField="strClipName" HeaderText="节目名称" />
                        <asp:BoundField DataField="strChnName" HeaderText="所属频道" />
                        <asp:BoundField DataField="tPlayDate" HeaderText="播出日期" DataFormatString="{0:yyyy-MM-dd}" />
                        <asp:BoundField DataField="tReserveDate" HeaderText="保留日期" DataFormatString="{0:yyyy-MM-dd}" />
                        <asp:BoundField DataField="strTapeState" HeaderText="磁带状态" />
                        <asp:BoundField DataField="strTapeLocation" HeaderText="磁带位置" />
                    </Columns>
                </asp:GridView>
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:TapeManageConnectionString %>"
            SelectCommand="select * from Channel" />
    </form>
</body>
</html>
