/*
 * Tests drive the checkup actions through query strings sent to Chh and check two things: the
 * code, msg and data fields of each JSON reply, and the rows they leave behind, read back through
 * Pages.Single. xUnit builds a new instance for every test, so the constructor reseeds the T4
 * standard rows before each one. Most tests first register their own child with SaveChild under a
 * distinct etid, because the checkup actions look that child up. Row ids that an action creates,
 * such as tjid, are then read back from the database and fed into the next request.
 */
using System;
using System.Web;
using JDBGeneral;
using Newtonsoft.Json.Linq;
using Xunit;
using static AppEtbj.Tests.Pages;

namespace AppEtbj.Tests
{
    public class CheckupTests
    {
        public CheckupTests()
        {
            // The rows are deleted before they are inserted, so each run starts with exactly one
            // row per table. The lcf=T4 and bff=T4 requests below select these rows, and the sgtz
            // row's 72.0 is the height those requests send as h=72. The guidance row's sm text
            // '1岁3个月' is what GetDevelopmentGuidance has to match.
            DbHelper.ExecuteSql("delete from bz_et_nltz where dl='T4'; delete from bz_et_nlsg where dl='T4'; delete from bz_et_sgtz where dl='T4'; delete from bz_et_bzzd_dz where bzzdmxid='t4';"
                + " insert into bz_et_nltz values ('T4','1',10,6.0,6.5,7.0,8.0,9.0,10.0,11.0); insert into bz_et_nlsg values ('T4','1',10,62,65,68,71,74,77,80);"
                + " insert into bz_et_sgtz values ('T4','1',72.0,7.0,7.5,8.0,8.8,9.6,10.5,11.5); insert into bz_et_bzzd_dz (bzzdmxid,bzzdid,xh,zd,sm) values ('t4','d1',1,'独走练习','1岁3个月')");
        }

        [Fact]
        public void JkjcSaveWritesTheCheckupAndAHighRiskCaseThatReadJkjcReadsAndJkjcDeleteRemoves()
        {
            Pages.SaveChild("c401", "2024-03-15", "2024-04-01");
            string save = "action=jkjcSave&etid=c401&rq=2025-01-20&tz=5&sc=72&tw=44&jcdwid=3301001&jcysid=1001&tgfypj=" + U("低体重,消瘦") + "&mr=" + U("母乳");
            // The same request is sent twice. The second reply still carries code 200 and refuses
            // only through msg, so a caller must read msg to notice the duplicate.
            Assert.Equal("200", (string)Chh(save)["code"]);
            Assert.Equal("该儿童当日已有检查记录存在!", (string)Chh(save)["msg"]);
            // Pages.Single returning one tjid confirms that the refused second save wrote no extra
            // checkup row.
            string tjid = (string)Pages.Single("select tjid from sj_etbj_jkjc where etid='c401'");
            // mr=母乳 produces the single diet row, and the tgfypj grades 低体重,消瘦 produce the single
            // high-risk case row checked on the next line.
            Assert.Equal(1, Pages.Single("select count(*) from sj_etbj_tj_wyzt where tjid='" + tjid + "'"));
            Assert.Equal(1, Pages.Single("select count(*) from sj_etbj_gweza where etid='c401'"));
            Assert.Equal("200", (string)Chh("action=readJkjc&etid=c401&tjid=" + tjid)["code"]);
            Assert.Equal("200", (string)Chh("action=JkjcDelete&etid=c401&tjid=" + tjid)["code"]);
            // The delete only sets zt to 1, because the row can still be selected by its tjid
            // afterwards.
            Assert.Equal(1, Convert.ToInt32(Pages.Single("select zt from sj_etbj_jkjc where tjid='" + tjid + "'")));
        }

        [Fact]
        public void JkjcSaveTakesEmptyFieldsAndAddsTheMissingDietAndScreeningRowsOnEdit()
        {
            Pages.SaveChild("c405", "2024-03-15", "2024-04-01");
            string save = "action=jkjcSave&etid=c405&rq=2025-01-20&tz=8.5&sc=72&jcdwid=3301001&jcysid=1001";
            // Empty vision fields (wg_sl_zuo=, wg_sl_you=) must not make the save fail.
            Assert.Equal("200", (string)Chh(save + "&wg_sl_zuo=&wg_sl_you=")["code"]);
            string tjid = (string)Pages.Single("select tjid from sj_etbj_jkjc where etid='c405'");
            // The diet rows are removed so that the edit, which passes the existing tjid, has to
            // recreate the missing one rather than find it already there.
            DbHelper.ExecuteSql("delete from sj_etbj_tj_wyzt where tjid='" + tjid + "'");
            Assert.Equal("200", (string)Chh(save + "&tjid=" + tjid + "&tgfypj=" + U("正常") + "&mr=" + U("母乳") + "&pc_mc=" + U("第一次"))["code"]);
            Assert.Equal(1, Pages.Single("select count(*) from sj_etbj_tj_wyzt where tjid='" + tjid + "'"));
            // pc_mc adds one screening row linked back to the checkup through dybid=tjid, with zt
            // 0.
            Assert.Equal(1, Pages.Single("select count(*) from sj_et_slsc where dybid='" + tjid + "' and zt=0"));
        }

        [Fact]
        public void TheReportsOfACheckupShowItsValuesAndStandards()
        {
            Pages.SaveChild("c402", "2024-03-15", "2024-04-01");
            Chh("action=jkjcSave&etid=c402&rq=2025-01-20&tz=8.5&sc=72&tw=44&jcdwid=3301001&jcysid=1001&tgfypj=" + U("正常"));
            string tjid = (string)Pages.Single("select tjid from sj_etbj_jkjc where etid='c402'");
            // StartsWith lets a stored weight with extra trailing digits, such as 8.50, still
            // match the 8.5 that was saved.
            Assert.StartsWith("8.5", (string)Chh("action=tjbgdPrint&etid=c402&tjid=" + tjid)["data"]["tz"]);
            Assert.Equal("200", (string)Chh("action=tjqdPrint&etid=c402")["code"]);
            Assert.Equal("200", (string)Chh("action=readBzz&etid=c402&tjid=" + tjid)["code"]);
            Assert.Equal("200", (string)Chh("action=qxtPrint&tjid=" + tjid)["code"]);
            Assert.Equal("200", (string)Chh("action=qxtPrints&etid=c402")["code"]);
            // SaveChild names the child 儿童 followed by its etid, so filtering by that name
            // isolates this one child.
            Assert.Equal(1, (int)Chh("action=LoadCheckGrid&page=1&rows=10&xm=" + U("儿童c402"))["data"]["total"]);
        }

        [Fact]
        public void SubmitAssessmentGradesWeightAgainstTheStandardRow()
        {
            Pages.SaveChild("c403", "2024-03-15", "2024-04-01");
            // The weight 6.2 lies below the first value 7.0 of the seeded height-72 row, and the
            // reply is expected to grade it 低体重.
            var low = Chh("action=SubmitAssessment&etid=c403&f=2025-01-20&lcf=T4&bff=T4&lb=tz&h=72&w=6.2&fypj=");
            Assert.Equal("200", (string)low["code"]);
            Assert.Contains("低体重", low["data"].ToString());
            // A weight of 8.5 at the same height must not be graded low.
            Assert.DoesNotContain("低体重", Chh("action=SubmitAssessment&etid=c403&f=2025-01-20&lcf=T4&bff=T4&lb=tz&h=72&w=8.5&fypj=")["data"].ToString());
            // With type=yypj, the incoming fypj 贫血, is kept first and the weight grades are
            // appended, each ending in a comma, giving 贫血,低体重,消瘦,.
            Assert.Equal("贫血,低体重,消瘦,", (string)Chh("action=SubmitAssessment&type=yypj&etid=c403&f=2025-01-20&lcf=T4&bff=T4&lb=tz&h=72&w=6.2&fypj=" + U("贫血,"))["data"]["tgfypj"]);
        }

        [Fact]
        public void GetDevelopmentGuidanceFindsTheTopicsOfTheChildsAge()
        {
            Pages.SaveChild("c404", "2024-03-15", "2024-04-01");
            // A child born 2024-03-15 is 1 year 3 months 5 days old on 2025-06-20, which matches
            // the sm text of the seeded guidance row.
            Assert.Contains("独走练习", Chh("action=GetDevelopmentGuidance&lb=jktj&etid=c404&jcsj=2025-06-20")["data"].ToString());
        }

        [Fact]
        public void QueryAppointmentsListsTheAppointmentsOfOneKind()
        {
            // The appointment is reseeded with kind 个人 so that the unfiltered query has a row to
            // list.
            DbHelper.ExecuteSql("delete from sj_user_zxyy where yyid='t4y'; insert into sj_user_zxyy (yyid,yhid,dwid,ksid,yy_xmlx,rq,xm,zt) values ('t4y','1','3301001','01','个人','2025-05-01','王','0')");
            Assert.Equal("200", (string)Chh("action=QueryAppointments&yy_xmlx=" + U("个人"))["code"]);
            // A yy_xmmc that matches nothing is answered with code 400 rather than an empty list.
            Assert.Equal("400", (string)Chh("action=QueryAppointments&yy_xmlx=" + U("个人") + "&yy_xmmc=none")["code"]);
        }

        [Fact]
        public void BrowseExamRecordsListsAGroupCareRecordOnceAndFiltersItByHouseholdAndFactor()
        {
            Pages.SaveChild("c406", "2024-03-15", "2024-04-01");
            // The high-risk case points at the group-care row through dyb and dybid. It carries
            // one factor row, 早产, and the child's hjfl is set so that the household filter below
            // can match.
            DbHelper.ExecuteSql("insert into sj_jtet_kb_ettj (sjid,yhid,etid,bxhj,zt) values ('t4tj','1','c406',1,0);"
                + " insert into sj_etbj_gweza (gwezaid,yhid,dwid,etid,dyb,dybid,jdrq,ja,zt) values ('t4za','1','3301001','c406','sj_jtet_kb_ettj','t4tj','2025-01-20',0,0);"
                + " insert into sj_etbj_gweza_gwys (sjid,yhid,gwezaid,gwys,gwys_mx,zt) values ('t4ys','1','t4za','早产','早产儿',0); update sj_et_xse set hjfl='户籍' where etid='c406'");
            string browse = "action=BrowseExamRecords&page=1&rows=10&xm=" + U("儿童c406");
            var all = Chh(browse);
            // The join through the case and its factor row must still list the record once, so
            // total and the row count are both 1.
            Assert.Equal(1, (int)all["data"]["total"]);
            Assert.Single((JArray)all["data"]["rows"]);
            Assert.Equal(1, (int)Chh(browse + "&ly=" + U("集体儿童") + "&bxhj=" + U("是"))["data"]["total"]);
            Assert.Equal(1, (int)Chh(browse + "&gwys=" + U("早产"))["data"]["total"]);
        }

        [Theory]
        [InlineData("action=QueryBasicDictionary&page=1&pageSize=10")]
        [InlineData("action=QueryComprehensiveGrid&lx=jkjc&gsd_dqid=330100")]
        [InlineData("action=QueryComprehensiveGrid&lx=yytz&gsd_dqid=330100")]
        [InlineData("action=QueryUnscheduledStudents&gsdwid=3301&page=1&pageSize=10")]
        [InlineData("action=QueryStudentRecords&dqlx=hkdz&dqid=330100")]
        [InlineData("action=QueryAppointmentNotices&gsd_dqid=330100")]
        [InlineData("action=tjtjbSearch&tjlb=%e6%95%a3%e5%b1%85%e5%84%bf%e7%ab%a5%e5%81%a5%e5%ba%b7%e6%a3%80%e6%9f%a5")]
        [InlineData("action=BrowseExamRecords&page=1&rows=10&ly=%e5%81%a5%e5%ba%b7%e4%bd%93%e6%a3%80")]
        [InlineData("action=ListAppointmentDetails&yyid=none")]
        public void EachCheckupListAnswers(string query)
        {
            // Each list query only has to answer 200; the contents of the rows are not checked.
            Assert.Equal("200", (string)Chh(query)["code"]);
        }
    }
}
