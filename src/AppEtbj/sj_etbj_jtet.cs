namespace AppEtbj
{
    public partial class sj_etbj_jtet
    {
        /// <summary>
        /// 体检统计表的分组与查询条件：条件同体检报告单（tjbgdWhere），体检表的别名为 jtet；分组由调用处按 pxfs 给出
        /// </summary>
        private void tjtjbWhere(out string byWhere, out string where)
        {
            byWhere = string.Empty;
            where = tjbgdWhere().Replace("ettj.", "jtet.");
        }
    }
}
