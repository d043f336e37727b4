/*
 * Checks sign-in and access rules. A refused login must sign nobody in. Without a session, pages
 * must redirect to login carrying their link name. A role lacking a page's link must be sent to
 * UserRoleError.htm, and the menu must show only the links a role holds.
 */
using Xunit;

namespace TapeManager.Tests
{
    public class SiteTests
    {
        [Fact]
        public void LoginRefusesOnTheShippedLicenceAndSignsNobodyIn()
        {
            // The link name in the query string is what login carries; after the refused login a
            // protected page still redirects with it.
            var b = new Browser().Get("login.aspx?linkname=" + Uri.EscapeDataString("磁带状态查询"));
            b.Post(new() { ["txtUserName"] = "admin", ["txtPassword"] = "admin" }, "BtnLogin");
            // A null Location means the page rendered its refusal instead of redirecting.
            Assert.Null(b.Location);
            Assert.Contains("软件授权已到期", b.Html);
            b.Get("QueryTapeInfo.aspx");
            Assert.StartsWith("/login.aspx?linkname=磁带状态查询", b.Location);
        }

        [Fact]
        public void PagesWithoutASessionGoToLoginWithTheirLinkName()
        {
            var b = new Browser();
            // Pages in the root and in admin both redirect, each with its own link name.
            Assert.StartsWith("/login.aspx?linkname=调拨状态查询", b.Get("Tape_transferStat.aspx").Location);
            Assert.StartsWith("/login.aspx?linkname=频道管理", b.Get("admin/ChannelManage.aspx").Location);
            Assert.StartsWith("/login.aspx?linkname=磁带调播", b.Get("changestat.aspx").Location);
        }

        [Fact]
        public void ARoleWithoutThePagesLinkGoesToUserRoleError()
        {
            // Both deletes let reruns insert the role and user afresh.
            Db.Exec("delete from UserRole where RoleName='查询员'; delete from users where username='query1'");
            // The role holds only the link name that QueryTapeInfo.aspx redirects with, and one
            // menu node, so other pages must be refused and left out of the menu.
            Db.Exec("insert into UserRole (RoleName,ManageChnName,ManageTapeLocation,LinkNames,MenuNodes) values ('查询员','新闻频道','导播科','磁带状态查询','查询统计')");
            Db.Exec("insert into users (username,strpassword,UserGuid,qx) values ('query1','p1','Q1','查询员')");
            var b = Browser.SignedIn("query1", "p1");
            Assert.Null(b.Get("QueryTapeInfo.aspx").Location);
            Assert.Equal("/UserRoleError.htm", b.Get("Tape_transferStat.aspx").Location);
            Assert.Equal("/UserRoleError.htm", b.Get("admin/ChannelManage.aspx").Location);

            b.Get("menu.aspx");
            Assert.Contains("href='QueryTapeInfo.aspx'", b.Html);
            Assert.Contains("查询统计", b.Html);
            Assert.DoesNotContain("Tape_transferStat.aspx", b.Html);
            // The admin menu group must be missing for this role.
            Assert.DoesNotContain("系统管理", b.Html);
        }

        [Fact]
        public void MenuListsEveryLinkOfTheAdministrator()
        {
            // The default account must see links from every area, admin pages included.
            var b = Browser.SignedIn().Get("menu.aspx");
            foreach (var url in new[] { "TapeInput.aspx", "changestat.aspx", "admin/TapeAdmin.aspx", "TapeClear.aspx", "logQuery.aspx", "admin/UserRoleManage.aspx" })
                Assert.Contains("href='" + url + "'", b.Html);
        }
    }
}
