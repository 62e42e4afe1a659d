namespace DataModels
{
    /// <summary>
    /// 儿童基本信息日志
    /// </summary>
    public class ChildRecordLog
    {
    }

    /// <summary>
    /// 儿童基本情况日志
    /// </summary>
    public class ChildBasicConditionLog
    {
    }

    /// <summary>
    /// 儿童保健基本资料日志
    /// </summary>
    public class ChildHealthRecordLog
    {
    }

    /// <summary>
    /// 卡信息日志
    /// </summary>
    public class MaternalCardInfoLog
    {
    }

    /// <summary>
    /// 个人信息日志
    /// </summary>
    public class MaternalPersonInfoLog
    {
    }

    /// <summary>
    /// 家庭访视日志
    /// </summary>
    public class HomeVisitLog
    {
    }

    /// <summary>
    /// 视力筛查日志
    /// </summary>
    public class ScreeningAuditLog
    {
    }
}
