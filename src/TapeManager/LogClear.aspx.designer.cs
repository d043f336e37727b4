namespace TapeManager
{
    public partial class LogClear
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.UpdatePanel UpdatePanel1;

        protected global::System.Web.UI.WebControls.DropDownList DropDownList1;

        protected global::System.Web.UI.WebControls.DropDownList DpType;

        protected global::System.Web.UI.WebControls.TextBox txtAirDate;

        protected global::System.Web.UI.WebControls.Button Btn_Query;

        protected global::System.Web.UI.WebControls.Button BtnConfirmIn;

        protected global::System.Web.UI.WebControls.Label Lbl3;

        protected global::System.Web.UI.WebControls.Button delcheck;

        protected global::System.Web.UI.WebControls.Label Lbl1;

        protected global::System.Web.UI.WebControls.Label Lbl2;

        protected global::System.Web.UI.WebControls.GridView GridView1;

        protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    }
}
