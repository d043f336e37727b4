/*
 * Runs the tape administration page. It checks the session and the user's role, searches the Tape
 * table with the filters entered on the page, edits one tape record, and marks tapes as deleted,
 * logging each change to TapeOpLog. Page_Load fills the channel list once per visit and attaches
 * the client-side confirm scripts. The search, paging, edit and delete handlers call Bind, which
 * rebuilds the WHERE clause from the current control values and rebinds GridView1. Search values
 * are sent as numbered SqlParameters, while the update, delete and log statements are built as
 * literal strings with apostrophes doubled by SqlText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;
using System.Text.RegularExpressions;
using System.Collections;
using System.Data.SqlTypes;
using System.Configuration;
using System.Web.UI.HtmlControls;
using TapeManager.csfiles;
namespace TapeManager.admin
{
    public partial class TapeAdmin : System.Web.UI.Page
    {
        /// <summary>
        /// Without a "username" session entry the user is sent to the login page. With one, the
        /// role code in "qx" must pass CheckUserRole for "磁带管理", or the user is sent to the role
        /// error page.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["username"] != null)
            {
                string UserName = Session["username"].ToString();
                string UserQXM = Session["qx"].ToString();
                if (CheckUser.CheckUserRole(UserQXM, "磁带管理"))
                {
                    // The ManageChnName column read from this reader is a comma-separated channel
                    // list that decides what DropDownList1 offers.
                    SqlDataReader dr = CheckUser.GetUserRoleReader(UserQXM);
                    string UserChannels = dr["ManageChnName"].ToString();
                    // The channel list is built only on the first request, so selections survive
                    // postbacks.
                    if (!IsPostBack)
                    {
                        // The match succeeds only when "全部频道" appears as a whole word in the list,
                        // for example alone or followed by a comma.
                        Regex reg = new Regex(@"\b全部频道\b");
                        if (reg.Match(UserChannels).Success)
                        {
                            // Binding raises DropDownList1_DataBound, which puts the "全部频道" item
                            // back at the top after the database rows are loaded.
                            DropDownList1.DataSource = SqlDataSource1;
                            DropDownList1.DataTextField = "strChnName";
                            DropDownList1.DataValueField = "strChnName";
                            DropDownList1.DataBind();
                        }
                        else
                        {
                            // For a list such as "A,B" this adds items A and B with no "全部频道"
                            // entry. Bind then filters strChnName by whichever channel is
                            // selected, the first one by default.
                            string[] ChnNameArray = System.Text.RegularExpressions.Regex.Split(UserChannels, ",", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            for (int i = 0; i < ChnNameArray.Length; i++)
                            {
                                DropDownList1.Items.Add(new ListItem(ChnNameArray[i], ChnNameArray[i]));
                            }
                        }
                    }
                    Button1.Attributes.Add("onclick", "return checkform()");
                    LblTile.Text = "您好：【 " + UserName + "】   欢迎使用磁带管理系统";
                    // The reader is closed only after its column value has been copied into
                    // UserChannels.
                    dr.Close();
                    dr.Dispose();
                    delcheck.Attributes.Add("onclick", "return confirm('您确定要删除选中记录吗？');");
                }
                else
                {
                    Response.Redirect("../UserRoleError.htm");
                }
            }
            else
            {
                Response.Redirect("../login.aspx?linkname=磁带管理");
            }
        }

        protected void Btn_Query_Click(object sender, EventArgs e)
        {
            // Bind runs its DataBind before SI is cleared, so the rows bound here still see the
            // previous SI value.
            Bind();
            this.ViewState["SI"] = null;
        }
        private static string Param(List<SqlParameter> prms, object value)
        {
            string name = "@p" + prms.Count.ToString();
            prms.Add(new SqlParameter(name, value));
            return name;
        }
        /// <summary>
        /// Returns "" for null and doubles each apostrophe, so "O'Neil" becomes "O''Neil" for use
        /// inside a single-quoted SQL literal.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }
        /// <summary>
        /// Every filter appends to sSQL, starting with " where " when sSQL is still empty and with
        /// " and " otherwise.
        /// </summary>
        private void Bind()
        {
            string sSQL = "";
            List<SqlParameter> prms = new List<SqlParameter>();
            // A non-empty tape GUID search is used on its own. Every other filter is skipped,
            // including the one that hides deleted tapes.
            if (!string.IsNullOrEmpty(TapeGuid2.Text.Trim()))
                sSQL = " where strTapeGuid like " + Param(prms, "%" + TapeGuid2.Text.Trim() + "%");
            else
            {
                //精确查找
                if (DropDownList1.Text.Trim() != "全部频道")
                    sSQL = " where strChnName=" + Param(prms, DropDownList1.Text.ToString());
                // The start date is sent as the raw text, leaving the conversion to the database.
                if (!string.IsNullOrEmpty(txtAirDate.Text.Trim()))
                {
                    if (string.IsNullOrEmpty(sSQL)) sSQL = " where tPlayDate>=" + Param(prms, txtAirDate.Text.ToString());
                    else sSQL = sSQL + " and tPlayDate>=" + Param(prms, txtAirDate.Text.ToString());
                }
                // One day is added to the end date, so a play time anywhere within the entered day
                // still satisfies "<=".
                if (!string.IsNullOrEmpty(EBDate.Text.Trim()))
                {
                    DateTime BT = System.DateTime.Now;
                    try
                    {
                        BT = Convert.ToDateTime(EBDate.Text).AddDays(1);
                    }
                    catch
                    {
                        // A date that cannot be parsed shows an alert and returns before any query
                        // runs, so the grid keeps its previous rows.
                        ScriptManager.RegisterClientScriptBlock(UpdatePanel1, typeof(UpdatePanel), "123", "alert('日期格式输入有误，请检查！');", true);
                        return;
                    }
                    if (string.IsNullOrEmpty(sSQL)) sSQL = " where tPlayDate <=" + Param(prms, BT);
                    else sSQL = sSQL + " and tPlayDate <= " + Param(prms, BT);
                }

                //模糊查找
                if (!string.IsNullOrEmpty(Txtkeyword.Text.Trim()))
                {
                    if (string.IsNullOrEmpty(sSQL)) sSQL = " where strClipName like " + Param(prms, "%" + Txtkeyword.Text.Trim() + "%");
                    else sSQL = sSQL + " and strClipName like " + Param(prms, "%" + Txtkeyword.Text.Trim() + "%");
                }
                // The state filter uses LIKE with wildcards on both sides, so it matches any state
                // that contains the selected text.
                if (DropDownList2.Text != "全部")
                {
                    if (string.IsNullOrEmpty(sSQL)) sSQL = " where strTapeState like " + Param(prms, "%" + DropDownList2.Text + "%");
                    else sSQL = sSQL + " and strTapeState like " + Param(prms, "%" + DropDownList2.Text + "%");
                }
                // When ck1 is unchecked, rows whose state is '已删除' are left out. That value is
                // written as a literal, not as a parameter.
                if (!ck1.Checked)
                {
                    if (string.IsNullOrEmpty(sSQL)) sSQL = " where strTapeState <> '已删除'";
                    else sSQL += " and strTapeState <> '已删除'";
                }
                // When txtTID holds exactly "@$&", the tape-ID, sender, send-date, reserve-date
                // and location filters below are all skipped.
                if (txtTID.Text != "@$&")
                {
                    if (!string.IsNullOrEmpty(txtTID.Text.Trim()))
                    {
                        if (string.IsNullOrEmpty(sSQL))
                            sSQL = " where strTapeID like " + Param(prms, "%" + txtTID.Text.Trim() + "%");
                        else sSQL = sSQL + " and strTapeID  like " + Param(prms, "%" + txtTID.Text.Trim() + "%");
                    }
                    // DS_DataBound puts an empty entry at the top of DplSender, and selecting it
                    // adds no sender filter.
                    if (!string.IsNullOrEmpty(DplSender.Text))
                    {
                        if (string.IsNullOrEmpty(sSQL))
                            sSQL = " where sendusername like " + Param(prms, "%" + DplSender.Text + "%");
                        else sSQL = sSQL + " and sendusername  like " + Param(prms, "%" + DplSender.Text + "%");
                    }
                    if (!string.IsNullOrEmpty(SendDate.Text.Trim()))
                    {
                        if (string.IsNullOrEmpty(sSQL)) sSQL = " where TapeInTime>=" + Param(prms, SendDate.Text.ToString());
                        else sSQL = sSQL + " and TapeInTime>=" + Param(prms, SendDate.Text.ToString());
                    }
                    // As with EBDate, one day is added so the whole entered day is included. Here
                    // Convert.ToDateTime runs outside a try block.
                    if (!string.IsNullOrEmpty(SLDate.Text.Trim()))
                    {
                        DateTime BT = System.DateTime.Now;
                        BT = Convert.ToDateTime(SLDate.Text).AddDays(1);
                        if (string.IsNullOrEmpty(sSQL)) sSQL = " where TapeInTime <=" + Param(prms, BT);
                        else sSQL = sSQL + " and TapeInTime <= " + Param(prms, BT);
                    }
                    // The reserve date is compared with "<=" against the entered text, with no day
                    // added.
                    if (!string.IsNullOrEmpty(RSDate.Text.Trim()))
                    {

                        if (string.IsNullOrEmpty(sSQL))
                            sSQL = " where tReserveDate <=" + Param(prms, RSDate.Text.ToString());
                        else sSQL = sSQL + " and tReserveDate <=" + Param(prms, RSDate.Text.ToString());
                    }
                    // "所有位置" is the entry that DpL_DataBound inserts, and choosing it means no
                    // location filter.
                    if (DpLocation.Text != "所有位置")
                    {
                        if (string.IsNullOrEmpty(sSQL))
                            sSQL = " where strTapeLocation =" + Param(prms, DpLocation.Text);
                        else sSQL = sSQL + " and strTapeLocation  =" + Param(prms, DpLocation.Text);
                    }
                }

            }
            sSQL = "select * from Tape" + sSQL;
            SqlConnection SqlConn = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString());
            SqlConn.Open();
            SqlDataAdapter DA = new SqlDataAdapter(sSQL, SqlConn);
            // The parameters are attached in the same order Param numbered them, so each "@pN" in
            // sSQL has a value.
            DA.SelectCommand.Parameters.AddRange(prms.ToArray());
            DataSet DS = new DataSet();
            DA.Fill(DS, "Tape");
            GridView1.DataSource = DS;
            GridView1.DataBind();
            SqlConn.Close();
            SqlConn.Dispose();
            DA.Dispose();
            DS.Dispose();
            // The row count comes from the filled DataSet, and PageCount is read after DataBind.
            // For example, 45 rows with a page size of 20 would show 3 pages.
            Label1.Text = "共计：" + DS.Tables[0].Rows.Count.ToString() + "条记录,共：" + GridView1.PageCount.ToString() + "页";
        }
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The grid keeps no data between requests, so moving to another page re-runs the query
            // with the current filter controls.
            GridView1.PageIndex = e.NewPageIndex;
            Bind();
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.style.cursor='hand'");
                //删除前确认
                try
                {
                    // This expects the delete LinkButton as the first control of cell 15 and the
                    // clip label in cell 3. The empty catch skips the confirm script for any row
                    // where either lookup fails.
                    LinkButton lbs = e.Row.Cells[15].Controls[0] as LinkButton;
                    Label LblClipName = e.Row.Cells[3].FindControl("LblClipName") as Label;
                    // JavaScriptStringEncode escapes the clip name so quotes in it do not end the
                    // confirm string early.
                    lbs.Attributes.Add("onclick", "return confirm('您确定要删除【" + HttpUtility.JavaScriptStringEncode(LblClipName.Text) + "】吗？');");
                }
                catch { }
                //绑定
                if (e.Row.RowIndex == GridView1.EditIndex)
                {
                    // In the row being edited, the channel drop-down is set to the row's current
                    // channel shown in LbChnName.
                    DropDownList drl = e.Row.FindControl("txtChnName") as DropDownList;
                    drl.Text = ((Label)e.Row.FindControl("LbChnName")).Text;

                }
                // The selectx click handler goes on every cell except the first and the last.
                for (int i = 1; i < e.Row.Cells.Count - 1; i++)
                {
                    e.Row.Cells[i].Attributes.Add("onclick", "selectx(this.parentElement);");
                }
                // Passes the row, the list stored in ViewState["SI"] and the key name "ID" to
                // Check.RDB.
                Check.RDB(e.Row, (ArrayList)this.ViewState["SI"], "ID");
            }
        }
        protected void GridView1_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            // Setting EditIndex to -1 leaves edit mode, and the rebind shows the row read-only
            // again.
            GridView1.EditIndex = -1;
            Bind();
        }
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // The edit index has to be set before Bind so that RowDataBound finds the editing row
            // and fills its channel drop-down.
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }
        protected void DropDownList1_DataBound(object sender, EventArgs e)
        {
            // Runs after the data source rows are bound, so "全部频道" ends up as the first item and
            // the default choice.
            DropDownList1.Items.Insert(0, new ListItem("全部频道", "全部频道"));
        }
        protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
        {
        }
        protected void GridView1_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
        }
        //保存编辑数据
        protected void Button1_Click(object sender, EventArgs e)
        {
            // Each validation step below overwrites msg, so only the last failing check is
            // reported. For example, a play date both before today and after the reserve date
            // reports the reserve-date message.
            string ID = txtID.Text.Trim();
            string tgi = txtTapeGuid.Text.Trim();      //磁带标识
            string txtTapeClipName = txtstrClipName.Text.Trim();  //素材名称
            string msg = "";
            string username = Session["username"].ToString();         //操作人
            string senderName = "";         //送带人
            DateTime tptD = new DateTime();
            DateTime trD = new DateTime();
            DateTime TiT = new DateTime();
            // Any parse failure jumps to the catch, leaving the later dates at default(DateTime)
            // and replacing msg with the format error.
            try
            {
                tptD = Convert.ToDateTime(txttPlayDate.Text);
                if (tptD < DateTime.Now.Date && tapestate.Text == "待处理")
                    msg = "待处理磁带播出日期不能早于当前日期！！";
                trD = Convert.ToDateTime(txttReserveDate.Text);
                if (tptD > trD) msg = "保留日期不能早于播出日期！！";
                TiT = Convert.ToDateTime(TapeInTime.Text);
                if (TiT > System.DateTime.Now) msg = "送带时间不能晚于当前时间！！";
            }
            catch
            {
                msg = "日期时间格式输入有误，请检查！";
            }
            //保存前认证
            if (hf1.Value == "3")
            {
                if (string.IsNullOrEmpty(txtRecvGuid.Text.Trim()) && string.IsNullOrEmpty(Username2.Text.Trim()))
                    msg = "编辑特殊字段必须认证确认人员！";
                else
                {
                    SqlDataReader dd = CheckUser.CheckUserLogin(txtRecvGuid.Text, Username2.Text, Password2.Text);
                    if (dd == null)
                        msg = "确认人员认证失败，请确认用户条码或者用户名密码正确！";
                    else
                    {
                        if (dd["qx"].ToString() == "管理员")
                            username = dd["username"].ToString();
                        else
                            msg = "编辑特殊字段需要管理员权限！！";
                        dd.Close();
                    }
                }
                // The sender is authenticated only when a sender barcode or user name was entered.
                // Success records that sender's name for the update.
                if (!(string.IsNullOrEmpty(txtSenderGuid.Text.Trim()) && string.IsNullOrEmpty(txtUserName.Text.Trim())))
                {
                    SqlDataReader ss = CheckUser.CheckUserLogin(txtSenderGuid.Text, txtUserName.Text, txtPassword.Text);
                    if (ss == null) msg = "送带人认证失败，请确认用户条码或者用户名密码正确！";
                    else
                    {
                        senderName = ss["username"].ToString();
                        ss.Dispose();
                    }
                }
            }
            // The save goes ahead only when Check.CheckClip accepts the clip name, tape GUID and
            // ID together.
            if (!Check.CheckClip(txtTapeClipName, tgi, ID)) msg = "磁带条码或节目名称与其它素材重复，请检查！";
            if (!string.IsNullOrEmpty(msg))
                ScriptManager.RegisterClientScriptBlock(UpdatePanel1, typeof(UpdatePanel), "123", "alert('" + msg + "');", true);
            else
            {
                string Pt;
                // The time is put together only when the hour box has text. For example, "20", "5"
                // and "0" give "20:5:0", and the minute and second boxes are not checked.
                if (!string.IsNullOrEmpty(txttPlayTimeH.Text.Trim()))
                    Pt = txttPlayTimeH.Text + ":" + txttPlayTimeM.Text + ":" + txttPlayTimeS.Text;
                else Pt = "";
                string dur;
                if (!string.IsNullOrEmpty(txtstrDurationH.Text.Trim()))
                    dur = txtstrDurationH.Text + ":" + txtstrDurationM.Text + ":" + txtstrDurationS.Text;
                else dur = "";
                // The dates are inserted through DateTime string concatenation, so they take the
                // server's current culture format. Every branch below leaves the last value's
                // opening quote open, and the where clause closes it.
                string str = "update Tape set strTapeID='" + SqlText(txtTapeID.Text) + "',strClipName='" + SqlText(txtstrClipName.Text)
                    + "',tPlayDate='" + tptD + "',tReserveDate='" + trD + "',strDuration='" + SqlText(dur)
                    + "',strChnName='" + SqlText(DrpChnName.Text) + "',tPlayTime='" + SqlText(Pt) + "',strTapeLocation='" + SqlText(DrpTapeLocation.Text) + "',strLogicID='";
                string logid = txtstrLogicID.Text.ToString().Trim();
                if (hf1.Value == "3")
                {
                    // In special-field mode, a record being saved as '已删除' gets a new logic ID
                    // from Check.newid instead of the typed one.
                    if (tapestate.Text.ToString() == "已删除")
                        logid = Check.newid(ID, "", "");
                    str = str + SqlText(logid) + "',strTapeGuid='" + SqlText(txtTapeGuid.Text.Trim())
                        + "',TapeInTime='" + TiT + "',strTapeState='" + SqlText(tapestate.Text);
                    if (!string.IsNullOrEmpty(senderName))
                        str = str + "',sendusername='" + SqlText(senderName);
                }
                else str += SqlText(logid);
                str = str + "' where ID='" + SqlText(ID) + "'";
                // The update runs first, and then one '修改' row is written to TapeOpLog for this
                // tape with the acting user name.
                CmdExecute.Execute(str);
                str = "insert into TapeOpLog(TapeGuid,Opuser,OpTime,OpName) values ('" + SqlText(txtTapeGuid.Text) + "','"
                    + SqlText(username) + "','" + System.DateTime.Now.ToString() + "','修改')";
                CmdExecute.Execute(str);
                // hf1 goes back to "1" only after a successful save, so the next save is a normal
                // edit.
                hf1.Value = "1";
            }
            // The grid is rebound whether or not validation passed.
            Bind();
        }
        protected void DS_DataBound(object sender, EventArgs e)
        {
            // The blank first entry lets the sender filter be turned off.
            DplSender.Items.Insert(0, new ListItem("", ""));
        }
        protected void DpL_DataBound(object sender, EventArgs e)
        {
            // Adds the "所有位置" entry that Bind treats as no location filter.
            DpLocation.Items.Insert(0, new ListItem("所有位置", "所有位置"));
        }
        protected void LinkButton1_Click(object sender, EventArgs e)
        {
        }
        protected void DelChecked(object sender, EventArgs e)
        {
            // s counts the rows marked deleted and F counts the rows whose steps threw. A row
            // whose update succeeded but whose log insert failed is still counted in F.
            int s = 0, F = 0;
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                CheckBox chk = GridView1.Rows[i].FindControl("CheckBox1") as CheckBox;
                if (chk.Checked)
                {
                    string ID = "";
                    string LogicID = "";
                    string TapeState = "";
                    try
                    {
                        // The ID comes from DataKeys, while the logic ID, state and GUID are read
                        // as literal text from cells 3, 12 and 5 of the rendered row.
                        ID = GridView1.DataKeys[i]["ID"].ToString();
                        LogicID = ((DataBoundLiteralControl)GridView1.Rows[i].Cells[3].Controls[0]).Text.Trim();
                        TapeState = ((DataBoundLiteralControl)GridView1.Rows[i].Cells[12].Controls[0]).Text.Trim();
                        // Deleting only sets the state to '已删除' and stores the logic ID that
                        // Check.newid builds from the old ID, logic ID and state. The row stays in
                        // the table.
                        CmdExecute.Execute("update Tape set strTapeState='已删除',strLogicID='" + SqlText(Check.newid(ID, LogicID, TapeState)) + "' where ID=" + ID);
                        string TGuid = ((DataBoundLiteralControl)GridView1.Rows[i].Cells[5].Controls[0]).Text.Trim();
                        CmdExecute.Execute("insert into TapeOpLog(TapeGuid,Opuser,OpTime,OpName) values ('" + SqlText(TGuid)
                            + "','" + SqlText(Session["username"].ToString()) + "','" + System.DateTime.Now + "','删除')");
                        s++;
                    }
                    catch
                    {
                        F++;
                    }
                }
            }
            string m = "已删除" + s.ToString() + "条记录到回收站";
            if (F > 0) m = m + "，有" + F.ToString() + "记录删除操作失败";
            // One alert reports both counts, and then the grid is rebuilt from the current
            // filters.
            ScriptManager.RegisterClientScriptBlock(UpdatePanel1, typeof(UpdatePanel), "323", "alert('" + m + "');", true);
            Bind();
            this.ViewState["SI"] = null;
        }
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            string ID = "";
            string LogicID = "";
            string TapeState = "";
            // Stores the result of Check.CollectSelected for the current rows and column 13 in
            // ViewState["SI"], where RowDataBound reads it during the Bind below.
            this.ViewState["SI"] = Check.CollectSelected(GridView1.Rows, 13, (ArrayList)this.ViewState["SI"]);
            // If any lookup fails, the empty catch leaves ID, LogicID and TapeState as "".
            try
            {
                ID = GridView1.DataKeys[e.RowIndex]["ID"].ToString();
                LogicID = ((DataBoundLiteralControl)GridView1.Rows[e.RowIndex].Cells[3].Controls[0]).Text.Trim();
                TapeState = ((DataBoundLiteralControl)GridView1.Rows[e.RowIndex].Cells[12].Controls[0]).Text.Trim();
            }
            catch { }
            SqlConnection SqlConn = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString());
            SqlConn.Open();
            SqlCommand Cmd = SqlConn.CreateCommand();
            string TapeGuid = ((DataBoundLiteralControl)GridView1.Rows[e.RowIndex].Cells[5].Controls[0]).Text.Trim();
            Cmd.CommandText = "update Tape set strTapeState='已删除',strLogicID='" + SqlText(Check.newid(ID, LogicID, TapeState)) + "' where ID=" + ID;
            // Only an update that affects exactly one row leads to a rebind and a '删除' log entry.
            // Any other count writes an error message to the response instead.
            if (Cmd.ExecuteNonQuery() == 1)
            {
                // Bind runs before the log insert, and both use the same open connection and
                // command.
                Bind();
                Cmd.CommandText = "insert into TapeOpLog(TapeGuid,Opuser,OpTime,OpName) values ('" + SqlText(TapeGuid)
                    + "','" + SqlText(Session["username"].ToString()) + "','" + System.DateTime.Now + "','删除')";
                Cmd.ExecuteNonQuery();
            }
            else
                Response.Write("系统操作数据库出错！！");
            Cmd.Dispose();
            SqlConn.Close();
            SqlConn.Dispose();

        }
    }
}
