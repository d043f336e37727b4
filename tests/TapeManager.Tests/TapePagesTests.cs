/*
 * Drives the tape pages through their workflows: intake, audit and transfer, admin edit and
 * delete, and the recycle bin. Actions go through Browser posts, and the resulting rows are
 * checked through Db. Tests rely on state the page keeps between posts, such as the pending intake
 * list, so the order of posts inside each test matters. Dates are computed from today, so the
 * page's checks against the current date give the same answer whenever the tests run.
 */
using Xunit;

namespace TapeManager.Tests
{
    public class TapePagesTests
    {
        /// <summary>
        /// Ten days ahead passes the check that refuses play dates before today.
        /// </summary>
        static readonly string Future = DateTime.Today.AddDays(10).ToString("yyyy-MM-dd");

        static void Receiver()
        {
            // Adding recv1 only when missing lets several tests call this without a duplicate row;
            // its guid R1 confirms as a second user.
            if (Db.Count("users where username='recv1'") == 0)
                Db.Exec("insert into users (username,strpassword,UserGuid,qx) values ('recv1','r1','R1','管理员')");
        }

        /// <summary>
        /// Fills every intake field for one tape; times go in separate hour, minute and second
        /// boxes, here a 19:00:00 play time and a 30-minute duration.
        /// </summary>
        static Dictionary<string, string> TapeFields(string guid, string clip, string playDate) => new()
        {
            ["txtTapeGuid"] = guid, ["txtstrClipName"] = clip, ["txtTapeID"] = "ID" + guid, ["DrpChnName"] = "新闻频道",
            ["txttPlayDate"] = playDate, ["txttReserveDate"] = Future,
            ["txttPlayTimeH"] = "19", ["txttPlayTimeM"] = "00", ["txttPlayTimeS"] = "00",
            ["txtstrDurationH"] = "00", ["txtstrDurationM"] = "30", ["txtstrDurationS"] = "00",
        };

        [Fact]
        public void TapeInputAddsChangesAndConfirmsIntake()
        {
            Receiver();
            var b = Browser.SignedIn().Get("TapeInput.aspx");
            b.Post(TapeFields("I100", "入库节目一", Future), "Button1");
            b.Post(TapeFields("I101", "入库节目二", Future), "Button1");
            // Both posts only add rows to a pending list, and the page must report two awaiting
            // confirmation.
            Assert.Contains("已有2条磁带记录待确认", b.Html);
            var change = TapeFields("I101", "入库节目二改", Future);
            // txtID 2 names the second row shown, here I101; on page two of the next test the same
            // value picks P221.
            change["txtID"] = "2";
            b.Post(change, "Button2");
            Assert.Contains("入库节目二改", b.Html);
            // A change rewrites the row in place, so the count stays at two.
            Assert.Contains("已有2条磁带记录待确认", b.Html);

            // A date of yesterday and an impossible date are both refused and leave the pending
            // count at two.
            b.Post(TapeFields("I102", "过期节目", DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd")), "Button1");
            Assert.Contains("播出日期不能早于当前日期！！", b.Html);
            b.Post(TapeFields("I103", "日期有误", "2026-13-45"), "Button1");
            // Only the fixed start of the alert text and the closing call are matched, since more
            // text may follow the message.
            Assert.Matches("alert\\('日期格式输入有误，请检查！[^'\\n]*'\\);", b.Html);
            Assert.Contains("已有2条磁带记录待确认", b.Html);

            // Confirming must create the tapes with their state and location, write one transfer
            // each with admin as sender and recv1 as confirmer, and one batch row whose Clipnames
            // joins the names in order with commas.
            b.Post(new() { ["txtSenderGuid"] = "000001", ["txtRecvGuid"] = "R1" }, "BtnConfirmIn");
            Assert.Contains("已完成以下2盘磁带的入库操作", b.Html);
            Assert.Equal(2, Db.Count("Tape where strTapeGuid in ('I100','I101') and strTapeState='待处理' and strTapeLocation='导播科'"));
            Assert.Equal("入库节目二改", Db.Scalar("select strClipName from Tape where strTapeGuid='I101'"));
            Assert.Equal(2, Db.Count("Tape_transfer where strTapeGuid in ('I100','I101') and Opuser='admin' and ConfirmUser='recv1'"));
            Assert.Equal(1, Db.Count("BatchInfo where Clipnames='入库节目一,入库节目二改' and Sender='admin' and Channel='新闻频道'"));

            b.Post(new(), "Export");
            // Export must return the confirmed list as spreadsheet-style HTML, recognised by its
            // mso-number-format style.
            Assert.Contains("mso-number-format", b.Html);
            Assert.Contains("入库节目二改", b.Html);
        }

        [Fact]
        public void TapeInputChangesAndDeletesPendingRowsOnPageTwo()
        {
            var b = Browser.SignedIn().Get("TapeInput.aspx");
            // Twenty-two rows fill two pages: page one holds twenty, so page two holds P220 and
            // P221.
            for (int i = 0; i < 22; i++) b.Post(TapeFields("P" + (200 + i), "分页节目" + i, Future), "Button1");
            Assert.Contains("已有22条磁带记录待确认，2页", b.Html);
            // Page$2 is the grid's paging command, posted as a grid event.
            b.Post(new(), target: "GridView2", argument: "Page$2");
            var change = TapeFields("P221", "分页节目改", Future);
            change["txtID"] = "2";
            b.Post(change, "Button2");
            Assert.Contains(">分页节目改<", b.Html);
            // RowInput picks the checkbox in the row showing the changed name, so only that row is
            // deleted.
            b.Post(new() { [b.RowInput(">分页节目改<", "CheckBox1")] = "on" }, "delcheck");
            Assert.Contains("已有21条磁带记录待确认", b.Html);
            Assert.DoesNotContain("分页节目改", b.Html);
            // Delete$0 removes the first row of the current page, which is P220 once P221 is gone.
            b.Post(new(), target: "GridView2", argument: "Delete$0");
            Assert.Contains("已有20条磁带记录待确认", b.Html);
            b.Post(new(), target: "GridView2", argument: "Page$1");
            for (int i = 0; i < 20; i++) Assert.Contains(">分页节目" + i + "<", b.Html);
            // Page one still holds all twenty first rows, proving both deletes hit page-two rows
            // and not rows at the same index on page one.
            Assert.DoesNotContain("P220", b.Html);
        }

        [Fact]
        public void ChangestatAuditsThenTransfersAndRefusesTheSameUser()
        {
            Receiver();
            Db.Tape("X600", "调播节目X");
            var b = Browser.SignedIn().Get("changestat.aspx");
            // With the auto-postback ck1 ticked, confirming audits the tape instead of
            // transferring it.
            b.Post(new() { ["ck1"] = "on" }, target: "ck1");
            // The barcode is posted as an event from its text box, which must load the tape before
            // confirming.
            b.Post(new() { ["txtstrTapeGuid"] = "X600" }, target: "txtstrTapeGuid");
            Assert.Contains("调播节目X", b.Html);
            b.Post(new() { ["txtConfirmUserGuid"] = "000001" }, "Btn_confirmChangeStat");
            Assert.Contains("盘磁带的审核", b.Html);
            Assert.Equal("可调拨", Db.Scalar("select strTapeState from Tape where strTapeGuid='X600'"));
            Assert.Equal(1, Db.Count("TapeOpLog where TapeGuid='X600' and OpName='审核'"));

            // A null value drops ck1 from the form, unticking it and switching the page to
            // transfers.
            b.Post(new() { ["ck1"] = null }, target: "ck1");
            b.Post(new() { ["txtstrTapeGuid"] = "X600" }, target: "txtstrTapeGuid");
            b.Post(new() { ["DropDownList1"] = "播出部", ["txtConfirmUserGuid"] = "000001" }, "Btn_confirmChangeStat");
            // Confirming with the same guid that passed the audit is refused as sender equal to
            // receiver, and the tape must stay where it was.
            Assert.Contains("送带人和收带人不能相同！！", b.Html);
            Assert.Equal("导播科", Db.Scalar("select strTapeLocation from Tape where strTapeGuid='X600'"));
            // With R1 the transfer succeeds, moves the tape and records recv1 as confirmer.
            b.Post(new() { ["DropDownList1"] = "播出部", ["txtConfirmUserGuid"] = "R1" }, "Btn_confirmChangeStat");
            Assert.Contains("从导播科到播出部的调拨", b.Html);
            Assert.Equal("播出部", Db.Scalar("select strTapeLocation from Tape where strTapeGuid='X600'"));
            Assert.Equal(1, Db.Count("Tape_transfer where strTapeGuid='X600' and srcLocation='导播科' and DesLocation='播出部' and ConfirmUser='recv1'"));
        }

        [Fact]
        public void TapeAdminFindsEditsAndDeletesToTheRecycleBin()
        {
            Db.Tape("A700", "管理节目A", "影视频道");
            // The doubled quote stores one quote in the clip name for the delete-prompt check; the
            // two tapes with empty names check that an empty name is not a duplicate.
            Db.Tape("A701", "管理节目B''", "影视频道");
            Db.Tape("A702", "管理节目C", "综合频道");
            Db.Tape("A703", "", "影视频道");
            Db.Tape("A704", "", "影视频道");
            var b = Browser.SignedIn().Get("admin/TapeAdmin.aspx");
            b.Post(new() { ["DropDownList1"] = "影视频道", ["Txtkeyword"] = "管理节目" }, "Btn_Query");
            Assert.Contains("管理节目A", b.Html);
            Assert.Contains("管理节目B", b.Html);
            Assert.DoesNotContain("管理节目C", b.Html);

            Assert.Matches(@"return confirm\('您确定要删除【管理节目B(\\'|\\u0027)】吗？'\);", System.Net.WebUtility.HtmlDecode(b.Html));

            // Fills the admin edit form for a tape, looking up its ID, and changes channel and
            // location in the same post.
            Dictionary<string, string> Edit(string guid, string tapeId, string clip) => new()
            {
                ["txtID"] = Db.Scalar("select ID from Tape where strTapeGuid='" + guid + "'").ToString(), ["txtTapeGuid"] = guid, ["txtTapeID"] = tapeId,
                ["txtstrClipName"] = clip, ["txtstrLogicID"] = "L" + guid, ["txttPlayDate"] = Future, ["txttReserveDate"] = Future, ["DrpChnName"] = "综合频道",
                ["DrpTapeLocation"] = "资料库", ["tapestate"] = "待处理", ["TapeInTime"] = DateTime.Today.ToString("yyyy-MM-dd"), ["hf1"] = "1",
            };
            b.Post(Edit("A700", "新号A", "管理节目A改"), "Button1");
            Assert.Equal(1, Db.Count("Tape where strTapeGuid='A700' and strClipName='管理节目A改' and strTapeID='新号A' and strChnName='综合频道' and strTapeLocation='资料库'"));
            // The edit must also write one log entry.
            Assert.Equal(1, Db.Count("TapeOpLog where TapeGuid='A700' and OpName='修改'"));
            b.Post(Edit("A703", "新号D", ""), "Button1");
            // A703 and A704 share an empty clip name, which must not be reported as a duplicate.
            Assert.DoesNotContain("与其它素材重复", b.Html);
            Assert.Equal(1, Db.Count("Tape where strTapeGuid='A703' and strTapeID='新号D'"));

            // Delete$ takes a row index, so the index of the B row's checkbox among all row
            // checkboxes is the argument.
            int row = b.Inputs("CheckBox1").IndexOf(b.RowInput("管理节目B", "CheckBox1"));
            b.Post(new(), target: "GridView1", argument: "Delete$" + row);
            // Deleting must keep the row, mark it deleted, append @tp to its logic id and log who
            // deleted it.
            Assert.Equal(1, Db.Count("Tape where strTapeGuid='A701' and strTapeState='已删除' and strLogicID='LA701@tp'"));
            Assert.Equal(1, Db.Count("TapeOpLog where TapeGuid='A701' and OpName='删除' and Opuser='admin'"));
            Assert.DoesNotContain("管理节目B", b.Html);
        }

        [Fact]
        public void TapeClearRecyclesRestoresAndDeletesForGoodOutsideThreeMonths()
        {
            // Today shifted by m months: -5 is outside the three-month limit, -1 inside it.
            string Months(int m) => DateTime.Today.AddMonths(m).ToString("yyyy-MM-dd");
            Db.Tape("K800", "回收节目K旧", playDate: Months(-5));
            Db.Tape("K801", "回收节目K近", playDate: Months(-1));
            Db.Tape("K802", "回收节目K还", playDate: Months(-1));
            // A log entry for K800 checks that deleting for good also removes its log.
            Db.Exec("insert into TapeOpLog (TapeGuid,Opuser,OpTime,OpName) values ('K800','admin','2026-01-01','审核')");
            var b = Browser.SignedIn().Get("TapeClear.aspx");
            b.Post(new() { ["Txtkeyword"] = "回收节目K" }, "Btn_Query");
            // Every listed tape is ticked, moving all three to the recycle bin.
            b.Post(b.Inputs("CheckBox1").ToDictionary(n => n, n => "on"), "delcheck");
            Assert.Contains("已删除3条记录", b.Html);
            Assert.Equal(3, Db.Count("Tape where strTapeGuid like 'K80%' and strTapeState='已删除'"));

            // view rb2 switches the list to the recycle bin.
            b.Post(new() { ["view"] = "rb2" }, "Btn_Query");
            b.Post(new() { [b.RowInput("回收节目K还", "CheckBox1")] = "on" }, "delcheck");
            Assert.Contains("已回收1条记录", b.Html);
            // Restoring K802 must set its state back and strip @tp, leaving LK802.
            Assert.Equal(1, Db.Count("Tape where strTapeGuid='K802' and strTapeState='待处理' and strLogicID='LK802'"));

            b.Post(new() { [b.RowInput("回收节目K旧", "CheckBox1")] = "on", [b.RowInput("回收节目K近", "CheckBox1")] = "on" }, "ClearCheck");
            // Deleting for good without a confirming user must be refused.
            Assert.Contains("完全删除磁带信息必须认证确认人员", b.Html);
            b.Post(new() { [b.RowInput("回收节目K旧", "CheckBox1")] = "on", [b.RowInput("回收节目K近", "CheckBox1")] = "on", ["txtRecvGuid"] = "000001" }, "ClearCheck");
            // Only K800, played five months ago, goes with its log; K801, one month ago, is kept.
            Assert.Contains("已成功删除1条记录,有1条记录因距播出时间不足三个月,未能删除", b.Html);
            Assert.Equal(0, Db.Count("Tape where strTapeGuid='K800'"));
            Assert.Equal(0, Db.Count("TapeOpLog where TapeGuid='K800'"));
            Assert.Equal(1, Db.Count("Tape where strTapeGuid='K801'"));
        }

        [Fact]
        public void TapeClearListsOnlyTheRolesChannelsAndQuotesClipNamesInItsPrompt()
        {
            Db.Exec("delete from UserRole where RoleName='清理员'; delete from users where username='clear1'");
            // The role may manage only 新闻频道, so its channel list must lack the all-channels option
            // and the other channel's tape must not be listed.
            Db.Exec("insert into UserRole (RoleName,ManageChnName,ManageTapeLocation,LinkNames,MenuNodes) values ('清理员','新闻频道','导播科','过期节目清理','磁带业务')");
            Db.Exec("insert into users (username,strpassword,UserGuid,qx) values ('clear1','c1','C1','清理员')");
            Db.Tape("K810", "清理节目K''新", "新闻频道");
            Db.Tape("K811", "清理节目K影", "影视频道");
            var b = Browser.SignedIn("clear1", "c1").Get("TapeClear.aspx");
            Assert.DoesNotContain("全部频道", b.Html);
            b.Post(new() { ["Txtkeyword"] = "清理节目K" }, "Btn_Query");
            Assert.DoesNotContain("清理节目K影", b.Html);
            // The clip's quote must be escaped in the move-to-recycle-bin prompt just as on
            // TapeAdmin.
            Assert.Matches(@"return confirm\('您确定要删除【清理节目K(\\'|\\u0027)新】至回收站吗？'\);", System.Net.WebUtility.HtmlDecode(b.Html));
        }
    }
}
