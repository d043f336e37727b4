/*
 * Exercises three admin pages end to end, checking results both in the returned HTML and directly
 * in the database through Db. Each test signs in as the default user and walks a page through
 * postbacks in order. Each Post resends the form the previous response held, so later steps depend
 * on what earlier ones left on the page.
 */
using Xunit;

namespace TapeManager.Tests
{
    public class AdminPagesTests
    {
        [Fact]
        public void UserRoleManageAddsARoleSavesItsLinksAndDeletesIt()
        {
            // Removing any leftover role first lets the add succeed on reruns instead of hitting
            // the duplicate-name message.
            Db.Exec("delete from UserRole where RoleName='测试角色U'");
            var b = Browser.SignedIn().Get("admin/UserRoleManage.aspx");
            b.Post(new() { ["txtNewUserRole"] = "测试角色U" }, "Btb_Add");
            Assert.Contains("添加成功！", b.Html);
            Assert.Contains(">测试角色U</option>", b.Html);
            b.Post(new() { ["txtNewUserRole"] = "测试角色U" }, "Btb_Add");
            Assert.Contains("用户角色名称重复", b.Html);
            Assert.Equal(1, Db.Count("UserRole where RoleName='测试角色U'"));

            // Selecting the role is posted with the list as __EVENTTARGET, the way an
            // auto-postback list fires, so the page shows that role's checkboxes.
            b.Post(new() { ["ListUserRole"] = "测试角色U" }, target: "ListUserRole");
            var input = b.CheckBoxFor("磁带入库");
            var log = b.CheckBoxFor("日志查询");
            Assert.False(b.IsChecked(input));
            b.Post(new() { [input] = "磁带入库", [log] = "日志查询" }, "Btn_submit");
            Assert.Contains("权限设置成功！", b.Html);
            // LinkNames is stored comma-joined with the log link first, even though the fields
            // were given in the other order.
            Assert.Equal("日志查询,磁带入库", Db.Scalar("select LinkNames from UserRole where RoleName='测试角色U'"));

            // A fresh browser reloads the role, so the ticks shown must come from the saved row
            // and not from the earlier page.
            b = Browser.SignedIn().Get("admin/UserRoleManage.aspx");
            b.Post(new() { ["ListUserRole"] = "测试角色U" }, target: "ListUserRole");
            Assert.True(b.IsChecked(b.CheckBoxFor("磁带入库")));
            Assert.True(b.IsChecked(b.CheckBoxFor("日志查询")));
            Assert.False(b.IsChecked(b.CheckBoxFor("磁带调播")));

            // Delete acts on the role still selected in the list, so no field is posted.
            b.Post(new(), "Btn_Del");
            Assert.Contains("删除成功！", b.Html);
            Assert.Equal(0, Db.Count("UserRole where RoleName='测试角色U'"));
        }

        [Fact]
        public void ChannelManageAddsRenamesAndDeletesAChannel()
        {
            var b = Browser.SignedIn().Get("admin/ChannelManage.aspx");
            // The grid gives its inputs generated prefixes, so names are found by suffix; Single
            // asserts there is exactly one insert row.
            b.Post(new() { [b.Inputs("strChnNameTextBox").Single()] = "测试频道C" }, b.Inputs("InsertButton").Single());
            Assert.Equal(1, Db.Count("Channel where strChnName='测试频道C'"));
            Assert.Contains("测试频道C", b.Html);

            // Last picks the edit button of the last row, taken to be the channel just added; in
            // edit mode that row's name box comes before the insert row's box.
            b.Post(new(), b.Inputs("EditButton").Last());
            b.Post(new() { [b.Inputs("strChnNameTextBox").First()] = "改名频道C" }, b.Inputs("UpdateButton").Single());
            Assert.Equal(0, Db.Count("Channel where strChnName='测试频道C'"));
            Assert.Equal(1, Db.Count("Channel where strChnName='改名频道C'"));

            b.Post(new(), b.Inputs("DeleteButton").Last());
            Assert.Equal(0, Db.Count("Channel where strChnName='改名频道C'"));
        }

        [Fact]
        public void TapeInAsksForASheetAndRefusesAFailedReceiverSignIn()
        {
            var b = Browser.SignedIn().Get("admin/TapeIn.aspx");
            Assert.Null(b.Location);
            // The page must render without a redirect and register Btn_Submit with its update
            // panel.
            Assert.Contains("_updateControls(['tUpdatePanel1'], [], ['Btn_Submit']", b.Html);
            b.Post(new(), "Btn_Verify");
            Assert.Contains("请先录入磁带信息！", b.Html);
            // A receiver guid of nobody must fail sign-in, and no batch row with empty clip names
            // may be written for admin.
            b.Post(new() { ["txtUserGuid"] = "nobody", ["txtSenderGuid"] = "000001" }, "Btn_Submit");
            Assert.Contains("收带人员认证失败", b.Html);
            Assert.Equal(0, Db.Count("BatchInfo where Sender='admin' and Clipnames=''"));
        }
    }
}
