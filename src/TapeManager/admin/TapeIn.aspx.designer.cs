namespace TapeManager
{
    public partial class TapeIn
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label LblTitle;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Button delcheck;
        protected global::System.Web.UI.WebControls.FileUpload FileUpload1;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.RadioButton Rb1;
        protected global::System.Web.UI.WebControls.RadioButton Rb2;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.UpdateProgress UpdateProgress1;
        protected global::System.Web.UI.WebControls.TextBox txtSenderGuid;
        protected global::System.Web.UI.WebControls.TextBox txtSenderName;
        protected global::System.Web.UI.WebControls.TextBox txtPassword;
        protected global::System.Web.UI.WebControls.TextBox txtUserGuid;
        protected global::System.Web.UI.WebControls.TextBox txtusername;
        protected global::System.Web.UI.WebControls.TextBox txtstrPassword;
        protected global::System.Web.UI.WebControls.Button Btn_Submit;
        protected global::System.Web.UI.WebControls.Button Btn_Verify;
        protected global::System.Web.UI.WebControls.Button Btn_Reset;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    }
}
