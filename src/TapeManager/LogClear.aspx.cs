/*
 * Backs a log-cleanup page where a user whose role has the matching right queries tape transfer,
 * tape operation or batch records by channel and cut-off time, then deletes them. Btn_Query_Click
 * builds a view name plus WHERE fragment from the chosen type and filters, and keeps it in
 * ViewState with the type index. Bind, both delete handlers and paging reuse that state, so a
 * query must run first. Deletes go to the base table paired with the queried view in datyp, and
 * records from the last month are kept.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text.RegularExpressions;

using TapeManager.csfiles;
using System.Data.SqlClient;
using System.Data.Sql;

namespace TapeManager
{
    public partial class LogClear : System.Web.UI.Page
    {
        /// <summary>
        /// Row 0 holds the views read for display and row 1 the tables deleted from. Column k in
        /// both rows belongs to DpType index k, so the two rows must keep the same order as
        /// DpType's items.
        /// </summary>
        static string[][] datyp = new string[][] {
                                    new string[3]{"View_Tape_transfer","View_Tape_Oplog","BatchInfo"},
			                        new string[3]{"Tape_transfer","TapeOplog","BatchInfo"}
                                  };

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["username"] != null)
            {
                string strUserName = Session["username"].ToString();
                string strmyrole = Session["qx"].ToString();
                // Without the log-cleanup right the user goes to the role error page; with no
                // session username at all, to the login page carrying this page's link name.
                if (CheckUser.CheckUserRole(strmyrole, "日志清理"))
                {
                    SqlDataReader dr1;
                    // Only the ManageChnName string, the role's channel list, is needed, so the
                    // reader is closed straight after reading it.
                    dr1 = CheckUser.GetUserRoleReader(strmyrole);
                    string strChnName = dr1["ManageChnName"].ToString();
                    dr1.Close();
                    dr1.Dispose();
                    // The channel list and confirm prompts are set up only on first load;
                    // postbacks keep them through view state.
                    if (!IsPostBack)
                    {
                        // A channel list containing the all-channels word binds every channel from
                        // SqlDataSource1. Otherwise the list is split on commas, so "A,B" gives
                        // items A and B.
                        Regex objRegex = new Regex("\\b" + "全部频道" + "\\b");
                        if (objRegex.Match(strChnName).Success)
                        {
                            // DataBind raises DropDownList1_DataBound, which puts the all-channels
                            // item first.
                            DropDownList1.DataSource = SqlDataSource1;
                            DropDownList1.DataTextField = "strChnName";
                            DropDownList1.DataValueField = "strChnName";
                            DropDownList1.DataBind();
                        }
                        else
                        {
                            String[] part1 = Regex.Split(strChnName, ",", RegexOptions.IgnoreCase);
                            for (int i = 0; i < part1.Length; i++)
                                DropDownList1.Items.Add(new ListItem(part1[i], part1[i]));
                        }

                        // The client confirm returns false on cancel, which stops the postback.
                        BtnConfirmIn.Attributes.Add("onclick", "return confirm('您确定要删除当前查询的所有记录吗？');");
                        delcheck.Attributes.Add("onclick", "return confirm('您确定要删除选中记录吗？');");
                    }
                }
                else
                    Response.Redirect("UserRoleError.htm");
            }
            else
            {
                Response.Redirect("login.aspx?linkname=日志清理");
            }
        }

        protected void Btn_Query_Click(object sender, EventArgs e)
        {
            // Saving the index lets later postbacks use the same view and table pair even if
            // DpType is changed without querying again.
            ViewState["sel"] = DpType.SelectedIndex;
            string strchn = DropDownList1.Text.Trim().Replace("'", "''");
            string srtad = txtAirDate.Text.Trim().Replace("'", "''");
            Lbl1.Text = DpType.Text + "列表";
            // Clears the stored selection list so a new result set starts with nothing carried
            // over.
            ViewState["SI"] = null;
            string condtion = "";
            // The all-channels value skips the channel filter, and any other value matches as a
            // substring. Channel X with date D gives " where Channel like '%X%' and OpTime <=
            // 'D'".
            if (strchn != "全部频道") condtion = " where Channel like '%" + strchn + "%'";
            if (!String.IsNullOrEmpty(srtad))
            {
                if (String.IsNullOrEmpty(condtion))
                    condtion = " where OpTime <= '" + srtad + "'";
                else
                    condtion = condtion + " and OpTime <= '" + srtad + "'";
            }
            // Only "view + WHERE" is stored. Bind prefixes "select * from", and On_BtnCI_Click
            // nests it in a subquery.
            ViewState["query"] = datyp[0][DpType.SelectedIndex] + condtion;
            Bind();
        }

        /// <summary>
        /// Reads the row's operation time from cell 3 and its ID from cell 4. It deletes by ID only
        /// when the time is earlier than one month ago and returns false for newer rows.
        /// </summary>
        private bool Del1(int rown)
        {
            int sel = (int)ViewState["sel"];
            // Cell positions follow the grid layout built from Bind's column order, so changing
            // either shifts these indices.
            DateTime dt = Convert.ToDateTime(GridView1.Rows[rown].Cells[3].Text);
            if (dt < DateTime.Now.AddMonths(-1))
            {
                string rid = GridView1.Rows[rown].Cells[4].Text.Trim();
                CmdExecute.Execute("delete from " + datyp[1][sel] + " where ID = " + rid);
                return true;
            }
            else
                return false;
        }
        /// <summary> 删除选中记录
        /// </summary>
        protected void DelChecked(object sender, EventArgs e)
        {
            // With no stored query there is nothing to delete, and only the prompt is shown.
            string mess = "";
            if (ViewState["query"] == null)
                mess = "请先查询记录";
            else
            {
                int delct = 0, defct = 0;
                // GridView1.Rows holds only the current page, so ticked boxes on other pages are
                // not seen.
                for (int i = 0; i < GridView1.Rows.Count; i++)
                {
                    CheckBox ck1 = GridView1.Rows[i].FindControl("CheckBox1") as CheckBox;
                    if (ck1.Checked)
                    {
                        if (Del1(i))
                            delct++;
                        else
                            defct++;
                    }
                }
                // Deleted and kept counts are reported separately; 3 ticked rows with 1 recent one
                // give "cleared 2, kept 1".
                mess = "已清除" + delct + "条记录";
                if (defct > 0)
                    mess += "，有" + defct + "条近一月内记录予以保留";
                Bind();
            }
            ScriptManager.RegisterClientScriptBlock(UpdatePanel1, typeof(UpdatePanel), "323", "alert('" + mess + "');", true);// true,则会输出<script>标记
            ViewState["SI"] = null;
            Lbl3.Text = mess;
        }
        /// <summary> 清除查询的记录的上一月记录
        /// </summary>
        protected void On_BtnCI_Click(object sender, EventArgs e)
        {
            // A missing sel converts to 0, but the query check below stops before it is used.
            int sel = Convert.ToInt32(ViewState["sel"]);
            string mess = "已清除当前查询的记录，最近一月内的记录予以保留";
            if (ViewState["query"] == null)
                mess = "请先查询记录";
            else
            {
                // Restricting IDs to the stored view query carries the channel and date filters
                // over. The one-month cut-off is embedded as DateTime's default string form.
                CmdExecute.Execute("delete from " + datyp[1][sel] + " where Optime <'" + DateTime.Now.AddMonths(-1)
                                   + "' and ID in (select ID from " + ViewState["query"].ToString() + ")");
                Bind();
                ViewState["SI"] = null;
            }
            ScriptManager.RegisterClientScriptBlock(UpdatePanel1, typeof(UpdatePanel), "223", "alert('" + mess + "');", true);// true,则会输出<script>标记
            Lbl3.Text = mess;
        }
        /// <summary> 删除单个记录
        /// </summary>
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // Passes the rows, ID column 4 and the previous list to Check.CollectSelected. The
            // result goes into SI, which RowDataBound hands to Check.RDB after the rebind.
            ViewState["SI"] = Check.CollectSelected(GridView1.Rows, 4, (ArrayList)ViewState["SI"]);
            // A recent row is not removed, so an alert explains that last-month records must stay.
            if (!Del1(e.RowIndex))
                ScriptManager.RegisterClientScriptBlock(UpdatePanel1, typeof(UpdatePanel), "123", "alert('删除失败，必须保留近一月的记录');", true);// true,则会输出<script>标记
            Bind();
        }
        protected void DropDownList1_DataBound(object sender, EventArgs e)
        {
            // The item is inserted after binding so it stays first. Its text has a leading space,
            // but its value matches the "全部频道" check in Btn_Query_Click, since DropDownList.Text
            // returns the selected value.
            DropDownList1.Items.Insert(0, new ListItem(" 全部频道", "全部频道"));
        }

        /// <summary>
        /// Reruns the stored query and copies rows into a table that starts with channel, time and
        /// ID for every type, followed by columns chosen by sel. Del1 and RowDataBound read cells
        /// by position, so this order matters.
        /// </summary>
        private void Bind()
        {
            int sel = Convert.ToInt32(ViewState["sel"]);
            DataSet sqldataset = CmdExecute.ExecuteDataSet("select * from " + ViewState["query"].ToString(), "query");
            DataTable dtable = new DataTable();
            dtable.Columns.Add("所属频道", typeof(string));
            dtable.Columns.Add("操作时间", typeof(DateTime));
            dtable.Columns.Add("ID", typeof(int));
            switch (sel)
            {
                case 0:
                    dtable.Columns.Add("磁带条码", typeof(string));
                    dtable.Columns.Add("操作者", typeof(string));
                    dtable.Columns.Add("节目名称", typeof(string));
                    dtable.Columns.Add("源位置", typeof(string));
                    dtable.Columns.Add("目标位置", typeof(string));
                    for (int i = 0; i < sqldataset.Tables[0].Rows.Count; i++)
                    {
                        DataRow dnew = dtable.NewRow();
                        dnew[0] = sqldataset.Tables[0].Rows[i]["Channel"].ToString();
                        dnew[1] = Convert.ToDateTime(sqldataset.Tables[0].Rows[i]["OpTime"]);
                        dnew[2] = sqldataset.Tables[0].Rows[i]["ID"].ToString();
                        dnew[3] = sqldataset.Tables[0].Rows[i]["strTapeGuid"].ToString();
                        dnew[4] = sqldataset.Tables[0].Rows[i]["Opuser"];
                        dnew[5] = sqldataset.Tables[0].Rows[i]["strClipName"];
                        dnew[6] = sqldataset.Tables[0].Rows[i]["srcLocation"];
                        dnew[7] = sqldataset.Tables[0].Rows[i]["DesLocation"];
                        dtable.Rows.Add(dnew.ItemArray);
                    }
                    break;
                case 1:
                    dtable.Columns.Add("磁带条码", typeof(string));
                    dtable.Columns.Add("节目名称", typeof(string));
                    dtable.Columns.Add("操作者", typeof(string));
                    dtable.Columns.Add("操作类型", typeof(string));
                    for (int i = 0; i < sqldataset.Tables[0].Rows.Count; i++)
                    {
                        DataRow dnew = dtable.NewRow();
                        dnew[0] = sqldataset.Tables[0].Rows[i]["Channel"].ToString();
                        dnew[1] = Convert.ToDateTime(sqldataset.Tables[0].Rows[i]["OpTime"]);
                        dnew[2] = sqldataset.Tables[0].Rows[i]["ID"].ToString();
                        dnew[3] = sqldataset.Tables[0].Rows[i]["TapeGuid"].ToString();
                        dnew[4] = sqldataset.Tables[0].Rows[i]["strClipName"];
                        dnew[5] = sqldataset.Tables[0].Rows[i]["OpUser"];
                        dnew[6] = sqldataset.Tables[0].Rows[i]["OpName"].ToString();
                        dtable.Rows.Add(dnew.ItemArray);
                    }
                    break;
                case 2:
                    dtable.Columns.Add("入库磁带数量", typeof(int));
                    dtable.Columns.Add("送带人", typeof(string));
                    for (int i = 0; i < sqldataset.Tables[0].Rows.Count; i++)
                    {
                        DataRow dnew = dtable.NewRow();
                        dnew[0] = sqldataset.Tables[0].Rows[i]["Channel"].ToString();
                        dnew[1] = sqldataset.Tables[0].Rows[i]["OpTime"];
                        dnew[2] = sqldataset.Tables[0].Rows[i]["ID"].ToString();
                        // The batch tape count covers both ends: FirstIn 101 and LastIn 110 give
                        // 10.
                        dnew[3] = Convert.ToInt32(sqldataset.Tables[0].Rows[i]["LastIn"])
                                        - Convert.ToInt32(sqldataset.Tables[0].Rows[i]["FirstIn"]) + 1;
                        dnew[4] = sqldataset.Tables[0].Rows[i]["Sender"].ToString();
                        dtable.Rows.Add(dnew.ItemArray);
                    }
                    try
                    {
                        dtable.PrimaryKey = new DataColumn[1] { dtable.Columns["入库批次编号"] };
                    }
                    catch { }
                    break;
            }
            GridView1.DataSource = dtable;
            GridView1.DataBind();
            sqldataset.Dispose();
            // PageCount is read after DataBind so it reflects the new row count.
            Lbl2.Text = "共计：" + dtable.Rows.Count + "条记录,共：" + GridView1.PageCount + "页";
            Lbl3.Text = "";
            dtable.Dispose();
        }
        // 分页
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The data source is not kept across postbacks, so the page index is set first and
            // then the data is rebound.
            GridView1.PageIndex = e.NewPageIndex;
            Bind();
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.style.cursor='hand'");
                try
                {
                    // The first cell's first control is expected to be the delete LinkButton; rows
                    // without one fall through the empty catch.
                    LinkButton lb1 = e.Row.Cells[0].Controls[0] as LinkButton;
                    lb1.Attributes.Add("onclick", "return confirm('您确定要删除该行数据吗？');");
                }
                catch { }
            }
            // Hides the ID cell for header and data rows alike. It is still rendered server-side,
            // so Del1 can read its text.
            if (e.Row.Cells.Count > 4)
                e.Row.Cells[4].Style.Add("display", "none");  //此列隐藏

            // Runs for every row type, header included, with the stored selection list.
            Check.RDB(e.Row, (ArrayList)ViewState["SI"],2);
        }
        
        protected void GridView1_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

    }
}
