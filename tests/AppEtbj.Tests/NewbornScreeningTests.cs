/*
 * Tests the newborn screening page sj_etbj_xsesc end to end against the shared database. The
 * static constructor seeds a mother, a delivery and five newborns once for the class. Each test
 * then sends queries through X as the sample operator and checks either the answer or the rows
 * left behind. Code folds each answer into one string, "200" on success and the message otherwise,
 * so successes and refusals are asserted the same way. Card builds the blood card save that
 * several tests reuse. Tests use separate child ids because rows persist between them.
 */
using System.Linq;
using JDBGeneral;
using Newtonsoft.Json.Linq;
using Xunit;
using static AppEtbj.Tests.Pages;

namespace AppEtbj.Tests
{
    public class NewbornScreeningTests
    {
        /// <summary>
        /// A static constructor runs once, before the class is first used, so these rows are
        /// inserted a single time per run. The five newborns n1501 to n1505 are each used by one
        /// test so that cards saved by one test do not clash with another. The two system settings
        /// rows are stored as the text 'True'.
        /// </summary>
        static NewbornScreeningTests()
        {
            // The birth register and mothers belong to the maternity part; the screening reads them.
            DbHelper.ExecuteSql("insert into sj_fybj_grxx (grid,yhid,xm,xb,sfz_hm,csrq,zt) values ('n15m1','1','张母','女','330102199001011234','1990-01-01',0);"
                + "insert into sj_ycf_ck_fmdj (ckid,yhid,dwid,grid,zt) values ('n15ck','1','3301001','n15m1',0);"
                + "insert into sj_ycf_ck_xsedj (etid,yhid,dwid,ckid,cssj,csyz,csyz2,tz,xb,xm,zt) values ('n1501','1','3301001','n15ck',now()-interval '3 day','39周',273,3.2,'男','张宝',0),"
                + "('n1502','1','3301001','n15ck',now()-interval '3 day','39周',273,3.3,'女','张妹',0),('n1503','1','3301001','n15ck',now()-interval '2 day','39周',273,3.1,'女','张三',0),"
                + "('n1504','1','3301001','n15ck',now()-interval '2 day','39周',273,3.0,'男','张四',0),('n1505','1','3301001','n15ck',now()-interval '2 day','39周',273,3.0,'男','张五',0);"
                + "insert into dm_xtgl_xtsz (csdm,yhid,dqz) values ('30101','1','True'),('30102','1','True')");
        }

        /// <summary>
        /// Sends the query to the screening page with the sample operator's id and section in
        /// front.
        /// </summary>
        private static JObject X(string query)
        {
            return Json("sj_etbj_xsesc", Operator + "&" + query);
        }

        /// <summary>
        /// Success is reported as the code "200" and a refusal by its message, so one Assert.Equal
        /// covers both outcomes.
        /// </summary>
        private static string Code(string query)
        {
            JObject answer = X(query);
            return (string)answer["code"] == "200" ? "200" : (string)answer["msg"];
        }

        /// <summary>
        /// Builds a full blood card save for the given child with fixed child, parent and
        /// collection fields. The collection time cxsj is sent in the browser's Date text form,
        /// URL-encoded. `more` appends sybh, xbdx or an existing xkid, so a test can omit the spot
        /// size or point the save at a stored card.
        /// </summary>
        private static string Card(string etid, string more)
        {
            return "action=xkdjSaveCallBack&etid=" + etid + "&xm=" + U("张宝") + "&xb=" + U("男") + "&csrq=2026-12-10 16:32:39&csyz=" + U("39周") + "&csyz2=273&cstz=3.2&jtzz_arrdqid=330100&jtzz_mx=" + U("文一路1号")
                + "&mq_xm=" + U("张母") + "&mq_sfz_hm=330102199001011234&fq_xm=" + U("张父") + "&fq_sfz_hm=330102198801011235&xklx=" + U("初采") + "&fylx=" + U("免费")
                + "&cxdwid=3301001&cxysid=1001&cxsj=" + U("Sun Dec 13 2026 10:00:00 GMT+0800 (中国标准时间)") + "&xbgs=3" + more;
        }

        [Fact]
        public void BloodCardsAreTakenSentNumberedInTurnAndListed()
        {
            // Without xbdx the save is refused with the spot-size message. TrimEnd drops a
            // trailing ASCII or full-width exclamation mark, so either form of the message
            // matches.
            Assert.Equal("血斑大小不能为空", Code(Card("n1501", "&sybh=261213001")).TrimEnd('!', '！'));
            Assert.Equal("200", Code(Card("n1501", "&sybh=261213001&xbdx=6-8mm")));
            Assert.Equal("200", Code(Card("n1502", "&sybh=261213002&xbdx=6-8mm")));
            // count(*) minus count(distinct ds_dsdh) is zero only when every sending row has its
            // own non-null number. Two cards saved in turn must therefore get two different
            // numbers.
            Assert.Equal(0, System.Convert.ToInt32(Single("select count(*) - count(distinct ds_dsdh) from sj_xsesc_xkds")));
            // The card id stored by the save is read back so that the reads below can address that
            // card.
            string xkid = (string)Single("select xkid from sj_xsesc_cxk where zt=0 and etid='n1501'");
            Assert.Equal("200", Code("action=cxkListSearch&lx=dcxet&page=1&pageSize=10"));
            Assert.Equal("200", Code("action=cxjlListSearch&etid=n1501"));
            Assert.Equal("200", Code("action=ReadScreeningInfo&xkid=" + xkid));
            Assert.Equal("200", Code("action=readsyjg&xkid=" + xkid));
            Assert.Equal("200", Code("action=etJbzlInit&etid=n1501"));
            // The init read is given a child id that matches no stored child, plus name, sex and
            // birth time, and must still answer 200.
            Assert.Equal("200", Code("action=ReadScreeningInfo&lx=init&etid=zz&xm=" + U("张宝") + "&xb=" + U("男") + "&csrq=" + U("Thu Dec 10 2026 08:00:00 GMT+0800")));
        }

        [Fact]
        public void ACardBothSuspectedAndConfirmedReadsAsConfirmed()
        {
            // Both flags, kyyx and qzyx, are set on one card, so the read below has to pick
            // between them.
            DbHelper.ExecuteSql("insert into sj_xsesc_cxk (xkid,yhid,dwid,etid,xm,jcjl,kyyx,qzyx,zt) values ('n15k7','1','3301001','n1507','王宝','确诊阳性',1,1,0)");
            // With both flags set, the result text is the confirmed one, so confirmed outranks
            // suspected.
            Assert.Equal("确诊阳性儿", (string)X("action=readsyjg&xkid=n15k7")["data"]["shjg"]);
        }

        [Fact]
        public void AnUnqualifiedCardIsRegisteredOnceAndThenUpdated()
        {
            Assert.Equal("200", Code(Card("n1503", "&sybh=261213003&xbdx=6-8mm")));
            string xkid = (string)Single("select xkid from sj_xsesc_cxk where zt=0 and etid='n1503'");
            // The query ends with an empty bhgyy, so appending an encoded reason completes it and
            // the bare query tests the empty reason.
            string bhg = "action=bhgxkSaveCallBack&xkid=" + xkid + "&etid=n1503&xm=" + U("张三") + "&xb=" + U("女") + "&csrq=2026-12-11T10:00:00&cxzt=" + U("初采") + "&cxrq=2026-12-13T10:05:00&djrq=2026-12-13 08:00:00&clfs=" + U("通知重采") + "&bhgyy=";
            Assert.Equal("不合格原因不能为空!", Code(bhg));
            // The second save of the same xkid below must update this row rather than add another.
            Assert.Equal("200", Code(bhg + U("溶血")));
            Assert.Equal("200", Code(bhg + U("血斑过小")));
            // The stored reason is the second one sent, so the later save replaced the first.
            Assert.Equal("血斑过小", (string)Single("select bhgyy from sj_xsesc_bhgxk where zt=0 and xkid='" + xkid + "'"));
            Assert.Equal("200", Code("action=SearchUnqualifiedRecords&lx=ydj&page=1&pageSize=10"));
        }

        [Fact]
        public void RefusedAndDelayedCollectionsNeedTheirDates()
        {
            // The refusal has no jjcx_djrq and is rejected for the missing refusal date.
            Assert.Equal("拒绝采血日期不能为空", Code("action=jjcxSaveCallBack&etid=n1502&xm=" + U("张妹") + "&xb=" + U("女") + "&csrq=2026-12-10 09:00:00&cstz=3.3&jtzz_arrdqid=330100&jtzz_mx=x&jjcx_djrid=1001&jjcx_sm=" + U("家长拒绝")).TrimEnd('!', '！'));
            // The delay carries yqcx_djrq but no yqcx_yyrq, and is rejected for the missing delay
            // date.
            Assert.Equal("延期采血日期不能为空", Code("action=yqcxSaveCallBack&etid=n1502&xm=" + U("张妹") + "&xb=" + U("女") + "&csrq=2026-12-10 09:00:00&cstz=3.3&jtzz_arrdqid=330100&jtzz_mx=x&yqcx_djrid=1001&yqcx_yydwid=3301001&yqcx_djrq=2026-12-12&yqcx_sm=" + U("早产观察")).TrimEnd('!', '！'));
            string child = "&xm=" + U("张妹") + "&xb=" + U("女") + "&csrq=2026-12-10 09:00:00&cstz=3.3&jtzz_arrdqid=330100&jtzz_mx=x";
            string delay = "&yqcx_djrid=1001&yqcx_yydwid=3301001&yqcx_djrq=2026-12-12&yqcx_yyrq=2026-12-20&yqcx_sm=" + U("早产观察");
            // n1510 and n1511 are not in the seeded birth register, and the saves accept them from
            // the child fields alone.
            Assert.Equal("200", Code("action=jjcxSaveCallBack&etid=n1510" + child + "&jjcx_djrid=1001&jjcx_djrq=2026-12-12&jjcx_sm=" + U("家长拒绝")));
            // Once a child is refused, a delay for that child is rejected.
            Assert.Equal("该儿童已拒绝采血,不能延期采血", Code("action=yqcxSaveCallBack&etid=n1510" + child + delay));
            Assert.Equal("200", Code("action=yqcxSaveCallBack&etid=n1511" + child + delay));
            // A second delay for the same child is rejected, so at most one delay record exists
            // per child.
            Assert.Equal("已有延期采血记录存在！", Code("action=yqcxSaveCallBack&etid=n1511" + child + delay));
            // Only n1511 carries the delay flag: the refused child got no delayed card and the
            // repeated delay added none.
            Assert.Equal(1, System.Convert.ToInt32(Single("select count(*) from sj_xsesc_cxk where etid in ('n1510','n1511') and yqcx=1")));
        }

        [Fact]
        public void PositiveCasesAreSavedWithoutParentsDatesAndFollowedUp()
        {
            // The case is saved with the parents' id numbers but without their names or birth
            // dates.
            Assert.Equal("200", Code("action=yxezaSaveCallBack&etid=n1502&xm=" + U("张妹") + "&xb=" + U("女") + "&csrq=2026-12-10&jdrq=2026-12-12&mq_sfz_hm=330102199001011234&fq_sfz_hm=330102198801011235&pku=12.5&jcjl=" + U("可疑阳性")));
            string zaid = (string)Single("select zaid from sj_xsesc_yxeza where zt=0 and etid='n1502'");
            Assert.Equal("200", Code("action=yxeSfjlSaveCallBack&zaid=" + zaid + "&sflx=" + U("阳性儿随访") + "&sffs=" + U("电话") + "&sfqk=" + U("已通知") + "&sfrq=2026-12-12"));
            Assert.Equal("200", Code("action=yxesfListSearch&zaid=" + zaid + "&page=1&pageSize=10"));
            Assert.Equal("200", Code("action=readyxegl&zaid=" + zaid));
            Assert.Equal("200", Code("action=yxeListSearch&etid=n1502&page=1&pageSize=10"));
            // The count is checked with >= because other tests may add positive cases to the same
            // unit in the shared database.
            Assert.True((int)X("action=GetScreeningStatistics&dqid=330100&jdyyid=3301001")["data"]["rows"][0]["yxezs"] >= 1);
        }

        [Fact]
        public void StatisticsOfARegionCoverEveryUnitWhenNoneIsChosen()
        {
            // A card and a case are seeded directly for the unit, so both statistics have at least
            // one row to show.
            DbHelper.ExecuteSql("insert into sj_xsesc_cxk (xkid,yhid,dwid,etid,cxdwid,xklx,zt) values ('n15k6','1','3301001','n1506','3301001','初采',0);"
                + "insert into sj_xsesc_yxeza (zaid,yhid,dwid,etid,jdyyid,zt) values ('n15z6','1','3301001','n1506','3301001',0)");
            // No unit id is passed, so the region's rows must come from every unit in it.
            Assert.NotEmpty(X("action=QueryCardStatistics&tjlx=dz&dqid=330100")["data"]["rows"]);
            Assert.NotEmpty(X("action=GetScreeningStatistics&dqid=330100")["data"]["rows"]);
        }

        [Fact]
        public void VisitsOfAnotherUnitOrAnotherVisitorAreNotEdited()
        {
            // n15s1 belongs to another unit. n15s2 is in the operator's unit but was entered by
            // visitor 1099, not the sample operator 1001.
            DbHelper.ExecuteSql("insert into sj_xsesc_sfdj (sfid,yhid,dwid,xkid,sflx,sffs,sfqk,sfysid,sfrq,zt) values ('n15s1','1','other','n15x1','阳性儿随访','电话','已通知','1001','2026-12-01',0),"
                + "('n15s2','1','3301001','n15x1','阳性儿随访','电话','已通知','1099','2026-12-01',0)");
            // The query ends with sfid=, so each call below appends the id of the visit it tries
            // to edit.
            string visit = "&sflx=" + U("阳性儿随访") + "&sffs=" + U("上门") + "&sfqk=" + U("已复查") + "&sfrq=2026-12-02&sfysid=1001&sfid=";
            // Both the case follow-up save and the card follow-up save must apply the same unit
            // check and then the same operator check.
            foreach (string action in new[] { "yxeSfjlSaveCallBack&zaid=n15x1", "sfjlSaveCallBack&xkid=n15x1" })
            {
                Assert.Equal("非本单位数据不能修改！", Code("action=" + action + visit + "n15s1"));
                Assert.Equal("非当前操作员录入数据不能更改！", Code("action=" + action + visit + "n15s2"));
            }
            // Both visits still hold the visit method '电话' rather than '上门', so neither refused
            // save changed them.
            Assert.Equal(2, System.Convert.ToInt32(Single("select count(*) from sj_xsesc_sfdj where sfid in ('n15s1','n15s2') and sffs='电话'")));
        }

        [Fact]
        public void CasesAndCardsEnteredByAnotherPersonAreNotEdited()
        {
            // Both rows were entered by 1099, not by the sample operator, through jdysid on the
            // case and lrysid on the card.
            DbHelper.ExecuteSql("insert into sj_xsesc_yxeza (zaid,yhid,dwid,etid,xm,jdyyid,jdrq,jdysid,ja,zt) values ('n15z9','1','3301001','n1509','李宝','3301001','2026-12-12','1099',0,0);"
                + "insert into sj_xsesc_cxk (xkid,yhid,dwid,etid,xm,lrysid,zt) values ('n15k9','1','3301001','n1509','李宝','1099',0)");
            Assert.Equal("非当前操作员录入数据不能更改！", Code("action=yxezaSaveCallBack&zaid=n15z9&etid=n1509&xm=" + U("张宝") + "&xb=" + U("女") + "&csrq=2026-12-10&jdrq=2026-12-12&mq_sfz_hm=330102199001011234&fq_sfz_hm=330102198801011235&pku=12.5&jcjl=" + U("可疑阳性")));
            Assert.Equal("非当前操作员录入数据不能更改！", Code(Card("n1509", "&xkid=n15k9&sybh=261213009&xbdx=6-8mm")));
            // The names are unchanged, so the refusals wrote nothing.
            Assert.Equal("李宝", Single("select xm from sj_xsesc_yxeza where zaid='n15z9'"));
            Assert.Equal("李宝", Single("select xm from sj_xsesc_cxk where xkid='n15k9'"));
        }

        [Fact]
        public void AuditedSuspectCardsAreLoggedCardByCardAndNotifyTheOperator()
        {
            var xkids = new string[2];
            var rows = new string[2];
            // Saves two cards, for n1504 and n1505, and builds one lab result row for each. The
            // row uses the syid of the lab record created with the card, the card id and the child
            // id, with a suspect PKU of 12.5.
            for (int i = 0; i < 2; i++)
            {
                string etid = "n150" + (4 + i);
                Assert.Equal("200", Code(Card(etid, "&sybh=26121300" + (4 + i) + "&xbdx=6-8mm")));
                xkids[i] = (string)Single("select xkid from sj_xsesc_cxk where zt=0 and etid='" + etid + "'");
                rows[i] = "{\"ScreeningId\":\"" + Single("select syid from sj_xsesc_syxk where xkid='" + xkids[i] + "'") + "\",\"EnrollmentId\":\"" + xkids[i]
                    + "\",\"ChildId\":\"" + etid + "\",\"PkuResult\":\"12.5\",\"PkuJudgement\":\"可疑阳性\",\"DetectionLevel\":\"初筛阳性\"}";
            }
            string data = "&data=" + U("[" + string.Join(",", rows) + "]");
            // The results are saved first and then audited with lx=sjsh.
            Assert.Equal("200", Code("action=syxkSave" + data));
            Assert.Equal("200", Code("action=AuditTestCards&lx=sjsh" + data));
            // Sends the same rows again with PKU changed to 20 and marked as audited. Their
            // answers are not checked, since only the stored values matter.
            string audited = "&data=" + U("[" + string.Join(",", rows).Replace("\"PkuResult\":\"12.5\"", "\"PkuResult\":\"20\",\"ReviewStatus\":\"已审核\"") + "]");
            Code("action=syxkSave" + audited);
            Code("action=AuditTestCards&lx=sjsh" + audited);
            // Both cards still hold 12.5, so the second round did not overwrite the audited
            // results.
            Assert.Equal(2, System.Convert.ToInt32(Single("select count(*) from sj_xsesc_syxk where pku=12.5 and xkid in ('" + string.Join("','", xkids) + "')")));
            string logs = "select count(distinct zjid) from rz_sjbg where czsm='采血卡数据更新' and zjid in ('" + string.Join("','", xkids) + "')";
            // Polls up to 50 times at 100 ms, about five seconds, until both cards have a log row.
            for (int i = 0; i < 50 && System.Convert.ToInt32(Single(logs)) < 2; i++) System.Threading.Thread.Sleep(100);   // the logs are written by a task per card
            // Waits a little longer so that any extra log writes from the card tasks would land
            // before the count.
            System.Threading.Thread.Sleep(300);
            Assert.Equal(2, System.Convert.ToInt32(Single(logs)));
            Assert.Null(Single("select ycxx from rz_excption where czmc='syxkShCallBack'"));   // no task wrote another card's rows again
            // The notices for the operator must show a pending re-collection count of at least 2.
            // They must also show exactly one suspected-positive recall message for each of the
            // two cards, matched by dybid.
            JObject tips = (JObject)X("action=swzxDataLoad&type=tzxxdata")["data"];
            Assert.Contains(tips["tipsdata"], t => (string)t["lx"] == "dfc" && (int)t["dfcs"] >= 2);
            Assert.Equal(2, ((JArray)tips["msgdata"]).Count(m => ((string)m["nr"]).EndsWith("为可疑阳性儿,请通知召回复采") && xkids.Contains((string)m["dybid"])));
        }

        [Fact]
        public void LabBatchesAreClearedOnlyWithTheEditRight()
        {
            // Operator 1002 is added with no rights rows, and a lab row is seeded with batch P1508
            // so that clearing it can be tried.
            DbHelper.ExecuteSql("insert into dm_xtgl_czy (czyid,yhid,dwid,xm,mc,ryid,lxdh) values ('1002','1','3301001','只读','ro','1002','') on conflict do nothing;"
                + "insert into sj_xsesc_syxk (syid,yhid,xkid,pch,zt) values ('n15y1','1','n15k8','P1508',0)");
            // Clearing the batch (lx=pcsc) needs the edit right on the lab table, which 1002
            // lacks.
            Assert.Equal("没有sj_xsesc_syxk的edit权限", (string)Json("sj_etbj_xsesc", "czyid=1002&czy_ksid=01&action=syxkSave&lx=pcsc&pch=P1508")["msg"]);
            // The batch number is still stored, so the refused clear changed nothing.
            Assert.Equal("P1508", Single("select pch from sj_xsesc_syxk where syid='n15y1'"));
        }
    }
}
