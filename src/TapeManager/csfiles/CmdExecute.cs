/*
 * Runs SQL against the database named by the TapeManageConnectionString setting, opening a new
 * connection for each call and closing it when the call ends. The Execute overloads run a
 * statement for its side effects. The ExecuteDataSet overloads fill and return a DataSet whose
 * table is named by tableName. The overloads that take parameters add them only when the array is
 * not null.
 */
using System.Collections.Generic;
using System.Web;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace TapeManager.csfiles
{
    public class CmdExecute
    {
        //执行SQL语句
        public static void Execute(string sqlstr)
        {
            // If that connection string name is missing, the indexer returns null and ToString
            // throws NullReferenceException before any SQL runs.
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString()))//固定连接数据库
            {
                con.Open();
                SqlCommand scmd = con.CreateCommand();
                scmd.CommandText = sqlstr;
                scmd.ExecuteNonQuery();
                scmd.Dispose(); con.Close();con.Dispose();
            }
        }

        //执行带参数的SQL语句
        public static void Execute(string sqlstr, params SqlParameter[] parameters)
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString()))//固定连接数据库
            {
                con.Open();
                SqlCommand scmd = con.CreateCommand();
                scmd.CommandText = sqlstr;
                if (parameters != null) scmd.Parameters.AddRange(parameters);
                scmd.ExecuteNonQuery();
                scmd.Dispose(); con.Close(); con.Dispose();
            }
        }

        public static DataSet ExecuteDataSet(string sqlstr, string tableName)
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString()))//固定连接数据库
            {
                con.Open();
                SqlDataAdapter da = new SqlDataAdapter(sqlstr, con);
                DataSet dataset = new DataSet();
                da.Fill(dataset, tableName);
                da.Dispose(); con.Close(); con.Dispose();
                // The returned DataSet holds a disconnected copy of the rows, so callers can read
                // it after the connection has closed.
                return dataset;
            }
        }

        public static DataSet ExecuteDataSet(string sqlstr, string tableName, params SqlParameter[] parameters)
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString()))//固定连接数据库
            {
                con.Open();
                SqlDataAdapter da = new SqlDataAdapter(sqlstr, con);
                if (parameters != null) da.SelectCommand.Parameters.AddRange(parameters);
                DataSet dataset = new DataSet();
                da.Fill(dataset, tableName);
                da.Dispose(); con.Close(); con.Dispose();
                return dataset;
            }
        }
    }
}
