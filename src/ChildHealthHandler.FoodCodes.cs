/*
 * Copies request fields or per-item JSON objects onto survey and meal models, and serves two
 * mobile actions: one recomputes the edible amount of chosen meal items and saves them in a single
 * transaction, and one searches active food codes. The builders fill a passed-in model, set its
 * sctx to "00000" where they do so, and return it. The actions share the handler's request,
 * strCode, strMsg and _json fields, and each ends with JString.CallBackCode.
 */
using System;
using BusinessLogic;
using DataModels;
using JGeneral;
using JDBGeneral;
using System.Web;
using System.Collections;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;
using eroStandComm;


namespace AppEtbj
{
	/// <summary>
	/// 手机端处理类
	/// 时间：2018-02-02
	/// </summary>
	public partial class ChildHealthHandler
	{

		#region 食物复合
		/// <summary>
		/// 测量打点基本信息赋值信息
		/// </summary>
		/// <param name="ssdj"></param>
		/// <returns></returns>
		public ChildSurvey ssdjWriteModel(ChildSurvey ssdj,ChildRecord xse)
		{
			if (!string.IsNullOrEmpty(requst["rq"]))
				ssdj.rq = JString.GMTToLocal(requst["rq"]);
			ssdj.cxmc = requst["cxmc"];
            ssdj.lb = requst["lb"];
			ssdj.ry = requst["ry"];
            if (ssdj.lb == "儿童")
            {
                ssdj.etid = requst["etid"];
            }
			ssdj.mc = requst["mc"];
			ssdj.fxff = requst["fxff"];
			ssdj.fbt = requst["fbt"];
			ssdj.xb = requst["xb"];
			if (!string.IsNullOrEmpty(requst["sc"]))
				ssdj.sc = Convert.ToDecimal(requst["sc"]);
			if (!string.IsNullOrEmpty(requst["tz"]))
				ssdj.tz = Convert.ToDecimal(requst["tz"]);
			if (!string.IsNullOrEmpty(requst["szn"]))
				ssdj.szn = Convert.ToInt16(requst["szn"]);
			// nl takes the same szn request value as szn.
			if (!string.IsNullOrEmpty(requst["szn"]))
				ssdj.nl = Convert.ToInt16(requst["szn"]);

			if (!string.IsNullOrEmpty(requst["szy"]))
				ssdj.szy = Convert.ToInt16(requst["szy"]);

			// The yl request value only acts as a flag; the stored value is the age in months
			// between birth date and survey date.
			if (!string.IsNullOrEmpty(requst["yl"]) && xse != null)
				ssdj.yl = Convert.ToInt16(ChildBasicBusiness.getMonths(xse.csrq, ssdj.rq));

			// When a child record is given, its birth date overrides the szn, szy and nl values
			// read from the request.
			if (xse != null)
			{
				ssdj.csrq = xse.csrq;
				ssdj.szn = Convert.ToInt16(ChildBasicBusiness.getYears(xse.csrq, ssdj.rq));
				ssdj.szy = Convert.ToInt16(ChildBasicBusiness.getMonths(xse.csrq, ssdj.rq));
				ssdj.nl = Convert.ToInt16(ChildBasicBusiness.getYears(xse.csrq, ssdj.rq));
			}

			ssdj.sctx = "00000";
			if (!string.IsNullOrEmpty(requst["sgtz_pj"]))
				ssdj.sgtz_pj = requst["sgtz_pj"];

			return ssdj;
		}
		/// <summary>
		/// 获取基础打点信息
		/// </summary>
		/// <param name="jcdj"></param>
		/// <param name="xse"></param>
		/// <returns></returns>
		public MealRecord jcdjWriteModel(MealRecord jcdj, ChildRecord xse, JObject obj)
		{
			if (obj["rq"] != null)
				jcdj.rq = JString.GMTToLocal(obj["rq"].ToString());
			jcdj.xqi = obj["xqi"] == null ? "" : obj["xqi"].ToString();
			jcdj.zc = obj["zc"] == null ? "" : obj["zc"].ToString();
			jcdj.zhc = obj["zhc"] == null ? "" : obj["zhc"].ToString();
			jcdj.wc = obj["wc"] == null ? "" : obj["wc"].ToString();
			jcdj.dx = obj["dx"] == null ? "" : obj["dx"].ToString();
			jcdj.sctx = "00000";
			return jcdj;
		}
		/// <summary>
		/// 获取食物编码
		/// </summary>
		/// <param name="sw"></param>
		/// <param name="xse"></param>
		/// <returns></returns>
		public MealSurvey jcswWriteModel(MealSurvey sw,ChildRecord xse,JObject obj)
		{
			sw.cb = obj["cb"] == null ? "" : obj["cb"].ToString();
			sw.swid  = obj["swid"] == null ? "" : obj["swid"].ToString();
			sw.swmc = obj["swmc"] == null ? "" : obj["swmc"].ToString();
			sw.sz = obj["sz"] == null ? 0 : Convert.ToDouble(obj["sz"].ToString());
			sw.shz = obj["shz"] == null ? 0 : Convert.ToDouble(obj["shz"].ToString());
			sw.syz = obj["syz"] == null ? 0 : Convert.ToDouble(obj["syz"].ToString());
			sw.fh = false;
			sw.scsz = obj["scsz"] == null ? 0 : Convert.ToDouble(obj["scsz"].ToString());
			return sw;
		}
		/// <summary>
		/// 食物复合
		/// </summary>
		/// <returns></returns>
		public string swfhAction()
		{
			JObject obj = new JObject();
		   
			try
			{
				MealSurvey sw = new MealSurvey();
				string sz = requst["sz"];
				string shz = requst["shz"];
				string syz = requst["syz"];
				ArrayList list = new ArrayList();
				// arrJcswid must be a JSON array of item ids, or the cast fails and the catch
				// reports the message.
				JArray swidArray = (JArray)JsonConvert.DeserializeObject(requst["arrJcswid"]);
				foreach (JToken swid in swidArray)
				{
					// Ids with no matching record for the current operator are skipped.
					sw = bSjyyfxsw.GetModel(currentOperator.yhid, swid.ToString());
					if (sw != null)
					{
						sw.fh = true;
						sw.shz =Convert.ToDouble(shz);
						sw.syz =Convert.ToDouble(syz);
						// For example, sz=200, shz=100 and syz=20 give (100-20)*200/100 = 160. A
						// zero shz gives infinity or NaN, not an exception.
						sw.scsz = (sw.shz - sw.syz) * sw.sz / sw.shz;
						list.Add(bSjyyfxsw.UpdateSql(sw));
					}
				}
				// Updates are only committed while no earlier step has set strMsg.
				if (string.IsNullOrEmpty(strMsg))
				{
					// All collected update statements run in one transaction, so either every item
					// is saved or none are.
					DbHelper.ExecuteSqlTran(list);
					strCode = StatusCode._200;
					strMsg = "食物复合完毕";
					_json.Append(JsonHelper.SerializeObject(obj));
				}
			}
			catch (Exception ex)
			{
				// On failure strCode is not set to 200 here, and the cleaned exception text
				// becomes the message.
				strMsg = JString.ReplaceAll(ex.Message.ToString());
			}
			return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
		}
		/// <summary>
		/// 获取食物编码list
		/// </summary>
		/// <returns></returns>
		public string swbmList()
		{
			JObject obj = new JObject();

			try
			{
				// Single quotes are doubled because the text is pasted into a SQL LIKE filter.
				string txt = (requst["value"] ?? "").Replace("'", "''");
				// Only codes with zt=0 are returned, matching the text anywhere in bh, mc or pysx.
				System.Collections.Generic.List < FoodCode > list = bDmyyfxswbm.GetModelFilter(currentOperator.yhid," and zt=0  and  (bh  like '%"+txt+"%'  or mc  like '%"+txt+"%' or pysx  like '%"+txt+"%' )");
				if(list.Count>0)
                {
					obj.Add("swbmList", JArray.Parse(JsonConvert.SerializeObject(list)));
				}
				else
                {
					// An empty result is stored as the string "[]", not as a JSON array.
					obj.Add("swbmList", "[]");
				}
				if (string.IsNullOrEmpty(strMsg))
				{
					strCode = StatusCode._200;
					strMsg = "食物获取完毕";
					_json.Append(JsonHelper.SerializeObject(obj));
				}
			}
			catch (Exception ex)
			{
				strMsg = JString.ReplaceAll(ex.Message.ToString());
			}
			return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));
		}
		#endregion
	}
}
