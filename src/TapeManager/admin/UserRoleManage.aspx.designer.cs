namespace TapeManager.admin
{
    public partial class UserRoleManage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label LblTitle;
        protected global::System.Web.UI.WebControls.ListBox ListUserRole;
        protected global::System.Web.UI.WebControls.TextBox txtNewUserRole;
        protected global::System.Web.UI.WebControls.CheckBoxList ChkListTapeLocation;
        protected global::System.Web.UI.WebControls.CheckBoxList ChkListChannel;
        protected global::System.Web.UI.WebControls.CheckBoxList ChkListMenuNode;
        protected global::System.Web.UI.WebControls.CheckBoxList ChkListLinkMap;
        protected global::System.Web.UI.WebControls.Button Btb_Add;
        protected global::System.Web.UI.WebControls.Button Btn_Del;
        protected global::System.Web.UI.WebControls.Button Btn_submit;
    }
}
