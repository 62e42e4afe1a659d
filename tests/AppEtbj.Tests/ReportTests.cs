/*
 * Tests the ChildHealthHandler report and ledger actions. Each test registers children through
 * SaveChild or seeds rows with SQL, then drives saves, locks and report builds through Chh. It
 * then reads the stored rows back to see what was kept, refused or counted. Code here returns only
 * the answer code, so refusals are asserted as "400" or through the msg of Chh directly. Seed
 * inserts guarded by not exists, and distinct child ids and report years, let the tests share one
 * database without clashing.
 */
using System;
using JDBGeneral;
using Xunit;
using static AppEtbj.Tests.Pages;

namespace AppEtbj.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// Only the code is returned, unlike the newborn tests, so a refusal shows here as "400".
        /// </summary>
        private static string Code(string query)
        {
            return (string)Chh(query)["code"];
        }

        [Fact]
        public void AChildEntersTheLedgerOnceAndItsFollowUpAgeIsTakenAtTheCheck()
        {
            SaveChild("c901", "2021-03-15", "2021-04-01");
            // The same ledger entry query is sent twice: the first call enters the child and the
            // repeat must be refused.
            string lrgl = "action=ettzAciton&etid=c901&czlx=lrgl&tznf=2024&tz_hkdz_dqid=330100&bxian=1&rq=2024-05-01&hklb=" + U("县内") + "&ly=" + U("活产");
            Assert.Equal("200", Code(lrgl));
            // A save on an entered child stores the responsible doctor and the contact method.
            Assert.Equal("200", Code("action=ettzAciton&etid=c901&czlx=save&zrys=1001&lywyfs=" + U("电话")));
            Assert.Equal("1001|电话", Single("select zrys || '|' || lywyfs from sj_et_tzda where etid='c901'"));
            Assert.Equal("400", Code(lrgl));
            Assert.Equal("200", Code("action=ettzAciton&etid=c901&czlx=tzsf&tjrq=2024-03-01&tz=12.5&tjdwid=3301001&tgfypj=" + U("正常")));
            // The age is taken from birth to the check date tjrq, which gives two years, eleven
            // months and fifteen days. Taken to the later ledger date rq, it would be over three
            // years.
            Assert.Equal("2岁11个月15天", Single("select sznl from sj_et_tzsf where etid='c901'"));
            string tjid = (string)Single("select tjid from sj_et_tzsf where etid='c901'");
            // Passing the stored tjid edits that row in place, changing weight to 13 and adding
            // height 92.
            Assert.Equal("200", Code("action=ettzAciton&etid=c901&czlx=tzsf&tjid=" + tjid + "&tjrq=2024-03-01&tz=13&sc=92&tjdwid=3301001"));
            Assert.Equal("13|92", Single("select tz || '|' || sc from sj_et_tzsf where tjid='" + tjid + "'"));
            // One follow-up row remains, so the edit did not add a second one.
            Assert.Equal(1, (int)Chh("action=GetFollowUpGrid&etid=c901&page=1&rows=10")["data"]["total"]);
            Assert.Equal("200", Code("action=GetManagementLogGrid&etid=c901&page=1&rows=10"));
            Assert.Equal("200", Code("action=BuildRecordGrid&cxlb=tzcx&page=1&pageSize=10&dqid=330100&dqlx=" + U("户口地")));
            // Moving the row to another unit makes the next edit one of foreign data.
            DbHelper.ExecuteSql("update sj_et_tzsf set dwid='3301002' where tjid='" + tjid + "'");
            Assert.Equal("非本单位数据不能修改！", (string)Chh("action=ettzAciton&etid=c901&czlx=tzsf&tjid=" + tjid + "&tjrq=2024-03-01&tz=14&tjdwid=3301001")["msg"]);
            Assert.Equal("13|92", Single("select tz || '|' || sc from sj_et_tzsf where tjid='" + tjid + "'"));
        }

        [Fact]
        public void ScreeningReportRowsAreSavedLockedAndListedForTheChosenUnits()
        {
            // Adds region 330103 only when it is missing, so this test and the next can both run
            // on the shared database.
            DbHelper.ExecuteSql("insert into dm_xtgl_xzdq (dqid,yhid,dqmc,dqfhmc,xzdqid) select '330103','1','下城区','浙江省杭州市下城区','330103' where not exists (select 1 from dm_xtgl_xzdq where dqid='330103')");
            string save = "action=SaveReportRecords&bblx=nbb&bbnf=2024&tjfs=dq&sjly=jkjc&hklb=bxian&ja=" + U("不限") + "&data=" + U("[{\"xzdqid\":\"330103\",\"ss\":\"5-6\",\"yjrs\":2,\"sjrs\":1}]");
            Assert.Equal("200", Code(save));
            // Saving the same report rows again is refused.
            Assert.Equal("400", Code(save));
            string sjid = (string)Single("select sjid from sj_etbj_bb_jbqd where xzdqid='330103'");
            Assert.Equal("200", (string)Json("sj_etbj_jtet", Operator + "&action=updateJbqdSingle&sjid=" + sjid + "&column=sjrs&value=2")["code"]);
            // Only some columns may be changed singly: sjrs is accepted, while sd is refused with
            // the modify-failed message.
            Assert.Equal("数据修改失败", (string)Json("sj_etbj_jtet", Operator + "&action=updateJbqdSingle&sjid=" + sjid + "&column=sd&value=1")["msg"]);
            Assert.Equal("2|0", Single("select sjrs || '|' || sd from sj_etbj_bb_jbqd where sjid='" + sjid + "'"));
            Assert.Equal("200", Code("action=LockReportRecords&data=" + U("[{\"sjid\":\"" + sjid + "\"}]")));
            // Once the row is locked, the save is refused even with fg=1.
            Assert.Equal("400", Code(save + "&fg=1"));
            Assert.Equal("200", Code("action=QueryReportList&bblx=nbb&bbnf=2024&sjly=jkjc&hklb=bxian&dqid=330103&tjfs=dq&ja=" + U("不限")));
            Assert.Equal(1, (int)Chh("action=BuildReportJson&ff=cx&bblx=nbb&bbnf=2024&sjly=jkjc&hklb=bxian&dqid=330103&tjfs=dq&ja=" + U("不限"))["data"]["total"]);
        }

        [Fact]
        public void AnAssessmentYearReportIsSavedAndListedForUnitsChosenInEitherUnitList()
        {
            DbHelper.ExecuteSql("insert into dm_xtgl_xzdq (dqid,yhid,dqmc,dqfhmc,xzdqid) select '330103','1','下城区','浙江省杭州市下城区','330103' where not exists (select 1 from dm_xtgl_xzdq where dqid='330103')");
            // Two rows under bblx khnbb for the same region, told apart by their dqid u906a and
            // u906b.
            Assert.Equal("200", Code("action=SaveReportRecords&bblx=khnbb&bbnf=2018&tjfs=dw&sjly=jkjc&hklb=bxian&ja=" + U("不限") + "&data="
                + U("[{\"xzdqid\":\"330103\",\"dqid\":\"u906a\",\"ss\":\"5-6\",\"yjrs\":2},{\"xzdqid\":\"330103\",\"dqid\":\"u906b\",\"ss\":\"6-7\",\"yjrs\":3}]")));
            // The list is asked for with bblx nbb, an empty xqdw and only u906b in qxdw. The
            // single row returned shows that a unit chosen in the second list alone is enough.
            var list = Chh("action=QueryReportList&bblx=nbb&bbnf=2018&sjly=jkjc&hklb=bxian&dqid=330103&tjfs=dw&ja=" + U("不限") + "&xqdw=" + U("[]") + "&qxdw=" + U("[{\"value\":\"u906b\"}]"))["data"]["jbqdList"];
            Assert.Equal("u906b", (string)Assert.Single(list)["dqid"]);
        }

        [Fact]
        public void TheScreeningReportRatesCariesFromDefectsInFractionsAndListsRowsOfAnySource()
        {
            // Two children get one check each, then both are moved to unit 3301907 and only c907
            // is marked with caries. One of two children gives a rate of 50.
            foreach (string etid in new[] { "c907", "c908" })
            {
                SaveChild(etid, "2021-03-15", "2021-04-01");
                Chh("action=jkjcSave&etid=" + etid + "&rq=2022-06-01&tz=10&sc=78&jcdwid=3301001&jcysid=1001&tgfypj=" + U("正常"));
            }
            DbHelper.ExecuteSql("update sj_et_xse set gsdwid='3301907' where etid in ('c907','c908'); update sj_etbj_jkjc set qdsj='龋齿' where etid='c907'");
            var rows = Chh("action=BuildReportJson&ff=sc&bblx=nbb&bbnf=2022&dqid=330100&tjfs=dw&sjly=jkjc")["data"]["rows"];
            Assert.Equal(50m, (decimal)Assert.Single(rows, r => (string)r["dqid"] == "3301907")["qcl"]);
            // The listing is asked for without sjly and still answers.
            Assert.Equal("200", Code("action=BuildReportJson&ff=cx&bblx=nbb&bbnf=2022&dqid=330100&tjfs=dw&hklb=bxian"));
        }

        [Fact]
        public void AUnitCountIsSavedOnceUnderTheHouseholdCategoryItsReportsAskFor()
        {
            string save = "action=ProcessReportRequest&bblx=nbb&bbnf=2023&hklb=" + U("不限") + "&type=" + U("数据生成") + "&ff=" + U("数据保存") + "&data=" + U("[{\"sjid\":\"\",\"dqid\":\"3301001\",\"hj\":1}]");
            // Saving the same unit count twice succeeds both times. It leaves one row whose hklb
            // is stored as 'all' for the encoded '不限'.
            Assert.Equal("200", Code(save));
            Assert.Equal("200", Code(save));
            Assert.Equal("all", Single("select string_agg(hklb, ',') from sj_etbj_bb_ets where nf='2023'"));
        }

        [Fact]
        public void AUnitCountBatchSavesEveryUnit()
        {
            string data = "[{\"sjid\":\"\",\"dqid\":\"3301908\",\"hj\":1},{\"sjid\":\"\",\"dqid\":\"3301909\",\"hj\":2}]";
            Assert.Equal("200", Code("action=ProcessReportRequest&bblx=nbb&bbnf=2017&hklb=" + U("不限") + "&type=" + U("数据生成") + "&ff=" + U("数据保存") + "&data=" + U(data)));
            // Both units of the batch are stored, not only the first.
            Assert.Equal("3301908,3301909", Single("select string_agg(dqid, ',' order by dqid) from sj_etbj_bb_ets where nf='2017'"));
        }

        [Fact]
        public void ThePerformanceReportHasOneRowPerUnit()
        {
            SaveChild("c902", "2022-03-15", "2022-04-01");
            SaveChild("c903", "2022-05-15", "2022-06-01");
            Chh("action=jkjcSave&etid=c902&rq=2024-06-01&tz=12&sc=88&jcdwid=3301001&jcysid=1001&tgfypj=" + U("正常"));
            // Two children of the unit but only one check: the report must give the unit a single
            // row rather than one per child.
            var rows = Chh("action=ProcessReportRequest2&bbnf=2024&rq2=2024-12-31&tjfs=cun&gsd_arrdqid=330100&hklb=bxian&etlb=all&type=" + U("数据生成") + "&ff=" + U("数据生成"))["data"]["rows"];
            Assert.Single(rows, r => (string)r["yyid"] == "3301001");
        }

        [Fact]
        public void TheHighRiskReportKeepsToBothDatesAndCountsRicketsApartFromOtherFactors()
        {
            SaveChild("c904", "2020-11-15", "2020-12-01");
            // A risk case with the rickets active-period factor, registered on the same day as its
            // risk date.
            Assert.Equal("200", Code("action=SaveGweda&etid=c904&jdrq=2021-03-10&jdys=1001&jddwid=3301001&glys=1001&dqgljgid=3301001&fxsj=2021-03-10&fxdwid=3301001&fxys=1001"
                + "&yslb=" + U("Ⅱ类") + "&gwys=" + U("佝偻病活动期") + "&dqgljb=" + U("市地州级") + "&zhg=" + U("存在")));
            // The year is the current one, so only the date window rq1 to rq2 selects the case.
            string build = "action=BuildReportResponse&bbnf=" + DateTime.Now.Year + "&gsd_arrdqid=330100&tjfs=dw&ff=" + U("数据生成") + "&rq1=2021-03-01&rq2=";
            var row = Chh(build + "2021-03-31")["data"]["rows"][0];
            // The rickets case is counted in ls_hdqglb and not in the other-factors column ls_qt.
            Assert.Equal("1|0", (string)row["ls_hdqglb"] + "|" + (string)row["ls_qt"]);
            // A window that ends before the case's dates leaves no rows, so the end date is
            // applied as well as the start date.
            Assert.Equal(0, (int)Chh(build + "2021-03-05")["data"]["total"]);
        }

        [Fact]
        public void TheHighRiskReportSavesEveryRecordOfABatchAndLeavesALockedRowAlone()
        {
            // t905a and t905b are unlocked (sd=0); t905c, in unit 3301001, is locked (sd=1).
            DbHelper.ExecuteSql("insert into sj_etbj_bb_gweza (sjid,yhid,bblx,nf,dl,dqid,gls,sd,zt) values ('t905a','1','nbb','2019','dw','3301905',1,0,0),('t905b','1','nbb','2019','dw','3301906',1,0,0),('t905c','1','nbb','2019','dw','3301001',1,1,0)");
            string save = "action=BuildReportResponse&bblx=nbb&bbnf=2019&tjfs=dw&ff=" + U("数据保存") + "&data=";
            Assert.Equal("200", Code(save + U("[{\"sjid\":\"t905a\",\"gls\":5},{\"sjid\":\"t905b\",\"gls\":6}]")));
            Assert.Equal("5,6", Single("select string_agg(gls::text, ',' order by sjid) from sj_etbj_bb_gweza where sjid in ('t905a','t905b')"));
            // A row with no sjid is refused with the locked-data message, and the locked row keeps
            // its count of 1.
            Assert.Equal("已锁定数据,为选择覆盖锁定时，不能更改", (string)Chh(save + U("[{\"gls\":9}]"))["msg"]);
            Assert.Equal(1, Convert.ToInt32(Single("select gls from sj_etbj_bb_gweza where sjid='t905c'")));
        }

        [Theory]
        [InlineData("action=BuildReportResponse&bbnf=2024&gsd_arrdqid=330100&tjfs=dw&hklb=bxian&ff=%e6%95%b0%e6%8d%ae%e7%94%9f%e6%88%90")]
        [InlineData("action=BuildReportJson&ff=sc&bblx=nbb&bbnf=2024&dqid=330100&tjfs=dq&hklb=bxian&sjly=jkjc")]
        [InlineData("action=ProcessReportRequest&gsd_arrdqid=330100&bblx=nbb&bbnf=2024&hklb=bxian&xqdw=%5b%7b%22value%22%3a%223301001%22%7d%5d&type=%e6%95%b0%e6%8d%ae%e7%94%9f%e6%88%90&ff=%e6%95%b0%e6%8d%ae%e7%bb%9f%e8%ae%a1&tzja=%e4%b8%8d%e9%99%90")]
        [InlineData("action=BuildVisitStatisticsGrid&tjlx=xian&bblx=nbb&bbnf=2024&gsd_dqid=330100&hj=bxian")]
        public void EachReportAnswers(string query)
        {
            // Each report query must answer 200.
            Assert.Equal("200", Code(query));
        }
    }
}
