/*
 * Calls the library classes directly instead of going through a handler. bLoginCzy loads an
 * operator with its unit details, checks table rights and checks whether a unit falls under the
 * operator's jurisdiction. JImportData reads one page of rows together with the total. Each test
 * seeds its own rows first.
 */
using BusinessLogic;
using JDBGeneral;
using JGeneral;
using Xunit;

namespace AppEtbj.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void LoadCzyAndTheOperatorChecksThatTheActionsBeginWith()
        {
            // Seeds two units with different areas, one expected to fall under the operator's
            // jurisdiction (t1) and one not (t2).
            DbHelper.ExecuteSql("delete from dm_xtgl_dwdm where dwid like 't%';"
                + " insert into dm_xtgl_dwdm (dwid,yhid,mc,dqid,dqid_xq,gl_jb) values ('t1','1','下级','330102','330102',4),('t2','1','外地','330200','330200',4)");
            var czy = bLoginCzy.LoadCzy("1001", "01");
            Assert.Equal("3301001|市妇幼保健院|浙江省杭州市|儿童保健科|3|市级", string.Join("|", czy.dwid, czy.dwmc, czy.dqfhmc, czy.ksmc, czy.czyjb, czy.czyjbmc));
            Assert.Null(bLoginCzy.LoadCzy("none", "01"));

            // code starts at 200 and msg starts empty, so the following assertions show what a
            // failed check writes into them.
            string code = StatusCode._200, msg = "";
            Assert.True(bLoginCzy.AppCheckOperator(czy, "sj_etbj_jbzl", "delete", ref code, ref msg));
            Assert.False(bLoginCzy.AppCheckOperator(czy, "no_table", "browse", ref code, ref msg));
            Assert.Equal(StatusCode._400, code);
            // msg is cleared so the next assertion proves that a null operator writes its own
            // message.
            msg = "";
            Assert.False(bLoginCzy.AppCheckOperator(null, "sj_etbj_jbzl", "browse", ref code, ref msg));
            Assert.NotEmpty(msg);

            Assert.True(bLoginCzy.checkGxdw(czy, "3301001"));
            Assert.True(bLoginCzy.checkGxdw(czy, "t1"));
            Assert.False(bLoginCzy.checkGxdw(czy, "t2"));
        }

        [Fact]
        public void JGetDataSetAnswersOnePageAndTheTotalOfTextsQuotedForNesting()
        {
            DbHelper.ExecuteSql("delete from sj_ycf_jbzl where ycfid like 'p%';"
                + " insert into sj_ycf_jbzl values ('p1','1','d','P1',now()),('p2','1','d','P2',now()),('p3','1','d','P3',now()),('p4','1','e','P4',now())");
            // Three rows match jdyyid 'd'. Ordered by ycfid, the arguments 2 and 3 yield p2 and
            // p3, while total still counts all three. The quotes inside the texts are doubled
            // because they are nested inside another quoted SQL string.
            var ds = JImportData.JGetDataSet("ycfid", DbHelper._FN + ".dbo.sj_ycf_jbzl", "ycfid, isnull(kh,'''') + ''-'' as kh", 2, 3, "ycfid", "asc", " and jdyyid=''d''");
            Assert.Equal("{\"total\":3,\"rows\":[{\"ycfid\":\"p2\",\"kh\":\"P2-\"},{\"ycfid\":\"p3\",\"kh\":\"P3-\"}]}", ds.DataSetToDataGrid());
        }
    }
}
