/*
 * Tests GetGrowthLevel, which grades a weight value against one standard row chosen by indicator,
 * sex and x value. Before each test, the constructor reseeds two rows for x 12, one for each sex,
 * with five rising cut points. The expected grades follow from where the value falls between those
 * points. For sex 1 (7.7, 8.6, 9.6, 10.8, 12.0), 7 is below every point, 8 falls in the second
 * band and 10 in the fourth. For sex 2, a value of 11.5 equal to the top point already grades as
 * the highest band.
 */
using JDBGeneral;
using Xunit;

namespace AppEtbj.Tests
{
    public class GrowthAssessorTests
    {
        public GrowthAssessorTests()
        {
            DbHelper.ExecuteSql("delete from dm_xtgl_etbj_bzpj where bzid like 't%';"
                + " insert into dm_xtgl_etbj_bzpj values ('t1','1','tz','WHO2006','1',12,7.7,8.6,9.6,10.8,12.0), ('t2','1','tz','WHO2006','2',12,7.0,7.9,8.9,10.1,11.5)");
        }

        [Theory]
        [InlineData("1", "7", "下")]
        [InlineData("1", "8", "中下")]
        [InlineData("1", "9", "中-")]
        [InlineData("1", "10", "中+")]
        [InlineData("2", "11", "中上")]
        [InlineData("2", "11.5", "上")]
        [InlineData("2", "6", "下")]
        public void GetGrowthLevelGradesAValueAgainstTheStandardRow(string xb, string value, string level)
        {
            Assert.Equal(level, Pages.Call("GrowthAssessor", Pages.Operator + "&action=GetGrowthLevel&zblx=tz&xb=" + xb + "&xaxis=12&value=" + value));
        }

        [Fact]
        public void GetGrowthLevelIsEmptyWithoutAStandardRowAndRefusesAValueThatIsNoNumber()
        {
            // No row exists for x 13, so the raw answer is an empty string rather than JSON, which
            // is why Call is used instead of Json.
            Assert.Equal("", Pages.Call("GrowthAssessor", Pages.Operator + "&action=GetGrowthLevel&zblx=tz&xb=1&xaxis=13&value=9"));
            // A value that is not a number gives text containing the quoted "400".
            Assert.Contains("\"400\"", Pages.Call("GrowthAssessor", Pages.Operator + "&action=GetGrowthLevel&zblx=tz&xb=1&xaxis=12&value=abc"));
        }
    }
}
