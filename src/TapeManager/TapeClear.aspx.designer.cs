namespace TapeManager
{
    public partial class TapeClear
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label LblTile;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.Label Lbl1;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList1;
        protected global::System.Web.UI.WebControls.TextBox txtAirDate;
        protected global::System.Web.UI.WebControls.TextBox Txtkeyword;
        protected global::System.Web.UI.WebControls.RadioButton rb1;
        protected global::System.Web.UI.WebControls.RadioButton rb2;
        protected global::System.Web.UI.WebControls.Button Btn_Query;
        protected global::System.Web.UI.WebControls.Button delcheck;
        protected global::System.Web.UI.WebControls.Button ClearCheck;
        protected global::System.Web.UI.WebControls.Label Lbl2;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Button ButtonCl;
        protected global::System.Web.UI.WebControls.Button BtnConfirmIn;
        protected global::System.Web.UI.WebControls.TextBox txtRecvGuid;
        protected global::System.Web.UI.WebControls.TextBox Username2;
        protected global::System.Web.UI.WebControls.TextBox Password2;
        protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    }
}
