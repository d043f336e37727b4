/*
 * Handles the login button. When CheckUser.CheckAuthen rejects the application path, no login is
 * tried. Otherwise a non-null reader from CheckUser.CheckUserLogin fills the session and redirects
 * to CheckUser.LinkMap's target for the linkname query value.
 */
using System;
using System.Data.SqlClient;
using TapeManager.csfiles;

namespace TapeManager
{
    public partial class login : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void BtnLogin_Click(object sender, EventArgs e)
        {
            if (!CheckUser.CheckAuthen(Request.ApplicationPath))
            {
                LblMsg.Text = "软件授权已到期，请联系管理员！";
                return;
            }
            // Only the user GUID and user name are trimmed; the password is passed as typed, so
            // leading or trailing spaces count.
            SqlDataReader rd = CheckUser.CheckUserLogin(txtUserGuid.Text.Trim(), txtUserName.Text.Trim(), txtPassword.Text);
            if (rd == null)
            {
                LblMsg.Text = "登录失败，请确认用户条码或者用户名密码正确！";
                return;
            }
            Session["username"] = rd["username"].ToString();
            Session["qx"] = rd["qx"].ToString();
            rd.Close(); rd.Dispose();
            Response.Redirect(CheckUser.LinkMap(Request.QueryString["linkname"]));
        }
    }
}
