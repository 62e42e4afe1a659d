/*
 * Tests CardIssueHandler's card callback, card cancellation and unknown-action handling through
 * Pages.Json as the sample operator. Before each test, the constructor removes every row whose id
 * starts with t and seeds two maternal records with different unit columns and two live cards
 * numbered K0. Each test can therefore assert exact card numbers and exact counts of log rows.
 */
using JDBGeneral;
using Xunit;

namespace AppEtbj.Tests
{
    public class CardIssueHandlerTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so this reset runs before every test.
        /// </summary>
        public CardIssueHandlerTests()
        {
            // Log rows are deleted too, so the counts of rz_sjbg rows see only the entries written
            // by the test that follows. The maternal insert has no column list and relies on the
            // table's column order.
            DbHelper.ExecuteSql("delete from rz_sjbg where zjid like 't%'; delete from sj_fybj_kxx where kxxid like 't%'; "
                + "delete from sj_ycf_jbzl where ycfid like 't%';"
                + " insert into sj_ycf_jbzl values ('t1','1','3301001','K0',now()),('t2','1','3309999','K0',now());"
                + " insert into sj_fybj_kxx (kxxid,yhid,kh,zxk,zt,dwid,fkdwid,last_modified) values"
                + " ('tk1','1','K0',0,0,'3301001','3301001',now()),('tk2','1','K0',0,0,'3301001','3301001',now())");
        }

        [Fact]
        public void KxxSaveCallBackChangesCardsAndTheMaternalNumberOfTheIssuingUnitOnly()
        {
            var own = Pages.Json("CardIssueHandler", Pages.Operator + "&action=kxxSaveCallBack&ycfid=t1&kxxid=tk1&fkdwid=3301001&kh=K100");
            // Also passes fkdwid 3301001, but t2's maternal record carries another unit. Its card
            // number changes while its maternal number stays K0.
            var other = Pages.Json("CardIssueHandler", Pages.Operator + "&action=kxxSaveCallBack&ycfid=t2&kxxid=tk2&fkdwid=3301001&kh=K200");
            Assert.Equal("200", (string)own["code"]);
            Assert.Equal("200", (string)other["code"]);
            Assert.Equal("K100", Pages.Single("select kh from sj_fybj_kxx where kxxid='tk1'"));
            Assert.Equal("K200", Pages.Single("select kh from sj_fybj_kxx where kxxid='tk2'"));
            Assert.Equal("K100", Pages.Single("select kh from sj_ycf_jbzl where ycfid='t1'"));
            Assert.Equal("K0", Pages.Single("select kh from sj_ycf_jbzl where ycfid='t2'"));
            // The edit is logged under the maternal id for t1 but under the card id for t2,
            // matching which rows each call changed.
            Assert.Equal(1, Pages.Single("select count(*) from rz_sjbg where zjid='t1' and czfs='edit'"));
            Assert.Equal(1, Pages.Single("select count(*) from rz_sjbg where zjid='tk2' and czfs='edit'"));
        }

        [Fact]
        public void KxxSaveCallBackRefusesAnUnknownMaternalRecord()
        {
            // An unknown maternal id is refused with a message, and the card keeps K0, so nothing
            // is written before the check.
            var json = Pages.Json("CardIssueHandler", Pages.Operator + "&action=kxxSaveCallBack&ycfid=none&kxxid=tk1&fkdwid=3301001&kh=K9");
            Assert.Equal("400", (string)json["code"]);
            Assert.Equal("没有找到孕产妇的档案信息", (string)json["msg"]);
            Assert.Equal("K0", Pages.Single("select kh from sj_fybj_kxx where kxxid='tk1'"));
        }

        [Fact]
        public void CancelCardCancelsWithItsReasonAndLogsIt()
        {
            var json = Pages.Json("CardIssueHandler", Pages.Operator + "&action=CancelCard&kxxid=tk2&zxyy=lost");
            Assert.Equal("200", (string)json["code"]);
            // Concatenates zxk, zt and zxyy, so one query checks all three values that cancelling
            // sets.
            Assert.Equal("1,1,lost", Pages.Single("select zxk || ',' || zt || ',' || zxyy from sj_fybj_kxx where kxxid='tk2'"));
            Assert.Equal(1, Pages.Single("select count(*) from rz_sjbg where zjid='tk2' and czsm='卡注销成功'"));
            // A card id that does not exist answers 400.
            Assert.Equal("400", (string)Pages.Json("CardIssueHandler", Pages.Operator + "&action=CancelCard&kxxid=none")["code"]);
        }

        [Fact]
        public void AnUnknownActionAnswers400()
        {
            Assert.Equal("400", (string)Pages.Json("CardIssueHandler", Pages.Operator + "&action=none")["code"]);
        }
    }
}
