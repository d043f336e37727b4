namespace TapeManager.admin
{
    public partial class ChannelManage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.ListView ListView1;
        protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    }
}
