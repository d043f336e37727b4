namespace TapeManager.admin
{
    public partial class TapeAdmin
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label LblTile;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.HtmlControls.HtmlTable adv;
        protected global::System.Web.UI.WebControls.TextBox txtSenderGuid;
        protected global::System.Web.UI.WebControls.TextBox txtUserName;
        protected global::System.Web.UI.WebControls.TextBox txtPassword;
        protected global::System.Web.UI.WebControls.TextBox txtRecvGuid;
        protected global::System.Web.UI.WebControls.TextBox Username2;
        protected global::System.Web.UI.WebControls.TextBox Password2;
        protected global::System.Web.UI.WebControls.TextBox txtTapeGuid;
        protected global::System.Web.UI.WebControls.DropDownList DrpTapeLocation;
        protected global::System.Web.UI.WebControls.DropDownList tapestate;
        protected global::System.Web.UI.WebControls.TextBox TapeInTime;
        protected global::System.Web.UI.WebControls.HiddenField hf1;
        protected global::System.Web.UI.HtmlControls.HtmlTable tbTape;
        protected global::System.Web.UI.WebControls.TextBox txtTapeID;
        protected global::System.Web.UI.WebControls.TextBox txttPlayDate;
        protected global::System.Web.UI.WebControls.TextBox txtstrClipName;
        protected global::System.Web.UI.WebControls.TextBox txttReserveDate;
        protected global::System.Web.UI.WebControls.TextBox txtstrLogicID;
        protected global::System.Web.UI.WebControls.TextBox txtstrDurationH;
        protected global::System.Web.UI.WebControls.TextBox txtstrDurationM;
        protected global::System.Web.UI.WebControls.TextBox txtstrDurationS;
        protected global::System.Web.UI.WebControls.DropDownList DrpChnName;
        protected global::System.Web.UI.WebControls.TextBox txttPlayTimeH;
        protected global::System.Web.UI.WebControls.TextBox txttPlayTimeM;
        protected global::System.Web.UI.WebControls.TextBox txttPlayTimeS;
        protected global::System.Web.UI.WebControls.TextBox txtID;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.WebControls.TextBox TapeGuid2;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList1;
        protected global::System.Web.UI.WebControls.TextBox Txtkeyword;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList2;
        protected global::System.Web.UI.WebControls.CheckBox ck1;
        protected global::System.Web.UI.WebControls.TextBox txtAirDate;
        protected global::System.Web.UI.WebControls.TextBox EBDate;
        protected global::System.Web.UI.WebControls.DropDownList DplSender;
        protected global::System.Web.UI.WebControls.TextBox txtTID;
        protected global::System.Web.UI.WebControls.Button Btn_Query;
        protected global::System.Web.UI.WebControls.TextBox SendDate;
        protected global::System.Web.UI.WebControls.TextBox SLDate;
        protected global::System.Web.UI.WebControls.TextBox RSDate;
        protected global::System.Web.UI.WebControls.DropDownList DpLocation;
        protected global::System.Web.UI.WebControls.Button delcheck;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.UpdateProgress UpdateProgress1;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
        protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource2;
        protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource3;
    }
}
