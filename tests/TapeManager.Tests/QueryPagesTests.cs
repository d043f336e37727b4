/*
 * Covers the query and log pages. Each test seeds rows with Db, signs in as the default user and
 * posts a page's search form, then checks which seeded texts appear in the result HTML and which
 * must not. Several tests have two steps. A first post lists summaries, then a second post presses
 * bc1 with hidden fields set to open the details, so the hidden values must go along with that
 * post.
 */
using Xunit;

namespace TapeManager.Tests
{
    public class QueryPagesTests
    {
        /// <summary>
        /// Reads the identity ID of a seeded tape, used as the batch's first and last tape.
        /// </summary>
        static int Id(string guid) => Convert.ToInt32(Db.Scalar("select ID from Tape where strTapeGuid='" + guid + "'"));

        [Fact]
        public void QueryTapeInfoFindsTapesByBarcodeAndByKeyword()
        {
            // Two tapes in different channels let each search show one and hide the other.
            Db.Tape("Q100", "晚间新闻Q");
            Db.Tape("Q101", "体育世界Q", "综合频道");
            var b = Browser.SignedIn().Get("QueryTapeInfo.aspx");
            b.Post(new() { ["txtstrTapeGuid"] = "Q100" }, "Btn_Query");
            Assert.Contains("晚间新闻Q", b.Html);
            Assert.DoesNotContain("体育世界Q", b.Html);
            // The barcode box is cleared on purpose: Post resends the previous value, which would
            // otherwise still limit the search to Q100.
            b.Post(new() { ["txtstrTapeGuid"] = "", ["Txtkeyword"] = "体育世界" }, "Btn_Query");
            Assert.Contains("体育世界Q", b.Html);
            Assert.DoesNotContain("晚间新闻Q", b.Html);
            // The record counter must show exactly one match.
            Assert.Contains("共计：1条记录", b.Html);
        }

        [Fact]
        public void TransferStatListsTheTransfersOfABarcode()
        {
            Db.Tape("S200", "调拨节目S");
            Db.Exec("insert into Tape_transfer (strTapeGuid,Opuser,ConfirmUser,OpTime,srcLocation,DesLocation) values ('S200','admin','recv','2026-11-01 10:00:00','导播科','播出部')");
            // The S201 transfer has another barcode, so its destination must stay out of the
            // result.
            Db.Exec("insert into Tape_transfer (strTapeGuid,Opuser,ConfirmUser,OpTime,srcLocation,DesLocation) values ('S201','admin','recv','2026-11-01 10:00:00','导播科','资料库')");
            var b = Browser.SignedIn().Get("Tape_transferStat.aspx");
            b.Post(new() { ["txtstrTapeGuid"] = "S200" }, "Btn_Query");
            Assert.Contains("调拨节目S", b.Html);
            Assert.Contains("播出部", b.Html);
            Assert.DoesNotContain("资料库", b.Html);
        }

        [Fact]
        public void InQueryListsABatchAndThenItsTapes()
        {
            Db.Exec("insert into Channel (strChnName) values ('批次频道')");
            Db.Tape("B300", "批次节目一", "批次频道");
            Db.Tape("B301", "批次节目二", "批次频道");
            int first = Id("B300"), last = Id("B301");
            // FirstIn and LastIn take the IDs of the two seeded tapes, so the batch spans exactly
            // them.
            Db.Exec($"insert into BatchInfo (FirstIn,LastIn,Clipnames,Channel,OpTime,Sender) values ({first},{last},'批次节目一,批次节目二','批次频道','2026-12-01 09:00:00','送带员B')");
            var b = Browser.SignedIn().Get("inQuery.aspx");
            b.Post(new() { ["DrpChnName"] = "批次频道" }, "Btn_Query");
            Assert.Contains("送带员B", b.Html);
            // The batch list must show the sender but not the clip names stored on the batch row.
            Assert.DoesNotContain("批次节目一", b.Html);
            // Pressing bc1 with the ID range in hf1 and hf2 must list both tapes by name.
            b.Post(new() { ["hf1"] = first.ToString(), ["hf2"] = last.ToString() }, "bc1");
            Assert.Contains("批次节目一", b.Html);
            Assert.Contains("批次节目二", b.Html);
        }

        [Fact]
        public void LogQueryListsOperationsOfAUserAndThenTheTape()
        {
            Db.Tape("L400", "日志节目L");
            Db.Exec("insert into TapeOpLog (TapeGuid,Opuser,OpTime,OpName) values ('L400','审核员L','2026-12-02 08:00:00','审核')");
            var b = Browser.SignedIn().Get("logQuery.aspx");
            // The second log type is posted as an event from rb2 with the radio group set, and the
            // page must then show the tape operation records.
            b.Post(new() { ["logtype"] = "rb2" }, target: "rb2");
            Assert.Contains("磁带操作记录", b.Html);
            // The keyword is the operating user and the drop-down the operation name, matching the
            // seeded log row.
            b.Post(new() { ["Txtkeyword"] = "审核员L", ["DrpOpcls"] = "审核" }, "Btn_Query");
            Assert.Contains("L400", b.Html);
            // The operation list shows the barcode but not the clip name, which appears only after
            // hf1 names the tape and bc1 is pressed.
            Assert.DoesNotContain("日志节目L", b.Html);
            b.Post(new() { ["hf1"] = "L400" }, "bc1");
            Assert.Contains("日志节目L", b.Html);
        }

        [Fact]
        public void LogClearDeletesCheckedOldRecordsAndKeepsThisMonth()
        {
            Db.Exec("insert into Channel (strChnName) values ('清理频道')");
            Db.Tape("C500", "清理节目旧", "清理频道");
            Db.Tape("C501", "清理节目新", "清理频道");
            // One entry is two months old and one is from now, so exactly one falls within the
            // last month.
            Db.Exec($"insert into TapeOpLog (TapeGuid,Opuser,OpTime,OpName) values ('C500','admin','{DateTime.Now.AddMonths(-2):yyyy-MM-dd HH:mm:ss}','修改')");
            Db.Exec($"insert into TapeOpLog (TapeGuid,Opuser,OpTime,OpName) values ('C501','admin','{DateTime.Now:yyyy-MM-dd HH:mm:ss}','修改')");
            var b = Browser.SignedIn().Get("LogClear.aspx");
            b.Post(new() { ["DropDownList1"] = "清理频道", ["DpType"] = "操作记录" }, "Btn_Query");
            // Both seeded log rows must be listed, each with its own checkbox.
            var boxes = b.Inputs("CheckBox1");
            Assert.Equal(2, boxes.Count);
            // Every row checkbox is posted as on, so the message must report one cleared and one
            // kept.
            b.Post(boxes.ToDictionary(n => n, n => "on"), "delcheck");
            Assert.Contains("已清除1条记录，有1条近一月内记录予以保留", b.Html);
            Assert.Equal(0, Db.Count("TapeOpLog where TapeGuid='C500'"));
            Assert.Equal(1, Db.Count("TapeOpLog where TapeGuid='C501'"));
        }
    }
}
