/*
 * Drives the child-health request handler end to end for high-risk children. Most tests save a
 * child, send handler actions as query strings, and check the answer code, message or total. They
 * then select from the database directly to confirm what was stored. NewCase is the shared setup:
 * it saves a child and a first risk record and returns the id of the open sj_etbj_gweza row, which
 * later actions such as SaveGwys, SaveSfjl and SaveZzgl take as gwezaid. Each test uses its own
 * child ids so that the direct selects find only that test's rows.
 */
using System;
using JDBGeneral;
using Xunit;
using static AppEtbj.Tests.Pages;

namespace AppEtbj.Tests
{
    public class HighRiskTests
    {
        /// <summary>
        /// Keeps only the code field of the answer, so asserts compare against "200" or "400";
        /// tests that need the message read it from the answer separately.
        /// </summary>
        private static string Code(string query)
        {
            return (string)Chh(query)["code"];
        }

        /// <summary>
        /// Saves the child with fixed birth and registration dates, then saves a first risk record
        /// of class Ⅰ with the given factor and asserts 200. Returns the gwezaid of the row for
        /// this etid with zt=0, so the etid must not have another open row.
        /// </summary>
        private static string NewCase(string etid, string gwys)
        {
            SaveChild(etid, "2024-03-15", "2024-04-01");
            Assert.Equal("200", Code("action=SaveGweda&etid=" + etid + "&jdrq=2024-09-15&jdys=1001&jddwid=3301001&glys=1001&dqgljgid=3301001&fxsj=2024-09-15&fxdwid=3301001&fxys=1001"
                + "&yslb=" + U("Ⅰ类") + "&gwys=" + U(gwys) + "&dqgljb=" + U("市地州级") + "&zhg=" + U("存在")));
            return (string)Single("select gwezaid from sj_etbj_gweza where etid='" + etid + "' and zt=0");
        }

        [Fact]
        public void ACaseGetsRiskFactorsOfTheRightClassAndIsClosedOnce()
        {
            string g = NewCase("c801", "早产");
            // Adds a class Ⅱ factor to a case opened with a class Ⅰ factor; the next assert
            // expects the case's gwlb to follow the added class and the factor row to carry the
            // code etbj_gweza_gwys_ii.
            Assert.Equal("200", Code("action=SaveGwys&gwezaid=" + g + "&fxsj=2024-11-01&fxdwid=3301001&fxys=1001&bz=n&yslb=" + U("Ⅱ类") + "&gwys=" + U("黄疸") + "&zhg=" + U("存在")));
            Assert.Equal("Ⅱ类|etbj_gweza_gwys_ii", Single("select gweza.gwlb || '|' || gwys.zdlbdm from sj_etbj_gweza gweza join sj_etbj_gweza_gwys gwys on gwys.gwezaid=gweza.gwezaid and gwys.gwys like '%黄疸%' where gweza.gwezaid='" + g + "'"));
            Assert.Equal(1, (int)Chh("action=QueryRecords&page=1&pageSize=10&xm=" + U("儿童c801") + "&gwys=" + U("黄疸"))["data"]["total"]);
            // Two factors: the one saved by NewCase plus the one added above.
            Assert.Equal(2, (int)Chh("action=readGygwysList&gwezaid=" + g)["data"]["total"]);
            Assert.Equal("200", Code("action=readGygwexx&etid=c801&gwezaid=" + g));
            // Picks the factor with the greatest sjid for reading and closing.
            string f = (string)Single("select max(sjid) from sj_etbj_gweza_gwys where gwezaid='" + g + "'");
            Assert.Equal("200", Code("action=ReadRiskFactor&sjid=" + f));
            // Through Msg with true, both close calls are expected to be refused with the
            // edit-permission message naming their table. The same calls succeed through Chh just
            // below, so the refusals left the rows open.
            Assert.Equal("没有sj_etbj_gweza_gwys的edit权限", Msg(true, "ChildHealthHandler", "action=CloseRiskFactor&sjid=" + f + "&jayy=" + U("已好转")));
            Assert.Equal("没有sj_etbj_gweza的edit权限", Msg(true, "ChildHealthHandler", "action=CloseHighRiskCase&gwezaid=" + g + "&jayy=" + U("已恢复正常")));
            Assert.Equal("200", Code("action=CloseRiskFactor&sjid=" + f + "&jayy=" + U("已好转")));
            // Once the factor is closed, deleting it is refused, and the test checks the message
            // rather than the code.
            Assert.Equal("高危因素已结案，不能删除", (string)Chh("action=gwyssDelete&sjid=" + f)["msg"]);
            Assert.Equal("200", Code("action=CloseHighRiskCase&gwezaid=" + g + "&jayy=" + U("已恢复正常")));
            // Closing is one-shot: repeating the call on the already closed case answers 400.
            Assert.Equal("400", Code("action=CloseHighRiskCase&gwezaid=" + g + "&jayy=" + U("已恢复正常")));
        }

        [Fact]
        public void FollowUpsOfACaseAreSavedOnceADayListedReadAndDeleted()
        {
            string g = NewCase("c802", "早产");
            string sf = "action=SaveSfjl&etid=c802&gwezaid=" + g + "&rq=2024-11-20&sfdwid=3301001&sfys=1001&tz=7.5&sc=68.2&xss=12&lrr=1001&yyrq=2027-06-20&za_yybl=1&sffs=" + U("门诊") + "&zhg=" + U("好转");
            Assert.Equal("200", Code(sf));
            // The same follow-up on the same date is refused with 400. Changing only rq to another
            // date is accepted, which gives the two rows counted next.
            Assert.Equal("400", Code(sf));
            Assert.Equal("200", Code(sf.Replace("2024-11-20", "2024-12-01")));
            Assert.Equal(2, (int)Chh("action=sfList&gwezaid=" + g + "&page=1")["data"]["total"]);
            // An etid with no follow-ups gives a total of 0, not an error.
            Assert.Equal(0, (int)Chh("action=sfList&etid=c802x&page=1")["data"]["total"]);
            Assert.Equal("200", Code("action=SaveGwys&gwezaid=" + g + "&fxsj=2024-11-01&fxdwid=3301001&fxys=1001&bz=n&yslb=" + U("Ⅱ类") + "&gwys=" + U("黄疸") + "&zhg=" + U("存在")));
            // Both follow-ups are counted under the 黄疸 filter, although the factor was added after
            // they were saved, so the filter is met through the case's factors.
            Assert.Equal(2, (int)Chh("action=QueryExamFollowUps&page=1&pageSize=10&xm=" + U("儿童c802") + "&gwys=" + U("黄疸"))["data"]["total"]);
            string s = (string)Single("select max(sjid) from sj_etbj_gweza_sfjl where gwezaid='" + g + "'");
            Assert.Equal("200", Code("action=readSfjl&etid=c802&lx=gwesf&sjid=" + s));
            Assert.Equal("200", Code("action=gwsfDelete&etid=c802&sjid=" + s + "&lx=gwesf"));
            // Deleting the case keeps the row and only turns its zt to 1, as the select below
            // checks.
            Assert.Equal("200", Code("action=DeleteGyGwedaZa&gwezaid=" + g));
            Assert.Equal(1, Convert.ToInt32(Single("select zt from sj_etbj_gweza where gwezaid='" + g + "'")));
        }

        [Fact]
        public void AnAppointmentNoticeIsDeletedAndDeletingAMissingFollowUpIsRefused()
        {
            SaveChild("c809", "2024-03-15", "2024-04-01");
            // The notice row is inserted directly with zt=0, so this test does not depend on any
            // save action for it.
            DbHelper.ExecuteSql("insert into sj_etbj_yytz (sjid,yhid,etid,dwid,zt) values ('t809','1','c809','3301001',0)");
            // lx picks what is deleted: yytz here for the notice, gwesf for follow-ups as in the
            // test above.
            Assert.Equal("200", Code("action=gwsfDelete&etid=c809&sjid=t809&lx=yytz"));
            Assert.Equal(1, Convert.ToInt32(Single("select zt from sj_etbj_yytz where sjid='t809'")));
            // An sjid with no row gives the not-found message instead of a code.
            Assert.Equal("数据删除失败，未找到该数据", (string)Chh("action=gwsfDelete&etid=c809&sjid=t809x&lx=gwesf")["msg"]);
        }

        [Fact]
        public void AReferralIsReviewedReceivedAndReturnedOnce()
        {
            string g = NewCase("c803", "发育迟缓");
            Assert.Equal("200", Code("action=SaveZzgl&etid=c803&gwezaid=" + g + "&zzlx=zz&zcrq=2024-12-01&zr_jgid=3301001&zzys=1001&zc_zz=" + U("发育迟缓")));
            // A second referral for the same case is refused, even with another date and without
            // zc_zz.
            Assert.Equal("400", Code("action=SaveZzgl&etid=c803&gwezaid=" + g + "&zzlx=zz&zcrq=2024-12-02&zr_jgid=3301001&zzys=1001"));
            string z = (string)Single("select sjid from sj_etbj_gweza_zzd where gwezaid='" + g + "'");
            // The three steps sh, jz and zh are sent in that order against the same referral, each
            // with its own date and doctor fields; the last leaves zh=1 on the row.
            string a = "action=zzAuciton&gwezaid=" + g + "&sjid=" + z;
            Assert.Equal("200", Code(a + "&czlx=sh&zr_qr=1&zr_shsj=2024-12-02&zr_shys=1001"));
            Assert.Equal("200", Code(a + "&czlx=jz&zr_js=1&zr_jsrq=2024-12-03&zr_jsys=1001"));
            Assert.Equal("200", Code(a + "&czlx=zh&zh=1&zh_rq=2024-12-20&zh_zzys=1001&zzdja=" + U("是")));
            Assert.Equal(1, Convert.ToInt32(Single("select zh from sj_etbj_gweza_zzd where sjid='" + z + "'")));
            Assert.Equal("200", Code("action=readZzgl&etid=c803&gwezaid=" + g));
            Assert.Equal("200", Code("action=SaveGwys&gwezaid=" + g + "&fxsj=2024-11-01&fxdwid=3301001&fxys=1001&bz=n&yslb=" + U("Ⅱ类") + "&gwys=" + U("黄疸") + "&zhg=" + U("存在")));
            Assert.Equal(1, (int)Chh("action=gweZzjlList&page=1&pageSize=10&xm=" + U("儿童c803") + "&gwys=" + U("黄疸"))["data"]["total"]);
            // GetZzdw is only checked for answering 200 with zzlx=zz.
            Assert.Equal("200", Code("action=GetZzdw&zzlx=zz"));
        }

        [Fact]
        public void ASpecialCaseGetsFollowUpsAndIsDeleted()
        {
            SaveChild("c804", "2024-03-15", "2024-04-01");
            DbHelper.ExecuteSql("insert into sj_etbj_bb_gweza (sjid,yhid,ja_dm,zt) values ('b804','1',0,0)");   // an open row of the high-risk report
            // SaveXyGweda writes a row in sj_etbj_za_gwe, and the asserts below expect its zaid to
            // equal the gwezaid of the child's sj_etbj_gweza row.
            Assert.Equal("200", Code("action=SaveXyGweda&etid=c804&jdrq=2026-12-05&jddwid=3301001&jdys=1001&scsj=2026-12-04&scdwid=3301001&scys=1001&hd_shts=3&gwfj_jb=2"
                + "&gwejd=" + U("高危儿立案") + "&zhg=" + U("存在") + "&gwys=" + U("肌张力异常")));
            string za = (string)Single("select zaid from sj_etbj_za_gwe where etid='c804'");
            Assert.Equal(za, Single("select gwezaid from sj_etbj_gweza where etid='c804'"));
            Assert.Equal("200", Code("action=readXygwexx&etid=c804&zaid=" + za));
            Assert.Equal("200", Code("action=getxygweZaid&etid=c804"));
            string fz = "action=SaveXyGwedaFz&etid=c804&zaid=" + za + "&fzrq=2026-12-06&fzdwid=3301001&fzys=1001&tz=9.5&sc=80.2&yyrq=2027-01-10&tgfypj=" + U("正常");
            Assert.Equal("200", Code(fz));
            Assert.Equal("200", Code(fz.Replace("2026-12-06", "2026-12-08")));
            // The two follow-ups dated 2026-12-06 and 2026-12-08 give a total of 2.
            Assert.Equal(2, (int)Chh("action=SaveXyGwedaFzList&zaid=" + za + "&page=1&rows=10")["data"]["total"]);
            string f = (string)Single("select max(fzid) from sj_etbj_za_gwefz where zaid='" + za + "'");
            Assert.Equal("200", Code("action=GetFollowUpRecord&etid=c804&zaid=" + za + "&fzid=" + f));
            Assert.Equal("200", Code("action=DeleteXyGwedaFz&zaid=" + za + "&fzid=" + f));
            // The follow-up is deleted first, then the row itself, which stays in place with zt=1.
            Assert.Equal("200", Code("action=DeleteXyGwedaZa&zaid=" + za));
            Assert.Equal(1, Convert.ToInt32(Single("select zt from sj_etbj_za_gwe where zaid='" + za + "'")));
            // An etid with no saved child is refused with the base-data error message.
            Assert.Equal("数据保存失败，儿童基础数据错误！", (string)Chh("action=SaveXyGweda&etid=c804x&jdrq=2026-12-05&jddwid=3301001&jdys=1001&gwfj_jb=2")["msg"]);
        }

        [Fact]
        public void ASpecialCaseAndItsFollowUpMarkAFindingAbnormalOnlyWhenTheFormSaysSo()
        {
            SaveChild("c807", "2024-03-15", "2024-04-01");
            Assert.Equal("200", Code("action=SaveXyGweda&etid=c807&jdrq=2026-12-05&jddwid=3301001&jdys=1001&scsj=2026-12-04&scdwid=3301001&scys=1001&hd_shts=3&gwfj_jb=2"
                + "&gwejd=" + U("高危儿立案") + "&zhg=" + U("存在") + "&gwys=" + U("肌张力异常") + "&lybsc_stjc_sfy_yc=" + U("是")));
            string za = (string)Single("select zaid from sj_etbj_za_gwe where etid='c807'");
            // Only the sfy flag was sent, as 是, giving "1|0". The follow-up below sends only tfy,
            // so its row reads "0|1": a flag is 1 only when its own field says 是 and 0 when it is
            // left out.
            Assert.Equal("1|0", Single("select lybsc_stjc_sfy_yc || '|' || lybsc_stjc_tfy_yc from sj_etbj_za_gwe where zaid='" + za + "'"));
            Assert.Equal("200", Code("action=SaveXyGwedaFz&etid=c807&zaid=" + za + "&fzrq=2026-12-06&fzdwid=3301001&fzys=1001&tz=9.5&sc=80.2&tgfypj=" + U("正常") + "&lybsc_stjc_tfy_yc=" + U("是")));
            Assert.Equal("0|1", Single("select lybsc_stjc_sfy_yc || '|' || lybsc_stjc_tfy_yc from sj_etbj_za_gwefz where zaid='" + za + "'"));
        }

        [Fact]
        public void ACheckupWithMalformationAndHeartDiseaseOpensOneMalformationCase()
        {
            SaveChild("c808", "2024-03-15", "2024-04-01");
            // jb_qt_mx carries two comma-separated values; the count below expects one jxe row in
            // sj_etbj_zae for the child, not one per value.
            Assert.Equal("200", Code("action=jkjcSave&etid=c808&rq=2025-01-20&tz=8.5&sc=72&jcdwid=3301001&jcysid=1001&tgfypj=" + U("正常") + "&jb_qt_mx=" + U("先天畸形,心血管疾病")));
            string tjid = (string)Single("select tjid from sj_etbj_jkjc where etid='c808'");
            Assert.Equal("200", Code("action=SaveGweza&tjid=" + tjid));
            Assert.Equal(1, Convert.ToInt32(Single("select count(*) from sj_etbj_zae where etid='c808' and lb='jxe'")));
        }

        [Fact]
        public void SaveGwezaOpensACaseFromACheckupAndGwetzAcitonEntersItInTheLedger()
        {
            SaveChild("c805", "2024-03-15", "2024-04-01");
            // The result of this save is not checked; the test needs only the tjid it writes.
            Chh("action=jkjcSave&etid=c805&rq=2025-01-20&tz=5&sc=72&jcdwid=3301001&jcysid=1001&tgfypj=" + U("低体重"));
            string tjid = (string)Single("select tjid from sj_etbj_jkjc where etid='c805'");
            DbHelper.ExecuteSql("update sj_etbj_gweza set ja=1 where etid='c805'");   // the case the checkup opened is closed
            // With the earlier case closed, SaveGweza must open a new row, which is found below by
            // zt=0 and ja=0.
            Assert.Equal("200", Code("action=SaveGweza&tjid=" + tjid));
            Assert.Equal("bxian", Single("select hklb from sj_etbj_gwetz where etid='c805'"));   // registered in the operator's own county
            string g = (string)Single("select gwezaid from sj_etbj_gweza where etid='c805' and zt=0 and ja=0");
            Assert.NotNull(g);
            // lrgl enters the new case with its own zabh and hklb.
            Assert.Equal("200", Code("action=gwetzAciton&czlx=lrgl&etid=c805&gwezaid=" + g + "&zabh=bh805&hklb=" + U("县内") + "&zhg=" + U("存在")));
            // A case opened through NewCase also gets hklb bxian in sj_etbj_gwetz.
            NewCase("c806", "早产");
            Assert.Equal("bxian", Single("select hklb from sj_etbj_gwetz where etid='c806'"));
        }

        [Fact]
        public void GetManagedListLeavesOutTheChildrenOfAnotherTenant()
        {
            NewCase("c809", "早产");
            // A child under yhid '2' gets the same name and an open case, so a name search that
            // ignored yhid would find two rows; Assert.Single demands exactly one, with etid c809.
            DbHelper.ExecuteSql("insert into sj_et_xse (etid,yhid,xm,zt) values ('c810','2','儿童c809',0); insert into sj_etbj_jbzl (etid,yhid,zt) values ('c810','2',0);"
                + " insert into sj_etbj_gweza (gwezaid,yhid,etid,zt,ja) values ('g810','2','c810',0,0)");
            Assert.Equal("c809", (string)Assert.Single(Chh("action=GetManagedList&page=1&pageSize=10&xm=" + U("儿童c809"))["data"]["rows"])["etid"]);
        }

        [Fact]
        public void MergeLedgerUnitsAsksForTheUnitToClose()
        {
            // Only tzdwid is sent, and the handler must answer by asking for the unit to be
            // closed.
            Assert.Equal("请选择被关停台账单位", (string)Chh("action=MergeLedgerUnits&tzdwid=3301001")["msg"]);
        }

        [Theory]
        [InlineData("action=QueryRecords&page=1&pageSize=10&dqlx=mq_hkdz&dqid=330100")]
        [InlineData("action=QueryRecords&page=1&pageSize=10&dqlx=gsd&dqid=330100")]
        [InlineData("action=QueryExamFollowUps&page=1&pageSize=10&dqlx=mq_hkdz&dqid=330100")]
        [InlineData("action=QueryExamFollowUps&page=1&pageSize=10&sfdwid=3301001&dqlx=gsd&dqid=330100")]
        [InlineData("action=QueryExamFollowUps&page=1&pageSize=10&hklb=%e5%8e%bf%e5%86%85&sffs=%e9%97%a8%e8%af%8a")]
        [InlineData("action=GetRecordList&gsd_arrdqid=330100&page=1&pageSize=10")]
        [InlineData("action=GetManagedList&page=1&pageSize=10&hklb=%e5%8e%bf%e5%86%85&gsdwid=3301001")]
        [InlineData("action=GetHighRiskList&page=1")]
        [InlineData("action=GetHighRiskCaseList&page=1")]
        [InlineData("action=gweZzjlList&page=1&pageSize=10&dqlx=mq_hkdz&dqid=330100")]
        [InlineData("action=GetHighRiskFollowUpList&page=1&dqlx=%e6%af%8d%e4%ba%b2%e6%88%b7%e5%8f%a3%e5%9c%b0%e5%9d%80&dqid=330100")]
        [InlineData("action=GetHighRiskFollowUpList&page=1&dqlx=%e6%88%b7%e5%8f%a3%e5%9c%b0&dqid=330100&hklb=%e5%8e%bf%e5%86%85")]
        [InlineData("action=yeyList")]
        public void EachHighRiskListAnswers(string query)
        {
            // Only the answer code is checked. Some data rows carry their values already
            // percent-encoded.
            Assert.Equal("200", Code(query));
        }
    }
}
