/*
 * Shared static helpers for the admin pages: duplicate checks that query the Tape and UserRole
 * tables with parameters, merging GridView checkbox selections into an ArrayList across pages, and
 * rebuilding a tape's logic ID with a two-letter state suffix. Each database helper opens its own
 * connection inside a using block.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TapeManager.csfiles
{
    public class Check
    {
        //检查重名
        public static bool CheckClip(string strClipName, string strTapeGuid, string strId)
        {
            // Returns false when some Tape row has the same non-empty clip name or barcode and an
            // ID other than strId, so passing a record's own ID lets that record match itself.
            // Empty values never match because of the <> '' tests.
            using (SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString()))
            {
                myConnection.Open();

                string _cmdText;
                SqlCommand myCommand;
                SqlDataReader dr;

                _cmdText = "select * from Tape where (strClipName=@ClipName and strClipName<>'') or (strTapeGuid=@TapeGuid and strTapeGuid<>'')";
                myCommand = myConnection.CreateCommand();
                myCommand.CommandText = _cmdText;
                myCommand.Parameters.AddWithValue("@ClipName", (object)strClipName ?? DBNull.Value);
                myCommand.Parameters.AddWithValue("@TapeGuid", (object)strTapeGuid ?? DBNull.Value);
                dr = myCommand.ExecuteReader();
                // rst starts true, so finding no matching rows means the name and barcode are
                // free.
                bool rst = true;

                while (dr.Read())
                {
                    string Id = dr["ID"].ToString();
                    if (strId != Id) rst = false;
                }

                dr.Close();  //关闭 SqlDataReader 也可以用dr.Dispose()
                dr.Dispose(); //释放 SqlDataReader
                myConnection.Close();  //关闭 SqlConnection
                myConnection.Dispose(); //释放 SqlConnection
                myCommand.Dispose(); //释放 SqlCommand

                return rst;
            }
        }

        public static bool CheckClipRepeatByTapeGuid(string strTapeGuid)
        {
            // True when any Tape row already has this barcode; an empty barcode always gives
            // false.
            using (SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString()))
            {
                myConnection.Open();

                string _cmdText;
                SqlCommand myCommand;
                SqlDataReader dr;

                _cmdText = "select * from Tape where strTapeGuid=@TapeGuid and strTapeGuid<>''";
                myCommand = myConnection.CreateCommand();
                myCommand.CommandText = _cmdText;
                myCommand.Parameters.AddWithValue("@TapeGuid", (object)strTapeGuid ?? DBNull.Value);
                dr = myCommand.ExecuteReader();
                if (dr.Read())
                {
                    dr.Dispose(); //释放 SqlDataReader
                    myCommand.Dispose(); //释放 SqlCommand
                    myConnection.Close();  //关闭 SqlConnection
                    myConnection.Dispose(); //释放 SqlConnection
                    return true;
                }
                else
                {
                    dr.Dispose(); //释放 SqlDataReader
                    myCommand.Dispose(); //释放 SqlCommand
                    myConnection.Close();  //关闭 SqlConnection
                    myConnection.Dispose(); //释放 SqlConnection
                    return false;
                }
            }
        }
        
        //检查权限组重名
        public static bool CheckUserRoleRepeat(string userRole)
        {
            // True when a role named userRole already exists in UserRole.
            using (SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString()))
            {
                myConnection.Open();

                string _cmdText;
                SqlCommand myCommand;
                SqlDataReader dr;

                _cmdText = "select * from UserRole where RoleName=@RoleName";
                myCommand = myConnection.CreateCommand();
                myCommand.CommandText = _cmdText;
                myCommand.Parameters.AddWithValue("@RoleName", (object)userRole ?? DBNull.Value);
                dr = myCommand.ExecuteReader();
                if (dr.Read())
                {
                    dr.Dispose(); //释放 SqlDataReader
                    myCommand.Dispose(); //释放 SqlCommand
                    myConnection.Close();  //关闭 SqlConnection
                    myConnection.Dispose(); //释放 SqlConnection
                    return true;
                }
                else
                {
                    dr.Dispose(); //释放 SqlDataReader
                    myCommand.Dispose(); //释放 SqlCommand
                    myConnection.Close();  //关闭 SqlConnection
                    myConnection.Dispose(); //释放 SqlConnection
                    return false;
                }
            }
        }

        /// <summary>
        /// Performs the same merge as the page-level CollectSelected, but the key cell index is a
        /// parameter, and the list, created when si is null, is returned. For example, si [A] with
        /// A unchecked and B checked gives [B].
        /// </summary>
        public static ArrayList CollectSelected(GridViewRowCollection gvr,int key, ArrayList si)
        {
            if(si==null) si= new ArrayList();
            for (int i = 0; i < gvr.Count; i++)
            {
                string pkey = gvr[i].Cells[key].Text;
                // When the cell text is empty, the key is taken from the trimmed text of the
                // cell's first control as a DataBoundLiteralControl; if that fails, the exception
                // is ignored and the empty key is used.
                if (String.IsNullOrEmpty(pkey))
                {
                    try
                    {
                        pkey = ((gvr[i].Cells[key].Controls[0]) as DataBoundLiteralControl).Text.Trim();
                    }
                    catch { }
                }
                CheckBox chk = gvr[i].FindControl("CheckBox1") as CheckBox;
                if (si.Contains(pkey) && !chk.Checked)
                    si.Remove(pkey);
                if (!si.Contains(pkey) && chk.Checked)
                    si.Add(pkey);
            }
            return si;
        }

        /*
         * 在新的GridView_RowDataBound里，调用记录状态检查
         */
        public static void RDB(GridViewRow er,ArrayList si,string key)
        {
            // Sets the row's CheckBox1 by whether the named column's value is in si; header rows
            // (RowIndex -1) and a null list are skipped.
            if(er.RowIndex > -1 && si!= null)
            {
                DataRowView drv = er.DataItem as DataRowView;
                CheckBox chk = er.FindControl("CheckBox1") as CheckBox;
                string txt = drv[key].ToString();
                if(si.Contains(txt)) chk.Checked=true;
                else chk.Checked = false;
            }
        }

        public static void RDB(GridViewRow er, ArrayList si, int key)
        {
            // Works like the overload above but takes a column index; an empty value falls back to
            // the literal text in cell key+2.
            if (er.RowIndex > -1 && si != null)
            {
                DataRowView drv = er.DataItem as DataRowView;
                CheckBox chk = er.FindControl("CheckBox1") as CheckBox;
                string txt = drv[key].ToString();
                if (String.IsNullOrEmpty(txt))
                {
                    try
                    {
                        txt = ((er.Cells[key+2].Controls[0]) as DataBoundLiteralControl).Text.Trim();
                    }
                    catch { }
                }
                if (si.Contains(txt)) chk.Checked = true;
                else chk.Checked = false;
            }
        }

        //编辑删带或者还带后增加状态后缀
        public static string newid(string id,string logicId,string originalState)
        {
            // When logicId is empty, both it and the state are loaded from the Tape row with the
            // given ID; otherwise the passed values are used as they are.
            string lst="";
            if (String.IsNullOrEmpty(logicId))
            {
                DataSet ds = new DataSet();
                using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString()))
                using (SqlDataAdapter da = new SqlDataAdapter("select * from Tape where ID=@ID", conn))
                {
                    da.SelectCommand.Parameters.AddWithValue("@ID", (object)id ?? DBNull.Value);
                    da.Fill(ds, "tapealter");
                }
                logicId = ds.Tables[0].Rows[0]["strLogicID"].ToString().Trim();
                originalState = ds.Tables[0].Rows[0]["strTapeState"].ToString().Trim();                      
            }
            // A tape in the 已删除 state keeps its ID unchanged.
            if (originalState != "已删除")
            {
                int i = logicId.Length - 3;//后缀长度2位加@分割符
                // A state not listed gives an empty suffix, so the result ends in "@".
                switch (originalState)
                {
                    case "待处理": lst = "tp"; break;
                    case "可调拨": lst = "aa"; break;
                    case "问题带": lst = "pt"; break;                    
                    case "已退带": lst = "et"; break;
                }
                // An existing suffix is cut only when '@' sits exactly three characters from the
                // end. For example, "A123@tp" moving to 可调拨 has i = 4 and '@' at 4, giving
                // "A123@aa"; "A123" has no '@' and becomes "A123@aa" directly.
                if (logicId.LastIndexOf('@') == i && i > 0) logicId = logicId.Remove(i); 
                return logicId + "@" + lst;
            }
            else return logicId;
        }

    }//结束新建类Check
}
