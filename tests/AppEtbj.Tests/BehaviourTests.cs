/*
 * Drives the behaviour-assessment actions through query strings and checks each response's "code"
 * field and the rows left in the database. Each test first seeds its own child id with SaveChild.
 * It then saves a questionnaire and takes the new record id as the largest pcid for that child. It
 * reuses that id to read, score, list or delete the record. Scoring tests first write their
 * reference row straight into the database, because the scoring call looks that row up by lbid.
 */
using System;
using JDBGeneral;
using Xunit;
using static AppEtbj.Tests.Pages;

namespace AppEtbj.Tests
{
    public class BehaviourTests
    {
        /// <summary>
        /// Returns only the "code" member of the response as a string, so tests compare status text
        /// such as "200" or "400".
        /// </summary>
        private static string Code(string query)
        {
            return (string)Chh(query)["code"];
        }

        /// <summary>
        /// Treats the largest pcid for the child as the record just saved, which holds only while
        /// new ids sort above older ones. The table and etid are joined into the SQL text, so
        /// callers pass plain literals.
        /// </summary>
        private static string Last(string table, string etid)
        {
            return (string)Single("select max(pcid) from " + table + " where etid='" + etid + "'");
        }

        [Fact]
        public void AnAutismScreeningIsSavedScoredReadAndDeleted()
        {
            // A separate child id per test keeps the records of different tests from mixing in the
            // shared tables.
            SaveChild("c1201", "2022-03-15", "2022-04-01");
            // Deleting before inserting makes the seed rerunnable. Row t12 sets every dimension
            // average to 3 for the scoring call below.
            DbHelper.ExecuteSql("delete from dm_etzqfz_qzcm where lbid='t12'; insert into dm_etzqfz_qzcm (lbid,yhid,v1_pjz,v2_pjz,v3_pjz,v4_pjz,v5_pjz,v6_pjz,v7_pjz,v8_pjz,v9_pjz,zt) values ('t12','1',3,3,3,3,3,3,3,3,3,0)");
            // Both items belong to dimension v1, with scores 3 and 4.
            Assert.Equal("200", Code("action=qzcpSave&etid=c1201&rq=2024-05-01&lbdm=qzlby1_3&pcys=1001&pcdwid=3301001&v1_jg=3.5&wb=true&sg=90.5&tz=13.2&data="
                + U("[{\"xh\":1,\"lb\":\"L1\",\"dm\":\"v1\",\"mc\":\"q1\",\"bsy\":\"false\",\"jg\":\"\",\"pf\":3},{\"xh\":2,\"lb\":\"L2\",\"dm\":\"v1\",\"mc\":\"q2\",\"bsy\":\"false\",\"jg\":\"\",\"pf\":4}]")));
            string pcid = Last("sj_etzqfz_rgcy_qzlb", "c1201");
            // A freshly saved record reads back kh as 未发卡, with no card number attached.
            Assert.Equal("未发卡", (string)Chh("action=qzcpRead&etid=c1201&pcid=" + pcid)["data"]["kh"]);
            Assert.Equal("200", Code("action=ScoreAssessment&pcid=" + pcid + "&lbid=t12"));
            // After scoring, exactly one record matches the qzlx filter 平易型, while none matches
            // the pgjg filter 异常.
            Assert.Equal(1, (int)Chh("action=GetScreeningGrid&page=1&etid=c1201&qzlx=" + U("平易型"))["data"]["total"]);
            Assert.Equal(0, (int)Chh("action=GetScreeningGrid&page=1&etid=c1201&pgjg=" + U("异常"))["data"]["total"]);
            // With the record moved to unit 3301002 while the save names 3301001, the update is
            // refused with 400. The next assert shows the stored date is still 2024-05-01.
            DbHelper.ExecuteSql("update sj_etzqfz_rgcy_qzlb set dwid='3301002' where pcid='" + pcid + "'");
            Assert.Equal("400", Code("action=qzcpSave&pcid=" + pcid + "&etid=c1201&rq=2024-06-01&lbdm=qzlby1_3&pcys=1001&pcdwid=3301001&wb=true&data=[]"));
            Assert.Equal("2024-05-01", Single("select to_char(rq,'YYYY-MM-DD') from sj_etzqfz_rgcy_qzlb where pcid='" + pcid + "'"));
            // The unit is put back to 3301001, which lets the delete below succeed.
            DbHelper.ExecuteSql("update sj_etzqfz_rgcy_qzlb set dwid='3301001' where pcid='" + pcid + "'");
            Assert.Equal("200", Code("action=qzcpDelete&pcid=" + pcid));
            // A save with an empty data array is still accepted and creates a new record.
            Assert.Equal("200", Code("action=qzcpSave&etid=c1201&rq=2024-07-01&lbdm=qzlby1_3&pcys=1001&pcdwid=3301001&data=[]"));
        }

        [Fact]
        public void ScoreAssessmentLeavesNotApplicableItemsOutOfTheAverage()
        {
            SaveChild("c1204", "2022-03-15", "2022-04-01");
            DbHelper.ExecuteSql("delete from dm_etzqfz_qzcm where lbid='t12b'; insert into dm_etzqfz_qzcm (lbid,yhid,v1_pjz,v2_pjz,v3_pjz,v4_pjz,v5_pjz,v6_pjz,v7_pjz,v8_pjz,v9_pjz,zt) values ('t12b','1',3,3,3,3,3,3,3,3,3,0)");
            // The second item has bsy set to true, so only the first item's score of 3 counts. The
            // v1 result is therefore 3.00 rather than (3+4)/2 = 3.5.
            string items = U("[{\"xh\":1,\"lb\":\"L1\",\"dm\":\"v1\",\"mc\":\"q1\",\"bsy\":\"false\",\"jg\":\"\",\"pf\":3},{\"xh\":2,\"lb\":\"L2\",\"dm\":\"v1\",\"mc\":\"q2\",\"bsy\":\"true\",\"jg\":\"\",\"pf\":4}]");
            Assert.Equal("200", Code("action=qzcpSave&etid=c1204&rq=2024-05-01&lbdm=qzlby1_3&pcys=1001&pcdwid=3301001&wb=true&data=" + items));
            string pcid = Last("sj_etzqfz_rgcy_qzlb", "c1204");
            // Scoring with a pcid writes the result into the saved record, and the next line
            // checks it there.
            Assert.Equal("200", Code("action=ScoreAssessment&pcid=" + pcid + "&lbid=t12b"));
            Assert.Equal(3.00m, Convert.ToDecimal(Single("select v1_jg from sj_etzqfz_rgcy_qzlb where pcid='" + pcid + "'")));
            // Sending the items directly, with no pcid, returns the computed result in data. It
            // reaches the same v1 value as the stored record.
            var score = Chh("action=ScoreAssessment&lbid=t12b&data=" + items)["data"];
            Assert.Equal(3.00m, (decimal)score["v1_jg"]);
            Assert.Equal("中间偏容易型", (string)score["qzlx"]);     // dimensions at or without a score lean to neither side
        }

        [Fact]
        public void SocialAbilityKeepsTheHeightAndLearningDifficultiesAreSaved()
        {
            SaveChild("c1202", "2016-05-10", "2016-06-01");
            Assert.Equal("200", Code("action=shllSave&etid=c1202&rq=2024-05-01&pcys=1001&pcdwid=3301001&sg=120.5&tz=22&df1=5&zf=40&pgwb=1&pgjg=" + U("正常") + "&data="
                + U("[{\"sjid\":\"\",\"xmid\":\"x1\",\"num\":1,\"fz\":1,\"lb\":1,\"da\":\"是\",\"mc\":\"项目1\"},{\"sjid\":\"\",\"xmid\":\"x2\",\"num\":2,\"fz\":1,\"lb\":2,\"da\":\"否\",\"mc\":\"项目2\"}]")));
            string pcid = Last("sj_etzqfz_xwpd_sm", "c1202");
            // The decimal height 120.5 is stored without rounding.
            Assert.Equal(120.5m, Convert.ToDecimal(Single("select sg from sj_etzqfz_xwpd_sm where pcid='" + pcid + "'")));
            Assert.Equal("未发卡", (string)Chh("action=shllRead&etid=c1202&pcid=" + pcid)["data"]["kh"]);
            Assert.Equal("200", Code("action=shllDelete&pcid=" + pcid));
            // Each learning-difficulty item carries its own xmid and a parent xmid_f, and the
            // answers are saved together with the totals.
            Assert.Equal("200", Code("action=xxzaSave&etid=c1202&rq=2024-05-01&pcsj=2024-05-01&pcys=1001&pcdwid=3301001&jf_w1=3&zjf=22&pd_yyza=" + U("是") + "&data="
                + U("[{\"sjid\":\"\",\"xmid\":\"9103\",\"xmid_f\":\"9102\",\"th\":1,\"wdmc\":\"听觉\",\"tmmc\":\"题1\",\"da\":\"A\",\"df\":2},{\"sjid\":\"\",\"xmid\":\"9104\",\"xmid_f\":\"9102\",\"th\":2,\"wdmc\":\"听觉\",\"tmmc\":\"题2\",\"da\":\"B\",\"df\":1}]")));
            pcid = Last("sj_etzqfz_xxza", "c1202");
            Assert.Equal("未发卡", (string)Chh("action=xxzaRead&etid=c1202&pcid=" + pcid)["data"]["kh"]);
            // The grid for the child answers 200 before the record is deleted.
            Assert.Equal("200", Code("action=xxzaGrid&page=1&etid=c1202"));
            Assert.Equal("200", Code("action=xxzaDelete&pcid=" + pcid));
        }

        [Fact]
        public void SleepAndSensoryQuestionnairesAreSavedAndEvaluated()
        {
            SaveChild("c1203", "2022-03-15", "2022-04-01");
            // The sleep questionnaire saves two answer rows, both under lbdm smxgwj.
            Assert.Equal("200", Code("action=smxgSave&etid=c1203&pcsj=2024-05-01&nl=2&yl=25&df=3&jcdwid=3301001&data="
                + U("[{\"mxid\":\"\",\"smxgwtid\":\"w1\",\"xh\":1,\"qz_z\":1,\"df\":1,\"lbdm\":\"smxgwj\"},{\"mxid\":\"\",\"smxgwtid\":\"w2\",\"xh\":2,\"qz_z\":2,\"df\":2,\"lbdm\":\"smxgwj\"}]")));
            Assert.Equal("200", Code("action=smxgRead&pcid=" + (string)Single("select max(pcid) from sj_etzqfz_smws_smxgwj where etid='c1203'")));
            // The second row leaves out qz_z, and the save must still answer 200.
            Assert.Equal("200", Code("action=SaveRecord&etid=c1203&pcsj=2024-05-01&nl=7&yl=95&qtgl_ysf=40&qtgl_bzf=50&jcdwid=3301001&jcysid=1001&data="
                + U("[{\"mxid\":\"\",\"smxgwtid\":\"w3\",\"xh\":1,\"qz_z\":3,\"df\":3,\"lbdm\":\"gjthwj\"},{\"mxid\":\"\",\"smxgwtid\":\"w3\",\"xh\":2,\"df\":1,\"lbdm\":\"gjthwj\"}]")));
            Assert.Equal("200", Code("action=llfzRead&pcid=" + (string)Single("select max(pcid) from sj_etzqfz_gjth where etid='c1203'")));
            // This assessment's record is stored in sj_etzqfz_xwpd_gdz, which the following reads
            // look up.
            Assert.Equal("200", Code("action=SaveAssessment&etid=c1203&rq=2024-05-01&jf_gj=1&jf_jw=2&jf_yd=0&jf_yy=1&jf_zg=0&zjf=4&pcys=1001&pcdwid=3301001&data="
                + U("[{\"mxid\":\"\",\"smxgwtid\":\"w1\",\"xh\":1,\"qz_z\":1,\"df\":1,\"lbdm\":\"mchat\"},{\"mxid\":\"\",\"smxgwtid\":\"w3\",\"xh\":2,\"qz_z\":0,\"df\":0,\"lbdm\":\"mchat\"}]")));
            string gdz = (string)Single("select max(pcid) from sj_etzqfz_xwpd_gdz where etid='c1203'");
            Assert.Equal("200", Code("action=gdzxdRead&pcid=" + gdz));
            Assert.Equal("未发卡", (string)Chh("action=gdzRead&etid=c1203&pcid=" + gdz)["data"]["kh"]);
        }

        [Fact]
        public void McHatTakesAnEmptyPartScoreAndTheUnitGivenAsPcdw()
        {
            SaveChild("c1205", "2022-03-15", "2022-04-01");
            // jf_gj is sent empty, and the unit is passed as pcdw instead of pcdwid.
            Assert.Equal("200", Code("action=SaveAssessment&etid=c1205&rq=2024-05-01&jf_gj=&jf_jw=2&zjf=4&pcdw=3301001"));
            // The empty part score is stored as 0. pcdw holds the unit name, not the 3301001 code
            // that was sent.
            Assert.Equal("0|市妇幼保健院", Single("select jf_gj || '|' || pcdw from sj_etzqfz_xwpd_gdz where etid='c1205'"));
        }

        /// <summary>
        /// Every list, search and analysis query must answer 200. This includes queries with
        /// etid=none, where no child matches.
        /// </summary>
        [Theory]
        [InlineData("action=shllxmList&page=1&fz=1&yl1=30")]
        [InlineData("action=GetCriteriaList&wd=v1&lb=1")]
        [InlineData("action=GetDispatchCodeGrid&page=1&lb=qz")]
        [InlineData("action=xxzaTmtree")]
        [InlineData("action=jmyyewjSearch&page=1&lx=etcx&etid=none")]
        [InlineData("action=smxgSearch&page=1&lx=etcx&etid=none")]
        [InlineData("action=llfzSearch&page=1&lx=wjcx")]
        [InlineData("action=gdzXdSearch&page=1&lx=etcx&etid=none")]
        [InlineData("action=gdzGrid&page=1&etid=none")]
        [InlineData("action=AnalyzeEvaluation&yl=95&qtgl_zf=40&cjfy_zf=28&btg_zf=50&xxnl_zf=16")]
        public void EachBehaviourListAnswers(string query)
        {
            Assert.Equal("200", Code(query));
        }
    }
}
