/*
 * Runs the visit, order, appointment notice, inspection, service item and group appointment
 * actions end to end against the database and checks both the returned code or msg and the rows
 * written. xUnit builds a new instance for each test, so the constructor reseeds order codes,
 * check templates and two system settings before every test. Most tests first create a child with
 * SaveChild, then send action query strings through Chh and read rows back with Single. Visit
 * builds the visit save request used by the first test.
 */
using System;
using JDBGeneral;
using Newtonsoft.Json.Linq;
using Xunit;
using static AppEtbj.Tests.Pages;

namespace AppEtbj.Tests
{
    public class VisitTests
    {
        /// <summary>
        /// Each block deletes by the 't6' prefix or the two setting codes before inserting, so
        /// reruns do not hit duplicate keys. Orders t6yz1 and t6yz2 are the ones the first test
        /// attaches to a visit, and template t6mb1 is the one read by the GetCheckItemTree case.
        /// </summary>
        public VisitTests()
        {
            DbHelper.ExecuteSql("delete from dm_xtgl_yzdm where yzid like 't6%'; insert into dm_xtgl_yzdm (yzid,yhid,dwid,mc,yzfl,xh,yyfl,sd1,sd2,sddw,zt) values"
                + " ('t6yz1','1','3301001','血常规','化验',1,'儿童体检',24,36,'月',0),('t6yz2','1','3301001','尿常规','化验',2,'儿童体检',24,36,'月',0);"
                + " delete from dm_et_hyjc_mb where mbid like 't6%'; insert into dm_et_hyjc_mb (mbid,yhid,dm,mbmc,mblb_mc,zt) values ('t6mb1','1','XCG','血常规模板','化验',0),('t6mb2','1','NCG','尿常规模板','化验',0);"
                + " delete from dm_xtgl_xtsz where csdm in ('302002','302004'); insert into dm_xtgl_xtsz values ('302002','1','True'),('302004','1','false')");
        }

        private static string Visit(string etid, string list, string jzid = "")
        {
            string grid = (string)Single("select grid from sj_et_xse where etid='" + etid + "'");
            return (string)Chh("action=jzjlSaveCallBack&dyb=sj_et_xse&dybid=" + etid + "&daid=" + etid + "&jzkh=kh" + etid + "&jzrq=2026-12-10&jzlb=" + U("初诊")
                + "&grid=" + grid + "&xm=" + U("儿童") + "&zssm=" + U("发热") + "&bssm=" + U("无") + "&list=" + U(list) + (jzid == "" ? "" : "&jzid=" + jzid))["code"];
        }

        [Fact]
        public void AVisitWithItsOrdersIsSavedPrintedAndDeleted()
        {
            SaveChild("c601", "2024-03-15", "2024-04-01");
            // The list carries the two seeded orders, so two sj_fybj_yzjl rows are expected under
            // the new visit's jzid.
            Assert.Equal("200", Visit("c601", "[{\"yzid\":\"t6yz1\",\"xh\":1},{\"yzid\":\"t6yz2\",\"xh\":2}]"));
            string jzid = (string)Single("select jzid from sj_fybj_jzjl where dybid='c601'");
            Assert.Equal(2, Single("select count(*) from sj_fybj_yzjl where jzid='" + jzid + "'"));
            Assert.Equal("200", (string)Chh("action=yzPrintView&jzid=" + jzid + "&xb=1&csrq=2024-03-15&xm=" + U("儿童"))["code"]);
            Assert.Equal("200", (string)Chh("action=yzBgdPrintView&jzid=" + jzid + "&jzkh=khc601&xb=1&csrq=2024-03-15")["code"]);
            Assert.Equal("200", (string)Chh("action=jzjlInit&jzid=" + jzid + "&etid=c601&csrq=2024-03-15")["code"]);
            // Deletion is checked through zt becoming 1 on a row that can still be read by jzid,
            // so the visit row stays in place.
            Assert.Equal("200", (string)Chh("action=jzjlDelete&jzid=" + jzid)["code"]);
            Assert.Equal(1, Convert.ToInt32(Single("select zt from sj_fybj_jzjl where jzid='" + jzid + "'")));
            // An id with no visit answers with this msg.
            Assert.Equal("没有找到对应的就诊记录", (string)Chh("action=jzjlDelete&jzid=none")["msg"]);
        }

        [Fact]
        public void AnAppointmentNoticeIsOfferedAndSaved()
        {
            SaveChild("c602", "2024-03-15", "2024-04-01");
            // The health check response is not asserted; the save is only needed so that its tjid
            // can serve as dybid for the notice.
            Chh("action=jkjcSave&etid=c602&rq=2026-12-05&tz=12&sc=88&jcdwid=3301001&jcysid=1001&tgfypj=" + U("正常"));
            string tjid = (string)Single("select tjid from sj_etbj_jkjc where etid='c602'");
            Assert.Equal("200", (string)Chh("action=yytzInit&dyb=sj_etbj_jkjc&dybid=" + tjid + "&etid=c602&yyrq=2027-01-05&yyfl=" + U("儿童体检"))["code"]);
            string save = "action=yytzSaveCallBack&dyb=sj_etbj_jkjc&dybid=" + tjid + "&etid=c602&lb=jkjc&jcrq=2026-12-05&jcdwid=3301001&yyrq=2027-01-05&yyrq_xqi=2&yydwid=3301001&yd=false&sy_xz=true&dxtz_yy=true&gb=false&lbmc=" + U("健康检查");
            Assert.Equal("200", (string)Chh(save)["code"]);
            Assert.Equal(1, Single("select count(*) from sj_etbj_yytz where dybid='" + tjid + "'"));
            // days counts from today to the 2027-01-05 appointment. qtts is |days|+1, so only htts
            // changes between the two queries: days+1 expects one hit and days-1 expects none. For
            // example, with days=5, htts=6 finds the notice and htts=4 does not.
            int days = (new DateTime(2027, 1, 5) - DateTime.Today).Days;
            string notices = "action=QueryAppointmentNotices&gsd_dqid=330100&xm=" + U("儿童c602") + "&qtts=" + (Math.Abs(days) + 1) + "&htts=";
            Assert.Equal(1, (int)Chh(notices + (days + 1))["data"]["total"]);
            Assert.Equal(0, (int)Chh(notices + (days - 1))["data"]["total"]);
            // Moving yyrq to today is what makes the ydd=1 query count this notice.
            DbHelper.ExecuteSql("update sj_etbj_yytz set yyrq=date_trunc('day', getdate()) where dybid='" + tjid + "'");
            Assert.Equal(1, (int)Chh("action=QueryAppointmentNotices&gsd_dqid=330100&xm=" + U("儿童c602") + "&ydd=1")["data"]["total"]);
            // The same save with a non-boolean yd is expected to answer 400.
            Assert.Equal("400", (string)Chh(save.Replace("yd=false", "yd=abc"))["code"]);
        }

        [Fact]
        public void AnInspectionWithItsItemsIsSavedAndRead()
        {
            SaveChild("c603", "2024-03-15", "2024-04-01");
            string rows = "[{\"jcid\":\"\",\"etid\":\"c603\",\"cysj\":\"2024-05-01 09:00\",\"sjxm\":\"血常规\",\"dyb\":\"sj_etbj_tj\",\"dybid\":\"t603\",\"jcdh\":\"d1\",\"data\":[{\"sjid\":\"\",\"mc\":\"血红蛋白\",\"jg\":\"120\",\"xmid\":\"x1\"},{\"sjid\":\"\",\"mc\":\"白细胞\",\"jg\":\"7\",\"xmid\":\"x2\"}]}]";
            Assert.Equal("200", (string)Chh("action=hyxmSave&etid=c603&rows=" + U(rows))["code"]);
            Assert.Equal(2, Single("select count(*) from sj_et_hyjc_mx where jcid=(select jcid from sj_et_hyjc where dybid='t603')"));
            Assert.Contains("血红蛋白", Chh("action=hyjcRead&etid=c603&dybid=t603")["data"].ToString());
        }

        [Fact]
        public void ServiceItemsAreSavedAndRead()
        {
            SaveChild("c604", "2024-03-15", "2024-04-01");
            string data = "[{\"sjid\":\"\",\"nl\":\"6\",\"nldw\":\"月\",\"xmid\":\"f1\",\"sd\":\"6\",\"xh\":\"1\",\"mc\":\"体格检查\",\"jf\":\"12.5\",\"bfxm\":\"0\",\"zfxm\":\"1\"},"
                + "{\"sjid\":\"\",\"nl\":\"6\",\"nldw\":\"月\",\"xmid\":\"f2\",\"sd\":\"6\",\"xh\":\"2\",\"mc\":\"血常规\",\"jf\":\"8\",\"bfxm\":\"0\",\"zfxm\":\"0\"}]";
            Assert.Equal("200", (string)Chh("action=fwxmSave&etid=c604&sjbid=t604&sjb=sj_etbj_tj&fwlb=" + U("体检") + "&data=" + U(data))["code"]);
            // The two jf values 12.5 and 8 add up to 20.5.
            Assert.Equal(20.5m, Convert.ToDecimal(Single("select sum(jf) from sj_etbj_fwxm where etid='c604'")));
            Assert.Contains("体格检查", Chh("action=fwxmRead&etid=c604&sjbid=t604")["data"].ToString());
        }

        [Fact]
        public void ServiceItemsSavedAgainKeepTheExistingItemAndAddTheNewOne()
        {
            SaveChild("c606", "2024-03-15", "2024-04-01");
            string save = "action=fwxmSave&etid=c606&sjbid=t606&sjb=sj_etbj_tj&fwlb=" + U("体检") + "&data=";
            string item = "{\"sjid\":\"SJID\",\"nl\":\"6\",\"nldw\":\"月\",\"xmid\":\"f1\",\"sd\":\"6\",\"xh\":\"1\",\"mc\":\"体格检查\",\"jf\":\"12.5\",\"bfxm\":\"0\",\"zfxm\":\"1\"}";
            // The first save sends f1 with an empty sjid. The second resends f1 with its stored
            // sjid plus f2 with an empty one.
            Assert.Equal("200", (string)Chh(save + U("[" + item.Replace("SJID", "") + "]"))["code"]);
            string sjid = (string)Single("select sjid from sj_etbj_fwxm where etid='c606'");
            Assert.Equal("200", (string)Chh(save + U("[" + item.Replace("SJID", sjid) + "," + item.Replace("SJID", "").Replace("f1", "f2").Replace("12.5", "8") + "]"))["code"]);
            // A sum of 20.5 shows f1 was updated, not inserted again; a duplicate would give
            // 12.5+12.5+8=33.
            Assert.Equal(20.5m, Convert.ToDecimal(Single("select sum(jf) from sj_etbj_fwxm where etid='c606'")));
        }

        [Fact]
        public void ASleepQuestionnaireIsSaved()
        {
            SaveChild("c605", "2024-03-15", "2024-04-01");
            Assert.Equal("200", (string)Chh("action=SaveAppointment&etid=c605&pcsj=2024-06-01&pcwb=1&nl=0&yl=3&smsj_s_ws=8&yxcs=2&jcdwid=3301001&jcysid=1001&yyrq=2024-06-15&pcjg=" + U("正常"))["code"]);
            Assert.Equal(1, Single("select count(*) from sj_etzqfz_smws_jmyyewj where etid='c605'"));
            // A non-numeric nl is expected to answer 400.
            Assert.Equal("400", (string)Chh("action=SaveAppointment&etid=c605&nl=abc&jcysid=1001")["code"]);
        }

        [Fact]
        public void GroupAppointmentItemsAreSavedAndCounted()
        {
            // Seeds appointment t6yy dated today for group t6yey, with 5 in rs_nan and 7 in rs_nv.
            DbHelper.ExecuteSql("delete from sj_user_zxyy where yyid='t6yy'; insert into sj_user_zxyy (yyid,yhid,dwid,yy_xmlx,rq,groupid,zt) values ('t6yy','1','3301001','团体',current_date,'t6yey',0);"
                + " delete from sj_user_zxyy_ttxx where yyid='t6yy'; insert into sj_user_zxyy_ttxx (yyid,yhid,rs_nan,rs_nv,zt) values ('t6yy','1',5,7,0)");
            string data = "[{\"sjid\":\"\",\"xmid\":\"z1\",\"xmmc\":\"儿童体检\",\"fylx\":\"自费\",\"je\":\"50\",\"unit\":\"次\",\"bcxm\":\"1\",\"gxxm\":\"\"},{\"sjid\":\"\",\"xmid\":\"z2\",\"xmmc\":\"入园体检\",\"fylx\":\"自费\",\"je\":\"30\",\"unit\":\"次\",\"bcxm\":\"\",\"gxxm\":\"1\"}]";
            Assert.Equal("200", (string)Chh("action=ttyyxmSave&yyid=t6yy&fwxmid=z1&data=" + U(data))["code"]);
            // The two je values 50 and 30 give 80.
            Assert.Equal(80m, Convert.ToDecimal(Single("select sum(je) from sj_user_zxyy_xmmx_person where yyid='t6yy'")));
            // The list for group t6yey on today's date is expected to contain "12", which equals
            // 5+7.
            Assert.Contains("12", Chh("action=getAllyyxxList&yeyid=t6yey&yyrq=" + DateTime.Today.ToString("yyyy-MM-dd"))["data"].ToString());
        }

        /// <summary>
        /// Every read action must answer 200, including ids of "none" and GetCheckItemTree both
        /// with and without mbid.
        /// </summary>
        [Theory]
        [InlineData("action=GetHealthReport&etid=none&yyrq=2026-12-01")]
        [InlineData("action=GetAppointmentSettings&lx=skcx&kh=none")]
        [InlineData("action=GetCheckTemplates")]
        [InlineData("action=GetCheckItemTree&mbid=t6mb1")]
        [InlineData("action=GetCheckItemTree")]
        [InlineData("action=LoadDashboardData")]
        [InlineData("action=enablePanel")]
        [InlineData("action=enablePanelYyxm")]
        [InlineData("action=getOpenID")]
        [InlineData("action=getYyxm")]
        [InlineData("action=fwxmFgwList&yyid=none")]
        public void EachVisitAndAppointmentReadAnswers(string query)
        {
            Assert.Equal("200", (string)Chh(query)["code"]);
        }

        [Fact]
        public void FwxmListNeedsTheAgeAndJtfsPrintTheVisit()
        {
            // fwxmList sent without any age values answers with this msg, and jtfsPrint with
            // unknown ids answers 400.
            Assert.Equal("未获取到服务项目", (string)Chh("action=fwxmList&dl=" + U("体检"))["msg"]);
            Assert.Equal("400", (string)Chh("action=jtfsPrint&etid=none&sjid=none")["code"]);
        }
    }
}
