namespace DataModels
{
    /// <summary>
    /// 高危儿专案日志
    /// </summary>
    public class ChildHighRiskCaseLog
    {
    }

    /// <summary>
    /// 高危儿专案高危因素日志
    /// </summary>
    public class ChildHighRiskFactorLog
    {
    }
}
