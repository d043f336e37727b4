/*
 * Runs the tape check-in page. A signed-in user with the tape-intake role queries existing Tape
 * records into GridView1 and builds a pending list of tapes in a DataTable kept in
 * ViewState["tb"], which GridView2 shows. Rowin validates the form and adds or overwrites a
 * pending row, DelChecked and GridView2_RowDeleting remove rows, and Bind2 rebinds both grids
 * after each change. Checkbox selections in GridView2 survive paging through the SelectedItems key
 * list, which CollectSelected must refresh from the visible page before any rebind. On_BtnCI_Click
 * authenticates a sender and a receiver, writes every pending row to Tape and Tape_transfer,
 * records one BatchInfo row, and moves the list to ViewState["tbb"] for Btn_ExportClick.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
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
    public class TapeInput : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected Label LblTile;
        protected ScriptManager ScriptManager1;
        protected UpdatePanel UpdatePanel1;
        protected HtmlTable tbTape;
        protected TextBox txtTapeID;
        protected TextBox txttPlayDate;
        protected TextBox txtstrClipName;
        protected TextBox txttReserveDate;
        protected TextBox txtTapeGuid;
        protected TextBox txtstrDurationH;
        protected TextBox txtstrDurationM;
        protected TextBox txtstrDurationS;
        protected DropDownList DrpChnName;
        protected TextBox txttPlayTimeH;
        protected TextBox txttPlayTimeM;
        protected TextBox txttPlayTimeS;
        protected TextBox txtID;
        protected Button Button1;
        protected Button Button2;
        protected DropDownList DropDownList1;
        protected TextBox txtAirDate;
        protected TextBox Txtkeyword;
        protected Button Btn_Query;
        protected Label Label1;
        protected UpdateProgress UpdateProgress1;
        protected GridView GridView1;
        protected Button delcheck;
        protected Label Label2;
        protected GridView GridView2;
        protected TextBox txtSenderGuid;
        protected TextBox txtUserName;
        protected TextBox txtPassword;
        protected TextBox txtRecvGuid;
        protected TextBox Username2;
        protected TextBox Password2;
        protected Button BtnConfirmIn;
        protected Button Export;
        protected SqlDataSource SqlDataSource1;

        /// <summary>
        /// Keys of checked GridView2 rows are held in ViewState so they persist across postbacks
        /// and page changes; null means nothing has been stored yet, and assigning null clears the
        /// list.
        /// </summary>
        protected ArrayList SelectedItems
        {
            get
            {
                return ViewState["mySelectedItems"] != null ? (System.Collections.ArrayList)ViewState["mySelectedItems"] : null;
            }
            set { ViewState["mySelectedItems"] = value; }
        }
        /// <summary>
        /// Redirects to the login page when no username is in session, and to the role error page
        /// when the session role lacks the 磁带入库 right; otherwise it fills the channel filter on
        /// first load and attaches client-side confirm and form-check handlers on every request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["username"] != null)
            {
                string username = Session["username"].ToString();
                string qx = Session["qx"].ToString();
                if (CheckUser.CheckUserRole(qx, "磁带入库"))
                {
                    SqlDataReader dr = CheckUser.GetUserRoleReader(qx);
                    // Reads the channel list from the reader's current row; the value is either a
                    // comma-separated list of channel names or one containing 全部频道.
                    string Userchannels=dr["ManageChnName"].ToString();
                    dr.Close();
                    dr.Dispose();

                    //绑定所有频道名
                    if (!IsPostBack)
                    {
                        // Matches 全部频道 as a whole word, so a value such as "全部频道" or "甲,全部频道"
                        // binds every channel from SqlDataSource1, and that bind triggers
                        // DropDownList1_DataBound to add the all-channels item at the top.
                        Regex chn = new Regex(@"\b全部频道\b");
                        if (chn.Match(Userchannels).Success)
                        {
                            DropDownList1.DataSource = SqlDataSource1;
                            DropDownList1.DataTextField = "strChnName";
                            DropDownList1.DataValueField = "strChnName";
                            DropDownList1.DataBind();
                        }
                        else
                        {
                            // Restricted users get only their listed channels and no 全部频道 item,
                            // because adding items by hand raises no DataBound event; Bind
                            // therefore always filters them by one channel. For example, "新闻,体育"
                            // gives two items.
                            String[] channels = Regex.Split(Userchannels, ",", RegexOptions.IgnoreCase);
                            for (int i = 0; i < channels.Length; i++) DropDownList1.Items.Add(new ListItem(channels[i], channels[i]));
                        }
                    }
                    delcheck.Attributes.Add("onclick", "return confirm('您确定要删除选中记录吗？');");
                    Button1.Attributes.Add("onclick", "return checkform()");
                    Button2.Attributes.Add("onclick", "return checkform()");
                    LblTile.Text = "您好：【 " + username + "】   欢迎使用磁带管理系统";
                }
                else 
                {
                    Response.Redirect("UserRoleError.htm");
                }
            }
            else 
            {
                Response.Redirect("login.aspx?linkname=磁带入库");
            }
        }
        protected void Btn_Query_Click(object sender, EventArgs e)
        {
            Bind();
        }
        /// <summary>
        /// Collects checkbox state from the rows still on screen before GridView2 is rebound, so
        /// those checks are not lost; GridView1 is re-queried only when it already shows rows.
        /// </summary>
        private void Bind2()
        {
            DataTable dt = (DataTable)ViewState["tb"];
            CollectSelected();
            if (this.GridView1.Rows.Count != 0)
            {
                Bind();
            }

            if (dt != null)
            {
                GridView2.DataSource = dt;
                GridView2.DataBind();
                // Shows the pending count and page count; for example, 23 rows at a page size of
                // 10 give "已有23条磁带记录待确认，3页".
                Label2.Text = "已有" + dt.Rows.Count + "条磁带记录待确认，" + GridView2.PageCount + "页";
                dt.Dispose();
            }
            else GridView2.DataBind();
        }

        //显示记录总数绑定所有数据       
        private void Bind()
        {
            string arrsql = "select * from Tape";
            // A WHERE clause is built only when at least one of the channel, air date or keyword
            // filters is set; with none set, the query only excludes rows whose state is 已删除.
            if (!(DropDownList1.Text == "全部频道" && String.IsNullOrEmpty(txtAirDate.Text.Trim()) && String.IsNullOrEmpty(Txtkeyword.Text.Trim())))
            {
                // Cond counts the conditions already appended so that each later one is prefixed
                // with " and". For example, channel 体育 plus keyword 新闻 give "where
                // strChnName=@ChnName and strClipName like @Keyword and strTapeState <> '已删除'".
                int Cond = 0;
                arrsql = arrsql + " where";
                if (DropDownList1.Text != "全部频道")
                {
                    arrsql = arrsql + " strChnName=@ChnName";
                    Cond++;
                }
                if (!String.IsNullOrEmpty(txtAirDate.Text.Trim()))
                {
                    if (Cond == 0)
                    {
                        arrsql = arrsql + " tPlayDate=@PlayDate";
                    }
                    else
                    {
                        arrsql = arrsql + " and tPlayDate=@PlayDate";
                    }
                    Cond++;
                }
                if (!String.IsNullOrEmpty(Txtkeyword.Text.Trim()))
                {
                    if (Cond == 0)
                    {
                        arrsql = arrsql + " strClipName like @Keyword";
                    }
                    else
                    {
                        arrsql = arrsql + " and strClipName like @Keyword";
                    }
                }
                // Reaching here means at least one condition was added, so the leading " and"
                // always joins onto it.
                arrsql = arrsql + " and strTapeState <> '已删除'";
            }
            else arrsql = arrsql + " where strTapeState <> '已删除'";

            SqlConnection myConnection = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString());
            myConnection.Open();
            SqlDataAdapter myAdapter = new SqlDataAdapter(arrsql, myConnection);
            // All three parameters are added whether or not the SQL uses them; the keyword is
            // wrapped in % so it matches anywhere in strClipName.
            myAdapter.SelectCommand.Parameters.AddWithValue("@ChnName", DropDownList1.Text.ToString());
            myAdapter.SelectCommand.Parameters.AddWithValue("@PlayDate", txtAirDate.Text.ToString());
            myAdapter.SelectCommand.Parameters.AddWithValue("@Keyword", "%" + Txtkeyword.Text.ToString() + "%");
            DataSet ds = new System.Data.DataSet();
            myAdapter.Fill(ds, "Tape");
            System.Threading.Thread.Sleep(1000);
            GridView1.DataSource = ds;
            GridView1.DataBind();
            ds.Dispose();
            myAdapter.Dispose();
            myConnection.Close();
            myConnection.Dispose();
            Label1.Text = "共计：" + ds.Tables[0].Rows.Count + "条记录,共：" + GridView1.PageCount + "页";
        }

        //GridView1页面分页操作
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // GridView1 keeps no data source between postbacks, so a page change must re-run the
            // query.
            GridView1.PageIndex = e.NewPageIndex;
            Bind();
        }
        protected void GridView2_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Bind2 collects checks from the page being left before GridView2 shows the new page.
            GridView2.PageIndex = e.NewPageIndex;
            Bind2();
        }
        //GridView1里添加点击事件
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Makes each data row of the query grid clickable through the page's selectx script.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.style.cursor='hand'");
                e.Row.Attributes.Add("onclick", "selectx(this);");
            }
        }
        /// <summary>
        /// Decorates pending rows and restores their checkbox state from SelectedItems while the
        /// grid is bound.
        /// </summary>
        protected void GridView2_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.style.cursor='hand'");
                // Cell 1 gets the text class, and cells from index 2 onward pass the row element
                // to selecty on click; cells 0 and 1 are left out.
                e.Row.Cells[1].Attributes.Add("class", "text");
                for (int i = 2; i < e.Row.Cells.Count; i++)
                {
                    //添加其他列的点击事件
                    e.Row.Cells[i].Attributes.Add("onclick", "selecty(this.parentElement);");
                }
                // Adds a delete confirmation to the first control of cell 0; if that control is
                // not a LinkButton, the cast yields null and the resulting exception is ignored.
                try
                {
                    LinkButton button2 = e.Row.Cells[0].Controls[0] as LinkButton;
                    button2.Attributes.Add("onclick", "return confirm('您确定要删除该行数据吗？');");
                }
                catch { }
            }
            //一处记录状态用
            if (e.Row.RowIndex > -1 && SelectedItems != null)
            {
                //当前行
                DataRowView dataRowView = e.Row.DataItem as DataRowView;
                // The box is checked from the row's 磁带条码 value, which must equal the cell-4 text
                // that CollectSelected stores as the key, or checks will not survive paging.
                CheckBox chk = e.Row.FindControl("CheckBox1") as CheckBox;
                if (SelectedItems.Contains(dataRowView["磁带条码"].ToString()))
                    chk.Checked = true;
                else chk.Checked = false;
            }
        }

        //收集选中行到 ViewState["mySelectedItems"]
        protected void CollectSelected()
        {
            // Merges the visible page's checks into the stored list: a key is removed when its box
            // is unchecked and added when it is checked, and keys from other pages stay. For
            // example, stored [A, B] with B unchecked and C checked gives [A, C].
            ArrayList sArray = null;
            if (SelectedItems == null)
                sArray = new ArrayList();
            else sArray = SelectedItems;
            for (int i = 0; i < GridView2.Rows.Count; i++)
            {
                //当前行CheckBox名称
                string key = GridView2.Rows[i].Cells[4].Text;
                CheckBox chk = GridView2.Rows[i].FindControl("CheckBox1") as CheckBox;
                if (sArray.Contains(key) && !chk.Checked)
                    sArray.Remove(key);
                if (!sArray.Contains(key) && chk.Checked)
                    sArray.Add(key);
            }
            SelectedItems = sArray;
        }

        //删除选中行
        protected void DelChecked(object sender, EventArgs e)
        {
            // Removes every checked row on the current page from the pending table.
            DataTable dt = (DataTable)ViewState["tb"];
            if (dt != null && dt.Rows.Count != 0)
            {
                int j = 0;
                for (int i = 0; i < GridView2.Rows.Count; i++)
                {
                    CheckBox chk = GridView2.Rows[i].FindControl("CheckBox1") as CheckBox;
                    if (chk.Checked)
                    {
                        // The page position becomes a table index by adding PageIndex*PageSize,
                        // and j subtracts the rows already removed, since each RemoveAt shifts
                        // later rows up. For example, on page 1 of size 10 with rows 2 and 5
                        // checked, index 12 is removed, then 5+10-1 = 14, the row that was at 15.
                        dt.Rows.RemoveAt(i + GridView2.PageIndex * GridView2.PageSize - j); 
                        j++;
                     }
                }
                dt.AcceptChanges();
                // Writing the table back to ViewState makes the removal last to the next postback.
                ViewState["tb"] = dt;
                dt.Dispose();
            }
            Bind2();
            // Clears all stored selections after the delete, including those from other pages.
            SelectedItems = null;
        }
        protected void GridView2_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            DataTable dt = (DataTable)ViewState["tb"];
            if (dt != null && dt.Rows.Count != 0)
            {
                // e.RowIndex counts within the page, so the page offset is added; Delete followed
                // by AcceptChanges removes the row from the table outright.
                dt.Rows[e.RowIndex + GridView2.PageIndex * GridView2.PageSize].Delete();
                dt.AcceptChanges();
                ViewState["tb"] = dt;
                dt.Dispose();
                CollectSelected();
            }
            Bind2();
        }

        protected void DropDownList1_DataBound(object sender, EventArgs e)
        {
            // The shown text has a leading space but the value is 全部频道; DropDownList.Text returns
            // the selected value, which is what Bind compares.
            this.DropDownList1.Items.Insert(0, new ListItem(" 全部频道", "全部频道"));
        }

        protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
        {
            
        }
        /// <summary>
        /// Edits the row chosen in the pending list, then rebinds the pending grid.
        /// </summary>
        protected void Button2_Click(object sender, EventArgs e)
        {
            Rowin(true);
            Bind2();
        }
        /// <summary>
        /// Appends a new pending row, then rebinds the pending grid.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            Rowin(false);
            Bind2();
        }
        /// <summary>
        /// Validates the form and either appends a new pending row (alt false) or overwrites the
        /// row chosen in the list (alt true). On any failure it shows state in a browser alert and
        /// leaves the table as it was.
        /// </summary>
        private void Rowin(bool alt)
        {
            String TapeGuid = txtTapeGuid.Text.Trim();
            String ClipName = txtstrClipName.Text.Trim();
            // state starts as the duplicate message, so any path that falls through without
            // setting another text reports a duplicate.
            string state = "磁带条码或节目名称已存在，请检查！";
            
            //合成DateTime类型的节目时长，不存在时为空
            string playtime;
            // Play time is built only when the hour box has text, and the minute and second boxes
            // are not checked; for example, 8, 30 and 0 give "8:30:0".
            if (!String.IsNullOrEmpty(txttPlayTimeH.Text.Trim()))
                playtime = txttPlayTimeH.Text + ":" + txttPlayTimeM.Text + ":" + txttPlayTimeS.Text;
            else playtime = "";
            //检查播出日期和保留日期逻辑
            
            DateTime pd, rd;
            bool dateValid = true;
            try
            {
                // Both dates must parse. Today is allowed as the play date, and the reserve date
                // may equal the play date; a play date 2 days ahead with a reserve date 1 day
                // ahead fails with the reserve-date message.
                pd = Convert.ToDateTime(txttPlayDate.Text);
                rd = Convert.ToDateTime(txttReserveDate.Text);
                if (pd < DateTime.Now.Date) { state = "播出日期不能早于当前日期！！"; dateValid = false; }
                else if (pd > rd) { state = "保留日期不能早于播出日期！！"; dateValid = false; }
            }
            catch (FormatException ex)
            {
                // A format error alerts and returns before any duplicate check.
                ScriptManager.RegisterClientScriptBlock(this.UpdatePanel1, typeof(UpdatePanel), "123", "alert('日期格式输入有误，请检查！" + ex.Message + "');", true);
                txttPlayDate.Focus();
                return;
            }
            
            // CheckClip with an empty id rejects the row when Tape already holds the clip name or
            // barcode; the loop below checks the same two fields against the pending list.
            if (dateValid && TapeManager.csfiles.Check.CheckClip(ClipName, TapeGuid, ""))
            {
                DataTable gridtable = new DataTable("TB");
                int m = -1;
                // Creates the pending-table schema on first use; NewRow is filled by position
                // below, so the column order matters.
                if (ViewState["tb"] == null)
                {
                    gridtable.Columns.Add("计划播出时间", typeof(string));
                    gridtable.Columns.Add("节目名称", typeof(string));
                    gridtable.Columns.Add("磁带条码", typeof(string));
                    gridtable.Columns.Add("磁带号", typeof(string));
                    gridtable.Columns.Add("节目时长", typeof(string));
                    gridtable.Columns.Add("所属频道", typeof(string));
                    gridtable.Columns.Add("播出日期", typeof(string));
                    gridtable.Columns.Add("保留日期", typeof(string));
                }
                else gridtable = (DataTable)ViewState["tb"];
                int i = 0;
                for (i = 0; i < gridtable.Rows.Count; i++)
                {
                    // txtID holds the 1-based position on the current page, so row i matches when
                    // txtID equals i+1 minus the page offset; on page 1 with size 10, row 12
                    // matches "3".
                    if (txtID.Text.Trim() == Convert.ToString(i + 1 - GridView2.PageIndex * GridView2.PageSize)) m = i;
                    // Stops at the first row with the same barcode or clip name, except the row
                    // being edited, since m is set just before this test in the same pass. A
                    // duplicate that comes before the edited row stops the loop with m still
                    // unset.
                    if ((gridtable.Rows[i]["磁带条码"].ToString() == TapeGuid || gridtable.Rows[i]["节目名称"].ToString() == ClipName) && !(alt && m == i)) break;
                }
                // i equal to the row count means no duplicate was found; in edit mode with no
                // matched row, the user is asked to pick one. If a duplicate stopped the loop,
                // state keeps the duplicate message.
                if (alt && m < 0 && i == gridtable.Rows.Count) state = "请先在待确认列表中点击要修改的行！";
                else if (i == gridtable.Rows.Count)
                {
                    DataRow NewRow = gridtable.NewRow();
                    NewRow[0] = playtime;
                    NewRow[1] = ClipName;
                    NewRow[2] = TapeGuid;
                    NewRow[3] = txtTapeID.Text;
                    // Duration is blank unless the hour box has text.
                    NewRow[4] = txtstrDurationH.Text.Trim() == "" ? "" : txtstrDurationH.Text + ":" + txtstrDurationM.Text + ":" + txtstrDurationS.Text;
                    NewRow[5] = DrpChnName.Text;
                    NewRow[6] = txttPlayDate.Text.Trim();
                    NewRow[7] = txttReserveDate.Text.Trim();
                    // Editing copies the new values into row m column by column; adding appends a
                    // copy of the values, since NewRow is never attached to the table.
                    if (alt)
                    {
                        for (int j = 0; j < gridtable.Columns.Count; j++)
                            gridtable.Rows[m][j] = NewRow[j];
                    }
                    else gridtable.Rows.Add(NewRow.ItemArray);
                    // Saves checks on the visible page before the stored table is replaced, then
                    // clears the entry fields.
                    CollectSelected();
                    ViewState["tb"] = gridtable;
                    gridtable.Dispose();
                    //清空插播部分
                    txtTapeGuid.Text = "";
                    txtAirDate.Text = "";
                    txtstrClipName.Text = "";
                    txttPlayDate.Text = "";
                    DrpChnName.SelectedIndex = 0;
                    txttPlayTimeH.Text = "";
                    txttPlayTimeM.Text = "";
                    txttPlayTimeS.Text = "";
                    txtstrDurationH.Text = "";
                    txtstrDurationM.Text = "";
                    txtstrDurationS.Text = "";
                    //插播部分大小调整
                    ScriptManager.RegisterClientScriptBlock(this.UpdatePanel1, typeof(UpdatePanel), "113", "setdisplay(1);", true);
                    return;
                }
            }
            ScriptManager.RegisterClientScriptBlock(this.UpdatePanel1, typeof(UpdatePanel), "123", "alert('" + state + "');", true);
        }

        //在DrpChnName绑定完毕增加一空行
        protected void DrpChnName_DataBound(object sender, EventArgs e)
        {
            // The blank first item lets Rowin reset the channel to no choice with SelectedIndex 0.
            DrpChnName.Items.Insert(0, new ListItem("", ""));
        }


        //入库确认按钮
        protected void On_BtnCI_Click(object sender, EventArgs e)
        {
            // Both people must authenticate and the list must be non-empty. Each failing check
            // overwrites strState, so the last failure is the one alerted, and an empty strState
            // means all checks passed.
            string sqlstr, sqls;
            string chns = "";
            string strState = "";
            SqlDataReader dr = TapeManager.csfiles.CheckUser.CheckUserLogin(txtSenderGuid.Text,txtUserName.Text,txtPassword.Text);
            string sendUser = "";
            string recver = "";
            string cliplist = "";
            string allchannels = "";

            // A null reader is treated as a failed login; otherwise the username comes from the
            // reader's current row.
            if (dr == null) strState = "送带人员认证失败，请确认用户条码或者用户名密码正确！";
            else { sendUser = dr["username"].ToString(); dr.Close(); }

            dr = TapeManager.csfiles.CheckUser.CheckUserLogin(txtRecvGuid.Text, Username2.Text, Password2.Text);
            if (dr == null) strState = "收带人员认证失败，请确认用户条码或者用户名密码正确！";
            else { recver = dr["username"].ToString(); dr.Close(); }

            DataTable dt = (DataTable)ViewState["tb"];
            ArrayList channels = new ArrayList();
            if (dt == null || dt.Rows.Count == 0) strState = "请先录入磁带信息！";
            if (String.IsNullOrEmpty(strState))
            {
                string FirstTapeGuid, LastTapeGuid;

                // The first barcode is kept so its new Tape ID can be found after the inserts.
                FirstTapeGuid = dt.Rows[0]["磁带条码"].ToString();  //获取录入第一盘带子数据库序列号 

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string ch = dt.Rows[i]["所属频道"].ToString();
                    // Each pending row becomes a Tape row with location 导播科 and state 待处理, plus a
                    // transfer record from 频道 to 导播科 naming the sender and the receiver.
                    sqlstr = "insert into Tape (strTapeGuid,strTapeID,TapeInTime,tPlayTime,strClipName,tPlayDate,tReserveDate,strDuration,strChnName,sendusername,strTapeLocation,strTapeState) values (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,'导播科','待处理')";
                    sqls = "insert into Tape_transfer (strTapeGuid,Opuser,ConfirmUser,OpTime,srcLocation,DesLocation) values (@p0,@p1,@p2,@p3,'频道','导播科')";

                    ExecuteWithParameters(sqlstr,
                                 dt.Rows[i]["磁带条码"].ToString(),
                                 dt.Rows[i]["磁带号"].ToString(),
                                 DateTime.Now.ToString(),
                                 dt.Rows[i]["计划播出时间"].ToString(),
                                 dt.Rows[i]["节目名称"].ToString(),
                                 dt.Rows[i]["播出日期"].ToString(),
                                 dt.Rows[i]["保留日期"].ToString(),
                                 dt.Rows[i]["节目时长"].ToString(),
                                 ch,
                                 sendUser);
                    ExecuteWithParameters(sqls,
                                 dt.Rows[i]["磁带条码"].ToString(),
                                 sendUser,
                                 recver,
                                 DateTime.Now.ToString());
                    System.Threading.Thread.Sleep(100);
                    cliplist = cliplist + dt.Rows[i]["节目名称"].ToString() + ",";
                    // Keeps each distinct channel once, in first-seen order, for the batch record.
                    if (!channels.Contains(ch)) channels.Add(ch);
                }
                strState = "已完成以下" + dt.Rows.Count + "盘磁带的入库操作";
                Label2.Text = strState;
                // The confirmed list moves to tbb so export still works after tb is cleared.
                ViewState["tbb"] = dt;
                ViewState["tb"] = null;
                //取批量列表数据前序列号
                DataSet ds = new DataSet();
                // Waits in one-second steps until a Tape row with the first barcode can be read,
                // then takes the highest ID among the rows with that barcode; the last barcode is
                // looked up the same way, once.
                do {
                    System.Threading.Thread.Sleep(1000);
                    ds = QueryWithParameters("select * from Tape where strTapeGuid =@p0 order by ID desc", "tapeid", FirstTapeGuid);
                }
                while(ds.Tables[0].Rows.Count<1);
                FirstTapeGuid = ds.Tables[0].Rows[0]["ID"].ToString();
                LastTapeGuid = QueryWithParameters("select * from Tape where strTapeGuid =@p0 order by ID desc", "tapeid", dt.Rows[dt.Rows.Count - 1]["磁带条码"].ToString()).Tables[0].Rows[0]["ID"].ToString();
                // Drops the trailing comma; the list has at least one row here, so neither string
                // is empty. For example, clips A and B give "A,B".
                cliplist = cliplist.Remove(cliplist.Length - 1);
                foreach (object ob in channels) { allchannels = allchannels + ob.ToString() + ","; }
                allchannels = allchannels.Remove(allchannels.Length - 1);
                
                //录入批量日志数据表
                ExecuteWithParameters("insert into BatchInfo (FirstIn,LastIn,Clipnames,Channel,OpTime,Sender) values (@p0,@p1,@p2,@p3,@p4,@p5)",
                                FirstTapeGuid,
                                LastTapeGuid,
                                cliplist,
                                allchannels,
                                DateTime.Now.ToString(),
                                sendUser);


                dt.Dispose();
                ds.Dispose();
                // Re-runs the query grid so it shows the new rows; GridView2 is not rebound here.
                Bind();
            }
            // Alerts either the failure message or the completion text.
            ScriptManager.RegisterClientScriptBlock(this.UpdatePanel1, typeof(UpdatePanel), "234", "alert('" + strState + "');", true);
        }

        private static void ExecuteWithParameters(string sql, params object[] values)
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString()))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Uses the same positional binding as ExecuteWithParameters and fills a new DataSet under
        /// the given table name.
        /// </summary>
        private static DataSet QueryWithParameters(string sql, string tableName, params object[] values)
        {
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString()))
            using (SqlDataAdapter da = new SqlDataAdapter(sql, conn))
            {
                for (int i = 0; i < values.Length; i++)
                    da.SelectCommand.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                da.Fill(ds, tableName);
            }
            return ds;
        }

        protected void GridView2_SelectedIndexChanged(object sender, EventArgs e)
        {
 
        }


        /// <summary>
        /// Exports the pending list, or the last confirmed batch when there is none, as an HTML
        /// table sent with an Excel content type and an attachment header.
        /// </summary>
        protected void Btn_ExportClick(object sender, EventArgs e)
        {
            DataTable dt = (DataTable)ViewState["tb"];
            if(dt==null) dt = (DataTable)ViewState["tbb"];
            if (dt != null)
            {
                // mso-number-format:\@ makes Excel read cells with the text class as text.
                string style = @"<style> .text { mso-number-format:\@; } </style> ";
                
                HttpContext curContext = HttpContext.Current;

                curContext.Response.ClearContent();
                curContext.Response.AddHeader("content-disposition", "attachment; filename=MyExcelFile.xls");
                System.IO.StringWriter strWriter = new System.IO.StringWriter();
                HtmlTextWriter htmlWriter = new HtmlTextWriter(strWriter);

                curContext.Response.ContentType = "application/vnd.ms-excel";
                curContext.Response.ContentEncoding = System.Text.Encoding.UTF8;
                curContext.Response.Charset = "";


                // A fresh, unpaged DataGrid renders every row rather than one page.
                DataGrid dgExport = new DataGrid();
                dgExport.DataSource = dt.DefaultView;
                dgExport.AllowPaging = false;
                dgExport.DataBind();
                dgExport.RenderControl(htmlWriter);
                curContext.Response.Write(style);
                curContext.Response.Write(strWriter.ToString());
                // Response.End ends the request here.
                curContext.Response.End();
                this.ViewState["tbb"] = null;
            }
            else Response.Write("<script>alert('请先录入磁带信息！');</script>");
        }

        /// <summary>
        /// The empty override keeps the grid rendered for export from failing the page's
        /// server-form check.
        /// </summary>
        public override void VerifyRenderingInServerForm(Control control)
        {
        }


    }
}
