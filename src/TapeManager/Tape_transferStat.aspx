<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Tape_transferStat.aspx.cs" Inherits="TapeManager.Tape_transferStat" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>调拨状态查询</title>
</head>
<body>
    <form id="form1" runat="server">
        磁带条码：<asp:TextBox ID="txtstrTapeGuid" runat="server" />
        频道：<asp:DropDownList ID="DrpChnName" runat="server" OnDataBound="DrpChnName_DataBound" />
        播出日期：<asp:TextBox ID="txtAirDate" runat="server" />
        节目关键字：<asp:TextBox ID="Txtkeyword" runat="server" />
        <asp:Button ID="Btn_Query" runat="server" Text="查询" OnClick="Btn_Query_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
            OnPageIndexChanging="GridView1_PageIndexChanging">
            <Columns>
                <asp:BoundField DataField="strTapeGuid" HeaderText="磁带条码" />
                <asp:BoundField DataField="strClipName" HeaderText="节目名称" />
                <asp:BoundField DataField="Channel" HeaderText="所属频道" />
                <asp:BoundField DataField="tPlayDate" HeaderText="播出日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="srcLocation" HeaderText="源位置" />
                <asp:BoundField DataField="DesLocation" HeaderText="目标位置" />
                <asp:BoundField DataField="Opuser" HeaderText="送带人" />
                <asp:BoundField DataField="ConfirmUser" HeaderText="收带人" />
                <asp:BoundField DataField="OpTime" HeaderText="调拨时间" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="SqlDataSource2" runat="server" ConnectionString="<%$ ConnectionStrings:TapeManageConnectionString %>"
            SelectCommand="select * from Channel" />
    </form>
</body>
</html>
