/*
 * Looks up page links, user rows and role rights in the SQL Server database named by the
 * TapeManageConnectionString connection string, and enforces a usage period kept encrypted in
 * appSettings. Pages call CheckUserRole with the session's role name and a link name; it reads the
 * role row through GetUserRoleReader and tests the row's LinkNames text. CheckUserLogin and
 * GetUserRoleReader return open readers already on their first row, so the caller reads the
 * columns and then disposes the reader, which also closes its connection. CheckAuthen decrypts its
 * settings with SymmetricMethod and, once per day, writes a reduced day count back to web.config.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.Configuration;
using System.Text.RegularExpressions;

namespace TapeManager.csfiles
{
    public class CheckUser
    {
        /// <summary>
        /// Null, empty or unknown link names all give Default.aspx. Each branch disposes the
        /// reader, command and connection itself before returning, so any new branch has to do the
        /// same.
        /// </summary>
        public static string LinkMap(string linkname)
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString());
            cn.Open();
            if (!string.IsNullOrEmpty(linkname))
            {
                string sql = "select * from LinkMap where LinkName=@LinkName";
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandText = sql;
                cmd.Parameters.AddWithValue("@LinkName", linkname);
                SqlDataReader rd = cmd.ExecuteReader();
                if (rd.Read())
                {
                    // The URL is copied out first because the reader's columns can't be read once
                    // it is disposed.
                    string url = rd["LinkUrl"].ToString();
                    rd.Dispose();
                    cmd.Dispose();
                    cn.Close(); cn.Dispose();
                    return url;
                }
                else
                {
                    rd.Dispose();
                    cmd.Dispose();
                    cn.Close(); cn.Dispose();
                    return "Default.aspx";
                }
            }
            else
            {
                cn.Close(); cn.Dispose();
                return "Default.aspx";
            }
        }
        /// <summary>
        /// The allow-forever flag returns true at once. Otherwise the decrypted UptoDate must not
        /// be before today and AllowDays must be above zero. On the first call of a new day one day
        /// is taken off and saved with the new CurrentDay. The check runs before the decrement:
        /// with AllowDays 1 the call passes and saves 0, and the first call on the next day returns
        /// false. Later calls on the same day change nothing.
        /// </summary>
        public static bool CheckAuthen(string webconfigpath)
        {
            string authenDays = ConfigurationSettings.AppSettings["AllowDays"].ToString();
            string authenDate = ConfigurationSettings.AppSettings["UptoDate"].ToString();
            string authenFlag = ConfigurationSettings.AppSettings["AllowForever"].ToString();
            SymmetricMethod sym = new SymmetricMethod();
            int days = Convert.ToInt16(sym.Decrypto(authenDays));
            DateTime deadday = Convert.ToDateTime(sym.Decrypto(authenDate));
            string flag = sym.Decrypto(authenFlag);
            if (flag == "<allow-forever-flag>") return true;
            if (DateTime.Compare(deadday, DateTime.Today) < 0) return false;
            if (days <= 0) return false;
            // The text follows the current culture's short date pattern, so the stored CurrentDay
            // only matches if it was written under the same culture.
            string today = String.Format("{0:d}", DateTime.Today);
            string Check = sym.Decrypto(ConfigurationSettings.AppSettings["CurrentDay"].ToString());
            //minus 1 for allowday
            if (Check != today)
            {
                days--;
                // Saving needs write access to the web.config at webconfigpath, and changing
                // web.config makes ASP.NET restart the application.
                System.Configuration.Configuration rConfig = WebConfigurationManager.OpenWebConfiguration(webconfigpath);
                AppSettingsSection appsection = rConfig.AppSettings;
                appsection.Settings["AllowDays"].Value = sym.Encrypto(days.ToString());
                appsection.Settings["CurrentDay"].Value = sym.Encrypto(today);
                rConfig.Save();
            }
            return true;
        }
        /// <summary>
        /// A non-empty userGuid looks the user up by UserGuid alone. Otherwise the user name and
        /// password are matched, with null sent as empty text. A match returns the open reader on
        /// its first row, and because of CloseConnection, disposing it closes the connection. No
        /// match returns null.
        /// </summary>
        public static SqlDataReader  CheckUserLogin(string userGuid, string userName, string strpassword)
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString());
            cn.Open();
            SqlCommand cmd = cn.CreateCommand();
            if (string.IsNullOrEmpty(userGuid))
            {
                cmd.CommandText = "select * from users where username=@UserName and strpassword=@Password";
                cmd.Parameters.AddWithValue("@UserName", userName ?? string.Empty);
                cmd.Parameters.AddWithValue("@Password", strpassword ?? string.Empty);
            }
            else
            {
                cmd.CommandText = "select * from users where UserGuid=@UserGuid";
                cmd.Parameters.AddWithValue("@UserGuid", userGuid);
            }
            
            SqlDataReader rd = cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
            if (rd.Read())
            {
                return rd;
            }
            else
            {
                cmd.Dispose();
                cn.Close(); cn.Dispose();
                return null;
            }
        }
        /// <summary>
        /// True when the role's LinkNames text contains linkName as a whole word: for example,
        /// "日志查询" is found in "入库批次查询,日志查询". An unknown role gives false.
        /// </summary>
        public static bool CheckUserRole(string roleName, string linkName)
        {
            SqlDataReader rd = GetUserRoleReader(roleName);
            Regex rgs1 = new Regex(@"\b" + linkName + @"\b");
            if (rd == null) return false;
            string linkNames = rd["LinkNames"].ToString();
            rd.Dispose();
            if (rgs1.Match(linkNames).Success) return true;
            else return false;
        }

        /// <summary>
        /// A null role name is sent as empty text. On a match the reader stays open on that row and
        /// owns the connection through CloseConnection, so the caller must dispose it. Without a
        /// row it is closed and null is returned.
        /// </summary>
        public static SqlDataReader GetUserRoleReader(string qx)
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString());
            cn.Open();

            string sql = "select * from UserRole where RoleName=@RoleName";
            SqlCommand cmd = cn.CreateCommand();
            cmd.CommandText = sql;
            cmd.Parameters.AddWithValue("@RoleName", qx ?? string.Empty);
            SqlDataReader rd = cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
            cmd.Dispose();
            if (rd.Read())
            {
                return rd;
            }
            rd.Close();
            return null;
        }

        /// <summary>
        /// A row whose ID equals txtId is the user being saved, so it is not counted as a clash.
        /// Only the first row of each query is examined. The name check runs before the barcode
        /// check, so a clash on both reports only the name.
        /// </summary>
        public static string CheckUserRepeat(string userName, string userGuid, string txtId)
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["TapeManageConnectionString"].ToString());
            cn.Open();
            SqlCommand cmd = cn.CreateCommand();
            string sql = "select * from users where username=@UserName";
            cmd.CommandText = sql;
            cmd.Parameters.AddWithValue("@UserName", userName ?? string.Empty);
            SqlDataReader rd = cmd.ExecuteReader();
            if (rd.Read())
            {
                if (txtId != rd["ID"].ToString())
                {
                    rd.Close();rd.Dispose();cmd.Dispose();cn.Close();cn.Dispose();
                    return "用户名重复！";
                }
            }
            // The first reader has to be closed before the same connection can run the second
            // query.
            rd.Close();
            sql = "select * from users where UserGuid=@UserGuid";
            cmd.CommandText = sql;
            cmd.Parameters.AddWithValue("@UserGuid", userGuid ?? string.Empty);
            rd = cmd.ExecuteReader();
            if (rd.Read())
            {
                if (txtId != rd["ID"].ToString())
                {
                    rd.Close();rd.Dispose();cmd.Dispose();cn.Close();cn.Dispose();
                    return "用户条码重复！";
                }
            }
            rd.Close();rd.Dispose();cmd.Dispose();cn.Close();cn.Dispose();
            return "成功";
        }
    }
}
