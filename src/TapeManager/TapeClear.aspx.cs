/*
 * Lets a logged-in user with the expired-program cleanup role search tape records, move them into
 * or out of a recycle state, and permanently purge them. Btn_Query_Click builds a WHERE clause and
 * keeps it in ViewState, together with the chosen view: "<>" for live records and "=" for the
 * recycle bin. Bind, paging and every bulk or per-row action reuse that clause, so a query must
 * run before any action. Row-level actions read ID, logic ID, state, dates and GUID from fixed
 * GridView cell positions. Permanent deletes need a second person to authenticate through
 * checkin(true), and they skip records aired in the last three months or still inside their
 * reserve date.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using TapeManager.csfiles;
using System.Text.RegularExpressions;

namespace TapeManager
{
    public partial class TapeClear : System.Web.UI.Page
    {
        //常量定义
        private const string TABLENAME = "Tape";
        protected void Page_Load(object sender, EventArgs e)
        {
            // Users with no session name go to the login page, and users whose role lacks this
            // function go to an error page.
            if (Session["username"] != null)
            {
                string name = Session["username"].ToString();
                string qx = Session["qx"].ToString();
                if (CheckUser.CheckUserRole(qx, "过期节目清理"))
                {
                    // ManageChnName holds the channels this role may manage: either a list
                    // containing the all-channels token, or a comma-separated list of channel
                    // names.
                    System.Data.SqlClient.SqlDataReader sr = CheckUser.GetUserRoleReader(qx);
                    string str = sr["ManageChnName"].ToString();
                    sr.Close(); sr.Dispose();
                    if (!IsPostBack)
                    {
                        //绑定频道
                        Regex r = new Regex("\\b" + "全部频道" + "\\b");//构造正则表达式
                        // This is a whole-word match, so the token is found when it stands alone
                        // or between commas. When it is found, every channel from SqlDataSource1
                        // is listed, with the all-channels item inserted first; Btn_Query_Click
                        // treats that item as no channel filter.
                        if (r.Match(str).Success)
                        {
                            DropDownList1.DataSource = SqlDataSource1;
                            DropDownList1.DataTextField = "strChnName";
                            DropDownList1.DataValueField = "strChnName";
                            DropDownList1.DataBind();
                            DropDownList1.Items.Insert(0, new ListItem(" 全部频道", "全部频道"));
                        }
                        else
                        {
                            // Each comma-separated name becomes an item whose text and value are
                            // the same. With no all-channels item in the list, every query filters
                            // by one channel.
                            string[] channames = Regex.Split(str, ",", RegexOptions.IgnoreCase);
                            for (int i = 0; i < channames.Length; i++)
                            {
                                DropDownList1.Items.Add(new ListItem(channames[i], channames[i]));
                            }
                        }

                        //在删除按钮前添加确认对话框
                        ClearCheck.Attributes.Add("onclick", "return confirm('您确定要完全删除选中记录吗？');");
                        //标题
                        LblTile.Text = "您好：【 " + name + "】   欢迎使用磁带管理系统";
                    }
                    // This is added outside the IsPostBack check, so the prompt is attached on
                    // postbacks as well as on the first request.
                    BtnConfirmIn.Attributes.Add("onclick", "return confirm('您确定要完全删除当前查询的所有记录吗？');");
                }
                else
                    Response.Redirect("UserRoleError.htm");
            }
            else
                Response.Redirect("login.aspx?linkname=过期节目清理 ");
        }
        //绑定表格
        private void Bind()
        {
            // Reruns the last query's WHERE clause from ViewState. Calling this before
            // Btn_Query_Click has stored a clause throws, because ViewState["sqlquerysta"] is
            // null. The total counts all matching rows, while PageCount comes from the grid after
            // binding.
            DataSet ds = CmdExecute.ExecuteDataSet("select * from " + TABLENAME + ViewState["sqlquerysta"].ToString(), "query");
            GridView1.DataSource = ds;
            GridView1.DataBind();
            Lbl2.Text = "共计：" + ds.Tables[0].Rows.Count + "条记录,共：" + GridView1.PageCount + "页";
            ds.Dispose();
        }
        //转义SQL字符串中的单引号
        private static string SqlText(string value)
        {
            // Doubles single quotes so a value can sit inside a quoted SQL literal; for example,
            // O'Neil becomes O''Neil.
            return value.Replace("'", "''");
        }
        //查询
        protected void Btn_Query_Click(object sender, EventArgs e)
        {
            // Clears remembered checkbox selections, because a new query changes which rows exist.
            ViewState["SI"] = null;//重置选中状态
            string sel;
            string sqlstr = "";
            string chnstr = SqlText(DropDownList1.Text.Trim());
            string airdatestr = SqlText(txtAirDate.Text.Trim());
            string clipnamestr = SqlText(Txtkeyword.Text.Trim());
            // rb1 shows live records, whose state is not the deleted marker, and labels the
            // buttons for moving rows to the recycle bin. Otherwise the recycle bin is shown with
            // '=' and the buttons restore rows.
            if (rb1.Checked) //作为数据显示
            {
                delcheck.Text = "删除选中至回收站";
                ButtonCl.Text = "删除至回收站";
                sel = "<>";
            }
            else //作为回收站处理
            {
                delcheck.Text = "恢复选中";
                ButtonCl.Text = "从回收站恢复";
                sel = "=";
            }
            // The operator is saved so later postbacks know which view the grid shows;
            // RowDataBound, RowDeleting and the bulk handlers all branch on it.
            ViewState["sel"] = sel;
            //频道
            if (chnstr != "全部频道")
            {
                // LIKE with wildcards on both sides, so a channel name contained in a longer name
                // also matches.
                sqlstr = " where strChnName like '%" + chnstr + "%'";
            }
            //playdate
            if (!string.IsNullOrEmpty(airdatestr))
            {
                // Each filter starts the clause with where if nothing precedes it, and otherwise
                // appends and.
                if (string.IsNullOrEmpty(sqlstr))
                    sqlstr = " where tPlayDate <= '" + airdatestr + "'";
                else
                    sqlstr += " and tPlayDate <= '" + airdatestr + "'";
            }
            //节目名称
            if (!string.IsNullOrEmpty(clipnamestr))
            {
                if (string.IsNullOrEmpty(sqlstr))
                    sqlstr = " where strClipName like '%" + clipnamestr + "%'";
                else
                    sqlstr += " and strClipName like '%" + clipnamestr + "%'";
            }
            //状态条件
            if (string.IsNullOrEmpty(sqlstr))
                sqlstr = " where strTapeState " + sel + " '已删除'";
            else
                sqlstr += " and strTapeState " + sel + " '已删除'";

            // Example: all channels, no date, keyword abc and rb1 checked give " where strClipName
            // like '%abc%' and strTapeState <> '已删除'". The state condition is always added, so the
            // stored clause always begins with " where"; ClearAll relies on this when it appends "
            // and".
            ViewState["sqlquerysta"] = sqlstr;
            Bind();
        }
        //数据处理
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.style.cursor='hand'");//光标效果
                try
                {
                    // Cell 12 holds the row's delete link. The prompt depends on the view: a move
                    // to the recycle bin for live records, or a permanent delete in the recycle
                    // bin. The clip name is JavaScript-encoded because it is embedded inside the
                    // quoted confirm() argument. Any failure, such as a missing link or label, is
                    // ignored, and the row gets no prompt.
                    LinkButton link = e.Row.Cells[12].Controls[0] as LinkButton;//操作
                    string txt = HttpUtility.JavaScriptStringEncode(((Label)e.Row.Cells[2].FindControl("LblClipName")).Text);//内容
                    if (ViewState["sel"].ToString() == "<>")
                        txt = "要删除【" + txt + "】至回收站吗？');";
                    else
                        txt = "要完全删除【" + txt + "】吗？');";
                    link.Attributes.Add("onclick", "return confirm('您确定" + txt);//单行删除确定提示
                }
                catch  { }
            }
            // Runs for every row type and passes the saved selection list keyed by the ID field.
            // The list is null right after a query or a bulk action resets it.
            Check.RDB(e.Row, (ArrayList)ViewState["SI"], "ID");//记录选中项
        }
        //分页
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The grid has its data source set in code, so the new page shows only after Bind
            // reruns the saved query.
            GridView1.PageIndex = e.NewPageIndex;
            Bind();
        }
        //单行删除【删除、清理】
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // Saves the checked rows, keyed from cell 10, before the grid is rebound, so
            // selections survive the single-row action.
            ViewState["SI"] = Check.CollectSelected(GridView1.Rows, 10, (ArrayList)ViewState["SI"]);
            string msgstr = "";
            // In the recycle bin view the row is purged permanently, which needs the second-person
            // check, and Clear1's nonzero codes map to the reasons below. If checkin fails, it
            // shows its own alert and msgstr stays empty, so the grid is only rebound.
            if (ViewState["sel"].ToString() == "=")
            {
                if (checkin(true))
                {
                    switch (Clear1(e.RowIndex))
                    {
                        case 1: msgstr = "数据格式错误，"; break;
                        case 2: msgstr = "未到保留时间,"; break;
                        case 3: msgstr = "必须保留播出时间三个月内的记录，"; break;
                        case 4: msgstr = "数据库操作错误,"; break;
                    }
                }
            }
            else
            {
                // In the live view the row is only marked deleted, and no extra authentication is
                // needed.
                if (!Del1(e.RowIndex)) msgstr = "网页数据错误，";
            }
            if (string.IsNullOrEmpty(msgstr))
                Bind();
            else
            ScriptManager.RegisterClientScriptBlock(UpdatePanel1,typeof(UpdatePanel), "123", "alert('" + msgstr + "删除失败');", true);
        }
        //当前查询页数据选中【tp,aa转绑定状态到回收站】
        protected void On_BtnCI_Click(object sender, EventArgs e)
        {
            // Acts on every row the saved query returns, not just the visible page, and needs no
            // second-person check.
            if (checkin(false))
            {
                ViewState["SI"] = null;//重置选中状态
                int c1 = 0;
                int c2 = 0;
                DataSet ds = CmdExecute.ExecuteDataSet("select * from " + TABLENAME + ViewState["sqlquerysta"].ToString(), "query");//查询状态
                DataTable tb = ds.Tables[0];
                string msgstr;
                if (ViewState["sel"].ToString() == "=")
                {
                    // The recycle bin view restores each row. The loop runs backwards so that
                    // RemoveAt does not shift rows not yet visited. Restored rows leave the table,
                    // so the grid is then bound to only the rows that failed.
                    for (int i = tb.Rows.Count - 1; i >= 0; i--)
                    {
                        string id = tb.Rows[i]["ID"].ToString();
                        string lid = tb.Rows[i]["strLogicID"].ToString();
                        if (Recycle1(id, lid))
                        {
                            c1++;
                            tb.Rows.RemoveAt(i);
                        }
                        else c2++;
                    }
                    msgstr = "已回收" + c1 + "条记录" + (c2 > 0 ? ",有" + c2 + "条记录操作失败，未能回收" : "");
                    //rebind
                    GridView1.DataSource = tb;
                    GridView1.DataBind();
                }
                else
                {
                    // The live view marks every queried row deleted, with a new logic ID from
                    // Check.newid built from its ID, old logic ID and state. A throw on one row is
                    // counted and the loop continues. Bind then reruns the query, which no longer
                    // matches the changed rows.
                    for (int i = 0; i < tb.Rows.Count; i++)
                    {
                        try
                        {
                            string id = tb.Rows[i]["ID"].ToString();
                            string lid = tb.Rows[i]["strLogicID"].ToString().Trim();
                            string tapeState = tb.Rows[i]["strTapeState"].ToString().Trim();
                            CmdExecute.Execute("update " + TABLENAME + " set strTapeState='已删除',strLogicID=@lid where ID=@id",
                                new SqlParameter("@lid", Check.newid(id, lid, tapeState)), new SqlParameter("@id", id));
                            c1++;
                        }
                        catch { c2++; }
                    }
                    msgstr = "已删除" + c1 + "条记录" + (c2 > 0 ? ",有" + c2 + "条记录操作失败，未能删除" : "");
                    Bind();
                }
                ds.Dispose();
                ScriptManager.RegisterClientScriptBlock(UpdatePanel1,typeof(UpdatePanel), "423", "alert('" + msgstr + "');", true);
                // Lbl1 keeps the result message on the page after the alert is closed.
                Lbl1.Text = msgstr;
            }
        }
        //选中项【删除】【删除到回收站、从回收站恢复状态】
        protected void DelChecked(object sender, EventArgs e)
        {
            // Handles only the checked rows on the current page: the recycle bin view restores
            // them, and the live view marks them deleted.
            if (checkin(false))
            {
                string msgstr;
                int c1 = 0;//计数
                int c2 = 0;
                ViewState["SI"] = null;//重置选中状态
                if (ViewState["sel"].ToString() == "=")
                {
                    for (int i = 0; i < GridView1.Rows.Count; i++)
                    {
                        CheckBox ckb = GridView1.Rows[i].FindControl("CheckBox1") as CheckBox;
                        if (ckb.Checked)
                        {
                            try
                            {
                                // ID and logic ID come from cells 10 and 9. A different cell
                                // layout throws, and the row counts as a failure.
                                string id = ((DataBoundLiteralControl)GridView1.Rows[i].Cells[10].Controls[0]).Text.Trim();
                                string lid = (GridView1.Rows[i].Cells[9].Controls[0] as DataBoundLiteralControl).Text.Trim();
                                if (Recycle1(id, lid)) c1++; else c2++;
                            }
                            catch { c2++; }
                        }
                    }
                    msgstr = "已回收" + c1 + "条记录" + (c2 > 0 ? ",有" + c2 + "条记录因操作失败未能回收" : "");
                }
                else
                {
                    for (int i = 0; i < GridView1.Rows.Count; i++)
                    {
                        CheckBox ckb = GridView1.Rows[i].FindControl("CheckBox1") as CheckBox;
                        if (ckb.Checked)
                        {
                            if (Del1(i))
                                c1++;
                            else
                                c2++;
                        }
                    }
                    msgstr = "已删除" + c1 + "条记录" + (c2 > 0 ? ",有" + c2 + "条记录因操作失败未能删除" : "");
                }
                // Rebinding waits until after both loops, so the row indexes they read stay valid
                // while rows are processed.
                Bind();
                ScriptManager.RegisterClientScriptBlock(UpdatePanel1, typeof(UpdatePanel), "423", "alert('" + msgstr + "');", true);
                Lbl1.Text = msgstr;
            }
        }
        //完全删除[当前查询页]【清理】
        protected void ClearAll(object sender, EventArgs e)
        {
            ViewState["SI"] = null;//重置选中状态
            if (checkin(true))
            {
                //同时保留三个月内播出的记录
                string sqlstr = "from " + TABLENAME + ViewState["sqlquerysta"].ToString()
                         + " and tPlayDate < '" + System.DateTime.Now.AddMonths(-3).ToString() + "' and tReserveDate < '" + System.DateTime.Now.ToString() + "'";
                // Covers all rows of the saved query, whichever view it was run in. Child rows in
                // Tape_transfer and TapeOpLog are deleted first, because their subqueries find
                // GUIDs through Tape rows that the last statement removes. The extra conditions
                // keep records aired within the last three months or with a reserve date still
                // ahead. The dates are written with DateTime.ToString, so they use the server's
                // current culture format.
                CmdExecute.Execute("delete from Tape_transfer where strTapeGuid in (select strTapeGuid " + sqlstr + ")");//格式转换表中删除对应记录
                CmdExecute.Execute("delete from TapeOpLog where TapeGuid in (select strTapeGuid " + sqlstr + ")");//日志表中删除对应记录
                CmdExecute.Execute("delete " + sqlstr);//总表中删除
                ScriptManager.RegisterClientScriptBlock(UpdatePanel1, typeof(UpdatePanel), "623", "alert('已完全删除当前查询的所有记录, 近三个月内播出及未到保留时间的记录予以保留');", true);
                Bind();
                Lbl1.Text = "完全删除完成";
            }
        }
        //完全删除[选中记录]【清理】
        protected void ClearChecked(object sender, EventArgs e)
        {
            ViewState["SI"] = null;//重置选中状态
            // Index 0 counts successes, and indexes 1 to 4 match Clear1's failure codes, so its
            // return value indexes the array directly.
            int[] count = { 0, 0, 0, 0, 0 };//成功计数，format_error,in_reservetime,outof3month,sql_error
            if (checkin(true))
            {
                for (int i = 0; i < GridView1.Rows.Count; i++)
                {
                    CheckBox ckb = GridView1.Rows[i].FindControl("CheckBox1") as CheckBox;//1:已选中
                    if (ckb.Checked)
                        count[Clear1(i)]++;
                }
                //弹出提示
                string msgstr = "";
                // Example: with 5 rows checked, 3 deleted and 2 aired within three months, the
                // message is '已成功删除3条记录,有2条记录因距播出时间不足三个月,未能删除'.
                if (count[1] > 0) { msgstr += ",有" + count[1] + "条记录因数据格式错误"; }
                if (count[2] > 0) { msgstr += ",有" + count[2] + "条记录因未到保留时间"; }
                if (count[3] > 0) { msgstr += ",有" + count[3] + "条记录因距播出时间不足三个月"; }
                if (count[4] > 0) { msgstr += ",有" + count[4] + "条记录因数据库操作错误"; }
                if (!string.IsNullOrEmpty(msgstr)) msgstr += ",未能删除"; 
                msgstr = "已成功删除" + count[0] + "条记录" + msgstr;
                ScriptManager.RegisterClientScriptBlock(UpdatePanel1, typeof(UpdatePanel), "523", "alert('" + msgstr + "');", true);
                Bind();
                Lbl1.Text = msgstr;
            }
        }
        //检查是否满足当前操作条件
        protected bool checkin(bool secondcheck)
        {
            // Returns true when a query has been run and, if secondcheck is set, a confirming user
            // authenticates; otherwise it alerts the reason and returns false. Filling either the
            // barcode field or the username field is enough to attempt authentication.
            string msgstr = "无当前记录，请先查询";
            if (ViewState["sqlquerysta"] != null) //当前带有查询状态
            {
                if (!secondcheck)
                    return true;
                //删除操作需要secondcheck
                if (string.IsNullOrEmpty(txtRecvGuid.Text.Trim()) && string.IsNullOrEmpty(Username2.Text.Trim()))
                    msgstr = "完全删除磁带信息必须认证确认人员！";
                else
                {
                    //第二次确认
                    System.Data.SqlClient.SqlDataReader sr = CheckUser.CheckUserLogin(txtRecvGuid.Text, Username2.Text, Password2.Text);
                    // A null reader means the confirming login failed. A non-null reader is
                    // closed, and only its existence is used.
                    if (sr == null)
                        msgstr = "确认人员认证失败，请确认用户条码或者用户名密码正确！";
                    else
                    {
                        sr.Close();
                        return true;
                    }
                }
            }
            ScriptManager.RegisterClientScriptBlock(UpdatePanel1, typeof(UpdatePanel), "323", "alert('" + msgstr + "');", true);
            return false;
        }
        //删除【非回收操作】del-single
        private bool Del1(int rown)
        {
            try
            {
                // Reads ID, logic ID and state from cells 10, 9 and 8 of the given row. Any cast,
                // index or database failure returns false. The row is only flagged deleted;
                // Recycle1 later reads the last two characters of the new logic ID to choose the
                // restored state.
                string id = ((DataBoundLiteralControl)GridView1.Rows[rown].Cells[10].Controls[0]).Text.Trim();
                string lid = (GridView1.Rows[rown].Cells[9].Controls[0] as DataBoundLiteralControl).Text.Trim();
                string tapeState = (GridView1.Rows[rown].Cells[8].Controls[0] as DataBoundLiteralControl).Text.Trim();
                CmdExecute.Execute("update " + TABLENAME + " set strTapeState='已删除',strLogicID=@lid where ID=@id",
                    new SqlParameter("@lid", Check.newid(id, lid, tapeState)), new SqlParameter("@id", id));
            }
            catch { return false; }
            return true;
        }
        //彻底删除【回收操作】clear-single
        private int Clear1(int rown)
        {
            // Returns 0 on success; 1 when the row's cells cannot be read or parsed; 3 when the
            // record aired within the last three months; 2 when its reserve date is still ahead;
            // and 4 when a delete throws. The three-month test runs before the reserve-date test.
            string id, playDate, tapeGuid;
            DateTime pldate, relldate;
            try
            {
                id = ((DataBoundLiteralControl)GridView1.Rows[rown].Cells[10].Controls[0]).Text.Trim();
                playDate = ((DataBoundLiteralControl)GridView1.Rows[rown].Cells[1].Controls[0]).Text;
                // Drops everything from the last '&' onward before parsing. Text with no '&' makes
                // Remove(-1) throw, which yields code 1.
                pldate = Convert.ToDateTime(playDate.Remove(playDate.LastIndexOf('&')).Trim());
                relldate = Convert.ToDateTime((GridView1.Rows[rown].Cells[11].Controls[0] as DataBoundLiteralControl).Text.Trim());
                tapeGuid = (GridView1.Rows[rown].Cells[3].Controls[0] as DataBoundLiteralControl).Text.Trim();
            }
            catch { return 1; }
            if (pldate > System.DateTime.Now.AddMonths(-3)) return 3;
            if (relldate > System.DateTime.Now) return 2;
            try
            {
                // Deletes the Tape row by ID, then the transfer and log rows by the tape GUID from
                // cell 3.
                CmdExecute.Execute("delete from " + TABLENAME + " where ID = @id", new SqlParameter("@id", id));
                CmdExecute.Execute("delete from Tape_transfer where strTapeGuid = @guid", new SqlParameter("@guid", tapeGuid));
                CmdExecute.Execute("delete from TapeOpLog where TapeGuid = @guid", new SqlParameter("@guid", tapeGuid));
            }
            catch { return 4; }
            return 0;
        }
        //恢复
        private static bool Recycle1( string id, string strLID)
        {
            try
            {
                // Takes the last two characters of the logic ID as a state code, and removes '@'
                // and the code when '@' sits just before them. Example: 'X12@tp' has length 6 and
                // pos 3, the code is 'tp' and '@' is at index 3, so 'X12' is stored and the first
                // case is chosen. Without that '@' the code is still read but the ID is kept
                // whole. IDs shorter than three characters, and unknown codes, fall to the default
                // state.
                int pos = strLID.Length - 3;
                string tapeState;
                string lnchar = "";
                if (pos >= 0)
                {
                    lnchar = strLID.Substring(pos + 1);//====15图片15@ST==================
                    if (strLID.LastIndexOf('@') == pos)
                        strLID = strLID.Remove(pos);//====15图片15@
                }
                switch (lnchar)//状态
                {
                    case "tp": tapeState = "待处理"; break;
                    case "aa": tapeState = "可调拨"; break;
                    case "pt": tapeState = "问题带"; break;
                    case "et": tapeState = "已退带"; break;
                    default: tapeState = "已退带"; break;
                }
                // The state is one of the fixed strings from the switch, and the ID and logic ID
                // are passed as parameters. Any failure returns false.
                CmdExecute.Execute("update " + TABLENAME + " set strTapeState='" + tapeState + "',strLogicID=@lid where ID = @id",
                    new SqlParameter("@lid", strLID), new SqlParameter("@id", id));
            }
            catch { return false; }
            return true;
        }
    }
}
