namespace TapeManager
{
    public partial class WebForm1
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell sp1;
        protected global::System.Web.UI.WebControls.TextBox txtstrTapeGuid;
        protected global::System.Web.UI.WebControls.DropDownList DrpOpcls;
        protected global::System.Web.UI.WebControls.TextBox Txtkeyword;
        protected global::System.Web.UI.WebControls.DropDownList DrpChnName;
        protected global::System.Web.UI.WebControls.TextBox BDate;
        protected global::System.Web.UI.WebControls.TextBox txtAirDate;
        protected global::System.Web.UI.WebControls.RadioButton rb1;
        protected global::System.Web.UI.WebControls.RadioButton rb2;
        protected global::System.Web.UI.WebControls.Button Btn_Query;
        protected global::System.Web.UI.WebControls.Label header;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.HtmlControls.HtmlTable tbTape;
        protected global::System.Web.UI.WebControls.GridView GridView2;
        protected global::System.Web.UI.WebControls.HiddenField hf1;
        protected global::System.Web.UI.WebControls.HiddenField hf2;
        protected global::System.Web.UI.WebControls.Button bc1;
        protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource2;
    }
}
