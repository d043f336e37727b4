/*
 * Runs an ASP.NET page for tape transfer and tape audit. Scanning a tape identifier looks the tape
 * up and adds its row to a working table kept in ViewState["tb"], which the grid shows. Rows can
 * be removed one at a time or by checkbox, and the checkbox choices are carried across rebinds in
 * ViewState["SI"] through the Check helpers. The confirm button checks a second user's credentials
 * and then writes each listed tape to the database, either as an audit or as a move to the
 * location picked in the drop-down. The ck1 checkbox switches between audit mode and transfer mode
 * and changes both the rules for scanning and the write that happens on confirm.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using TapeManager.csfiles;
namespace TapeManager
{
    /// <summary>
    /// 实现磁带调拨和磁带审核功能
    /// 需要调拨的磁带在dataGrid显示，调拨记录装入数据库
    /// </summary>
    public partial class changestat : System.Web.UI.Page
    {
        /// <summary>
        /// Sends the visitor to the login page if the session has no user, and to the role error
        /// page if the user's role lacks the needed right. On the first load only, it fills the
        /// destination list from the locations this role may manage. Either branch ends with an
        /// empty first entry: the data-bound branch gets it from DropDownList1_DataBound, and the
        /// split branch inserts it directly.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

            if (Session["username"] != null)
            {
                string strname = Session["username"].ToString();
                string strqx = Session["qx"].ToString();
                bool IsRightroleuser = csfiles.CheckUser.CheckUserRole(strqx, "磁带调播");
                if (IsRightroleuser == true)
                {

                    #region 从数据库中获取当前用户角色所能管理的磁带位置
                    SqlDataReader rolereader = CheckUser.GetUserRoleReader(strqx);
                    string strManageTapeLocation = rolereader["ManageTapeLocation"].ToString();

                    rolereader.Close();
                    rolereader.Dispose();
                    if (IsPostBack == false)
                    {
                        // The marker for all locations means the list comes from the TapeLocation
                        // table instead of from the comma-separated value.
                        Regex r1 = new Regex(@"\b全部位置\b");
                        if (r1.Match(strManageTapeLocation).Success)
                        {
                            string SelectComd = "select * from TapeLocation where qx > 1";
                            SqlDataSource1.SelectCommand = SelectComd;
                            DropDownList1.DataSource = SqlDataSource1;
                            DropDownList1.DataBind();

                        }
                        else
                        {
                            string[] tempstrs = Regex.Split(strManageTapeLocation, ",", RegexOptions.IgnoreCase);
                            for (int i = 0; i < tempstrs.Length; i++)
                            {
                                DropDownList1.Items.Add(new ListItem(tempstrs[i], tempstrs[i]));

                            }
                            DropDownList1.Items.Insert(0, new ListItem("", ""));
                        }
                        LblTile.Text = "您好：【 " + strname + "】   欢迎使用磁带管理系统";
                        Btn_confirmChangeStat.Attributes.Add("onclick", "return checkSubmit()");
                        delcheck.Attributes.Add("onclick", "return confirm('您确定要删除选中记录吗？');");
                    }
                    #endregion
                }
                else
                {
                    Response.Redirect("UserRoleError.htm");
                }
            }
            else
            {
                Response.Redirect("login.aspx?linkname=磁带调播");
            }
        }



        /// <summary>
        /// Fires when a tape identifier is scanned. It uses a parameterized query and accepts the
        /// tape only if exactly one row matches. Outside audit mode the tape must also be in the
        /// transferable state. In audit mode (ck1 checked), a tape in any state is accepted.
        /// </summary>
        protected void TextBox1_TextChanged(object sender, EventArgs e)
        {

            //建立数据库连接
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString());
            conn.Open();

            SqlCommand gridCmd = conn.CreateCommand();
            string Tguid = txtstrTapeGuid.Text;
            gridCmd.CommandText = "select * from Tape where strTapeGuid=@strTapeGuid";
            gridCmd.Parameters.AddWithValue("@strTapeGuid", Tguid);
            SqlDataAdapter gridAdapter = new SqlDataAdapter();
            DataSet grid_ds = new DataSet();
            gridAdapter.SelectCommand = gridCmd;
            gridAdapter.Fill(grid_ds, "SelectTape");
            if (grid_ds.Tables[0].Rows.Count != 1)
            {
                Label1.Text = "未查到该磁带信息，请确定该节目已登记";

            }
            else if ((grid_ds.Tables[0].Rows[0]["strTapeState"].ToString().Trim() != "可调拨") && (ck1.Checked == false)
 )
            {
                Label1.Text = "磁带未通过审核或当前状态不可调拨";
            }
            else
            {
                Label1.Text = "";
                // The found row is copied through a fresh DataRow so that its values can be added
                // to a different table with the same schema.
                DataRow tempnewrow = grid_ds.Tables[0].NewRow();

                DataTable tb = (DataTable)this.ViewState["tb"];

                for (int i = 0; i < grid_ds.Tables[0].Columns.Count; i++)
                {
                    tempnewrow[i] = grid_ds.Tables[0].Rows[0][i];
                }
                // A tape already in the working table is not added again. On the first scan, the
                // table is created by cloning the query result's schema.
                if (tb != null)
                {
                    DataRow[] r = tb.Select("strTapeGuid='" + Tguid + "'");
                    if (r.Length < 1)
                        tb.Rows.Add(tempnewrow.ItemArray);
                }
                else
                {
                    tb = grid_ds.Tables[0].Clone();
                    tb.Rows.Add(tempnewrow.ItemArray);
                }
                this.ViewState["tb"] = tb;
                tb.Dispose();
            }
            // Bind runs on every outcome, including lookup failures, so the scan box is always
            // cleared and focused again for the next scan.
            Bind();
            grid_ds.Dispose();
            gridAdapter.Dispose();
            gridCmd.Dispose();
            conn.Close();
            conn.Dispose();
        }
        /// <summary>
        /// Collects the current checkbox selections before the grid is rebound, shows the working
        /// table and its row count, and clears the scan box. When there is no table, only the count
        /// label is cleared.
        /// </summary>
        private void Bind()
        {
            Check.CollectSelected(GridView1.Rows, 3, (ArrayList)this.ViewState["SI"]);
            DataTable clipds = (DataTable)this.ViewState["tb"];
            if (clipds != null)
            {
                GridView1.DataSource = clipds;
                GridView1.DataBind();
                LblClipCount.Text = "共有【" + clipds.Rows.Count.ToString() + "】条记录待调播";
                clipds.Dispose();
            }
            else
                LblClipCount.Text = "";


            txtstrTapeGuid.Text = "";
            //在控件外脚本时 必须修改下面方法
            ScriptManager.RegisterClientScriptBlock(UpdatePanel1, typeof(UpdatePanel), "getfocus", "document.all.txtstrTapeGuid.focus();", true);
            txtstrTapeGuid.Focus();

        }

        /// <summary>
        /// Deletes the table row at the grid's row index, which assumes grid rows and table rows
        /// share the same order. AcceptChanges removes the deleted row from the table so that it
        /// does not come back when ViewState is restored.
        /// </summary>
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            this.ViewState["SI"] = Check.CollectSelected(GridView1.Rows, 3, (ArrayList)this.ViewState["SI"]);
            DataTable clipds = (DataTable)this.ViewState["tb"];
            if (clipds != null)
            {
                clipds.Rows[e.RowIndex].Delete();
                clipds.AcceptChanges();
                //把数据保存回ViewState 
                this.ViewState["tb"] = clipds;
                Bind();
                clipds.Dispose();

            }
        }
        /// <summary>
        /// Header, footer and other non-data rows are skipped. Each data row is passed to Check.RDB
        /// with the saved selection list and the strClipName field.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType != DataControlRowType.DataRow) return;

            Check.RDB(e.Row, (ArrayList)this.ViewState["SI"], "strClipName");
        }

        /// <summary>
        /// 删除勾选中的记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void DelChecked(object sender, System.EventArgs e)
        {
            DataTable clipds;
            clipds = (DataTable)this.ViewState["tb"];

            if (clipds != null && clipds.Rows.Count > 0)
            {
                // Each removal shifts the later table rows up by one, so the grid index is reduced
                // by the number already removed. For example, with rows 0 to 3 and rows 1 and 2
                // checked: at i=1, row 1 is removed; at i=2, index 2-1=1 is removed, which is the
                // original row 2.
                int DeleteNum = 0, i = 0;
                for (; i < GridView1.Rows.Count; i++)
                {
                    CheckBox CheckBox1 = GridView1.Rows[i].FindControl("CheckBox1") as CheckBox;
                    if (CheckBox1.Checked)
                    {
                        clipds.Rows.RemoveAt(i - DeleteNum);
                        DeleteNum++;
                    }
                }
                clipds.AcceptChanges();
                //把数据保存回ViewState 
                this.ViewState["tb"] = clipds;
                clipds.Dispose();
                Bind();

            }
            else
                GridView1.DataBind();
            // The saved selection is cleared because row positions no longer match the earlier
            // selection.
            this.ViewState["SI"] = null;
        }
        protected void Btn_confirmChangeStat_Click(object sender, System.EventArgs e)
        {
            string strConfirmUserGuid = txtConfirmUserGuid.Text;
            string strConfirmUserName = txtusername.Text;
            string strConfirmPassword = txtstrPassword.Text;
            string str2InfoOut;
            string originLocation = string.Empty;
            // A non-null reader from CheckUserLogin is taken to mean that the confirming user's
            // barcode or name and password were accepted.
            SqlDataReader CUreader = CheckUser.CheckUserLogin(strConfirmUserGuid, strConfirmUserName, strConfirmPassword);
            if (CUreader != null)
            {
                DataTable clipds = (DataTable)this.ViewState["tb"];
                string ConfirmUser = CUreader["username"].ToString();
                // In transfer mode the sender and receiver must be different users. An audit can
                // be confirmed by the same user.
                if (ConfirmUser == Session["username"].ToString() && (ck1.Checked == false))
                    Label1.Text = "送带人和收带人不能相同！！";
                else if (clipds == null || clipds.Rows.Count == 0)
                    Label1.Text = "请扫描需要调播的磁带！！";
                else
                {
                    // Audit mode marks each listed tape as transferable and moves it to the fixed
                    // audit location. It writes one log row per tape with the operation name 审核.
                    if (ck1.Checked)
                    {
                        for (int i = 0; i < clipds.Rows.Count; i++)
                        {
                            string tapeguid = clipds.Rows[i]["strTapeGuid"].ToString();
                            string UpdateComd = "update Tape set strTapeState='可调拨',strTapeLocation = '导播科' where strTapeGuid='" + EscapeSql(tapeguid) + "'";
                            CmdExecute.Execute(UpdateComd);
                            UpdateComd = "insert into TapeOpLog(TapeGuid,Opuser,OpTime,OpName) values ('" + EscapeSql(clipds.Rows[i]["strTapeGuid"].ToString()) + "','" + EscapeSql(ConfirmUser) + "','" + System.DateTime.Now.ToString() + "','审核')";
                            CmdExecute.Execute(UpdateComd);
                        }
                        str2InfoOut = "已完成表内【" + clipds.Rows.Count.ToString() + "】盘磁带的审核！！";
                    }
                    else
                    {
                        // Transfer mode sets each tape's location to the selected destination. A
                        // transfer record is written only when the tape's previous location
                        // differs from the trimmed destination.
                        for (int i = 0; i < clipds.Rows.Count; i++)
                        {
                            string tapeguid = clipds.Rows[i]["strTapeGuid"].ToString();
                            originLocation = clipds.Rows[i]["strTapeLocation"].ToString();
                            string UpdateComd = "update Tape set strTapeLocation='" + EscapeSql(DropDownList1.Text) + "' where strTapeGuid='" + EscapeSql(tapeguid) + "'";
                            CmdExecute.Execute(UpdateComd);
                            if (originLocation != DropDownList1.Text.Trim())
                            {
                                UpdateComd = "insert into Tape_transfer (strTapeGuid,Opuser,ConfirmUser,OpTime,srcLocation,DesLocation) values ('" + EscapeSql(clipds.Rows[i]["strTapeGuid"].ToString()) + "','" + EscapeSql(Session["username"].ToString()) + "','" + EscapeSql(ConfirmUser) + "','" + System.DateTime.Now.ToString() + "','" + EscapeSql(originLocation) + "','" + EscapeSql(DropDownList1.Text) + "')";
                                CmdExecute.Execute(UpdateComd);
                            }
                        }
                        // originLocation holds the location of the last row processed, so the
                        // message names only that tape's source. For example, tapes from A, A and
                        // B moved to C are reported as moving from B to C.
                        str2InfoOut = "已完成表内【" + clipds.Rows.Count.ToString() + "】盘磁带从" + originLocation + "到" + DropDownList1.Text + "的调拨！！";
                    }
                    System.Threading.Thread.Sleep(1000);
                    ScriptManager.RegisterClientScriptBlock(UpdatePanel1, typeof(UpdatePanel), "new", "alert('" + str2InfoOut + "');", true);
                    // Clearing the table before Bind empties the pending list. Bind then blanks
                    // the count label, which is why the summary is assigned to the label
                    // afterwards.
                    this.ViewState["tb"] = null;
                    txtstrTapeGuid.Text = "";
                    txtConfirmUserGuid.Text = "";
                    txtusername.Text = "";
                    txtstrPassword.Text = "";
                    Label1.Text = "";
                    //gridview的操作在控件外无效果 必须在回发执行
                    Bind();
                    LblClipCount.Text = str2InfoOut;
                    //gridview的操作在控件外无效果 必须在回发执行
                    this.ViewState["SI"] = null;
                }

                if (clipds != null)
                    clipds.Dispose();
                // The reader is closed only in the success branch, because the failure branch has
                // no reader.
                CUreader.Close();
                CUreader.Dispose();
            }
            else
                Label1.Text = "确认人员认证失败，请确认用户条码或者用户名密码正确！";
        }

        /// <summary>
        /// Runs after the list is bound from SqlDataSource1 and puts an empty entry at the top.
        /// </summary>
        protected void DropDownList1_DataBound(object sender, EventArgs e)
        {

            DropDownList1.Items.Insert(0, new ListItem("", ""));
        }

        /// <summary>
        /// Entering audit mode fixes the destination to the audit location and locks the list.
        /// Leaving audit mode unlocks the list and removes any rows that were scanned in audit mode
        /// without the transferable state.
        /// </summary>
        protected void ck1_CheckedChanged(object sender, EventArgs e)
        {
            if (ck1.Checked == true)
            {
                Btn_confirmChangeStat.Text = "确认审核";
                DropDownList1.Text = "导播科";
                DropDownList1.Enabled = false;

            }
            else
            {
                Btn_confirmChangeStat.Text = "确定调播";
                DropDownList1.Enabled = true;
                DataTable clipds = (DataTable)this.ViewState["tb"];
                if (clipds != null)
                {

                    int originClipLength = clipds.Rows.Count;
                    int m;
                    // After each removal, m is decreased so the row that moved into position m is
                    // checked next. The loop ends with m equal to the remaining row count. For
                    // example, 5 rows with 2 removed give m=3, which is less than 5, so the alert
                    // is shown and the table is saved.
                    for (m = 0; m < clipds.Rows.Count; m++)
                    {
                        if (clipds.Rows[m]["strTapeState"].ToString().Trim() != "可调拨")
                        {
                            clipds.Rows.RemoveAt(m);
                            m--;
                        }

                    }
                    if (m < originClipLength)
                    {
                        ScriptManager.RegisterClientScriptBlock(UpdatePanel1, typeof(UpdatePanel), "222", "alert('已删除不可调拨磁带记录');", true);
                        this.ViewState["tb"] = clipds;
                        Bind();

                    }
                    clipds.Dispose();
                }

            }
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL string literal, so a'b becomes a''b. A
        /// null value becomes an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }
    }
}
