/*
 * Checks that each listed action refuses an operator without the needed right, naming the table in
 * its message. Reads are sent as the operator with no rights through Msg(false, ...) and must ask
 * for the browse right on their table. Writes are sent as the browse-only operator through
 * Msg(true, ...), so the message shows that the write check runs rather than the browse one.
 */
using Xunit;
using static AppEtbj.Tests.Pages;

namespace AppEtbj.Tests
{
    public class RightsTests
    {
        [Theory]
        [InlineData("ChildHealthHandler", "action=MealRegistrationGrid&etid=x&ssdcid=x", "sj_yyfx_ssdc")]
        [InlineData("ChildHealthHandler", "action=GetFollowUpRecord&etid=x&zaid=x&fzid=x", "sj_etbj_za_gwefz")]
        [InlineData("ChildHealthHandler", "action=chd_hgxInit&etid=x", "sj_et_xxb_hgxdc")]
        [InlineData("ChildHealthHandler", "action=zlcyQtryRead&pcid=x", "sj_etzqfz_rwzc")]
        [InlineData("ChildHealthHandler", "action=zlcyJdetRead&etid=x&pcid=x", "sj_etzqfz_rwzc")]
        [InlineData("ChildHealthHandler", "action=ReadZnfz&etid=x&pcid=x", "sj_etzqfz_zlcy_etznfz")]
        [InlineData("ChildHealthHandler", "action=xxzaRead&etid=x&pcid=x", "sj_etzqfz_xxza")]
        [InlineData("ChildHealthHandler", "action=readXygwexx&etid=x&zaid=x", "sj_etbj_za_gwe")]
        [InlineData("ChildHealthHandler", "action=xsesj20xRead&etid=x&pcid=x", "sj_etzqfz_pcxm")]
        [InlineData("ChildHealthHandler", "action=readGygwexx&etid=x&gwezaid=x", "sj_etbj_gweza")]
        [InlineData("ChildHealthHandler", "action=shllRead&etid=x&pcid=x", "sj_etzqfz_xwpd_sm")]
        [InlineData("ChildHealthHandler", "action=qzcpRead&etid=x&pcid=x", "sj_etzqfz_rgcy_qzlb")]
        [InlineData("sj_etbj_jtet", "action=readJtet&etid=x&lb=x", "sj_etbj_jtet_rytj")]
        [InlineData("sj_etbj_xsesc", "action=readSingleBhgXkxx&djid=x&xkid=x", "sj_xsesc_bhgxk")]
        public void EachRecordReadNeedsTheBrowseRight(string page, string query, string bm)
        {
            // The operator with no rights must be refused before any row is read, so placeholder
            // ids like x suffice.
            Assert.Equal("没有" + bm + "的browse权限", Msg(false, page, query));
        }

        [Theory]
        [InlineData("ChildHealthHandler", "action=MergeChildCards&blketid=x&hbketid=y", "没有sj_et_xse的edit权限")]
        [InlineData("ChildHealthHandler", "action=MapNewbornToChild&xseEtid=x&jdEtid=y", "没有sj_et_xse的edit权限")]
        [InlineData("ChildHealthHandler", "action=MergeChildCards2&blketid=x&hbketid=y", "没有sj_etbj_jbzl的edit权限")]
        [InlineData("ChildHealthHandler", "action=sfzhmbc_save&data=[]", "没有sj_et_xse的edit权限")]
        [InlineData("ChildHealthHandler", "action=MergeLedgerUnits&tzdwid=3301001&gttzdwid=3301001", "没有sj_et_tzda的edit权限")]
        [InlineData("ChildHealthHandler", "action=SaveXyGweda&etid=x", "数据保存失败，参数错误！")]
        [InlineData("ChildHealthHandler", "action=gwetzAciton&czlx=lrgl&etid=x", "没有sj_etbj_gwetz的add权限")]
        [InlineData("ChildHealthHandler", "action=gwetzAciton&czlx=sd&etid=x&sjid=x", "没有sj_etbj_gwetz的edit权限")]
        [InlineData("ChildHealthHandler", "action=gwetzWhAciton&data=[]", "没有sj_etbj_gwetz的add权限")]
        [InlineData("ChildHealthHandler", "action=ettzAciton&czlx=lrgl&etid=x", "没有sj_et_tzda的add权限")]
        [InlineData("ChildHealthHandler", "action=ettzAciton&czlx=tzsf&etid=x", "没有sj_et_tzda的edit权限")]
        [InlineData("ChildHealthHandler", "action=SaveReportRecords&bblx=nbb&bbnf=2024&data=[]", "数据保存失败，参数错误！")]
        [InlineData("ChildHealthHandler", "action=LockReportRecords&data=[]", "数据保存失败，参数错误！")]
        [InlineData("sj_etbj_jtet", "action=SaveReport&nf=2024&data=[]", "数据保存失败，参数错误！")]
        [InlineData("sj_etbj_jtet", "action=LockReport&data=[]", "数据保存失败，参数错误！")]
        [InlineData("sj_etbj_jtet", "action=updateJbqdSingle&sjid=x&column=sjrs&value=1", "没有sj_etbj_bb_jbqd的edit权限")]
        [InlineData("sj_etbj_jtet", "action=updateSingle&sjid=x&bblb=tysqtmx&column=jbqk_bs&value=1", "没有sj_jtet_bb_tynbb的edit权限")]
        [InlineData("sj_etbj_xsesc", "action=bhgxkSaveCallBack&xkid=none", "没有sj_xsesc_cxk的add权限")]
        // The saves and locks that answer 数据保存失败，参数错误！ set that message in the else of their rights check.
        public void EachWriteNeedsItsWriteRightNotBrowse(string page, string query, string msg)
        {
            // The operator holds only browse on every table the sample operator holds rights on. A
            // refusal here must therefore come from the add or edit check.
            Assert.Equal(msg, Msg(true, page, query));
        }
    }
}
