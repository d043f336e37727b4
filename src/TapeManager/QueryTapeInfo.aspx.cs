/*
 * Shows a search page over the Tape table to logged-in users whose role grants "磁带状态查询"; anyone
 * else is redirected. On load it reads the role's ManageChnName list. On first load it fills the
 * channel drop-down from SqlDataSource1 if that list contains 全部频道, otherwise by splitting the
 * list on commas. The query button and the grid's paging both call Bind, which builds a
 * parameterized SELECT from the current filter controls, binds GridView1 and shows the row and
 * page counts.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

using System.Text.RegularExpressions;
namespace TapeManager
{
    /// <summary>
    /// 实现磁带信息查询功能
    /// </summary>
    public partial class QueryTapeInfo : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Without a username in session the user is redirected to the login page, with this
            // page's link name passed as the linkname query parameter.
            if (Session["username"] != null)
            {
                string strname = Session["username"].ToString();
                // Session["qx"] is read with no null check, so it must be set whenever username
                // is; it serves as the role key for both CheckUser calls.
                string strqx = Session["qx"].ToString();
                bool IsRightroleuser = csfiles.CheckUser.CheckUserRole(strqx, "磁带状态查询");
                if (IsRightroleuser == true)
                {

                    #region 从数据库中获取当前用户角色所能管理的频道
                    // ManageChnName is read from the reader's current row and the reader is closed
                    // at once, so only this string is used afterwards.
                    SqlDataReader rolereader = csfiles.CheckUser.GetUserRoleReader(strqx);
                    string strChnNames = rolereader["ManageChnName"].ToString();
                    rolereader.Close();
                    rolereader.Dispose();
                    // On postbacks the drop-down keeps its items through view state, so adding
                    // them again would duplicate every channel.
                    if (IsPostBack == false)
                    {
                        // Whole-word match, so a list such as "CCTV1,全部频道" selects the branch that
                        // binds every channel.
                        Regex r1 = new Regex(@"\b全部频道\b");
                        if (r1.Match(strChnNames).Success)
                        {
                            DropDownList1.DataSource = SqlDataSource1;
                            DropDownList1.DataTextField = "strChnName";
                            DropDownList1.DataValueField = "strChnName";
                            DropDownList1.DataBind();

                        }
                        else
                        {
                            // For "CCTV1,CCTV2" this gives two items, each using the channel name
                            // as both text and value; an empty list gives one empty item.
                            string[] tempstrs = Regex.Split(strChnNames, ",", RegexOptions.IgnoreCase);
                            for (int i = 0; i < tempstrs.Length; i++)
                            {
                                DropDownList1.Items.Add(new ListItem(tempstrs[i], tempstrs[i]));
                            }
                        }

                    }
                    #endregion

                    LblTile.Text = "您好：【 " + strname + "】   欢迎使用磁带管理系统";
                }
                else
                {
                    Response.Redirect("UserRoleError.htm");
                }
            }
            else
            {
                Response.Redirect("login.aspx?linkname=磁带状态查询");
            }

        }

        /// <summary>
        /// 按磁带条码查询
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Btn_Query_Click(object sender, EventArgs e)
        {

            Bind();
        }




        /// <summary>
        /// 绑定数据集
        /// </summary>
        private void Bind()
        {
            // A non-empty barcode overrides every other filter. Otherwise each active filter adds
            // one clause, and i counts the clauses so far so that later ones get " and". For
            // example, channel CCTV1 plus keyword "news" gives "select * from Tape where
            // strChnName=@strChnName and strClipName like '%' + @keyword + '%'".
            string strSQL = "select * from Tape";
            List<SqlParameter> sqlParams = new List<SqlParameter>();
            //查询特定磁带
            if (!string.IsNullOrEmpty(txtstrTapeGuid.Text.Trim()))
            {
                strSQL += " where strTapeGuid =@strTapeGuid";
                sqlParams.Add(new SqlParameter("@strTapeGuid", txtstrTapeGuid.Text.Trim()));
            }
            //查询其他条件
            else if (!(DropDownList1.Text == "全部频道") || !string.IsNullOrEmpty(txtAirDate.Text) || !string.IsNullOrEmpty(Txtkeyword.Text))
            {
                int i = 0;

                strSQL += " where";
                // The 全部频道 entry means no channel filter.
                if (DropDownList1.Text != "全部频道")
                {
                    strSQL += " strChnName=@strChnName";
                    sqlParams.Add(new SqlParameter("@strChnName", DropDownList1.Text.ToString()));
                    i++;
                }
                if (!string.IsNullOrEmpty(txtAirDate.Text.Trim()))
                {
                    if (i == 0)
                    {
                        strSQL += " tPlayDate=@tPlayDate";
                    }
                    else
                    {
                        strSQL += " and tPlayDate=@tPlayDate";
                    }
                    sqlParams.Add(new SqlParameter("@tPlayDate", txtAirDate.Text.ToString()));
                    i++;
                }

                if (!string.IsNullOrEmpty(Txtkeyword.Text.Trim()))
                {
                    if (i == 0)
                    {
                        // The wildcards are added in SQL around the parameter, so the keyword
                        // matches anywhere in the clip name, and any % or _ typed in it also acts
                        // as a wildcard.
                        strSQL += " strClipName like '%' + @keyword + '%'";
                    }
                    else
                    {
                        strSQL += " and strClipName like '%' + @keyword + '%'";
                    }
                    sqlParams.Add(new SqlParameter("@keyword", Txtkeyword.Text.ToString()));
                    i++;
                }
            }
            DataSet dset = new DataSet();
            // The using block disposes the connection even if Fill throws.
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString()))
            {
                conn.Open();
                SqlDataAdapter dadapter = new SqlDataAdapter(strSQL, conn);
                dadapter.SelectCommand.Parameters.AddRange(sqlParams.ToArray());
                dadapter.Fill(dset, "Tape");
                System.Threading.Thread.Sleep(1000);
                GridView1.DataSource = dset;
                GridView1.DataBind();
                dset.Dispose();
                dadapter.Dispose();
                conn.Close();
                conn.Dispose();
            }

            // The row count is read from the filled DataSet table, and PageCount is taken from the
            // grid after DataBind. For example, 45 rows with a page size of 20 gives 3 pages.
            Label1.Text = "共计：" + dset.Tables[0].Rows.Count.ToString() + "条记录,共：" + GridView1.PageCount.ToString() + "页";
        }
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The grid is bound from code, so a page change takes effect only once PageIndex is
            // set and Bind runs again. Bind reads the filter controls anew, so any edits made
            // since the last query apply to the new page.
            GridView1.PageIndex = e.NewPageIndex;
            Bind();
        }




        /// <summary>
        /// //当鼠标指向某行时改变颜色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Header, footer and pager rows get no hover script.
            if (e.Row.RowType != DataControlRowType.DataRow) return;
            // oldColor is kept as a script global so that onmouseout can restore the row's earlier
            // background.
            e.Row.Attributes.Add("onmouseover", "oldColor=this.style.backgroundColor;this.style.backgroundColor='skyblue';this.style.cursor='hand'");
            e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=oldColor;");

        }


    }
}
