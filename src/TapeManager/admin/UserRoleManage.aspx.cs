/*
 * Lets authorized users create, delete and edit roles in the UserRole table. On first load BindAll
 * fills the role list box and four check box lists from the Channel, LinkMap, TapeLocation and
 * MenuNode tables, and DataBound handlers prepend "全部" items to the channel and location lists.
 * Selecting a role reads its four comma-separated columns and ticks the matching boxes through
 * checkboxselect. Submit reverses this with getcheckItems and writes the strings back. Add and
 * delete run SQL built by concatenation, with quotes doubled by EscapeSql, then rebind everything.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using TapeManager.csfiles;
namespace TapeManager.admin
{
    /// <summary>
    /// 实现用户角色管理
    /// </summary>
    public partial class UserRoleManage : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Without a username in session the user is redirected to the login page one folder
            // up, with this page's link name passed as the linkname query parameter.
            if (Session["username"] != null)
            {
                string strqx = Session["qx"].ToString();
                bool IsRightroleuser = csfiles.CheckUser.CheckUserRole(strqx, "用户角色管理");
                if (IsRightroleuser == true)
                {
                    // Binding again on a postback would replace the check box items before the
                    // click handlers read them, losing the user's ticks.
                    if (IsPostBack == false)
                    {

                        // Because onclick returns the result of checkdel, the client script can
                        // cancel the delete postback.
                        Btn_Del.Attributes.Add("onclick", "return checkdel()");
                        BindAll();
                    }
                }
                else
                {
                    Response.Redirect("../UserRoleError.htm");
                }
            }
            else
            {
                Response.Redirect("../login.aspx?linkname=用户角色管理");
            }
        }
        /// <summary>
        /// Each check box list's DataBound handler runs during its bind, so the "全部" entries are
        /// present before any role is selected.
        /// </summary>
        private void BindAll()
        {
            ListUserRoleBind();
            CheckListChnNameBind();
            ChkListLinkMapBind();
            CheckListTapeLocationBind();
            ChkListMenuNodeBind();
        }

        protected void ListUserRole_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ListUserRole.Text is the selected item's value, placed in a quoted literal after its
            // quotes are doubled.
            string strSQL = "select * from UserRole where RoleName='" + EscapeSql(ListUserRole.Text) + "'";

            DataSet dset = CmdExecute.ExecuteDataSet(strSQL, "UserRole");

            // If no row matches the name, Rows[0] throws.
            string strManageChnName = dset.Tables[0].Rows[0]["ManageChnName"].ToString();
            string strManageTapeLocation = dset.Tables[0].Rows[0]["ManageTapeLocation"].ToString();
            string strLinkNames = dset.Tables[0].Rows[0]["LinkNames"].ToString();
            string strMenuNodes = dset.Tables[0].Rows[0]["MenuNodes"].ToString();
            // Each stored list drives the ticks of one check box list, matched by item text.
            checkboxselect(strManageChnName, ChkListChannel);
            checkboxselect(strManageTapeLocation, ChkListTapeLocation);
            checkboxselect(strLinkNames, ChkListLinkMap);
            checkboxselect(strMenuNodes, ChkListMenuNode);
            dset.Dispose();

        }

        protected void ChkListTapeLocation_DataBound(object sender, EventArgs e)
        {
            // This is inserted after DataBind so that binding does not wipe it out;
            // checkboxselect's 全部 rule ticks it whenever every location is granted.
            ChkListTapeLocation.Items.Insert(0, new ListItem("全部位置", "全部位置"));
        }
        private void ListUserRoleBind()
        {
            string strSQL = "select * from UserRole";
            // Each bind method opens its own connection, fills a DataSet, binds one control and
            // then closes the connection.
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString());
            conn.Open();
            SqlDataAdapter dadapter = new SqlDataAdapter(strSQL, conn);
            DataSet dset = new DataSet();
            dadapter.Fill(dset, "UserRole");
            ListUserRole.DataSource = dset;
            ListUserRole.DataBind();
            dset.Dispose();
            dadapter.Dispose();
            conn.Close();
            conn.Dispose();
        }
        private void CheckListChnNameBind()
        {
            string strSQL = "select * from Channel";
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString());
            conn.Open();
            SqlDataAdapter dadapter = new SqlDataAdapter(strSQL, conn);
            DataSet dset = new DataSet();
            dadapter.Fill(dset, "ChnName");
            ChkListChannel.DataSource = dset;
            // Lays the channel boxes out in two columns.
            ChkListChannel.RepeatColumns = 2;
            ChkListChannel.DataBind();
            dset.Dispose();
            dadapter.Dispose();
            conn.Close();
            conn.Dispose();
        }
        private void CheckListTapeLocationBind()
        {
            string strSQL = "select * from TapeLocation";
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString());
            conn.Open();
            SqlDataAdapter dadapter = new SqlDataAdapter(strSQL, conn);
            DataSet dset = new DataSet();
            dadapter.Fill(dset, "TapeLocation");
            ChkListTapeLocation.DataSource = dset;
            ChkListTapeLocation.RepeatColumns = 2;
            ChkListTapeLocation.DataBind();
            dset.Dispose();
            dadapter.Dispose();
            conn.Close();
            conn.Dispose();
        }
        private void ChkListMenuNodeBind()
        {
            // Menu nodes are listed by SortOrder, highest first.
            string strSQL = "select * from MenuNode order by SortOrder Desc";
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString());
            conn.Open();
            SqlDataAdapter dadapter = new SqlDataAdapter(strSQL, conn);
            DataSet dset = new DataSet();
            dadapter.Fill(dset, "MenuNode");

            ChkListMenuNode.DataSource = dset;

            ChkListMenuNode.DataBind();
            dset.Dispose();
            dadapter.Dispose();
            conn.Close();
            conn.Dispose();
        }

        private void ChkListLinkMapBind()
        {
            string strSQL = "select * from LinkMap order by NodeName";
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString());
            conn.Open();
            SqlDataAdapter dadapter = new SqlDataAdapter(strSQL, conn);
            DataSet dset = new DataSet();
            dadapter.Fill(dset, "LinkMap");

            ChkListLinkMap.DataSource = dset;
            ChkListLinkMap.RepeatColumns = 2;
            ChkListLinkMap.DataBind();
            dset.Dispose();
            dadapter.Dispose();
            conn.Close();
            conn.Dispose();
        }

        protected void ChkListChannel_DataBinding(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// An item is ticked if its text appears as a whole word in the stored list, or if the list
        /// contains a word starting with 全部. For example, "CCTV1,CCTV2" ticks those two boxes and
        /// clears the rest, while the CCTV1 box is not ticked by "CCTV10". Any stored "全部…" entry
        /// ticks every box in that list.
        /// </summary>
        private static void checkboxselect(string ChnNames, CheckBoxList chkbox)
        {
            for (int i = 0; i < chkbox.Items.Count; i++)
            {
                Regex r1 = new Regex(@"\b" + chkbox.Items[i].Text + @"\b");
                Regex r2 = new Regex(@"\b全部");
                if (r1.Match(ChnNames).Success || r2.Match(ChnNames).Success)
                {
                    chkbox.Items[i].Selected = true;
                }
                else
                {
                    chkbox.Items[i].Selected = false;
                }
            }
        }
        /// <summary>
        /// Joins the texts of the ticked items in list order, separated by commas; flag counts the
        /// items added so far so that the first gets no leading comma. For example, ticking A and C
        /// of A, B, C gives "A,C", and ticking none gives "".
        /// </summary>
        private static string getcheckItems(System.Web.UI.WebControls.CheckBoxList chkbox)
        {
            string strResult = "";
            int flag = 0;
            for (int i = 0; i < chkbox.Items.Count; i++)
            {
                if (chkbox.Items[i].Selected == true)
                {
                    if (flag == 0)
                    {
                        strResult += chkbox.Items[i].Text;
                    }
                    else
                    {
                        strResult += ("," + chkbox.Items[i].Text);
                    }
                    flag++;

                }
            }
            return strResult;
        }
        protected void Btn_submit_Click(object sender, EventArgs e)
        {
            string strChnNames = getcheckItems(ChkListChannel);
            string strManageLocation = getcheckItems(ChkListTapeLocation);
            string strLinkNames = getcheckItems(ChkListLinkMap);
            string strMenuNodes = getcheckItems(ChkListMenuNode);
            string strRoleName = ListUserRole.Text;
            // All five values go through EscapeSql, so O'Neil is stored through the literal
            // 'O''Neil'. The role row is matched by the selected list value.
            string UpdateComd = "update UserRole set ManageChnName='" + EscapeSql(strChnNames) + "',ManageTapeLocation='" + EscapeSql(strManageLocation) + "'" +
                ",LinkNames='" + EscapeSql(strLinkNames) + "',MenuNodes='" + EscapeSql(strMenuNodes) + "' where RoleName='" + EscapeSql(strRoleName) + "'";
            CmdExecute.Execute(UpdateComd);
            alert("权限设置成功！");
        }

        protected void ChkListChannel_DataBound(object sender, EventArgs e)
        {
            // Inserted after binding for the same reason as the location list's 全部位置 entry.
            ChkListChannel.Items.Insert(0, new ListItem("全部频道", "全部频道"));
        }
        protected void Btb_Add_Click(object sender, EventArgs e)
        {
            string strNewUserRole = txtNewUserRole.Text.Trim();
            // When this returns false, the role is inserted with empty strings in all four
            // permission columns, so it grants nothing until edited and saved.
            bool IsFindNewRoleName = Check.CheckUserRoleRepeat(strNewUserRole);
            if (IsFindNewRoleName == false)
            {
                string InsertSql = "insert into UserRole (RoleName,ManageChnName,ManageTapeLocation,LinkNames,MenuNodes) values ('" + EscapeSql(strNewUserRole) + "','','','','')";
                CmdExecute.Execute(InsertSql);
                alert("添加成功！");
                txtNewUserRole.Text = "";
                BindAll();
            }
            else
            {

                // The duplicate-name message is written inline as its own script block rather than
                // through alert.
                Response.Write("<script type='text/javascript' language='javascript'>");
                Response.Write("alert('用户角色名称重复，请重新添加！');");
                Response.Write("</script>");
            }
        }
        protected void Btn_Del_Click(object sender, EventArgs e)
        {
            string strDelRoleName = ListUserRole.Text.Trim();

            // Deletes every UserRole row whose name equals the trimmed selected value; BindAll
            // then refreshes all five lists.
            string DeleteSql = "delete UserRole where RoleName='" + EscapeSql(strDelRoleName) + "'";
            CmdExecute.Execute(DeleteSql);
            alert("删除成功！");
            txtNewUserRole.Text = "";
            BindAll();


        }
        /// <summary>
        /// Writes a script block into the response that shows the text in a browser alert; every
        /// call in this class passes fixed text.
        /// </summary>
        public void alert(string alertstr)
        {
            Response.Write("<script type='text/javascript' language='javascript'>");
            Response.Write("alert('" + alertstr + "');");
            Response.Write("</script>");
        }

        /// <summary>
        /// Null becomes an empty string and each ' is doubled, so "a'b" becomes "a''b" and fits
        /// inside a single-quoted T-SQL literal.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }
    }
}
