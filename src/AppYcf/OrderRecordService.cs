using System.Web;
using DataModels;

namespace AppYcf
{
    /// <summary>
    /// 医嘱记录
    /// </summary>
    public class OrderRecordService
    {
        private loginCzy Czy;
        private HttpRequest requst;

        public OrderRecordService(HttpRequest res, object _Czy)
        {
            requst = res;
            Czy = (loginCzy)_Czy;
        }
    }
}
