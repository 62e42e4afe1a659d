namespace AppInterFace
{
    /// <summary>
    /// 新生儿疾病筛查处理类的接口
    /// </summary>
    public interface XsescInterFace
    {
    }
}
