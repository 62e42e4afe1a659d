/*
 * Sentinel values that stand for "no value" in model fields; JString.GMTToLocal, for example,
 * returns DefaultValueForNullDate for blank input.
 */
using System;

namespace eroStandComm
{
    /// <summary>
    /// 模型字段"无值"的标记值：读库时空值得到它，写库时它写为空值
    /// </summary>
    public static class DefaultValue
    {
        public static readonly byte DefaultValueForByte = 255;
        public static readonly decimal DefaultValueForDecimal = -18428m;
        public static readonly int DefaultValueForInt = -18428;
        public static readonly short DefaultValueForInt16 = -18428;
        public static readonly short DefaultValueForSmallInt = -18428;
        public static readonly DateTime DefaultValueForNullDate = new DateTime(1840, 6, 28);
    }
}
