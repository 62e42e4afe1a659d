/*
 * Tests save, read, list and delete the developmental screening records of a child: newborn and
 * infant checklists, DDST, intelligence tests, yearly lists, Gesell and behaviour screenings,
 * along with an adult reserve-list record. Most record kinds go through SaveReadListDelete. It
 * saves a record, takes the child's largest pcid in the record's table as the new record, reads it
 * with that pcid, lists, deletes, and checks the soft-delete flag and the refusal of an empty
 * pcid. The remaining checks cover item rows stored only when marked, which record a grid picks
 * when several kinds share a table, and a save refused for a record that belongs to another unit.
 */
using System;
using JDBGeneral;
using Xunit;
using static AppEtbj.Tests.Pages;

namespace AppEtbj.Tests
{
    public class DevelopmentTests
    {
        /// <summary>
        /// Returns only the reply code, for checks that need nothing else.
        /// </summary>
        private static string Code(string query)
        {
            return (string)Chh(query)["code"];
        }

        /// <summary>
        /// Saves one record with two items, reads and lists it, deletes it, and checks the record is marked deleted.
        /// </summary>
        private static void SaveReadListDelete(string etid, string table, string save, string read, string grid, string delete)
        {
            Assert.Equal("200", Code(save));
            // Taking max(pcid) assumes that the newest save has the largest pcid even when the
            // table already holds earlier rows of the child, as happens when sj_etzqfz_pcxm is
            // used twice in the first test.
            string pcid = (string)Single("select max(pcid) from " + table + " where etid='" + etid + "'");
            Assert.NotNull(pcid);
            var record = Chh(read + "&etid=" + etid + "&pcid=" + pcid);
            Assert.Equal("200", (string)record["code"]);
            // A child saved through SaveChild without a card is read back with kh 未发卡.
            Assert.Equal("未发卡", (string)record["data"]["kh"]);
            Assert.Equal("200", Code(grid));
            Assert.Equal("200", Code(delete + "&pcid=" + pcid));
            // The delete only sets zt to 1, so the row can still be selected by its pcid.
            Assert.Equal(1, Convert.ToInt32(Single("select zt from " + table + " where pcid='" + pcid + "'")));
            // An empty pcid must be refused with this message rather than deleting anything.
            Assert.Equal("数据删除失败，参数错误", (string)Chh(delete + "&pcid=")["msg"]);
        }

        [Fact]
        public void NewbornAndInfantChecklistsAreSavedReadListedAndDeleted()
        {
            SaveChild("c1101", "2025-03-15", "2025-04-01");
            SaveReadListDelete("c1101", "sj_etzqfz_pcxm", "action=xsesjSave&etid=c1101&rq=2025-04-10&pcjl=1&pcys=1001&pcdw=3301001&zjf=37&data="
                + U("[{\"sjid\":\"\",\"xh\":1,\"dm\":\"n1\",\"lb\":\"行为能力\",\"mc\":\"对光习惯形成\",\"jg\":\"2\",\"pf\":2,\"ypc\":true},{\"sjid\":\"\",\"xh\":2,\"dm\":\"n2\",\"lb\":\"行为能力\",\"mc\":\"对声音习惯形成\",\"jg\":\"1\",\"pf\":1,\"ypc\":false}]"),
                "action=xsesjRead", "action=xsesjGrid&etid=c1101", "action=xsesjDelete");
            SaveReadListDelete("c1101", "sj_etzqfz_pcxm", "action=xsesj20xSave&etid=c1101&rq=2025-09-20&data="
                + U("[{\"sjid\":\"\",\"xh\":1,\"dm\":\"x1\",\"mc\":\"视觉追物\",\"ypc\":1,\"jg\":\"正常\",\"jl\":\"正常\",\"ycqk\":\"\"},{\"sjid\":\"\",\"xh\":2,\"dm\":\"x2\",\"mc\":\"竖头\",\"ypc\":false,\"jg\":\"正常\",\"jl\":\"正常\",\"ycqk\":\"\"}]"),
                "action=xsesj20xRead", "action=xsesj20xGrid&etid=c1101", "action=xsesj20xDelete");
            // The filter keeps only item rows marked ypc=1 and belonging to c1101's screenings.
            string ofC1101 = " where ypc=1 and pcid in (select pcid from sj_etzqfz_pcxm where etid='c1101')";
            // n1 is sent with ypc true and n2 with false, while x1 is sent with ypc 1 and x2 with
            // false. Both forms of "checked" are therefore stored and the unchecked ones are not,
            // giving n1|x1.
            Assert.Equal("n1|x1", Single("select (select string_agg(dm, ',') from sj_etzqfz_sjxt_nbna_pcmx" + ofC1101 + ") || '|' || (select string_agg(dm, ',') from sj_etzqfz_sjxt_20xmx" + ofC1101 + ")"));
            SaveReadListDelete("c1101", "sj_etzqfz_sjxt_exlb", "action=xsesjExlbSave&etid=c1101&rq=2025-09-20&pcdw=3301001&sg=68.5&tz=8.2&dyd_zl=6&dyd_fys=98&zl=5.7&fys=93&pj_zl=" + U("正常"),
                "action=xsesjExlbRead", "action=xsesjExlbGrid&rq=2025-01-01,2025-12-31", "action=xsesjExlbDelete");
            // These two saves have empty item lists and only add new screening records: an NBNA on
            // 2025-04-10 and a 20-item one on 2025-09-20.
            Code("action=xsesjSave&etid=c1101&rq=2025-04-10&data=[]");
            Code("action=xsesj20xSave&etid=c1101&rq=2025-09-20&data=[]");
            Assert.Single(Chh("action=xsesjGrid&etid=c1101")["data"]);     // the latest NBNA, though a later record of another kind exists
            // After a later NBNA on 2025-12-01, the 20-item query with type 查询 must still count
            // only one record of its own kind.
            Code("action=xsesjSave&etid=c1101&rq=2025-12-01&data=[]");
            Assert.Equal(1, (int)Chh("action=xsesj20xGrid&type=" + U("查询") + "&etid=c1101")["data"]["total"]);
        }

        [Fact]
        public void ADdstWithItsItemsIsSavedReadAndDeleted()
        {
            SaveChild("c1102", "2025-03-15", "2025-04-01");
            SaveReadListDelete("c1102", "sj_etzqfz_ddst", "action=xseDdstSave&etid=c1102&rq=2025-09-20&pcjl=1&data="
                + U("[{\"sjid\":\"\",\"xh\":1,\"lbdm\":\"01\",\"lbmc\":\"个人-社会\",\"mc\":\"逗笑\",\"tg25\":\"1\",\"tg90\":\"2\",\"pcjg\":\"P\",\"jgdm\":\"1\",\"fych\":\"false\"},{\"sjid\":\"\",\"xh\":2,\"lbdm\":\"02\",\"lbmc\":\"精细动作\",\"mc\":\"抓握\",\"tg25\":\"2\",\"tg90\":\"4\",\"pcjg\":\"P\",\"jgdm\":\"1\",\"fych\":\"false\"}]"),
                "action=xsesDdstRead", "action=xseDdstGrid&etid=c1102", "action=xseDdstDelete");
            Assert.Equal("200", Code("action=dfzbChart"));
            Assert.Equal("200", Code("action=bzxlbTree"));
            Assert.Equal("200", Code("action=bjzdTree&yl=6"));
        }

        [Fact]
        public void IntelligenceTestsYearlyListsAndGesellAreSavedReadAndDeleted()
        {
            SaveChild("c1103", "2023-01-10", "2023-02-01");
            string items = U("[{\"sjid\":\"\",\"th\":1,\"z1_da\":\"3\",\"z1_df\":\"1\",\"z2_da\":\"\",\"z2_df\":\"\",\"z3_da\":\"\",\"z3_df\":\"\",\"z4_da\":\"\",\"z4_df\":\"\",\"z5_da\":\"\",\"z5_df\":\"\",\"z6_da\":\"\",\"z6_df\":\"\"},"
                + "{\"sjid\":\"\",\"th\":2,\"z1_da\":\"2\",\"z1_df\":\"0\",\"z2_da\":\"\",\"z2_df\":\"\",\"z3_da\":\"\",\"z3_df\":\"\",\"z4_da\":\"\",\"z4_df\":\"\",\"z5_da\":\"\",\"z5_df\":\"\",\"z6_da\":\"\",\"z6_df\":\"\"}]");
            SaveReadListDelete("c1103", "sj_etzqfz_rwzc", "action=zlcyjdetSave&etid=c1103&rq=2026-12-01&zf=45&iq=105&bfdj=63.5&zldj=3&dl=A&data=" + items,
                "action=zlcyJdetRead", "action=zlcyJdetGrid&dl=A&zy=x", "action=zlcyjdetDelete");
            SaveReadListDelete("c1103", "sj_etzqfz_zlcy_etznfz", "action=SaveYearlyList&etid=c1103&rq=2026-12-01&sg=100.5&tz=15.2&dyd=45&zl=45.2&zs=96&pgwb=1&pgjg=" + U("正常"),
                "action=ReadZnfz", "action=GetZnfzGrid&rq=2026-01-01,2026-12-31", "action=znfzLbDelete");
            SaveReadListDelete("c1103", "sj_etzqfz_gesell", "action=gesellSave&etid=c1103&rq=2026-12-01&dyd_zl=26&dyd_fzs=100&wb=1&data="
                + U("[{\"sdid\":\"\",\"dl\":\"1\",\"dldm\":\"dyd\",\"dlmc\":\"大运动\",\"yl\":\"6\",\"zl\":\"26\",\"hl\":\"\",\"qd\":\"1\"},{\"sdid\":\"\",\"dl\":\"2\",\"dldm\":\"yy\",\"dlmc\":\"语言\",\"yl\":\"6\",\"zl\":\"24\",\"hl\":\"\",\"qd\":\"\"}]")
                + "&dataMx=" + U("[{\"sjid\":\"\",\"xmid\":\"m1\",\"xh\":\"1\",\"xmmc\":\"独坐片刻\",\"jl\":\"+\",\"bz\":\"\"},{\"sjid\":\"\",\"xmid\":\"m2\",\"xh\":\"2\",\"xmmc\":\"爬\",\"jl\":\"+\",\"bz\":\"\"}]"),
                "action=gesellRead", "action=gesellGrid&rq=2025-01-01,2026-12-31", "action=gesellDelete");
            // The Gesell detail items are stored under the record's pcid, in xh order.
            Assert.Equal("m1|m2", Single("select string_agg(xmid, '|' order by xh) from sj_etzqfz_gesell_mx where pcid=(select max(pcid) from sj_etzqfz_gesell where etid='c1103')"));
            // The record is moved to unit 3301002, so the edit below, which names its pcid, is
            // refused with 400 and the record's rq stays 2026-12-01.
            DbHelper.ExecuteSql("update sj_etzqfz_gesell set dwid='3301002' where etid='c1103'");
            string pcid = (string)Single("select max(pcid) from sj_etzqfz_gesell where etid='c1103'");
            Assert.Equal("400", Code("action=gesellSave&pcid=" + pcid + "&etid=c1103&rq=2026-12-02&data=[]&dataMx=[]"));
            Assert.Equal("2026-12-01", Single("select to_char(rq,'YYYY-MM-DD') from sj_etzqfz_gesell where pcid='" + pcid + "'"));
        }

        [Fact]
        public void DdzGridListsTheLatestScreeningOfTheKindAsked()
        {
            SaveChild("c1104", "2016-05-10", "2016-06-01");
            Assert.Equal("200", Code("action=ddzSave&etid=c1104&rq=2024-05-01&pcdm=etzqfz_xwpd_ddz_asq&data=[]"));
            Assert.Equal("200", Code("action=ddzSave&etid=c1104&rq=2024-06-01&pcdm=etzqfz_xwpd_ddz_cbcl&data=[]"));
            // Two behaviour screenings of different pcdm kinds exist, and filtering by the asq
            // kind counts one.
            Assert.Equal(1, (int)Chh("action=ddzGrid&type=" + U("查询") + "&etid=c1104&pcdm=etzqfz_xwpd_ddz_asq")["data"]["total"]);
            // max(pcid) here is the cbcl screening saved second, and ddzRead still reports the
            // child's card state.
            Assert.Equal("未发卡", (string)Chh("action=ddzRead&etid=c1104&pcid=" + (string)Single("select max(pcid) from sj_etzqfz_pcxm where etid='c1104'"))["data"]["kh"]);
        }

        [Fact]
        public void AnAdultOnTheReserveListIsSavedReadAndDeleted()
        {
            string items = U("[{\"sjid\":\"\",\"th\":1,\"z1_da\":\"3\",\"z1_df\":\"1\",\"z2_da\":\"\",\"z2_df\":\"\",\"z3_da\":\"\",\"z3_df\":\"\",\"z4_da\":\"\",\"z4_df\":\"\",\"z5_da\":\"\",\"z5_df\":\"\",\"z6_da\":\"\",\"z6_df\":\"\"}]");
            // This person is not a registered child, so no etid is sent, and the record is found
            // afterwards by xm.
            Assert.Equal("200", Code("action=zlcyQtrySave&xm=" + U("备查甲") + "&xb=1&csrq=1990-05-01&rq=2026-12-05&zf=60&iq=118&whcd=" + U("本科") + "&data=" + items));
            string pcid = (string)Single("select pcid from sj_etzqfz_rwzc where xm='备查甲'");
            Assert.Equal("200", Code("action=zlcyQtryRead&pcid=" + pcid));
            Assert.Equal("200", Code("action=GetTaskGrid&xb=1&whcd=" + U("本科")));
            Assert.Equal("200", Code("action=zlcyQtryDelete&pcid=" + pcid));
        }

        [Theory]
        [InlineData("action=GetAnalysisReportList&dwid=3301001&qsrq=2026-11-01")]
        [InlineData("action=GetAnalysisReportView&yyfxid=none")]
        public void EachAnalysisReportReadAnswers(string query)
        {
            // Both report queries only have to answer 200, including the one whose yyfxid is none.
            Assert.Equal("200", Code(query));
        }
    }
}
