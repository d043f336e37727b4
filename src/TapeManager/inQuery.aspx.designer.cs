namespace TapeManager
{
    public partial class WebForm3
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.DropDownList DrpChnName;
        protected global::System.Web.UI.WebControls.TextBox BDate;
        protected global::System.Web.UI.WebControls.TextBox txtAirDate;
        protected global::System.Web.UI.WebControls.Button Btn_Query;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.HtmlControls.HtmlTable tbTape;
        protected global::System.Web.UI.WebControls.GridView GridView2;
        protected global::System.Web.UI.WebControls.HiddenField hf1;
        protected global::System.Web.UI.WebControls.HiddenField hf2;
        protected global::System.Web.UI.WebControls.Button bc1;
        protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource2;
    }
}
