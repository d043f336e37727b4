/*
 * Channel administration page: only logged-in users who pass the "频道管理" role check stay. Each
 * ListView item that has a DeleteButton gets a browser confirm before it deletes.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using TapeManager.csfiles;

namespace TapeManager.admin
{
    public partial class ChannelManage : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["username"] != null)
            {
                string qx = Session["qx"].ToString();
                if (CheckUser.CheckUserRole(qx, "频道管理"))
                {                   
                    if (!IsPostBack)
                    {
                        this.ListView1.LayoutTemplate.GetHashCode();
                    }
                }
                else
                {
                    Response.Redirect("../UserRoleError.htm");
                }
            }
            else
                Response.Redirect("../login.aspx?linkname=频道管理");
        }

        /// <summary>
        /// Items without a DeleteButton are skipped. If the user cancels the confirm, onclick
        /// returns false and the button does not post back.
        /// </summary>
        protected void ListView1_ItemDataBound(object sender, ListViewItemEventArgs e)
        {
            if (e.Item.FindControl("DeleteButton") != null)
                ((Button)e.Item.FindControl("DeleteButton")).Attributes.Add("onclick", "return confirm('您确定要删除该频道吗？');");
        }
    }
}
