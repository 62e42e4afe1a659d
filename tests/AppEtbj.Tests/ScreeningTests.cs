/*
 * Tests vision screening and the lists and reports built from it through ChildHealthHandler. Each
 * test registers its own children with SaveChild, records screenings or checkups, sometimes
 * adjusts rows with SQL, and then checks the answers and stored rows. Screen holds the fixed
 * screening fields, so tests vary only the child, date and extra fields such as scid or referral
 * data.
 */
using System;
using JDBGeneral;
using Newtonsoft.Json.Linq;
using Xunit;
using static AppEtbj.Tests.Pages;

namespace AppEtbj.Tests
{
    public class ScreeningTests
    {
        /// <summary>
        /// Returns only the answer code. `extra` may carry scid to edit an existing screening, or
        /// referral fields.
        /// </summary>
        private static string Screen(string etid, string rq, string extra = "")
        {
            return (string)Chh("action=slscSave&etid=" + etid + "&scrq=" + rq + "&sl_z=4.8&sl_y=5.0&scys=1001&scdw=3301001&qgsc_zs=-1&pc_mc=" + U("5岁") + "&ztqk=" + U("正常") + extra)["code"];
        }

        [Fact]
        public void SlscSaveWritesTheScreeningWithItsLogThatReadSlscReadsAndSlscDeleteRemoves()
        {
            SaveChild("c501", "2021-03-15", "2021-04-01");
            Assert.Equal("200", Screen("c501", "2026-05-10"));
            string scid = (string)Single("select scid from sj_et_slsc where etid='c501'");
            // The negative qgsc_zs sent by Screen is stored as -1.
            Assert.Equal(-1m, Convert.ToDecimal(Single("select qgsc_zs from sj_et_slsc where scid='" + scid + "'")));
            // Passing scid edits the same screening, so the log below must hold one add and one
            // edit.
            Assert.Equal("200", Screen("c501", "2026-05-11", "&scid=" + scid));
            string logs = "select string_agg(czfs, '|' order by czfs) from rz_sjbg where zjid='" + scid + "'";
            // Polls up to 50 times at 100 ms until both log entries appear, ordered by operation.
            for (int i = 0; i < 50 && (string)Single(logs) != "add|edit"; i++) System.Threading.Thread.Sleep(100);   // the log is written by a task
            Assert.Equal("add|edit", Single(logs));
            var pc = Single("select pc from sj_et_slsc where scid='" + scid + "'");
            Assert.Equal("200", (string)Chh("action=readSlsc&etid=c501&pc=" + pc + "&scid=" + scid)["code"]);
            // The row is deleted before it is inserted, so a rerun on the same database does not
            // clash on the id.
            DbHelper.ExecuteSql("delete from sj_et_slsc where scid='c501x'; insert into sj_et_slsc (scid,yhid,etid,dwid,rq,zt) values ('c501x','1','c501','other',now(),0)");
            Assert.Equal("非本单位数据不能删除", (string)Chh("action=slscDelete&scid=c501x")["msg"]);
            Assert.Equal("没有找到对应视力筛查数据", (string)Chh("action=slscDelete&scid=none")["msg"]);
            Assert.Equal("200", (string)Chh("action=slscDelete&scid=" + scid)["code"]);
            // After the delete the row still exists with zt set to 1.
            Assert.Equal(1, Convert.ToInt32(Single("select zt from sj_et_slsc where scid='" + scid + "'")));
        }

        [Fact]
        public void AReferredScreeningIsAcceptedAndListedForConsultation()
        {
            SaveChild("c502", "2020-03-15", "2020-04-01");
            // yzz=1 with a receiving unit and a referral date marks the screening as referred.
            Assert.Equal("200", Screen("c502", "2026-03-01", "&yzz=1&zz_zrjgid=3301001&zz_zcsj=2026-03-01"));
            string scid = (string)Single("select scid from sj_et_slsc where etid='c502' order by cjrq limit 1");
            Assert.Equal("200", (string)Chh("action=AcceptTransfer&scid=" + scid + "&zz_qxzz=1&zz_jg=" + U("已就诊"))["code"]);
            // SaveChild names each child 儿童 plus its id, so the consult list can be searched by
            // that name.
            Assert.True(Convert.ToInt32(Chh("action=GetConsultGridJson&page=1&pageSize=10&xm=" + U("儿童c502"))["data"]["total"]) > 0);
        }

        [Fact]
        public void TheScreeningReportCountsTheScreenedChildrenOfTheUnit()
        {
            SaveChild("c503", "2021-03-15", "2021-04-01");
            DbHelper.ExecuteSql("insert into dm_xtgl_xzdq (dqid,yhid,dqmc,dqfhmc) select '330102','1','上城区','浙江省杭州市上城区' where not exists (select 1 from dm_xtgl_xzdq where dqid='330102');"
                + " update sj_et_xse set gsd_dqid='330102', hkdz_dqid='330102' where etid='c503'");
            Screen("c503", "2026-05-10");
            Screen("c503", "2026-06-10");
            // Two screenings and a ledger entry for one child.
            Chh("action=ettzAciton&etid=c503&czlx=lrgl&tznf=2026&tz_hkdz_dqid=330102&bxian=1&rq=2026-05-01&hklb=" + U("县内") + "&ly=" + U("活产"));
            string report = "&bbnf=2026&bblx=nbb&gsd_arrdqid=330100,330102&tjfs=gsdw&sjly=jbda&tjlx=xian&hklb=bxian&ja=" + U("不限") + "&zc=" + U("不限")
                + "&nlms=" + U("按儿童实际年龄") + "&fwly=" + U("不限") + "&type=" + U("数据生成") + "&ff=" + U("数据统计");
            var data = Chh("action=HandleReportRequest" + report);
            Assert.Equal("200", (string)data["code"]);
            Assert.Contains("3301001", data["data"].ToString());
            // The child is counted once in ets06 despite two screenings.
            Assert.Equal(1, (int)Assert.Single(data["data"]["rows"])["ets06"]);
            // The second report, limited to unit 3301001 through xqdw, gives the same count.
            data = Chh("action=BuildReportResponse2" + report + "&rq1=2026-01-01&tzzt=" + U("不限") + "&xqdw=" + U("[{\"value\":\"3301001\"}]") + "&qxdw=" + U("[]"));
            Assert.Equal(1, (int)Assert.Single(data["data"]["rows"])["ets06"]);
        }

        [Fact]
        public void AProvinceRegionIsListedAndReportedWithAResidenceCategory()
        {
            DbHelper.ExecuteSql("insert into dm_xtgl_xzdq (dqid,yhid,dqmc,dqfhmc) select '340000','1','安徽省','安徽省' where not exists (select 1 from dm_xtgl_xzdq where dqid='340000')");
            // Region 340000 is a province-level region, used here for both the list and the
            // reports.
            Assert.Equal("200", (string)Chh("action=QueryScreening&jsrq=2026-12-13&dqid=340000&gsd_dqid=340000&hkdz_dqid=340000")["code"]);
            string report = "&bbnf=2026&bblx=nbb&gsd_arrdqid=340000&tjfs=gsdw&sjly=jbda&tjlx=xian&hklb=bxian&ja=" + U("不限") + "&zc=" + U("不限")
                + "&nlms=" + U("按儿童实际年龄") + "&fwly=" + U("不限") + "&type=" + U("数据生成") + "&ff=" + U("数据统计");
            Assert.Equal("200", (string)Chh("action=HandleReportRequest" + report)["code"]);
            Assert.Equal("200", (string)Chh("action=BuildReportResponse2" + report + "&rq1=2026-01-01&tzzt=" + U("不限") + "&xqdw=" + U("[{\"value\":\"3301001\"}]") + "&qxdw=" + U("[]"))["code"]);
        }

        [Fact]
        public void TheAppointmentListShowsAChildOnceForItsLatestCheckup()
        {
            SaveChild("c504", "2025-03-15", "2025-04-01");
            // Two checkups, each booking a later appointment in yyrq.
            Chh("action=jkjcSave&etid=c504&rq=2025-06-20&tz=7.5&sc=65&jcdwid=3301001&jcysid=1001&yyrq=2025-09-20&tgfypj=" + U("正常"));
            Chh("action=jkjcSave&etid=c504&rq=2025-09-20&tz=8.5&sc=70&jcdwid=3301001&jcysid=1001&yyrq=2025-12-20&tgfypj=" + U("正常"));
            var rows = Chh("action=jzetListSearch&lx=zget_list&page=1&pageSize=10&dqid=330100&dqlx=hkdz&xm=" + U("儿童c504"))["data"]["rows"];
            // One row is listed, carrying the appointment from the later checkup.
            Assert.Equal("2025-12-20", ((DateTime)Assert.Single(rows)["yyrq"]).ToString("yyyy-MM-dd"));
        }

        [Fact]
        public void TheVisitListLeavesOutADeletedChildAndTheFollowUpOfAnUnfiledOne()
        {
            SaveChild("c505", "2025-03-15", "2025-04-01");
            SaveChild("c506", "2025-03-15", "2025-04-01");
            // c506 is marked deleted. c505 gets jd=0 and a risk case row, so its risk follow-up
            // could otherwise appear in the list.
            DbHelper.ExecuteSql("update sj_et_xse set zt=1 where etid='c506'; update sj_etbj_jbzl set jd=0 where etid='c505';"
                + " insert into sj_etbj_gweza (gwezaid,yhid,etid,zt,ja) values ('g505','1','c505',0,0)");
            string list = "action=jzetListSearch&lx=zkb_sf&page=1&pageSize=10&dqid=330100&dqlx=hkdz&xm=";
            Assert.Equal("家庭访视", (string)Assert.Single(Chh(list + U("儿童c505"))["data"]["rows"])["sflx"]);   // an unfiled child has no follow-up row
            // The deleted child has no row.
            Assert.Empty(Chh(list + U("儿童c506"))["data"]["rows"]);
        }

        [Theory]
        [InlineData("action=sljkGrid&page=1&pageSize=20&jcdwid=3301001")]
        [InlineData("action=jzetListSearch&lx=jzet_list&dqid=330100&dqlx=hkdz")]
        [InlineData("action=jzetListSearch&lx=dsfet_list&dqid=330100&dqlx=hkdz")]
        [InlineData("action=QueryScreening&jsrq=2026-12-13&gsd_dqid=330100&dqlx=mq_hkdz&dqid=330100")]
        public void EachScreeningListAnswers(string query)
        {
            // Each list must answer 200.
            Assert.Equal("200", (string)Chh(query)["code"]);
        }
    }
}
