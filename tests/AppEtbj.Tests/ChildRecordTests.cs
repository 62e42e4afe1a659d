/*
 * Tests register, find, close, transfer, merge and annotate child records by sending action query
 * strings to Chh. The JSON replies are checked together with the rows each action writes or
 * soft-deletes. Nearly every test starts from its own SaveChild under a unique etid and then
 * asserts both the success replies and the refusals: 400 codes or specific msg texts for missing
 * fields, duplicates, closed records and unknown ids. Several tests confirm that a refused request
 * left the database unchanged, by reading the affected column or count afterwards.
 */
using System;
using System.Web;
using JDBGeneral;
using Newtonsoft.Json.Linq;
using Xunit;
using static AppEtbj.Tests.Pages;

namespace AppEtbj.Tests
{
    public class ChildRecordTests
    {
        [Fact]
        public void JbzlSaveRegistersAChildThatJbzlReadAndSearchChildrenFind()
        {
            Assert.Equal("200", Pages.SaveChild("c301", "2024-03-15", "2024-04-01"));
            object bjzh = Pages.Single("select bjzh from sj_etbj_jbzl where etid='c301'");
            // Registering the same etid a second time must succeed and keep the bjzh assigned on
            // the first save.
            Assert.Equal("200", Pages.SaveChild("c301", "2024-03-15", "2024-04-01"));
            Assert.Equal(bjzh, Pages.Single("select bjzh from sj_etbj_jbzl where etid='c301'"));
            // Registration also writes exactly one personal-information row under the child's grid
            // and one basic-condition row.
            Assert.Equal(1, Pages.Single("select count(*) from sj_fybj_grxx where grid=(select grid from sj_et_xse where etid='c301')"));
            Assert.Equal(1, Pages.Single("select count(*) from sj_et_xse_jbqk where etid='c301'"));
            Assert.Equal("儿童c301", (string)Chh("action=jbzlRead&etid=c301")["data"]["xm"]);
            // The same child has to be found by both search kinds, skcx and xsecx.
            Assert.Equal(1, (int)Chh("action=SearchChildren&lx=skcx&xm=" + U("儿童c301"))["data"]["total"]);
            Assert.Equal(1, (int)Chh("action=SearchChildren&lx=xsecx&xm=" + U("儿童c301"))["data"]["total"]);
            // jdrq is required; leaving it out is refused through msg before anything is stored.
            Assert.Equal("建档日期不能为空!", (string)Chh("action=jbzlSave&etid=c301x&xm=x&csrq=2024-03-15")["msg"]);
            // jkc301 is the archive number already held by c301. A new etid carrying it is
            // refused, and the next assertion shows that no child row was written.
            Assert.Equal("已存在该档案编号的儿童!", (string)Chh("action=jbzlSave&etid=c301y&xm=x&xb=1&csrq=2024-03-15&jdrq=2024-04-01&jkda_bh=jkc301")["msg"]);
            Assert.Equal(0, Pages.Single("select count(*) from sj_et_xse where etid='c301y'"));
        }

        [Fact]
        public void CalculateAgeAnswersTheAgeAtRegistrationAndRefusesABirthAfterIt()
        {
            var data = Chh("action=CalculateAge&csrq=2020-01-15&jdrq=2021-03-20")["data"];
            // The dates 2020-01-15 and 2021-03-20 span 14 whole months plus 5 days, giving 1 year
            // and 14 months. The days add up as 366 (2020 has a Feb 29) + 31 + 28 + 5 = 430, so
            // sznl reads 1岁2个月5天.
            Assert.Equal("1|14|430|1岁2个月5天", string.Join("|", data["year"], data["month"], data["day"], data["sznl"]));
            // A birth date one day after the registration date must not succeed.
            Assert.NotEqual("200", (string)Chh("action=CalculateAge&csrq=2021-03-21&jdrq=2021-03-20")["code"]);
        }

        [Fact]
        public void JazcActionClosesAndReopensAndDeleteJbzlRefusesAClosedChild()
        {
            Pages.SaveChild("c302", "2024-03-15", "2024-04-01");
            Assert.Equal("200", (string)Chh("action=jazcAction&etid=c302&type=" + U("结案") + "&jayy=" + U("满7岁"))["code"]);
            Assert.Equal(1, Convert.ToInt32(Pages.Single("select ja from sj_etbj_jbzl where etid='c302'")));
            // Closing an already closed child is refused with 400, and so is deleting a closed
            // child.
            Assert.Equal("400", (string)Chh("action=jazcAction&etid=c302&type=" + U("结案"))["code"]);
            Assert.Equal("400", (string)Chh("action=DeleteJbzl&etid=c302")["code"]);
            Assert.Equal("200", (string)Chh("action=jazcAction&etid=c302&type=" + U("取消结案"))["code"]);
            // Only after the close is undone does DeleteJbzl succeed, and it marks the row with zt
            // 1 instead of removing it.
            Assert.Equal("200", (string)Chh("action=DeleteJbzl&etid=c302")["code"]);
            Assert.Equal(1, Convert.ToInt32(Pages.Single("select zt from sj_etbj_jbzl where etid='c302'")));
        }

        [Fact]
        public void ReissueCardWritesANewCardAndRefusesAMissingNumber()
        {
            Pages.SaveChild("c303", "2024-03-15", "2024-04-01");
            Assert.Equal("200", (string)Chh("action=ReissueCard&etid=c303&kh=K303")["code"]);
            Assert.Equal("K303", Pages.Single("select kh from sj_etbj_jbzl where etid='c303'"));
            // Reissuing writes a card row whose fkdwid is 3301001.
            Assert.Equal("3301001", Pages.Single("select fkdwid from sj_fybj_kxx where kh='K303'"));
            // Without kh the reissue is refused through msg.
            Assert.Equal("未找到卡号!", (string)Chh("action=ReissueCard&etid=c303")["msg"]);
        }

        [Fact]
        public void ReissueCardRefusesAnUnknownChild()
        {
            Assert.Equal("400", (string)Chh("action=ReissueCard&etid=none&kh=K318")["code"]);
            // For an unknown child no card row is written, so the child check comes before the
            // card insert.
            Assert.Equal(0, Pages.Single("select count(*) from sj_fybj_kxx where kh='K318'"));
        }

        [Fact]
        public void SearchChildrenFindsARegisteredChildOfTheCityOutsideTheCounty()
        {
            Pages.SaveChild("c318", "2024-03-15", "2024-04-01");
            // The household area is moved away from 330100 so that the child falls under the 市内县外
            // category of the search below.
            DbHelper.ExecuteSql("update sj_et_xse set hkdz_dqid='330102' where etid='c318'");
            Assert.Equal(1, (int)Chh("action=SearchChildren&lx=wjdetcx&hklb=" + U("市内县外") + "&xm=" + U("儿童c318"))["data"]["total"]);
        }

        [Fact]
        public void ATransferRecordIsSavedListedReadAndAccepted()
        {
            Pages.SaveChild("c304", "2024-03-15", "2024-04-01");
            Assert.Equal("200", (string)Chh("action=zdjlSave&etid=c304&zdyy=" + U("搬家") + "&zcrq=2024-05-01&zrdwid=3301001&zh_hkdz_arrdqid=330100")["code"]);
            string sjid = (string)Pages.Single("select sjid from sj_etbj_dagljl where etid='c304'");
            // Passing the sjid from the first save edits that record in place. The query
            // afterwards still counts one row, and zdyy has become the new reason 就学.
            Assert.Equal("200", (string)Chh("action=zdjlSave&etid=c304&sjid=" + sjid + "&zdyy=" + U("就学") + "&zcrq=2024-05-02&zrdwid=3301001")["code"]);
            Assert.Equal("1|就学", Pages.Single("select count(*) || '|' || max(zdyy) from sj_etbj_dagljl where etid='c304'"));
            Assert.Equal(1, (int)Chh("action=zdjlList&etid=c304&page=1&pageSize=10")["data"]["total"]);
            Assert.Equal("200", (string)Chh("action=zdjlInit&etid=c304&sjid=" + sjid)["code"]);
            Assert.Equal("200", (string)Chh("action=zdjlAction&sjid=" + sjid + "&type=" + U("接收"))["code"]);
            // Accepting sets js to 1, and a refusal afterwards is answered with a message instead
            // of undoing the acceptance.
            Assert.Equal(1, Convert.ToInt32(Pages.Single("select js from sj_etbj_dagljl where sjid='" + sjid + "'")));
            Assert.Equal("已接收数据不能拒收", (string)Chh("action=zdjlAction&sjid=" + sjid + "&type=" + U("拒收"))["msg"]);
        }

        [Fact]
        public void RegisterDeathRecordsTheDeathButNotForAClosedChild()
        {
            Pages.SaveChild("c305", "2024-03-15", "2024-04-01");
            Pages.SaveChild("c306", "2024-03-15", "2024-04-01");
            // c306 is closed first, so the second death registration has to be refused.
            Chh("action=jazcAction&etid=c306&type=" + U("结案"));
            string death = "&xsesw=1&xsesw_swsj=2024-03-20&xsesw_sj_s=10&xsesw_sj_f=30&xsesw_yy=" + U("肺炎");
            Assert.Equal("200", (string)Chh("action=RegisterDeath&etid=c305" + death)["code"]);
            Assert.Equal("1|肺炎", Pages.Single("select xsesw || '|' || xsesw_yy from sj_et_xse_jbqk where etid='c305'"));
            Assert.Equal("已结案数据不能操作!", (string)Chh("action=RegisterDeath&etid=c306" + death)["msg"]);
            // The refused request must leave xsesw at 0 for the closed child.
            Assert.Equal(0, Convert.ToInt32(Pages.Single("select xsesw from sj_et_xse_jbqk where etid='c306'")));
            // An unknown etid is reported by msg as missing basic-condition data.
            Assert.Equal("未找到儿童基本情况信息", (string)Chh("action=RegisterDeath&etid=none" + death)["msg"]);
        }

        [Fact]
        public void ZcSaveTransfersOutAndReadZcglReadsTheChild()
        {
            Pages.SaveChild("c307", "2024-03-15", "2024-04-01");
            Assert.Equal("200", (string)Chh("action=zcSave&etid=c307&lx=zc&zc_arrdqid=330100&zcrq=2024-05-01&zcdwid=3301001&zcysid=1001&zcyy=" + U("搬家"))["code"]);
            // The transfer-out writes one active row in sj_etbj_zcjl.
            Assert.Equal(1, Pages.Single("select count(*) from sj_etbj_zcjl where etid='c307' and zt=0"));
            Assert.Equal("200", (string)Chh("action=readZcgl&etid=c307")["code"]);
            // A request with lx=qx and no other fields is answered with the not-found message.
            Assert.Equal("没有找到对应的转出记录!", (string)Chh("action=zcSave&etid=c307&lx=qx")["msg"]);
        }

        [Fact]
        public void ZcSaveToAnUnknownUnitFailsAndSavesNothing()
        {
            Pages.SaveChild("c319", "2024-03-15", "2024-04-01");
            Assert.Equal("400", (string)Chh("action=zcSave&etid=c319&lx=zc&zc_arrdqid=330100&zcrq=2024-05-01&zcdwid=none&zcysid=1001&zcyy=" + U("搬家"))["code"]);
            // An unknown receiving unit gives 400 and leaves no transfer row at all.
            Assert.Equal(0, Pages.Single("select count(*) from sj_etbj_zcjl where etid='c319'"));
        }

        [Fact]
        public void AHomeVisitIsSavedOnceADayReadListedAndDeleted()
        {
            // The dates are taken relative to today. The child is born 10 days ago and registered
            // 5 days ago, and the visit falls 2 days ago, after registration.
            string born = DateTime.Today.AddDays(-10).ToString("yyyy-MM-dd"), visit = DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd");
            Pages.SaveChild("c308", born, DateTime.Today.AddDays(-5).ToString("yyyy-MM-dd"));
            string save = "action=JtfsSave&etid=c308&fsrq=" + visit + "&tz=3.5&fsys=1001&fsdwid=3301001&fsfs_mc=" + U("入户") + "&jbsc=" + U("未进行");
            Assert.Equal("200", (string)Chh(save)["code"]);
            // A second visit on the same date is refused through msg.
            Assert.Equal("该日已有随访信息存在!", (string)Chh(save)["msg"]);
            string sjid = (string)Pages.Single("select sjid from sj_et_jtfs where etid='c308'");
            Assert.Equal("200", (string)Chh("action=readJtfs&etid=c308&sjid=" + sjid)["code"]);
            Assert.Equal(1, (int)Chh("action=JtfsGrid&page=1&rows=10&xm=" + U("儿童c308"))["data"]["total"]);
            Assert.Equal("200", (string)Chh("action=jtfsDelete&etid=c308&sjid=" + sjid)["code"]);
            // jtfsDelete marks the visit with zt 1 rather than removing it.
            Assert.Equal(1, Convert.ToInt32(Pages.Single("select zt from sj_et_jtfs where sjid='" + sjid + "'")));
        }

        [Fact]
        public void AHomeVisitIsSavedWithoutANewbornScreeningAnswer()
        {
            Pages.SaveChild("c320", DateTime.Today.AddDays(-10).ToString("yyyy-MM-dd"), DateTime.Today.AddDays(-5).ToString("yyyy-MM-dd"));
            // jbsc is left out, and the save must still succeed and write one visit row.
            Assert.Equal("200", (string)Chh("action=JtfsSave&etid=c320&fsrq=" + DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd") + "&tz=3.5&fsys=1001&fsdwid=3301001&fsfs_mc=" + U("入户"))["code"]);
            Assert.Equal(1, Pages.Single("select count(*) from sj_et_jtfs where etid='c320'"));
        }

        [Fact]
        public void MergingCardsMovesTheMergedChildsRecordsToTheKeptOne()
        {
            foreach (string etid in new[] { "c309", "c310", "c311" }) Pages.SaveChild(etid, "2024-03-15", "2024-04-01");
            string grid = (string)Pages.Single("select grid from sj_et_xse where etid='c309'");
            // MergeChildCards2 is given the kept child's grid and a merged grid of x, while
            // MergeChildCards is given only the merged etid.
            Assert.Equal("200", (string)Chh("action=MergeChildCards2&blketid=c309&blkgrid=" + grid + "&hbketid=c310&hbkgrid=x")["code"]);
            Assert.Equal("200", (string)Chh("action=MergeChildCards&blketid=c309&blkgrid=" + grid + "&hbketid=c311")["code"]);
            // After both merges the two merged children are marked with zt 1.
            Assert.Equal(2, Pages.Single("select count(*) from sj_et_xse where etid in ('c310','c311') and zt=1"));
            // Without a merged child the request is answered with 400.
            Assert.Equal("400", (string)Chh("action=MergeChildCards&blketid=c309")["code"]);
        }

        [Fact]
        public void SfzhmbcSaveWritesTheIdNumbersOfEachChild()
        {
            Pages.SaveChild("c312", "2024-03-15", "2024-04-01");
            Pages.SaveChild("c313", "2024-03-15", "2024-04-01");
            // Two children's identity numbers go in one batch; c312 has lh true and c313 has lh
            // false with a guardian number.
            string data = "[{\"etid\":\"c312\",\"lh\":true,\"sfz_hm\":\"312\",\"mq_sfz_hm\":\"1\",\"fq_sfz_hm\":\"2\",\"jhr_sfz_hm\":\"\",\"cszm_bh\":\"Z312\"},"
                + "{\"etid\":\"c313\",\"lh\":false,\"sfz_hm\":\"313\",\"mq_sfz_hm\":\"3\",\"fq_sfz_hm\":\"4\",\"jhr_sfz_hm\":\"5\",\"cszm_bh\":\"Z313\"}]";
            Assert.Equal("200", (string)Chh("action=sfzhmbc_save&data=" + U(data))["code"]);
            Assert.Equal("312|313", Pages.Single("select string_agg(sfz_hm, '|' order by etid) from sj_et_xse where etid in ('c312','c313')"));
            // In the second batch c312's number changes to 312b and c313's lh key is dropped. The
            // batch gives 400, and the next check shows that c312 still holds 312, so a failing
            // later item also keeps the earlier one unwritten.
            Assert.Equal("400", (string)Chh("action=sfzhmbc_save&data=" + U(data.Replace("\"312\"", "\"312b\"").Replace("\"lh\":false,", "")))["code"]);
            Assert.Equal("312", Pages.Single("select sfz_hm from sj_et_xse where etid='c312'"));
        }

        [Fact]
        public void GwetzWhAcitonEntersHighRiskChildrenOfTheUnitInTheLedger()
        {
            Pages.SaveChild("c314", "2024-03-15", "2024-04-01");
            Pages.SaveChild("c315", "2024-03-15", "2024-04-01");
            // The two high-risk cases are inserted directly with zabh values, which the ledger
            // request refers to along with gwezaid.
            DbHelper.ExecuteSql("insert into sj_etbj_gweza (gwezaid,yhid,dwid,etid,zabh,ja,zt) values ('z314','1','3301001','c314','ZA314',0,0),('z315','1','3301001','c315','ZA315',0,0)");
            string data = "[{\"etid\":\"c314\",\"zabh\":\"ZA314\",\"gwezaid\":\"z314\",\"ja\":false,\"zc\":false,\"zhg\":\"是\"},"
                + "{\"etid\":\"c315\",\"zabh\":\"ZA315\",\"gwezaid\":\"z315\",\"ja\":false,\"zc\":false,\"zhg\":\"否\"}]";
            Assert.Equal("200", (string)Chh("action=gwetzWhAciton&data=" + U(data))["code"]);
            // Both children are entered in the ledger, whatever their zhg value.
            Assert.Equal(2, Pages.Single("select count(*) from sj_etbj_gwetz where etid in ('c314','c315')"));
            // Sending the same batch again is refused with 400.
            Assert.Equal("400", (string)Chh("action=gwetzWhAciton&data=" + U(data))["code"]);
        }

        [Fact]
        public void MapNewbornToChildNeedsBothChildren()
        {
            Pages.SaveChild("c316", "2024-03-15", "2024-04-01");
            Pages.SaveChild("c317", "2024-03-15", "2024-04-01");
            Assert.Equal("200", (string)Chh("action=MapNewbornToChild&xseEtid=c316&jdEtid=c317")["code"]);
            // Without jdEtid the mapping is refused.
            Assert.Equal("400", (string)Chh("action=MapNewbornToChild&xseEtid=c316")["code"]);
        }

        [Theory]
        [InlineData("action=gsdErroret&page=1&pageSize=20&dqid=330100")]
        [InlineData("action=GetCheckupRecords&page=1&pageSize=20&rq1=2024-01-01&rq2=2024-12-31&jclb=%e5%81%a5%e5%ba%b7%e6%a3%80%e6%9f%a5")]
        [InlineData("action=GetIncompleteEvaluations&page=1&pageSize=20&jclb=%e5%81%a5%e5%ba%b7%e6%a3%80%e6%9f%a5")]
        [InlineData("action=GetCheckupRecords&page=1&pageSize=20", "请选择检查类别")]
        [InlineData("action=GetIncompleteEvaluations&page=1&pageSize=20", "请选择检查类别")]
        [InlineData("action=GetHouseholdSummary&page=1&pageSize=50&dqid=330100")]
        [InlineData("action=ryzyJdet&dqid=330100&dqlx=hkdz&jdrq1=2024-01-01&jdrq2=2024-12-31&hklb=%e6%9c%ac%e7%9c%81")]
        [InlineData("action=jdetYwjdet&dqid=330100&rq1=2024-01-01")]
        [InlineData("action=jdetYwjdet&dqid=330100&jcdwid=3301001")]
        [InlineData("action=GetNewbornVisits&dqid=330100&rq1=2024-01-01&rq2=2024-12-31")]
        [InlineData("action=GetAssessmentLists&rq1=2024-01-01&rq2=2024-02-25&fwdwid=3301001")]
        [InlineData("action=GetDuplicateIdNumbers&dqid=330100")]
        [InlineData("action=GetIdNumberRecords&tzgl=1")]
        [InlineData("action=GetArchiveRecords&dqid=330100")]
        [InlineData("action=GetHealthCheckReport&nf=2024")]
        [InlineData("action=GetChildRegistryList&dqid=330100&nf=2025")]
        [InlineData("action=wjdet42&dqid=330100&dqlx=jtzz&day=1&kh=K1")]
        [InlineData("action=cfJdet&mq_xm_com=1")]
        public void EachListOfChildrenAnswers(string query, string msg = null)
        {
            // When an InlineData row supplies msg, that message is compared with the reply's msg
            // field; otherwise the code field must be 200.
            Assert.Equal(msg ?? "200", (string)Chh(query)[msg == null ? "code" : "msg"]);
        }
    }
}
