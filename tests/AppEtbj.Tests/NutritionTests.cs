/*
 * Tests the nutrition survey actions of ChildHealthHandler. SurveyQuery builds a survey save whose
 * data field carries two meal days as JSON, and Survey registers the child, saves the survey and
 * reads back its ssdcid by etid. The facts add foods to a day and list, combine and delete them,
 * build a report from seeded food energy, and check that a food row owned by another unit is left
 * unchanged. The theory only checks that each list answers 200.
 */
using System;
using JDBGeneral;
using Newtonsoft.Json.Linq;
using Xunit;
using static AppEtbj.Tests.Pages;

namespace AppEtbj.Tests
{
    public class NutritionTests
    {
        private static string Code(string query)
        {
            return (string)Chh(query)["code"];
        }

        private static string SurveyQuery(string etid)
        {
            // The two entries have empty jcdjid values and become two new meal-day rows, which is
            // why two are counted later.
            string data = "[{\"jcdjid\":\"\",\"rq\":\"2025-06-01\",\"zc\":\"1\"},{\"jcdjid\":\"\",\"rq\":\"2025-06-02\",\"zc\":\"1\"}]";
            return "action=xwffxSave&etid=" + etid + "&rq=2025-06-01&cxmc=et&sc=105.5&tz=17.2&lb=" + U("儿童") + "&ry=" + U("幼儿") + "&mc=" + U("儿童" + etid)
                + "&fxff=" + U("称重法") + "&xb=" + U("男") + "&data=" + U(data);
        }

        private static string Survey(string etid)
        {
            SaveChild(etid, "2021-03-15", "2021-04-01");
            Assert.Equal("200", Code(SurveyQuery(etid)));
            // Looks the survey up by etid alone. This works because a second survey for the same
            // child is refused, as the first fact checks.
            return (string)Single("select ssdcid from sj_yyfx_ssdc where etid='" + etid + "'");
        }

        [Fact]
        public void ASurveyGetsMealDaysAndFoodsThatAreListedCombinedAndDeleted()
        {
            string s = Survey("c1001");
            Assert.Equal("400", Code(SurveyQuery("c1001")));
            Assert.Equal("200", Code("action=ssdjRead&ssdcid=" + s));
            // min(jcdjid) takes one of the two days, and every food step below works on that day.
            string day = (string)Single("select min(jcdjid) from sj_yyfx_jcdj where ssdcid='" + s + "'");
            Assert.Equal(2, Convert.ToInt32(Single("select count(*) from sj_yyfx_jcdj where ssdcid='" + s + "'")));
            string food = "action=swdjSave&ssdcid=" + s + "&jcdjid=" + day + "&swid=f1&sz=40&shz=60&syz=15&cb=" + U("晚餐") + "&swmc=" + U("猪肉");
            Assert.Equal("200", Code(food));
            // Repeats the food with another swid, giving the day a second food row.
            Assert.Equal("200", Code(food.Replace("swid=f1", "swid=f2")));
            Assert.Equal("200", Code("action=MealSurveyGrid&jcdjid=" + day));
            Assert.Equal("200", Code("action=MealRegistrationGrid&etid=c1001&ssdcid=" + s));
            Assert.Equal("200", Code("action=ReadMealRegistration&jcdjid=" + day));
            Assert.Equal("200", Code("action=jcrsGrid&jcdjid=" + day));
            // string_agg wraps each id in double quotes so the ids can be sent as a JSON array in
            // arrJcswid.
            string ids = (string)Single("select string_agg('\"' || jcswid || '\"', ',') from sj_yyfx_sw where jcdjid='" + day + "'");
            Assert.Equal("200", Code("action=swfhAction&shz=200&syz=40&arrJcswid=" + U("[" + ids + "]")));
            // The expected 32 equals the saved sz of 40 × (200 − 40) / 200 when the combine values
            // are applied.
            Assert.Equal(32m, Convert.ToDecimal(Single("select max(scsz) from sj_yyfx_sw where jcdjid='" + day + "'")));
            Assert.Equal("200", Code("action=swdjDelete&jcswid=" + (string)Single("select max(jcswid) from sj_yyfx_sw where jcdjid='" + day + "'")));
            Assert.Equal("200", Code("action=jcdjDelete&jcdjid=" + day));
            Assert.Equal("200", Code("action=xwffxDelete&ssdcid=" + s));
            // Deleting the survey sets zt to 1, and the row stays in the table.
            Assert.Equal(1, Convert.ToInt32(Single("select zt from sj_yyfx_ssdc where ssdcid='" + s + "'")));
        }

        [Fact]
        public void TheNutritionReportTakesTheEnergyOfTheFoodsEatenPerDay()
        {
            // Seeds a food with energy 346 and an energy evaluation item, so the report can show
            // that figure.
            DbHelper.ExecuteSql("delete from dm_yyfx_swbm where swid='t10sw'; insert into dm_yyfx_swbm (swid,yhid,bh,mc,dl,nl,zt) values ('t10sw','1','T10','大米','谷类',346,0);"
                + " delete from dm_yyfx_yypj where yypjid='t10pj'; insert into dm_yyfx_yypj (yypjid,yhid,bm,dw,lb,mc,xh,ypj,zt) values ('t10pj','1','nl','kcal','儿童','能量',1,1,0)");
            string s = Survey("c1002");
            foreach (string day in ((string)Single("select string_agg(jcdjid, ',') from sj_yyfx_jcdj where ssdcid='" + s + "'")).Split(','))
            {
                // Each day gets 100 of the seeded food. The answer to this save is not checked.
                Code("action=swdjSave&ssdcid=" + s + "&jcdjid=" + day + "&swid=t10sw&sz=100&cb=" + U("午餐") + "&swmc=" + U("大米"));
            }
            var report = Chh("action=GenerateNutritionReport&ssdcid=" + s + "&fxlx=gt&type=" + U("生成") + "&lb=" + U("儿童") + "&ry=" + U("幼儿") + "&fxff=" + U("称重法"));
            Assert.Equal("200", (string)report["code"]);
            Assert.Contains("346", report["data"].ToString());
        }

        [Fact]
        public void SwdjSaveDoesNotOverwriteTheFoodOfAnotherUnit()
        {
            // The row belongs to another unit. A save by the sample operator is refused, and sz
            // stays 10.
            DbHelper.ExecuteSql("delete from sj_yyfx_sw where jcswid='t10ow'; insert into sj_yyfx_sw (jcswid,yhid,dwid,jcdjid,swid,swmc,sz,zt) values ('t10ow','1','3301099','t10d','f9','x',10,0)");
            Assert.Equal("400", Code("action=swdjSave&jcswid=t10ow&swid=f1&sz=99&cb=" + U("午餐") + "&swmc=" + U("大米")));
            Assert.Equal(10m, Convert.ToDecimal(Single("select sz from sj_yyfx_sw where jcswid='t10ow'")));
        }

        [Theory]
        [InlineData("action=GetSurveyGrid&page=1&pageSize=20&gsdwid=3301001&jcdwid=3301001")]
        [InlineData("action=ChildSurveyGrid&page=1")]
        [InlineData("action=swbmList&value=T10")]
        public void EachNutritionListAnswers(string query)
        {
            Assert.Equal("200", Code(query));
        }
    }
}
