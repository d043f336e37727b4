/*
 * Shows tape-transfer records from View_Tape_transfer in a paged grid, filtered either by tape
 * barcode or by channel, play date and clip-name keyword. Page_Load admits only logged-in users
 * who pass the "调拨状态查询" role check. On first load it fills the channel list from SqlDataSource2 or
 * from the channels the role manages. Query clicks and page changes both call Bind, which rebuilds
 * the SQL from the current filter fields each time, so paging keeps the filters that are on
 * screen.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using TapeManager.csfiles;
using System.Text.RegularExpressions;

namespace TapeManager
{
    public partial class Tape_transferStat : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["username"] != null)
            {
                string qx = Session["qx"].ToString();
                if (CheckUser.CheckUserRole(qx,"调拨状态查询"))
                {
                    SqlDataReader myReader=CheckUser.GetUserRoleReader(qx);
                    string ManageChnName = myReader["ManageChnName"].ToString();
                    myReader.Close();
                    myReader.Dispose();

                    // The channel list is built only on first load; on postbacks the DropDownList
                    // keeps its items and selection through view state.
                    if (!IsPostBack)//第1次加载
                    {
                        // \b needs a word boundary on both sides, so "全部频道" on its own or as one
                        // entry of a comma list grants every channel, while the same text joined
                        // to other characters does not.
                        Regex r1 = new Regex(@"\b全部频道\b");
                        if (r1.Match(ManageChnName).Success)//授权全部频道
                        {
                            DrpChnName.DataSource = SqlDataSource2;
                            DrpChnName.DataTextField = "strChnName";
                            DrpChnName.DataValueField = "strChnName";
                            DrpChnName.DataBind();
                        }
                        else
                        {
                                // The list holds just the managed channels: "A,B" gives items A
                                // and B, each text also used as the value. Items.Add does not
                                // raise DataBound, so no "全部频道" entry exists here and Bind always
                                // filters by channel.
                                string[] ManageChnNames = Regex.Split(ManageChnName, ",", RegexOptions.IgnoreCase);

                                for (int i = 0; i < ManageChnNames.Length; i++)
                                {
                                    DrpChnName.Items.Add(new ListItem(ManageChnNames[i], ManageChnNames[i]));
                                }
                        }
                    }
                }
                else
                {
                    Response.Redirect("UserRoleError.htm");
                }
            }
            else
                Response.Redirect("login.aspx?linkname=调拨状态查询");
        }

        /// <summary>
        /// Runs after DrpChnName.DataBind and puts "全部频道" at index 0, making it the default
        /// selection; Bind treats that value as no channel filter.
        /// </summary>
        protected void DrpChnName_DataBound(object sender, EventArgs e)
        {
            DrpChnName.Items.Insert(0, new ListItem("全部频道", "全部频道"));
        }

   

        protected void Btn_Query_Click(object sender, EventArgs e)
        {
            Bind();
        }
        /// <summary>
        /// The grid keeps no data source between requests, so after PageIndex changes Bind re-runs
        /// the query and the new page is cut from the fresh result.
        /// </summary>
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            this.GridView1.PageIndex = e.NewPageIndex;
            Bind();
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal, e.g. it's
        /// becomes it''s; null passes through unchanged.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private void Bind()
        {
            string mysql = "select * from View_Tape_transfer";
            // A barcode takes precedence: when one is entered, the channel, date and keyword
            // fields are ignored.
            if (!string.IsNullOrEmpty(this.txtstrTapeGuid.Text.Trim()))//输入了磁带条码
            {
                mysql = "select * from View_Tape_transfer where strTapeGuid ='" + SqlEscape(txtstrTapeGuid.Text) + "'";
            }
            else if (DrpChnName.Text != "全部频道" || !String.IsNullOrEmpty(txtAirDate.Text.Trim()) || !String.IsNullOrEmpty(Txtkeyword.Text.Trim()))
            {
                // j counts the conditions already appended, so only the first one goes in without
                // " and". Example: channel X and keyword K give "select * from View_Tape_transfer
                // where Channel='X' and strClipName like '%K%' order by strTapeGuid Desc,OpTime".
                int j = 0; //添加SQL过滤语句。
                mysql += " where";
                if (DrpChnName.Text!="全部频道")
                {
                    mysql += " Channel='" + SqlEscape(DrpChnName.Text.ToString()) + "'";
                    j++;
                }
                if (!string.IsNullOrEmpty(txtAirDate.Text.Trim()))//输入了日期
                {
                    if (j == 0)
                        mysql += " tPlayDate='" + SqlEscape(txtAirDate.Text.ToString()) + "'";
                    else
                        mysql += " and tPlayDate='" + SqlEscape(txtAirDate.Text.ToString()) + "'";
                    j++;
                }
                if (!string.IsNullOrEmpty(Txtkeyword.Text.Trim()))//输入了素材名称关键词
                {
                    if (j == 0)
                        mysql += " strClipName like '%" + SqlEscape(Txtkeyword.Text.ToString()) + "%'";
                    else
                        mysql += " and strClipName like '%" + SqlEscape(Txtkeyword.Text.ToString()) + "%'";
                    j++;
                }

            }

            // Every branch gets the same order: barcodes descending, then OpTime ascending within
            // each barcode.
            mysql += " order by strTapeGuid Desc,OpTime";

            DataSet transfers = CmdExecute.ExecuteDataSet(mysql, "Tape_transfer");
            this.GridView1.DataSource = transfers;
            this.GridView1.DataBind();
            transfers.Dispose();
        }

    }
}
