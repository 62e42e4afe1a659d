namespace eroStandComm
{
    /// <summary>
    /// 数据状态（zt 字段，按 byte 写入）：0 正常，1 删除（与各处 zt=0 / zt=1 的写法一致）
    /// </summary>
    public enum OperationState : byte
    {
        Normal = 0,
        Del = 1
    }

    /// <summary>
    /// 数据变更日志的操作方式（ToString() 写入 rz_sjbg.czfs）：新增、修改、删除、数据审核、取消审核
    /// </summary>
    public enum ActionType
    {
        add,
        edit,
        delete,
        sjsh,
        qxsh
    }
}
