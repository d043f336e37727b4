/*
 * Builds the session role's two-level menu. The comma-separated MenuNodes become the outer
 * Repeater's items. For each item, the links mapped to that node in LinkMap are shown only if
 * their name appears as a whole word in the role's LinkNames. Nothing is bound when the session
 * has no role or the role reader is null.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text.RegularExpressions;
using TapeManager.csfiles;

namespace TapeManager
{
    public partial class menu : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //用户角色
            if (Session["qx"] != null)
            {
                //角色菜单
                System.Data.SqlClient.SqlDataReader sr = CheckUser.GetUserRoleReader(Session["qx"].ToString());
                if (sr != null)
                {
                    string strMenuNodes = sr["MenuNodes"].ToString();
                    // An empty MenuNodes still yields one empty node name, because Split returns
                    // one element.
                    string[] strNames = Regex.Split(strMenuNodes, ",", RegexOptions.IgnoreCase);
                    DataTable datas = new DataTable();
                    datas.Columns.Add("NodeName");
                    for (int i = 0; i < strNames.Length; i++)
                    {
                        DataRow dr = datas.NewRow();
                        dr["NodeName"] = strNames[i];
                        datas.Rows.Add(dr);
                    }
                    Repeater1.DataSource = datas;
                    Repeater1.DataBind();
                    datas.Dispose();
                    sr.Close(); sr.Dispose();
                }
            }
        }
        /// <summary>
        /// Runs once per outer item: it reads the role again, queries LinkMap for the node, then
        /// filters the rows in memory.
        /// </summary>
        protected void Repeater1_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Repeater RepLinkItem = e.Item.FindControl("RepLinkItem") as Repeater;
                DataRowView dr = (DataRowView)e.Item.DataItem;
                string strNodeName = dr["NodeName"].ToString();

                System.Data.SqlClient.SqlDataReader sr = CheckUser.GetUserRoleReader(Session["qx"].ToString());
                string result = sr["LinkNames"].ToString();

                string sqlstr = "select * from LinkMap where NodeName=@node";
                DataSet ds = CmdExecute.ExecuteDataSet(sqlstr, "LinkName", new SqlParameter("@node", strNodeName));
                DataTable linkname = ds.Tables[0];
                // The loop runs backwards so that RemoveAt does not skip the next row. Example: a
                // link named A is removed when LinkNames is 'AB,C', since \b needs a non-word
                // character or the end of the string after A.
                for (int i = linkname.Rows.Count - 1; i >= 0; i--)//注意是的Rows不是Row
                {
                    Regex r = new Regex("\\b" + linkname.Rows[i]["LinkName"] + "\\b");//构造正则表达式
                    if (!r.Match(result).Success)
                    {
                        linkname.Rows.RemoveAt(i);
                    }
                }
                RepLinkItem.DataSource = linkname;
                RepLinkItem.DataBind();
                linkname.Dispose();
                sr.Close(); sr.Dispose();
            }
        }
    }
}
