<%@ Page Language="C#" %>
<%@ Import Namespace="TapeManager.csfiles" %>
<%-- Test-only page: signs a user in through CheckUser.CheckUserLogin and sets the session as login.aspx does --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        System.Data.SqlClient.SqlDataReader rd = CheckUser.CheckUserLogin(Request["guid"], Request["user"], Request["pass"]);
        if (rd == null) { Response.Write("FAIL"); return; }
        Session["username"] = rd["username"].ToString();
        Session["qx"] = rd["qx"].ToString();
        rd.Close();
        Response.Write("OK");
    }
</script>
