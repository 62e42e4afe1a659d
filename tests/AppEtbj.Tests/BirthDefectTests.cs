/*
 * Drives the ChildHealthHandler birth-defect actions through Pages.Chh against the shared database
 * and checks the "code" of each answer, plus row counts read back with SQL. Both facts need a
 * strict order: the child is registered first, each record is saved before it is read, and its id
 * is looked up from its table before that id is used to delete it. The last delete in each fact,
 * or the repeated close, checks that the handler refuses a second or incomplete request. The
 * theory only checks that each register list answers 200.
 */
using System;
using JDBGeneral;
using Xunit;
using static AppEtbj.Tests.Pages;

namespace AppEtbj.Tests
{
    public class BirthDefectTests
    {
        /// <summary>
        /// Only the "code" field of the JSON answer is kept, as a string, so the assertions compare
        /// against "200" or "400".
        /// </summary>
        private static string Code(string query)
        {
            return (string)Chh(query)["code"];
        }

        /// <summary>
        /// Builds the SQL by concatenation and reads the key column (sjid unless another is given)
        /// of the live row (zt=0) for one child. The result is cast to string, so a row that is
        /// missing or deleted would surface as a null id in the next query.
        /// </summary>
        private static string Id(string table, string etid, string key = "sjid")
        {
            return (string)Single("select " + key + " from " + table + " where etid='" + etid + "' and zt=0");
        }

        [Fact]
        public void TheInfantDiagnosisScreeningAndConsentAreSavedReadAndDeleted()
        {
            // The defect records all hang off etid c701, so the child must exist before they are
            // saved.
            SaveChild("c701", "2024-03-15", "2024-04-01");
            Assert.Equal("200", Code("action=chd_yexxSave&etid=c701&csrq=2024-03-15&djsj=2024-03-16&yz2=38&tz=3.25&zyh=Z1&djys=1001&djdwid=3301001&xm=" + U("儿童c701")));
            // Has no etid, so it checks that an infant can be saved without being linked to a
            // registered child.
            Assert.Equal("200", Code("action=chd_yexxSave&csrq=2024-03-15&djsj=2024-03-16&djdwid=3301001&xm=" + U("婴儿")));
            // Gives c701 the area 330100, which the registered query below filters on with
            // dqlx=mq_hkdz; without this step the total on the next assertion would be 0.
            Assert.Equal("200", Code("action=jbzlSave&etid=c701&mq_hkdz_arrdqid=330100"));
            // Kept in a variable so that the same search at the end can show that the registration
            // is gone after the infant is deleted.
            string registered = "action=SearchBirthRegistrations&page=1&pageSize=10&dqlx=mq_hkdz&dqid=330100&djfw=" + U("已登记") + "&xm=" + U("儿童c701");
            Assert.Equal(1, (int)Chh(registered)["data"]["total"]);
            Assert.Equal("200", Code("action=chd_zdSave&etid=c701&zdsj=2024-03-20&zz=1&zdys=1001&zddwid=3301001&zdjg=" + U("确诊")));
            // Two screenings with different dates are saved, so the search below counts 2.
            Assert.Equal("200", Code("action=chd_scSave&etid=c701&scsj=2024-03-16&xybhd_ysz=97&xybhd_yxz=95.5&xybhd_fcrq=2024-03-17&scys=1001&scdwid=3301001&scjg=" + U("阳性")));
            Assert.Equal("200", Code("action=chd_scSave&etid=c701&scsj=2024-03-18&xybhd_ysz=98&xybhd_yxz=96&xybhd_fcrq=2024-03-19&scys=1001&scdwid=3301001&scjg=" + U("阴性")));
            Assert.Equal("200", Code("action=chd_zqsSave&etid=c701&mqnl=28&qzrq=2024-03-19&gzrq=2024-03-19&gzdwid=3301001&dy=1&dyrq=2024-03-20&sfty=" + U("同意")));
            Assert.Equal("200", Code("action=chd_yexxInit&etid=c701"));
            Assert.Equal("200", Code("action=chd_zdInit&etid=c701"));
            Assert.Equal("200", Code("action=chd_zqtysInit&etid=c701"));
            Assert.Equal(2, (int)Chh("action=chd_scjlSearch&etid=c701&page=1&pageSize=10")["data"]["total"]);
            // max(sjid) picks one of the two screenings, and only that one is read and deleted.
            string scid = (string)Single("select max(sjid) from sj_et_xxb_scjl where etid='c701'");
            Assert.Equal("200", Code("action=chd_scInit&sjid=" + scid));
            Assert.Equal("200", Code("action=chd_scjlDelete&etid=c701&sjid=" + scid));
            // Id matches only live rows, so each record has to still be undeleted when its id is
            // looked up.
            Assert.Equal("200", Code("action=chd_zdDelete&etid=c701&sjid=" + Id("sj_et_xxb_zdjl", "c701")));
            Assert.Equal("200", Code("action=chd_zqtysDelete&etid=c701&sjid=" + Id("sj_et_xxb_zqs", "c701")));
            Assert.Equal("200", Code("action=chd_yexxDelete&etid=c701&yeid=" + Id("sj_et_xxb_yexx", "c701", "yeid")));
            // Counts only c701's live infant rows; the infant saved without an etid is not
            // included.
            Assert.Equal(0, Single("select count(*) from sj_et_xxb_yexx where etid='c701' and zt=0"));
            Assert.Equal(0, (int)Chh(registered)["data"]["total"]);
            // A delete without sjid is expected to be refused with 400.
            Assert.Equal("400", Code("action=chd_zdDelete&etid=c701"));
        }

        [Fact]
        public void TheCaseIsFiledFollowedUpSurveyedAndClosedOnce()
        {
            SaveChild("c702", "2024-03-15", "2024-04-01");
            // Files the case for the child registered just before; the closing step at the end
            // uses the sjid of this row.
            Assert.Equal("200", Code("action=chd_jbzlSave&etid=c702&jdrq=2024-03-25&nl=0&yl=1&xxb_xybhd_ysz=96&jdys=1001&jddwid=3301001&zdyyid=3301001"));
            Assert.Equal("200", Code("action=chd_jbzlInit&etid=c702"));
            string sfb = "action=chd_sfbSave&etid=c702&sfsj=2024-04-15&nl=1&yl=1&tz=4.5&sc=55.2&xxb_xybhd_ysz=98&sfys=1001&sfdwid=3301001&yyrq=2024-05-15&zz=1&zz_zcsj=2024-04-16&sfqk=" + U("正常");
            Assert.Equal("200", Code(sfb));
            // The second follow-up differs only in its date, which gives the two rows the search
            // counts.
            Assert.Equal("200", Code(sfb.Replace("2024-04-15", "2024-04-20")));
            Assert.Equal("200", Code("action=chd_sfbInit&etid=c702"));
            Assert.Equal(2, (int)Chh("action=chd_sfbSearch&etid=c702&page=1&pageSize=10")["data"]["total"]);
            // Deletes only the newest follow-up, chosen by max(sjid).
            Assert.Equal("200", Code("action=chd_sfbDelete&sjid=" + (string)Single("select max(sjid) from sj_et_xxb_sfb where etid='c702'")));
            Assert.Equal("200", Code("action=chd_hgxdcSave&etid=c702&fq_nl=30&mq_nl=28&hkdz_dqid=330100&jtzz_dqid=330100&yc=1&cc=1&dcrq=2024-04-02&nl=0&yl=1&dcys=1001&dcdwid=3301001"));
            Assert.Equal("200", Code("action=chd_hgxInit&etid=c702"));
            Assert.Equal("200", Code("action=chd_hgxdcDelete&sjid=" + Id("sj_et_xxb_hgxdc", "c702")));
            // The sjid is read once, because both close requests and the final delete must point
            // at the same record.
            string jbzl = Id("sj_et_xxb_jbzl", "c702");
            Assert.Equal("200", Code("action=CloseCase&etid=c702&sjid=" + jbzl + "&jayy=" + U("治愈")));
            // The second close of the same record is refused. The test checks the message text,
            // not the code.
            Assert.Equal("已结案数据不能再次结案", (string)Chh("action=CloseCase&etid=c702&sjid=" + jbzl + "&jayy=" + U("治愈"))["msg"]);
            // The record can still be deleted after it has been closed.
            Assert.Equal("200", Code("action=chd_jbzlDelete&etid=c702&sjid=" + jbzl));
        }

        [Theory]
        [InlineData("action=etJkjcInit&etid=none&csrq=2024-03-15")]
        [InlineData("action=SearchBirthRegistrations&page=1&pageSize=10&dqlx=gsd&dqid=330100")]
        [InlineData("action=QueryZqsRecords&page=1&pageSize=10&dqlx=gsd&dqid=330100")]
        [InlineData("action=QueryScjlRecords&page=1&pageSize=10&scdwid=3301001")]
        [InlineData("action=QueryHgxdcList&page=1&pageSize=10&jddwid=3301001")]
        [InlineData("action=QueryHgxdcList&page=1&pageSize=10&dqlx=mq_hkdz&dqid=330100")]
        [InlineData("action=QuerySfList&page=1&pageSize=10&sfdwid=3301001")]
        [InlineData("action=GetZdjlGrid&page=1&pageSize=10&zddwid=3301001")]
        [InlineData("action=GetJbzlGrid&page=1&pageSize=10&jddwid=3301001")]
        public void EachRegisterListAnswers(string query)
        {
            Assert.Equal("200", Code(query));
        }
    }
}
