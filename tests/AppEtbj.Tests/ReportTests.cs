using System;
using JDBGeneral;
using Xunit;
using static AppEtbj.Tests.Pages;

namespace AppEtbj.Tests
{
    public class ReportTests
    {
        private static string Code(string query)
        {
            return (string)Chh(query)["code"];
        }

        [Fact]
        public void AChildEntersTheLedgerOnceAndItsFollowUpAgeIsTakenAtTheCheck()
        {
            SaveChild("c901", "2021-03-15", "2021-04-01");
            string lrgl = "action=ettzAciton&etid=c901&czlx=lrgl&tznf=2024&tz_hkdz_dqid=330100&bxian=1&rq=2024-05-01&hklb=" + U("县内") + "&ly=" + U("活产");
            Assert.Equal("200", Code(lrgl));
            Assert.Equal("400", Code(lrgl));
            Assert.Equal("200", Code("action=ettzAciton&etid=c901&czlx=tzsf&tjrq=2024-03-01&tz=12.5&tjdwid=3301001&tgfypj=" + U("正常")));
            Assert.Equal("2岁11个月15天", Single("select sznl from sj_et_tzsf where etid='c901'"));
            string tjid = (string)Single("select tjid from sj_et_tzsf where etid='c901'");
            Assert.Equal("200", Code("action=ettzAciton&etid=c901&czlx=tzsf&tjid=" + tjid + "&tjrq=2024-03-01&tz=13&sc=92&tjdwid=3301001"));
            Assert.Equal("13|92", Single("select tz || '|' || sc from sj_et_tzsf where tjid='" + tjid + "'"));
            Assert.Equal(1, (int)Chh("action=GetFollowUpGrid&etid=c901&page=1&rows=10")["data"]["total"]);
            Assert.Equal("200", Code("action=GetManagementLogGrid&etid=c901&page=1&rows=10"));
            Assert.Equal("200", Code("action=BuildRecordGrid&cxlb=tzcx&page=1&pageSize=10&dqid=330100&dqlx=" + U("户口地")));
        }

        [Fact]
        public void ScreeningReportRowsAreSavedLockedAndListedForTheChosenUnits()
        {
            DbHelper.ExecuteSql("insert into dm_xtgl_xzdq (dqid,yhid,dqmc,dqfhmc,xzdqid) select '330103','1','下城区','浙江省杭州市下城区','330103' where not exists (select 1 from dm_xtgl_xzdq where dqid='330103')");
            string save = "action=SaveReportRecords&bblx=nbb&bbnf=2024&tjfs=dq&sjly=jkjc&hklb=bxian&ja=" + U("不限") + "&data=" + U("[{\"xzdqid\":\"330103\",\"ss\":\"5-6\",\"yjrs\":2,\"sjrs\":1}]");
            Assert.Equal("200", Code(save));
            Assert.Equal("400", Code(save));
            string sjid = (string)Single("select sjid from sj_etbj_bb_jbqd where xzdqid='330103'");
            Assert.Equal("200", Code("action=LockReportRecords&data=" + U("[{\"sjid\":\"" + sjid + "\"}]")));
            Assert.Equal("400", Code(save + "&fg=1"));
            Assert.Equal("200", Code("action=QueryReportList&bblx=nbb&bbnf=2024&sjly=jkjc&hklb=bxian&dqid=330103&tjfs=dq&ja=" + U("不限")));
            Assert.Equal(1, (int)Chh("action=BuildReportJson&ff=cx&bblx=nbb&bbnf=2024&sjly=jkjc&hklb=bxian&dqid=330103&tjfs=dq&ja=" + U("不限"))["data"]["total"]);
        }

        [Fact]
        public void AUnitCountIsSavedOnceUnderTheHouseholdCategoryItsReportsAskFor()
        {
            string save = "action=ProcessReportRequest&bblx=nbb&bbnf=2023&hklb=" + U("不限") + "&type=" + U("数据生成") + "&ff=" + U("数据保存") + "&data=" + U("[{\"sjid\":\"\",\"dqid\":\"3301001\",\"hj\":1}]");
            Assert.Equal("200", Code(save));
            Assert.Equal("200", Code(save));
            Assert.Equal("all", Single("select string_agg(hklb, ',') from sj_etbj_bb_ets where nf='2023'"));
        }

        [Fact]
        public void ThePerformanceReportHasOneRowPerUnit()
        {
            SaveChild("c902", "2022-03-15", "2022-04-01");
            SaveChild("c903", "2022-05-15", "2022-06-01");
            Chh("action=jkjcSave&etid=c902&rq=2024-06-01&tz=12&sc=88&jcdwid=3301001&jcysid=1001&tgfypj=" + U("正常"));
            var rows = Chh("action=ProcessReportRequest2&bbnf=2024&rq2=2024-12-31&tjfs=cun&gsd_arrdqid=330100&hklb=bxian&etlb=all&type=" + U("数据生成") + "&ff=" + U("数据生成"))["data"]["rows"];
            Assert.Single(rows, r => (string)r["yyid"] == "3301001");
        }

        [Theory]
        [InlineData("action=BuildReportResponse&bbnf=2024&gsd_arrdqid=330100&tjfs=dw&hklb=bxian&ff=%e6%95%b0%e6%8d%ae%e7%94%9f%e6%88%90")]
        [InlineData("action=BuildReportJson&ff=sc&bblx=nbb&bbnf=2024&dqid=330100&tjfs=dq&hklb=bxian&sjly=jkjc")]
        [InlineData("action=ProcessReportRequest&gsd_arrdqid=330100&bblx=nbb&bbnf=2024&hklb=bxian&xqdw=%5b%7b%22value%22%3a%223301001%22%7d%5d&type=%e6%95%b0%e6%8d%ae%e7%94%9f%e6%88%90&ff=%e6%95%b0%e6%8d%ae%e7%bb%9f%e8%ae%a1&tzja=%e4%b8%8d%e9%99%90")]
        [InlineData("action=BuildVisitStatisticsGrid&tjlx=xian&bblx=nbb&bbnf=2024&gsd_dqid=330100&hj=bxian")]
        public void EachReportAnswers(string query)
        {
            Assert.Equal("200", Code(query));
        }
    }
}
