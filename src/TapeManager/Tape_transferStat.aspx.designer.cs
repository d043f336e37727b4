namespace TapeManager
{
    public partial class Tape_transferStat
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox txtstrTapeGuid;
        protected global::System.Web.UI.WebControls.DropDownList DrpChnName;
        protected global::System.Web.UI.WebControls.TextBox txtAirDate;
        protected global::System.Web.UI.WebControls.TextBox Txtkeyword;
        protected global::System.Web.UI.WebControls.Button Btn_Query;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource2;
    }
}
