/*
 * Serves the log query page in two modes chosen by rb1: inbound batch records from Batchinfo, or
 * tape operation records from View_Tape_OpLog. Page_Load checks the session and the role's right
 * to the "日志查询" link and fills the channel list. Bind builds the mode's SQL from the shared
 * channel and date filters, and in operation mode also from a tape barcode, an operator keyword
 * and an operation type. Both modes keep their result table in ViewState, so On_BC can list tape
 * details in GridView2 and redraw GridView1 without querying again.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Text.RegularExpressions;

namespace TapeManager
{
    public partial class WebForm1 : System.Web.UI.Page
    {
        /// <summary>
        /// tbTape, the tape detail table, is hidden at the start of every request. Only On_BC shows
        /// it, and then only in its own response.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["username"] != null)
            {
                string username = Session["username"].ToString();
                string qx = Session["qx"].ToString();
                tbTape.Style.Add("display","none");

                if (csfiles.CheckUser.CheckUserRole(qx, "日志查询"))
                {
                    System.Data.SqlClient.SqlDataReader rolereader = csfiles.CheckUser.GetUserRoleReader(qx);
                    string manageChn = rolereader["ManageChnName"].ToString();
                    rolereader.Close(); rolereader.Dispose();
                    // The channel list is filled on the first load only, so a postback keeps the
                    // user's choice. Roles with 全部频道 get every channel and then the 全部频道 item from
                    // DrpChnName_DataBound. Other roles get only their own comma-separated
                    // channels.
                    if (!IsPostBack)
                    {
                        Regex rgs1 = new Regex(@"\b全部频道\b");
                        if (rgs1.Match(manageChn).Success)
                        {
                            DrpChnName.DataSource = SqlDataSource2;
                            DrpChnName.DataTextField = "strChnName";
                            DrpChnName.DataValueField = "strChnName";
                            DrpChnName.DataBind();
                        }
                        else
                        {
                            string[] channels = Regex.Split(manageChn, ",", RegexOptions.IgnoreCase);
                            for (int i = 0; i < channels.Length; i++)
                            {
                                DrpChnName.Items.Add(new ListItem(channels[i],channels[i]));
                            }
                        }
                        Btn_Query.Attributes.Add("OnClick", "checkdate();");
                    }
                }
                else
                {
                    Response.Redirect("UserRoleError.htm");
                }
            }
            else
            {
                Response.Redirect("login.aspx?linkname=日志查询");
            }
        }

        protected void DrpChnName_DataBound(object sender, EventArgs e)
        {
            DrpChnName.Items.Insert(0, new ListItem("全部频道", "全部频道"));
        }
        
        protected void Btn_Query_Click(object sender, EventArgs e)
        {
            tbTape.Style.Add("display", "none");
            Bind();
        }

        /// <summary>
        /// Changes only the header text and whether the sp1 cell is shown. The grid keeps its old
        /// rows until the next query.
        /// </summary>
        protected void Rb_Changed(object sender, EventArgs e)
        {
            if (rb1.Checked)
            {
                header.Text = "磁带入库批次记录";
                sp1.Visible = false;
            }
            else { header.Text = "磁带操作记录（不含调拨）"; sp1.Visible = true; }
        }
        /// <summary>
        /// The first two cells are hidden only in batch mode. In operation mode every cell stays
        /// visible. The mode is read from rb1 when the grid is bound.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.style.cursor='hand'");//鼠标显示为手形
                e.Row.Attributes.Add("onclick", "selectx(this);");
            }
            if (rb1.Checked && e.Row.Cells.Count>1)
            {
                e.Row.Cells[0].Style.Add("display", "none");
                e.Row.Cells[1].Style.Add("display", "none");
            }
        }
        protected void GridView1_PageIndexChanging(Object sender, GridViewPageEventArgs e)
        {
            GridView1.PageIndex = e.NewPageIndex;
            Bind();
        }

        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// The channel and date conditions are built first and used by whichever mode rb1 selects.
        /// The channel is a substring match, and the start date is passed as typed.
        /// </summary>
        private void Bind()
        {
            string sqlstrBatch = "";
            if (DrpChnName.Text.ToString() != "全部频道"){
                sqlstrBatch = " Channel like '%" + SqlText(DrpChnName.Text.ToString()) + "%'";}
            if (!string.IsNullOrEmpty(BDate.Text.Trim()))
            {
                if (string.IsNullOrEmpty(sqlstrBatch))
                    sqlstrBatch = " OpTime >='" + SqlText(BDate.Text.ToString()) + "'";
                else
                    sqlstrBatch = sqlstrBatch + " and OpTime >='" + SqlText(BDate.Text.ToString()) + "'";
            }
            if (!string.IsNullOrEmpty(txtAirDate.Text.Trim()))
            {
                DateTime EDate = System.DateTime.Now;
                try
                {
                    // Adding a day and comparing with <= takes in the whole end day. An unreadable
                    // date shows an alert and returns before any query runs.
                    EDate = System.Convert.ToDateTime(txtAirDate.Text).AddDays(1);
                }
                catch
                {
                    ClientScript.RegisterStartupScript(GetType(), "123", "alert('日期格式输入有误，请检查！');", true);
                    return;
                }

                if (string.IsNullOrEmpty(sqlstrBatch))
                    sqlstrBatch = " OpTime <='" + EDate + "'";
                else
                    sqlstrBatch = sqlstrBatch + " and OpTime <= '" + EDate + "'";
            }
            // Batch mode matches the inbound query page, minus the sender column. The count is
            // LastIn minus FirstIn plus one, so 101 to 110 gives 10.
            if (rb1.Checked)
            {
                if (!string.IsNullOrEmpty(sqlstrBatch))
                    sqlstrBatch = "where" + sqlstrBatch;
                sqlstrBatch = "select * from Batchinfo " + sqlstrBatch + " order by OpTime Desc";

                DataSet ds = csfiles.CmdExecute.ExecuteDataSet(sqlstrBatch, "batch");
                DataTable tb = new DataTable();
                tb.Columns.Add("First", typeof(int));
                tb.Columns.Add("Last", typeof(int));
                tb.Columns.Add("入库磁带数量", typeof(int));
                tb.Columns.Add("所属频道", typeof(string));
                tb.Columns.Add("入库时间", typeof(DateTime));

                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    DataRow dr = tb.NewRow();
                    dr[0] = System.Convert.ToInt32(ds.Tables[0].Rows[i]["FirstIn"]);
                    dr[1] = System.Convert.ToInt32(ds.Tables[0].Rows[i]["LastIn"]); 
                    dr[2] = System.Convert.ToInt32(dr[1]) - System.Convert.ToInt32(dr[0])+1;
                    dr[3] = ds.Tables[0].Rows[i]["Channel"].ToString();
                    dr[4] = System.Convert.ToDateTime(ds.Tables[0].Rows[i]["OpTime"]);
                    tb.Rows.Add(dr.ItemArray);
                }
                
                this.ViewState["tb"] = tb;
                GridView1.DataSource = tb;
                GridView1.DataBind();
                ds.Dispose();
            }
            else
            {
                // A non-empty barcode overrides everything: the else branch replaces the channel
                // and date conditions with an exact TapeGuid match. Without a barcode, the keyword
                // adds a substring match on OpUser, and any operation type other than 所有 adds an
                // exact OpName match.
                if (string.IsNullOrEmpty(txtstrTapeGuid.Text.Trim()))
                {
                    if (!string.IsNullOrEmpty(Txtkeyword.Text.Trim()))
                    {
                        if (string.IsNullOrEmpty(sqlstrBatch))
                            sqlstrBatch = " OpUser like '%" + SqlText(Txtkeyword.Text.ToString().Trim()) + "%'";
                        else
                            sqlstrBatch = sqlstrBatch + " and OpUser like '%" + SqlText(Txtkeyword.Text.ToString().Trim()) + "%'";
                    }
                    if (DrpOpcls.Text.ToString().Trim() != "所有"){
                        if (string.IsNullOrEmpty(sqlstrBatch))
                            sqlstrBatch = " OpName = '" + SqlText(DrpOpcls.Text.ToString().Trim()) + "'";
                        else
                            sqlstrBatch = sqlstrBatch + " and OpName = '" + SqlText(DrpOpcls.Text.ToString().Trim()) + "'";
                    }
                    // "where" is added once, after all the operation-mode conditions are joined.
                    if (!string.IsNullOrEmpty(sqlstrBatch))
                        sqlstrBatch = "where" + sqlstrBatch;
                }
                else sqlstrBatch = "where TapeGuid ='" + SqlText(txtstrTapeGuid.Text) + "'";

                // Results come out newest first. OpUser is copied without ToString, so a database
                // null stays DBNull rather than becoming empty text.
                sqlstrBatch = "select * from View_Tape_OpLog " + sqlstrBatch + " order by OpTime Desc";
                DataSet ds = csfiles.CmdExecute.ExecuteDataSet(sqlstrBatch, "batch");
                DataTable tb = new DataTable();
                tb.Columns.Add("磁带条码", typeof(string));
                tb.Columns.Add("操作者", typeof(string));
                tb.Columns.Add("操作时间", typeof(DateTime));
                tb.Columns.Add("操作类型", typeof(string));
                tb.Columns.Add("所属频道", typeof(string));
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    DataRow dr = tb.NewRow();
                    dr[0] = ds.Tables[0].Rows[i]["TapeGuid"].ToString();
                    dr[1] = ds.Tables[0].Rows[i]["OpUser"];
                    dr[2] = System.Convert.ToDateTime(ds.Tables[0].Rows[i]["OpTime"]); ;
                    dr[3] = ds.Tables[0].Rows[i]["OpName"].ToString();
                    dr[4] = ds.Tables[0].Rows[i]["Channel"].ToString();
                    tb.Rows.Add(dr.ItemArray);
                }
                // Whatever mode ran last decides which table On_BC later redraws.
                this.ViewState["tb"] = tb;
                GridView1.DataSource = tb;
                GridView1.DataBind();
                ds.Dispose();
            }

        }
        /// <summary>
        /// In batch mode hf1 and hf2 give an inclusive Tape ID range and must be numeric. In
        /// operation mode hf1 is matched exactly against strTapeGuid and hf2 is not used. rb1 is
        /// read as it stands on this postback.
        /// </summary>
        protected void On_BC(Object sender, EventArgs e)
        {
            string sqlstrTape = "";
            if (rb1.Checked)
            {
                sqlstrTape = "select * from Tape where ID between " + System.Convert.ToInt64(hf1.Value) + " and " + System.Convert.ToInt64(hf2.Value);
            }
            else sqlstrTape= "select * from Tape where strTapeGuid ='"+SqlText(hf1.Value)+"'";
            
            DataSet ds = csfiles.CmdExecute.ExecuteDataSet(sqlstrTape, "tape");
            // This undoes the hiding that Page_Load applied earlier in the same request, so the
            // tape table appears in this response only.
            tbTape.Style.Remove("display");
            GridView2.DataSource = ds;
            GridView2.DataBind();
            DataTable tb = (System.Data.DataTable)this.ViewState["tb"];
            GridView1.DataSource = tb;
            GridView1.DataBind();
            ds.Dispose();
      
        }

        protected void DrpOpcls_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
}
}
