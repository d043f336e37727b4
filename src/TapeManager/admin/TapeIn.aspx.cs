/*
 * Imports tape records from an uploaded .xls sheet, lets the user edit and prune them in a grid,
 * validates them and writes them to the Tape table. Button1_Click saves the upload through
 * UploadExcel, reads Sheet1 through Jet OLE DB and keeps the rows in ViewState["tb"], the working
 * copy, and ViewState["tb_old"], used for reset. Every grid event changes "tb" and redraws through
 * Bind. DataVerify reports errors by row number and writes only when given a sender name, which
 * Btn_Submit_Click supplies after authenticating a receiver and a sender.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data.SqlClient;
using System.Data.OleDb;
using TapeManager.csfiles;

namespace TapeManager
{
    public partial class TapeIn : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["username"] != null)
            {
                string username = Session["username"].ToString();
                string qx = Session["qx"].ToString();
                if (CheckUser.CheckUserRole(qx,"从Excel导入"))
                {
                    LblTitle.Text = "您好：【 " + username + "】   欢迎使用磁带管理系统";

                }
                else
                {
                    // Response.Redirect(url) ends the response, so the lines below run only for
                    // permitted users.
                    Response.Redirect("../UserRoleError.htm");
                }
                // Submit posts back only when the client-side checkform() returns true.
                Btn_Submit.Attributes.Add("onclick", "return checkform()");
            }
            else
                Response.Redirect("../login.aspx?linkname=从Excel导入");
        }

        /// <summary>
        /// Set by UploadExcel and read by Button1_Click in the same request; as a plain field it is
        /// empty again on every later postback.
        /// </summary>
        string serverFilePath; //上传后保存的文件
        protected bool UploadExcel()
        {
            string filePath = FileUpload1.FileName;//得到要上传的文件名。 
            if (filePath == null)
            {
                Response.Write("<script language='javascript'>alert('请选择文件');</script>");
                return false;
            }
            else
            {
                // Takes the text after the last dot and compares it case-sensitively: "list.xls"
                // gives "xls", while "list.XLS" gives "XLS" and is refused. A name without a dot
                // yields the whole name.
                string fileExtension = filePath.Substring(filePath.LastIndexOf(".") + 1);
                if (fileExtension != "xls")             //判断上传的文件是否为excel  
                {
                    Response.Write("<script language='javascript'>alert('所选的文件类型只能是Excel表！');</script>");

                    Label1.Text = "所选的文件类型只能是Excel表！" + fileExtension;

                    return false;
                }
                else
                {

                    try
                    {
                        // Files go to the CliptoDub folder one level above this page; an existing
                        // name gets a numbered copy instead of being overwritten.
                        string fileName = Server.MapPath("../CliptoDub") + "\\" + FileUpload1.FileName; //上传文件所要存储到的，服务器目录。  
                        //判断系统中是否已有相同名称文件  
                        serverFilePath = File.Exists(fileName) ? GetUniqueFileName(fileName) : fileName;

                        //将上传文件的内容保存到服务器上文件中。  
                        FileUpload1.PostedFile.SaveAs(serverFilePath);
                    }
                    catch (Exception ex)
                    {
                        // Any failure in mapping, naming or saving lands here and shows the
                        // exception text in a browser alert.
                        Response.Write("<script language='javascript'>alert('打开文件出错！内部错误信息：" + ex.ToString() + "');</script>");
                        return false;
                    }
                    return true;
                }
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            if (UploadExcel() == true)
            {
                string InExcel = serverFilePath;
                // Jet 4.0 with "Excel 8.0" reads the .xls format; HDR=YES takes the first sheet
                // row as column names, which the Chinese column names used below depend on.
                OleDbConnection con = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + InExcel + ";Extended Properties=\"Excel 8.0;HDR=YES;IMEX=0\"");
                OleDbCommand cmd = con.CreateCommand();
                // The sheet must be named Sheet1, and rows whose 素材名称 is empty are dropped.
                cmd.CommandText = @"SELECT * FROM [Sheet1$] where " + @"素材名称 <>''";//表名
                OleDbDataAdapter da = new OleDbDataAdapter();
                DataSet ds = new DataSet();
                DataTable dt = new DataTable();

                da.SelectCommand = cmd;
                try
                {
                    da.Fill(ds, "UploadtoDunTb");
                    dt = ds.Tables[0];
                }
                catch
                {
                    this.Label1.Text = "导入失败，表中不含有效数据，请检查！！";
                    return;
                }
                try
                {
                    // Making 素材名称 the primary key throws when two rows share a name, which is how
                    // duplicates are caught.
                    dt.PrimaryKey = new DataColumn[] { dt.Columns["素材名称"] };
                }
                catch
                {
                    this.Label1.Text = "导入失败，节目名称有重复，请检查！！";
                    return;
                }
                if (dt != null)
                {
                    // Both keys get the same table here; "tb" is what later edits change, and
                    // "tb_old" is what Btn_Reset_Click restores.
                    ViewState["tb"] = dt;
                    ViewState["tb_old"] = dt;
                    try
                    {
                        this.GridView1.DataSource = ds;
                        this.GridView1.DataBind();
                    }
                    catch
                    {
                        this.Label1.Text = "导入失败，表头格式有误，请检查！！";
                        return;
                    }
                    // DataTable.Dispose does not clear the rows, so the count below and the
                    // view-state entries stay intact.
                    dt.Dispose();
                    this.Label1.Text = "已导入：" + FileUpload1.FileName + " 共计：" + dt.Rows.Count.ToString() + "条记录";
                    // With an empty sender name DataVerify only validates and reports, and nothing
                    // is written.
                    DataVerify("");
                }
                ds.Dispose();
            }
        }

        /// <summary>
        /// Example: "...\CliptoDub\a.xls" splits into the folder, "a" and ".xls", then tries
        /// "a[1].xls", "a[2].xls" and so on, returning the first path that does not exist. A name
        /// with no dot makes Substring throw, and UploadExcel's catch reports it.
        /// </summary>
        private string GetUniqueFileName(string path)
        {
            string folder = path.Substring(0, path.LastIndexOf("\\") + 1);
            string fullfileName = path.Substring(path.LastIndexOf("\\") + 1);
            string fileName = fullfileName.Substring(0, fullfileName.LastIndexOf("."));
            string fileExtension = fullfileName.Substring(fullfileName.LastIndexOf("."));
            string newFileName = string.Empty;
            for (int i = 1; i > 0; i++)
            {
                newFileName = string.Format("{0}{1}[{2}]{3}", folder, fileName, i, fileExtension);
                if (File.Exists(newFileName)) { continue; }
                else { break; }
            }
            return newFileName;
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The checkbox selection kept in ViewState["SI"] is refreshed through
            // Check.CollectSelected before the grid is rebuilt.
            this.ViewState["SI"] = Check.CollectSelected(GridView1.Rows, 4, (ArrayList)this.ViewState["SI"]);
            DataTable mydt = (DataTable)this.ViewState["tb"];
            if (mydt != null)
            {
                // e.RowIndex is used directly as the table index, pairing grid row i with table
                // row i. AcceptChanges removes the deleted row for good, so later indexes shift
                // down by one.
                mydt.Rows[e.RowIndex].Delete();
                mydt.AcceptChanges();
                this.GridView1.DataSource = mydt;
                this.GridView1.DataBind();
                this.ViewState["tb"] = mydt;

                // Re-validating makes the error summary describe only the remaining rows.
                DataVerify("");
                mydt.Dispose();
            }
            else
                this.GridView1.DataBind();

        }

        protected void DelChecked(object sender, EventArgs e)
        {
            DataTable mydt = (DataTable)this.ViewState["tb"];
            if (mydt != null && mydt.Rows.Count != 0)
            {
                // num counts the rows already removed, so grid row i now sits at table index i -
                // num. Example: with rows 1 and 3 checked, RemoveAt(1) runs first; old row 3 has
                // moved to index 2, and RemoveAt(2) removes it.
                for (int i = 0, num = 0; i < this.GridView1.Rows.Count; i++)
                {
                    CheckBox ckb = this.GridView1.Rows[i].FindControl("CheckBox1") as CheckBox;
                    if (ckb.Checked)
                    {
                        mydt.Rows.RemoveAt(i - num);
                        num++;
                    }
                }
                mydt.AcceptChanges();
                this.ViewState["tb"] = mydt;

                DataVerify("");
                mydt.Dispose();
            }
            // Bind runs even when the table is missing or empty, so the grid always matches "tb".
            // Clearing "SI" drops selections that pointed at removed rows.
            Bind();
            this.ViewState["SI"] = null;//清除所有选择记录
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {

                // oldColor is a page-level script variable that holds the row colour for the
                // mouseout handler.
                e.Row.Attributes.Add("onmouseover", "oldColor=this.style.backgroundColor;this.style.backgroundColor='skyblue';");
                e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=oldColor;");

                // Cell 11 is expected to hold the delete LinkButton and cell 4 the clip-name
                // literal; rows laid out differently throw here and get no confirm.
                // JavaScriptStringEncode keeps quotes in a clip name from breaking the confirm
                // script.
                try
                {
                    LinkButton btnDel = e.Row.Cells[11].Controls[0] as LinkButton;
                    string ClipName = ((e.Row.Cells[4].Controls[0]) as DataBoundLiteralControl).Text.Trim();
                    btnDel.Attributes.Add("onclick", "return confirm('您确定要删除【" + HttpUtility.JavaScriptStringEncode(ClipName) + "】吗？');");
                }
                catch { }

                // In the row being edited, the channel dropdown is preset to the channel shown in
                // LbChnName.
                if (e.Row.RowIndex == this.GridView1.EditIndex)
                {

                    DropDownList ddlChnName = e.Row.FindControl("txtChnName") as DropDownList;
                    ddlChnName.Text = ((Label)e.Row.FindControl("LbChnName")).Text;
                }

                // Check.RDB receives the row, the saved selection and the key column name 素材名称.
                Check.RDB(e.Row, (ArrayList)this.ViewState["SI"], "素材名称");
            }
        }



        protected void Btn_Reset_Click(object sender, EventArgs e)
        {
            // Restores the table as first imported, dropping all deletions and edits since then.
            this.ViewState["tb"] = ViewState["tb_old"];
            Bind();
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // The grid holds no data of its own, so every change of EditIndex needs a rebind from
            // "tb".
            this.GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            DataTable mydt = (DataTable)this.ViewState["tb"];
            GridViewRow row = this.GridView1.Rows[e.RowIndex];//获取要编辑的记录

            // The edited grid row maps to the table row with the same index. Changes go into the
            // table object held in view state, so they persist without reassigning "tb".
            DataRow mydr = mydt.Rows[e.RowIndex];
            mydr.BeginEdit();
            mydr["素材名称"] = ((TextBox)row.FindControl("txtStrClipName")).Text;
            mydr["时长"] = ((TextBox)row.FindControl("txtStrDuration")).Text;
            mydr["频道名称"] = ((DropDownList)row.FindControl("txtChnName")).Text;
            mydr["磁带号"] = ((TextBox)row.FindControl("txtTapeID")).Text;
            mydr["磁带条码"] = ((TextBox)row.FindControl("strTapeGuid")).Text;
            // Both dates share one try. If 播出日期 cannot be parsed, 保留日期 is not updated either, and
            // both keep their previous values.
            try
            {
                mydr["播出日期"] = Convert.ToDateTime(((TextBox)row.FindControl("txtAirDate")).Text);
                mydr["保留日期"] = Convert.ToDateTime(((TextBox)row.FindControl("txtReserveDate")).Text);
            }
            catch { }
            mydr["计划播出时间"] = ((TextBox)row.FindControl("txttPlayTime")).Text;
            mydr.EndEdit();

            // Leaves edit mode, redraws, and re-validates so the messages match the new values.
            this.GridView1.EditIndex = -1;
            Bind();

            DataVerify("");
            mydt.Dispose();
        }

        /// <summary>
        /// Shared redraw for all grid events; with no table, the grid binds with no data.
        /// </summary>
        private void Bind()
        {
            DataTable mydt = (DataTable)this.ViewState["tb"];
            if (mydt != null)
            {
                this.GridView1.DataSource = mydt;
                this.GridView1.DataBind();
                mydt.Dispose();
            }
            else
                this.GridView1.DataBind();
        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            this.GridView1.EditIndex = -1;
            Bind();
        }

        /// <summary>
        /// Validation only, and only once an imported table with rows exists.
        /// </summary>
        protected void Btn_Verify_Click(object sender, EventArgs e)
        {
            if (this.ViewState["tb"] == null || ((DataTable)this.ViewState["tb"]).Rows.Count == 0)
                Label1.Text = "请先录入磁带信息！";
            else
                DataVerify("");
        }

        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the indexes of inserted rows, not of updated ones; Btn_Submit_Click uses them
        /// for the batch record.
        /// </summary>
        protected ArrayList DataVerify(string sendusername)//校验并且入库：判断日期是否有效，确定发生错误行与错误信息，更改必填错误信息，对于素材名称重复的项判断是否回炉，赋值错误代码（包数据类型的错误与是否回炉的错误）
        {
            // RErrInfo[k] is the message for error slot mytbrow[9 + k].
            string[] RErrInfo = { "有必填字段为空", "播出日期早于当前日期", "保留日期早于播出日期", "磁带条码或节目名称已存在", "日期格式有误" };//RErrInfo="Required Error Information"
            // TBMap[0][j] is a sheet column and TBMap[1][j] its Tape column; only the first seven
            // pairs feed the update SET list.
            string[][] TBMap = new string[2][]; //填写列对应
            TBMap[0] = new string[] { "磁带号","节目代码","计划播出时间","时长",
                        "频道名称","播出日期","保留日期","素材名称","磁带条码"};
            TBMap[1] = new string[] { "strTapeID","strLogicID","tPlayTime","strDuration",
                        "strChnName","tPlayDate","tReserveDate","strClipName","strTapeGuid"};

            #region 校验并且保存数据
            // Slots 0–8 hold the current row's values and are overwritten for each row. Slots 9–13
            // collect row numbers across all rows, one slot per kind of error.
            string[] mytbrow = new string[14];//必填字段是9个，验证后的错误代号需要有位置存放
            ArrayList myrebackrowindex = new ArrayList();
            DataTable mydt = (DataTable)this.ViewState["tb"];
            int updated = 0;//已经更新的行数
            int passed = 0;//通过校验的行数
            int i;
            for (i = 0; i < mydt.Rows.Count; i++)
            {
                // Row numbers are 1-based with a trailing comma, so rows 3 and 5 failing the same
                // check leave "3,5," in that slot.
                string errindex = Convert.ToString(i + 1) + "," ;//出错信息
                string mysql = "";
                //开始必填项校验
                bool errored = false;
                // Columns 4–8 (频道名称 through 磁带条码) are required, and a row is listed under
                // "有必填字段为空" once however many of them are blank. Each non-empty value among
                // columns 0–6 adds "column = 'value'," to mysql.
                for (int j = 0; j < 9; j++)
                {
                    mytbrow[j] = mydt.Rows[i][TBMap[0][j]].ToString().Trim();
                    if (!string.IsNullOrEmpty(mytbrow[j]))//非必填为空
                        mysql += j < 7 ? TBMap[1][j] + " = '" + SqlEscape(mytbrow[j]) + "'," : "";
                    else if (j > 3 && !errored)//第一次必填为空
                    {
                        mytbrow[9] += errindex;
                        errored = true;
                    }
                }
                try//播出时间校验
                {
                    // An empty or malformed 播出日期 or 保留日期 throws and is reported as a date-format
                    // error in slot 13.
                    DateTime tPlayDate = Convert.ToDateTime(mytbrow[5]);//将播出时间转换成时间类型，判断是否有效
                    if (tPlayDate < System.DateTime.Now.Date)
                    {
                        mytbrow[10] += errindex;
                        errored = true;
                    }
                    //判断保留时间输入是否有效
                    if (tPlayDate > Convert.ToDateTime(mytbrow[6]))
                    {
                        mytbrow[11] += errindex;
                        errored = true;
                    }
                }
                catch
                {
                    mytbrow[13] += errindex;
                    errored = true;
                }
                //判断磁带条码或素材名称是否已存在
                bool clipIsNew = Check.CheckClip(mytbrow[7], mytbrow[8],"");
                if (!clipIsNew)
                {
                    mytbrow[12] += errindex;
                }
                bool rowfailed = errored || (!clipIsNew && Rb1.Checked);
                if (!rowfailed) passed++;
                // passed counts every row that did not fail, written or not; a row is written only
                // when a sender name is given and the row did not fail.
                if (string.IsNullOrEmpty(sendusername) || rowfailed)
                {
                    continue;//只要必填字段有为空或日期无效或已存在且为常规，则不入库，继续验证并记录错误信息
                }
                //开始更新或者插入
                

                Label1.Text = "";

                if (!clipIsNew)
                {
                    // For an existing clip, a Tape row with the same strClipName is updated; if
                    // none is found, the row is inserted without strTapeGuid.
                    DataSet nameDs = CmdExecute.ExecuteDataSet("select * from Tape where strClipName='" + SqlEscape(mytbrow[7]) + "'", "Name");
                    if (nameDs.Tables[0].Rows.Count > 0)//根据素材名称检索有没有
                    {
                        // mysql is never empty here, because a passing row has 频道名称, 播出日期 and
                        // 保留日期. Substring drops the trailing comma, so "strChnName = 'X',tPlayDate
                        // = 'D'," becomes the SET list.
                        mysql = "update tape set " + mysql.Substring(0, mysql.Length - 1) + " where strClipName='" + SqlEscape(mytbrow[7]) + "'";
                        updated += 1;
                    }
                    else//insert into
                    {

                        mysql = "insert into Tape (strTapeID,strClipName,TapeInTime,tPlayDate,tReserveDate,strLogicID,strDuration,strChnName,tPlayTime,sendusername,strTapeState,strTapeLocation) values ('"
                           + SqlEscape(mytbrow[0]) + "','" + SqlEscape(mytbrow[7]) + "','" + System.DateTime.Now + "','" + SqlEscape(mytbrow[5]) + "','" + SqlEscape(mytbrow[6]) + "','" + SqlEscape(mytbrow[1]) + "','" + SqlEscape(mytbrow[3]) + "','" + SqlEscape(mytbrow[4]) + "','"
                           + SqlEscape(mytbrow[2]) + "','" + SqlEscape(sendusername) + "','待处理','导播科')";
                        // Only inserts are added to the returned list; updates are counted in
                        // updated.
                        myrebackrowindex.Add(i);
                    }
                }
                else
                {
                    // A new clip is inserted with its barcode, the server clock as receive time,
                    // state '待处理' and location '导播科'.
                    mysql = "insert into Tape (strTapeID,strClipName,TapeInTime,tPlayDate,tReserveDate,strLogicID,strDuration,strChnName,tPlayTime,sendusername,strTapeGuid,strTapeState,strTapeLocation) values ('"
                           + SqlEscape(mytbrow[0]) + "','" + SqlEscape(mytbrow[7]) + "','" + System.DateTime.Now + "','" + SqlEscape(mytbrow[5]) + "','" + SqlEscape(mytbrow[6]) + "','" + SqlEscape(mytbrow[1]) + "','" + SqlEscape(mytbrow[3]) + "','" + SqlEscape(mytbrow[4]) + "','"
                           + SqlEscape(mytbrow[2]) + "','" + SqlEscape(sendusername) + "','" + SqlEscape(mytbrow[8]) + "','待处理','导播科')";
                    myrebackrowindex.Add(i);
                }
                CmdExecute.Execute(mysql);

            }
            #endregion

            #region 获得数据校验信息
            Label2.Text = "数据校验信息：";
            // Slots are listed only when some row failed; slot 10 holding "3,5," gives
            // "第3,5行播出日期早于当前日期；".
            if (passed < mydt.Rows.Count)
            {
                for (i = 9; i < 14; i++)
                {
                    if (!string.IsNullOrEmpty(mytbrow[i]))
                    {
                        Label2.Text += "第" + mytbrow[i].Remove(mytbrow[i].Length - 1) + "行" + RErrInfo[i - 9] + "；";
                    }
                }
            }
            else
                Label2.Text += "全部数据通过校验";

            // The text starts with "；" because Btn_Submit_Click puts the insert count in front of
            // it.
            if (updated > 0)
                Label1.Text = "；成功更新了：" + updated.ToString() + "行";

            return myrebackrowindex;
            #endregion
        }

        protected void Btn_Submit_Click(object sender, EventArgs e)
        {
            // The receiver must authenticate first; a null reader means the credentials were
            // rejected, and only success matters for this user.
            SqlDataReader dr = CheckUser.CheckUserLogin(txtUserGuid.Text, txtusername.Text, txtstrPassword.Text);
            if (dr == null)
            {
                Label1.Text = "收带人员认证失败，请确认用户条码或者用户名密码正确！";
            }
            else
            {
                dr.Close();
                dr = CheckUser.CheckUserLogin(txtSenderGuid.Text, txtSenderName.Text, txtPassword.Text);
                if (dr == null)
                {
                    Label1.Text = "送带人员认证失败，请确认用户条码或者用户名密码正确！";
                }
                else
                {
                    // Only the sender's username is stored with the inserted rows and with the
                    // batch.
                    string sendusername = dr["username"].ToString();
                    dr.Close();
                    if (this.ViewState["tb"] == null || ((DataTable)this.ViewState["tb"]).Rows.Count == 0)
                        Label1.Text = "请先录入磁带信息！";
                    else
                    {
                        // This is the call that writes to the database; rows that fail validation
                        // are skipped and reported in Label2.
                        ArrayList myrebackrowindex = DataVerify(sendusername);
                        DataTable mydt = (DataTable)this.ViewState["tb"];
                        if (myrebackrowindex.Count > 0)
                        {
                            System.Threading.Thread.Sleep(1000);
                            // After a one-second pause, LastIn and FirstIn take the highest Tape
                            // ID for the clip names of the last and first inserted rows.
                            DataSet thisDs = CmdExecute.ExecuteDataSet("select max(ID) from Tape where strClipName='" + SqlEscape(mydt.Rows[(int)myrebackrowindex[myrebackrowindex.Count - 1]]["素材名称"].ToString().Trim()) + "'", "last");
                            string LastTapeLp = thisDs.Tables[0].Rows[0][0].ToString();
                            string FirstTapeLp = CmdExecute.ExecuteDataSet("select max(ID) from Tape where strClipName='" + SqlEscape(mydt.Rows[(int)myrebackrowindex[0]]["素材名称"].ToString().Trim()) + "'", "first").Tables[0].Rows[0][0].ToString();

                            ArrayList ChannelAl = new ArrayList();
                            string ClipNames = "";
                            string Channels = "";
                            // Clip names are joined in row order, and each channel is kept once in
                            // first-seen order, so rows with channels A, B, A give "A,B".
                            foreach (int i in myrebackrowindex)
                            {
                                ClipNames += mydt.Rows[i]["素材名称"].ToString().Trim() + ",";
                                if (!ChannelAl.Contains(mydt.Rows[i]["频道名称"].ToString().Trim()))
                                    ChannelAl.Add(mydt.Rows[i]["频道名称"].ToString().Trim());
                            }
                            ClipNames = ClipNames.Remove(ClipNames.Length - 1);
                            foreach (object a in ChannelAl)
                            {
                                Channels = Channels + a.ToString() + ",";
                            }
                            Channels = Channels.Substring(0, Channels.Length - 1);
                            CmdExecute.Execute("insert into BatchInfo (FirstIn,LastIn,Clipnames,Channel,OpTime,Sender) values ('"
                            + FirstTapeLp + "','" + LastTapeLp + "','" + SqlEscape(ClipNames) + "','"
                            + SqlEscape(Channels) + "','" + System.DateTime.Now + "','" + SqlEscape(sendusername) + "')");
                        }
                        Label1.Text = "已成功插入了" + myrebackrowindex.Count.ToString() + "行" + Label1.Text;
                        // Clearing both tables makes Verify and Submit ask for a new upload, so
                        // the same sheet cannot be submitted twice without importing it again.
                        this.ViewState["tb"] = null;
                        this.ViewState["tb_old"] = null;
                        Response.Write("<script language='javascript'>alert('已导入" + myrebackrowindex.Count.ToString() + "行数据！');</script>");
                        mydt.Dispose();
                    }
                }
            }

        }

        protected void GridView1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        protected void SqlDataSource1_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
        }
    }
}
