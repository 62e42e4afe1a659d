/*
 * Drives the kindergarten module through the sj_etbj_jtet handler, with direct selects checking
 * what landed in the tables. Kindergartens and their yearly classes are created, children are
 * enrolled and moved, pupil and staff exams are saved, and reports are built. J sends a query
 * after the Operator prefix, and Code reduces the answer to "200" or the server message, so a
 * failing assert shows the reason. KindergartenReportTests reuses J and Code through the using
 * static import and builds one shared kindergarten on first use. Both classes sit in the same
 * xUnit collection, so their tests run one after another rather than in parallel.
 */
using System;
using System.Linq;
using JDBGeneral;
using Newtonsoft.Json.Linq;
using Xunit;
using static AppEtbj.Tests.KindergartenTests;
using static AppEtbj.Tests.Pages;

namespace AppEtbj.Tests
{
    /// <summary>
    /// Shared with KindergartenReportTests, so no two kindergarten-creating tests overlap; the
    /// deleted-code check compares ids handed out back to back.
    /// </summary>
    [Collection("Kindergarten codes are handed out one at a time")]
    public class KindergartenTests
    {
        /// <summary>
        /// Every call goes to the sj_etbj_jtet handler, with the query appended to Operator after
        /// '&amp;'.
        /// </summary>
        internal static JObject J(string query)
        {
            return Json("sj_etbj_jtet", Operator + "&" + query);
        }

        internal static string Code(string query)
        {
            JObject answer = J(query);
            // Returns "200" on success and the msg otherwise, so Assert.Equal("200", ...) fails
            // showing the server's own message.
            return (string)answer["code"] == "200" ? "200" : (string)answer["msg"];
        }

        /// <summary>
        /// Saves a kindergarten of lb tyjggl with fixed region ids and returns the yeyid of the
        /// live row with that name. Each test uses its own name so the select finds one row.
        /// </summary>
        private static string NewKindergarten(string mc)
        {
            Assert.Equal("200", Code("action=TyyglSave&lb=tyjggl&gsd_dqid=330100&gsd_arrdqid=330100&xdz_arrdqid=330100&bjsmj=120.5&bans=4&mc=" + U(mc) + "&wsbjhgdw=" + U("是")));
            return (string)Single("select yeyid from sj_jtet_yey where zt=0 and mc='" + mc + "'");
        }

        /// <summary>
        /// Finds the class of the given lb, such as 小班, among the classes yeyBjbuild made for the
        /// kindergarten.
        /// </summary>
        private static string ClassOf(string yeyid, string lb)
        {
            return (string)Single("select bjid from sj_jtet_bj where yeyid='" + yeyid + "' and lb='" + lb + "'");
        }

        /// <summary>
        /// Saves the child with fixed dates, enrols it into bjid for autumn 2026 and returns the
        /// child's live enrolment id.
        /// </summary>
        private static string Enrol(string etid, string bjid)
        {
            Assert.Equal("200", SaveChild(etid, "2021-03-15", "2021-04-01"));
            Assert.Equal("200", Code("action=xjxxSave&etid=" + etid + "&bjid=" + bjid + "&nf=2026&jj=" + U("秋季") + "&xq=" + U("下学期") + "&xm=" + U("幼儿" + etid)
                + "&xb=1&csrq=2021-03-15&rysj=2026-09-01&rylx=" + U("新生入园") + "&bjxh=01"));
            return (string)Single("select xjid from sj_jtet_xj where zt=0 and etid='" + etid + "'");
        }

        [Fact]
        public void KindergartensAreSavedListedAndDeletedAndADeletedCodeIsNotHandedOutAgain()
        {
            string spare = NewKindergarten("园K13a");
            Assert.Equal("200", Code("action=tyyRead&yeyid=" + spare));
            // Deleting sets zt to 1 and keeps the row; the next kindergarten must still get a
            // different yeyid.
            Assert.Equal("200", Code("action=tyyglDelete&yeyid=" + spare));
            Assert.Equal(1, Convert.ToInt32(Single("select zt from sj_jtet_yey where yeyid='" + spare + "'")));
            Assert.NotEqual(spare, NewKindergarten("园K13b"));
            Assert.Equal("200", Code("action=yeyList&nf=2026"));
            // A school is saved through the same action with lb=zxxx and a finer gsd_dqid, then
            // listed by zxxxList.
            Assert.Equal("200", Code("action=TyyglSave&lb=zxxx&gsd_dqid=330100001&mc=" + U("中心学校K13")));
            Assert.Equal("200", Code("action=zxxxList"));
        }

        [Fact]
        public void AnOperatorWhoMayOnlyBrowseCannotDeleteExamsOrKindergartensNorAddStaffExams()
        {
            // Operator 1002 gets only browse rights on the exam and kindergarten tables and no
            // rights row at all for sj_etbj_jtet_jstj. On conflict lets the operator insert pass
            // when the row already exists.
            DbHelper.ExecuteSql("insert into dm_xtgl_czy (czyid,yhid,dwid,xm,mc,ryid,lxdh) values ('1002','1','3301001','只读','ro','1002','') on conflict do nothing;"
                + " insert into dm_xtgl_czyqx (yhid,czyid,bm,czfs) values ('1','1002','sj_etbj_jtet_rytj','browse'),('1','1002','sj_jtet_yey','browse');"
                + " insert into sj_jtet_kb_ettj (sjid,yhid,dwid,etid,zt) values ('k13e1','1','3301001','k1310',0); insert into sj_jtet_yey (yeyid,yhid,dwid,mc,zt) values ('k13y1','1','3301001','园K13y1',0)");
            // This prefix takes the place of Operator, so these calls go to Json directly as
            // operator 1002.
            string browser = "czyid=1002&czy_ksid=01&action=";
            Assert.Equal("没有sj_etbj_jtet_rytj的delete权限", (string)Json("sj_etbj_jtet", browser + "DeleteTjzl&etid=k1310&sjid=k13e1")["msg"]);
            Assert.Equal("没有sj_jtet_yey的delete权限", (string)Json("sj_etbj_jtet", browser + "tyyglDelete&yeyid=k13y1")["msg"]);
            Assert.Equal("没有sj_etbj_jtet_jstj的add权限", (string)Json("sj_etbj_jtet", browser + "JstjSave&nf=2026&yeyid=k13y1&xm=" + U("教师K戊"))["msg"]);
            // Both target rows keep zt=0, so the refused deletes changed nothing.
            Assert.Equal(0, Convert.ToInt32(Single("select zt from sj_jtet_kb_ettj where sjid='k13e1'")));
            Assert.Equal(0, Convert.ToInt32(Single("select zt from sj_jtet_yey where yeyid='k13y1'")));
        }

        [Fact]
        public void KindergartensAndStaffExamsOfAnotherUnitAreNotOverwritten()
        {
            // Both rows belong to dwid 'other', so saves naming their ids are refused with the
            // other-unit message. The selects afterwards confirm the stored names are unchanged.
            DbHelper.ExecuteSql("insert into sj_jtet_yey (yeyid,yhid,dwid,mc,zt) values ('k13y2','1','other','园K13y2',0); insert into sj_jtet_jstj (sjid,yhid,dwid,yeyid,xm,zt) values ('k13j2','1','other','k13y2','教师K丙',0)");
            Assert.Equal("非本单位数据不能修改！", Code("action=TyyglSave&lb=tyjggl&yeyid=k13y2&gsd_arrdqid=330100&mc=" + U("园K13z")));
            Assert.Equal("非本单位数据不能修改！", Code("action=JstjSave&sjid=k13j2&nf=2026&yeyid=k13y2&tjrq=2026-11-01&xm=" + U("教师K丁") + "&jcjg=" + U("合格")));
            Assert.Equal("园K13y2", Single("select mc from sj_jtet_yey where yeyid='k13y2'"));
            Assert.Equal("教师K丙", Single("select xm from sj_jtet_jstj where sjid='k13j2'"));
        }

        [Fact]
        public void ClassesArePlannedOnceAYearAndPupilsAreEnrolledListedAndMovedToAnotherKindergarten()
        {
            string y1 = NewKindergarten("园K13c"), y2 = NewKindergarten("园K13d");
            // Classes are built once per kindergarten and year, and a second build for y1 is
            // refused. Building y2 is needed as the target of the move below.
            Assert.Equal("200", Code("action=yeyBjbuild&yeyid=" + y1));
            Assert.Equal("200", Code("action=yeyBjbuild&yeyid=" + y2));
            Assert.StartsWith("当前年份已经存在班级信息", (string)J("action=yeyBjbuild&yeyid=" + y1)["msg"]);
            Assert.Equal("200", Code("action=bjlxList&yeyid=" + y1 + "&nf=2026&kxj=" + U("秋季")));
            string bjid = ClassOf(y1, "小班");
            // The class is switched with type=qy before any pupil is enrolled into it.
            Assert.Equal("200", Code("action=ToggleClassStatus&bjid=" + bjid + "&nf=2026&jj=" + U("秋季") + "&type=qy"));
            string x1 = Enrol("k1301", bjid), x2 = Enrol("k1302", bjid);
            Assert.Equal("200", Code("action=xjxxList&bjid=" + bjid));
            Assert.Equal("200", Code("action=xjxxRead&xjid=" + x1 + "&etid=k1301"));
            Assert.Equal("200", Code("action=QueryStudentRecords&nf=2026&jj=" + U("秋季") + "&yeyid=" + y1));
            // Moving x1 to y2 closes the old enrolment with zc=1 and the type as zcyy, and opens a
            // new one in y2's 中班 with zc=0, as the two selects check.
            Assert.Equal("200", Code("action=zyzbSave&xjid=" + x1 + "&etid=k1301&type=" + U("转园") + "&zr_yeyid=" + y2 + "&zr_nf=2026&zr_jj=" + U("秋季") + "&zr_bjmc=" + U("中班") + "&zr_bjbh=" + U("1班")));
            Assert.Equal("转园", (string)Single("select zcyy from sj_jtet_xj where zc=1 and xjid='" + x1 + "'"));
            Assert.Equal(0, Convert.ToInt32(Single("select zc from sj_jtet_xj where zt=0 and etid='k1301' and bjid='" + ClassOf(y2, "中班") + "'")));
            // Deleting an enrolment keeps the row with zt=1.
            Assert.Equal("200", Code("action=xjxxDelete&xjid=" + x2));
            Assert.Equal(1, Convert.ToInt32(Single("select zt from sj_jtet_xj where xjid='" + x2 + "'")));
            // For zr_nf=1999, y2 has no classes, so the move is refused.
            Assert.Equal("未找到对应年份幼儿园班级转园失败", (string)J("action=zyzbSave&xjid=" + x1 + "&etid=k1301&type=" + U("转园") + "&zr_yeyid=" + y2 + "&zr_nf=1999")["msg"]);
        }

        [Fact]
        public void PupilExamsAreSavedSearchedPrintedAndDeletedOncePerDay()
        {
            string y = NewKindergarten("园K13e");
            Assert.Equal("200", Code("action=yeyBjbuild&yeyid=" + y));
            Enrol("k1303", ClassOf(y, "小班"));
            string exam = "action=tjsjSave&etid=k1303&lb=" + U("入园体检") + "&tjrq=2026-09-01&nf=2026&jj=" + U("秋季") + "&yeyid=" + y
                + "&tz=18.5&sc=110.2&jcjg=" + U("未见异常") + "&jcys_zj=" + U("医生K") + "&jcdwid=3301001&pc_mc=" + U("4岁") + "&scrq=2026-09-01";
            Assert.Equal("200", Code(exam));
            // A second exam of the same child on the same tjrq is refused.
            Assert.Equal("该日已有检查记录存在!", (string)J(exam)["msg"]);
            string sjid = (string)Single("select sjid from sj_jtet_kb_ettj where zt=0 and etid='k1303'");
            Assert.Equal("200", Code("action=tjsjRead&etid=k1303&lb=" + U("入园体检") + "&sjid=" + sjid));
            // tjrq takes a range as two dates joined by a comma.
            Assert.Equal("200", Code("action=tjjlSearch&lb=" + U("入园体检") + "&nf=2026&tjrq=2026-09-01,2026-09-30"));
            Assert.Equal("200", Code("action=tjzlPrint&etid=k1303&lb=" + U("入园体检") + "&sjid=" + sjid));
            Assert.Equal("200", Code("action=DeleteTjzl&etid=k1303&lb=" + U("入园体检") + "&sjid=" + sjid));
            Assert.Equal(1, Convert.ToInt32(Single("select zt from sj_jtet_kb_ettj where sjid='" + sjid + "'")));
        }

        [Fact]
        public void ExamsOfAClassAreNumberedInTurnPastNine()
        {
            string y = NewKindergarten("园K13g");
            Assert.Equal("200", Code("action=yeyBjbuild&yeyid=" + y));
            string bjid = ClassOf(y, "小班");
            Enrol("k1304", bjid);
            // Inserts eight exams for the class with bjxh '01' to '08', built as '0' + n for n =
            // 1..8, without an etid.
            DbHelper.ExecuteSql("insert into sj_jtet_kb_ettj (sjid,yhid,bjid,bjxh,zt) values " + string.Join(",", Enumerable.Range(1, 8).Select(n => "('k13n" + n + "','1','" + bjid + "','0" + n + "',0)")));
            // Three saves on the 10th, 11th and 12th must continue after 08 as 09, 10, 11. So
            // numbering counts the class's exams from all children and pads only below ten.
            foreach (string day in new[] { "10", "11", "12" })
                Assert.Equal("200", Code("action=tjsjSave&etid=k1304&lb=" + U("在园体检") + "&tjrq=2026-10-" + day + "&nf=2026&jj=" + U("秋季") + "&yeyid=" + y + "&bjmc=" + bjid + "&tz=18.5&jcjg=" + U("未见异常") + "&jcys_zj=" + U("医生K") + "&jcdwid=3301001"));
            // Ordering by tjrq lines the numbers up with the order of the saves.
            Assert.Equal(new[] { "09", "10", "11" }, DbHelper.Query("select bjxh from sj_jtet_kb_ettj where etid='k1304' order by tjrq").Tables[0].Rows.Cast<System.Data.DataRow>().Select(r => (string)r[0]));
        }

        [Fact]
        public void StaffExamsAreSavedSearchedSummedAndDeleted()
        {
            string y = NewKindergarten("园K13f");
            // Two staff exams for the same kindergarten and date that differ only in name.
            foreach (string xm in new[] { "教师K甲", "教师K乙" })
                Assert.Equal("200", Code("action=JstjSave&nf=2026&yeyid=" + y + "&tjrq=2026-11-01&tjyy=3301001&tjys=1001&xm=" + U(xm) + "&xb=" + U("女")
                    + "&csrq=1990-05-01&gw=" + U("教师") + "&tgjc_xy1=120&hyjc_nzj=" + U("阴性") + "&hyjc_md=" + U("阳性") + "&jcjg=" + U("合格")));
            Assert.Equal("200", Code("action=jstjSearch&nf=2026&yeyid=" + y));
            // max(sjid) picks one of the two to read and delete.
            string sjid = (string)Single("select max(sjid) from sj_jtet_jstj where yeyid='" + y + "'");
            Assert.Equal("200", Code("action=jstjRead&sjid=" + sjid));
            Assert.Equal("200", Code("action=DiseaseAnalysis&nf=2026&yeyid=" + y));
            Assert.Equal("200", Code("action=DeleteJstj&sjid=" + sjid));
            Assert.Equal(1, Convert.ToInt32(Single("select zt from sj_jtet_jstj where sjid='" + sjid + "'")));
        }

        [Fact]
        public void GuidanceTextsAreListedMatchedAndRead()
        {
            // Only the answer code is checked; GetHealthItemGrid is asked for a fixed sjid.
            foreach (string action in new[] { "bjzdList", "matchZdlr", "JkzdTree", "GetHealthItemGrid&sjid=501" })
                Assert.Equal("200", Code("action=" + action));
        }
    }

    [Collection("Kindergarten codes are handed out one at a time")]
    public class KindergartenReportTests
    {
        /// <summary>
        /// Builds the shared data only when no kindergarten named 园K14 exists yet: one
        /// kindergarten, its classes, child k1401 in 小班, and one 在园体检 exam on 2026-10-10 with
        /// tgfypj 低体重. Later calls skip the block and just return the id, so every test here sees
        /// the same rows. Only the exam save is asserted.
        /// </summary>
        private static string Kindergarten()
        {
            string mc = "园K14";
            if (Single("select yeyid from sj_jtet_yey where mc='" + mc + "'") == null)
            {
                J("action=TyyglSave&lb=tyjggl&gsd_dqid=330100&gsd_arrdqid=330100&xdz_arrdqid=330100&bans=2&mc=" + U(mc));
                string y = (string)Single("select yeyid from sj_jtet_yey where mc='" + mc + "'");
                J("action=yeyBjbuild&yeyid=" + y);
                string bjid = (string)Single("select bjid from sj_jtet_bj where yeyid='" + y + "' and lb='" + "小班" + "'");
                SaveChild("k1401", "2021-03-15", "2021-04-01");
                J("action=xjxxSave&etid=k1401&bjid=" + bjid + "&nf=2026&jj=" + U("秋季") + "&xm=" + U("幼儿K14") + "&xb=1&csrq=2021-03-15&rysj=2026-09-01&rylx=" + U("新生入园"));
                Assert.Equal("200", Code("action=tjsjSave&etid=k1401&lb=" + U("在园体检") + "&tjrq=2026-10-10&nf=2026&jj=" + U("秋季") + "&yeyid=" + y + "&bjmc=" + bjid
                    + "&tz=18.5&sc=110.2&jcjg=" + U("未见异常") + "&jcys_zj=" + U("医生K") + "&jcdwid=3301001&tgfypj=" + U("低体重")));
            }
            return (string)Single("select yeyid from sj_jtet_yey where mc='" + mc + "'");
        }

        [Theory]
        [InlineData("tjbgdSearch&dqid=330100&tjrq=2026-10-01,2026-10-31")]
        [InlineData("tjtjbSearch&tjlb=在园体检&bh=1班&kh=1")]
        [InlineData("tjtjbSearch&tjlb=在园体检&pxfs=按幼儿园+班级+年龄")]
        [InlineData("QueryReport&ff=sc&nf=2026&sjly=在园体检&nl=7岁以下儿童&dqid=330100&hklb=bxian")]
        [InlineData("GetBasicListJson&bbnf=2026&sjly=在园体检&bblx=按幼儿园统计&hklb=bxian&nl=7岁以下儿童")]
        [InlineData("BuildSummaryGrid&ff=生成&bblx=nbb&nf=2026&sjly=在园体检")]
        [InlineData("QueryVisionHealth&ly=在园体检&nf=2026")]
        [InlineData("GetHealthExamReport&ly=在园体检&nf=2026&tjfs=按班级")]
        [InlineData("GetHealthExamReport&ly=在园体检&nf=2026")]
        [InlineData("yeytjfxbg&type=评价&nf=2026")]
        [InlineData("GetExamStatistics&tjlb=在园体检&nf=2026&tjrq=2026-10-01,2026-10-31&yey_gsdqid=330100")]
        [InlineData("readJtet&etid=k1401&lb=在园体检")]
        [InlineData("jdetListSearch&lx=ytjet_list&lb=在园体检")]
        [InlineData("tjListSearch&tjlb=在园体检&gsd_dqid=330100&tjrq=2026-10-01,2026-10-31")]
        [InlineData("tyySearch&gsd_dqid=330100")]
        public void ExamReportsAndStatisticsAnswerForAKindergarten(string query)
        {
            string y = Kindergarten();
            // Splits the data at its first '&' into the action and the rest, puts yeyid right
            // after the action and passes each remaining value through U. For
            // "tyySearch&gsd_dqid=330100" this sends action=tyySearch&yeyid=<y>&gsd_dqid= followed
            // by U("330100"). Each row needs an '&', since IndexOf gives -1 and Substring throws
            // otherwise, and a value must hold no '=' or '&'.
            int at = query.IndexOf('&');
            Assert.Equal("200", Code("action=" + query.Substring(0, at) + "&yeyid=" + y + "&" + string.Join("&", Array.ConvertAll(query.Substring(at + 1).Split('&'), p => p.Split('=')[0] + "=" + U(p.Split('=')[1])))));
        }

        [Fact]
        public void ExamReportsArePrintedForEachExamAndBadDataIsRefused()
        {
            string y = Kindergarten(), sjid = (string)Single("select sjid from sj_jtet_kb_ettj where etid='k1401' and yeyid='" + y + "'");
            // The fixture's exam must carry the bjid of 小班, the class it was saved with through
            // bjmc.
            Assert.Equal(Single("select bjid from sj_jtet_bj where yeyid='" + y + "' and lb='小班'"), Single("select bjid from sj_jtet_kb_ettj where sjid='" + sjid + "'"));
            // The batch print answers 200 even with one item naming sjid "none", while unparsable
            // data gives 400. Call returns raw text, hence Contains on the quoted code.
            Assert.Contains("\"200\"", Call("sj_etbj_jtet", Operator + "&action=tjbgdPrint&data=" + U("[{\"sjid\":\"" + sjid + "\",\"etid\":\"k1401\"},{\"sjid\":\"none\"}]")));
            Assert.Contains("\"400\"", Call("sj_etbj_jtet", Operator + "&action=tjbgdPrint&data=" + U("[{")));
        }

        [Fact]
        public void YearlyKindergartenReportsAreSavedEditedAndLocked()
        {
            string y = Kindergarten();
            // Saving first gives sj_jtet_bb_tynbb a row for this kindergarten and year, which is
            // read back below by yeyid.
            Assert.Equal("200", Code("action=tyglnbb&lx=save&bblb=tysqtmx&data=" + U("[{\"nf\":\"2026\",\"yeyid\":\"" + y + "\",\"yey_gsd_dqid\":\"330100\"}]")));
            JObject made = (JObject)J("action=tyglnbb&lx=sc&bblb=tysqtmx&nf=2026&gsd_dqid=330100")["data"];
            // In the generated b4 table, the kindergarten's b3_dqtj_sjrs is expected to be 1,
            // matching the fixture's single exam.
            Assert.Equal(1, (int)made["b4"]["rows"].Single(r => (string)r["yeyid"] == y)["b3_dqtj_sjrs"]);
            string sjid = (string)Single("select sjid from sj_jtet_bb_tynbb where yeyid='" + y + "'");
            Assert.Equal("200", Code("action=tyglnbb&lx=cx&bblb=tysqtmx&pxff=" + U("幼儿园编码") + "&nf=2026&gsd_dqid=330100"));
            // A query with lx=cx but no pxff is refused.
            Assert.Equal("请选择排序方法！", (string)J("action=tyglnbb&lx=cx&bblb=tysqtmx&nf=2026")["msg"]);
            // jbqk_bs can be changed one cell at a time, but b1_sd cannot: the call fails and the
            // stored value stays 0.
            Assert.Equal("200", Code("action=updateSingle&sjid=" + sjid + "&bblb=tysqtmx&column=jbqk_bs&value=4"));
            Assert.Equal("数据修改失败", (string)J("action=updateSingle&sjid=" + sjid + "&bblb=tysqtmx&column=b1_sd&value=1")["msg"]);
            Assert.Equal(0, Convert.ToInt32(Single("select b1_sd from sj_jtet_bb_tynbb where sjid='" + sjid + "'")));
            // The lock is sent with bblb tyyjbqk against the same sjid, after which updateSingle
            // answers with the locked message.
            Assert.Equal("200", Code("action=tyglnbb&lx=lock&bblb=tyyjbqk&data=" + U("[{\"sjid\":\"" + sjid + "\"}]")));
            Assert.Contains("已锁定", (string)J("action=updateSingle&sjid=" + sjid + "&bblb=tyyjbqk&column=jbqk_bs&value=5")["msg"]);
            // A save with fg set to 是 still writes b1_xxdz into the locked row, as the select
            // after it shows.
            Assert.Equal("200", Code("action=tyglnbb&lx=save&bblb=tyyjbqk&fg=" + U("是") + "&data=" + U("[{\"nf\":\"2026\",\"yeyid\":\"" + y + "\",\"yey_gsd_dqid\":\"330100\",\"b1_xxdz\":\"x\"}]")));
            Assert.Equal("x", Single("select b1_xxdz from sj_jtet_bb_tynbb where sjid='" + sjid + "'"));
        }

        [Fact]
        public void YearlyKindergartenReportsSumTheHeadcountRowsOfAnAgeBand()
        {
            string y = Kindergarten();
            // Two headcount rows for year 2030, age band '3-4', with yjrs 3 and 4, inserted
            // directly.
            DbHelper.ExecuteSql("insert into sj_etbj_bb_jbqd (sjid,yhid,nf,ss,hklb,ywlb,yjrs,zt) values ('k14q1','1','2030','3-4','all','在园体检',3,0),('k14q2','1','2030','3-4','all','在园体检',4,0)");
            JObject made = (JObject)J("action=tyglnbb&lx=sc&bblb=tysqtmx&nf=2030&gsd_dqid=330100")["data"];
            // The generated b1 row for the kindergarten sums them: 3 + 4 = 7 in jbqk_ets_34.
            Assert.Equal(7, (int)made["b1"]["rows"].Single(r => (string)r["yeyid"] == y)["jbqk_ets_34"]);
        }
    }
}
