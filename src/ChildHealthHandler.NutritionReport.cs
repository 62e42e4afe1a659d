/*
 * Builds and stores a nutrition analysis report for one diet survey, and returns a JSON callback
 * through JGeneral.JString.CallBackCode. After an operator permission check, a request with type
 * "生成" computes the report. For the "qt" analysis kind, it first weights diner counts by meal and
 * scales per-age requirement rows into a per-survey table. It then grades nutrients, energy
 * sources, protein sources and meal energy shares against threshold rows, and writes a summary
 * text. Any other type reads lists posted under the same keys the generate branch writes, and
 * queues inserts for a new report; only "保存" runs that queue as one transaction. The shared
 * strCode and strMsg fields carry the status, and an empty strMsg is what lets each later stage
 * produce output.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        /// <summary>
        /// 营养分析
        /// </summary>
        /// <returns></returns>
        public string GenerateNutritionReport()
        {
            // Holds the payload handed to CallBackCode under the key data. It stays empty unless
            // one of the two endings below finishes while strMsg is still empty, so a failed or
            // rejected call returns no data.
            string msg = string.Empty;
            // strMsg is a shared field, not a local. The endings below test it with IsNullOrEmpty
            // to decide whether to produce output. Clearing it here means only messages set during
            // this call can suppress the result.
            strMsg = string.Empty;
            StringBuilder s = new StringBuilder();
            JObject jo = new JObject();
            try
            {
                // The permission check takes the operator, a function code and the "browse"
                // action, and fills strCode and strMsg by reference. When it returns false,
                // nothing inside this block runs. Those filled values then go straight to
                // CallBackCode at the end of the method, with an empty payload.
                if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_yyfx_fxbg_zb", "browse", ref strCode, ref strMsg))
                {
                    // Each request value that is later pasted into SQL text passes through
                    // EscapeSqlText first. lb and ry pick rows from the requirement and threshold
                    // tables, lbdm picks recommendation rows, and ssdcid identifies the survey for
                    // every query below.
                    string ssdcid = EscapeSqlText(requst["ssdcid"]);
                    string lb = EscapeSqlText(requst["lb"]);
                    string ry = EscapeSqlText(requst["ry"]);
                    string lbdm = EscapeSqlText(requst["lbdm"]);
                    // type is read without EscapeSqlText because it is only compared with the
                    // fixed strings "生成" and "保存", and never reaches a query.
                    string type = requst["type"];
                    // fxff and fxlx go into every vw_yyfx_view call. They also steer branches:
                    // fxlx "qt" rebuilds the requirement table and "gt" fixes zrrs at 1 on save,
                    // while fxff "询问法" drops the meal energy section.
                    string fxff = EscapeSqlText(requst["fxff"]);
                    string fxlx = EscapeSqlText(requst["fxlx"]);
                    // zp and nllysy collect the sentences about protein source and energy source
                    // balance that are appended to the summary text near the end of the generate
                    // branch.
                    string zp = string.Empty;
                    string nllysy = string.Empty;
                    // Model instances are reused across the method. The survey is replaced by the
                    // lookup below, and sj_Yyfx_Fxbg_Zb and sj_Yyfx_Fxbg_Yypj are filled field by
                    // field only in the save branch.
                    DataModels.ChildSurvey sj_Yyfx_Ssdc = new DataModels.ChildSurvey();
                    DataModels.FoodCode dm_Yyfx_Swbm = new DataModels.FoodCode();
                    DataModels.NutritionEvaluation sj_Yyfx_Fxbg_Yypj = new DataModels.NutritionEvaluation();
                    DataModels.NutritionReportIndicator sj_Yyfx_Fxbg_Zb = new DataModels.NutritionReportIndicator();
                    // Collects the insert statements built by the save branch. Nothing in it runs
                    // until the "保存" ending hands the whole list to ExecuteSqlTran, so the header
                    // and all child rows are written together or not at all.
                    ArrayList sqlarr = new ArrayList();

                    // Loads the survey for the current operator. The result can be null; the check
                    // a few lines down turns that case into a not-found message instead of
                    // building a report.
                    sj_Yyfx_Ssdc = BusinessLogic.bSjyyfxssdc.GetModel(currentOperator.yhid, ssdcid);
                    // Meal registration records with zt=0 for the survey, sorted by rq ascending,
                    // so the first and last entries give the report's start and end dates. The
                    // null-conditional operator lets this query run before the null check without
                    // throwing.
                    List<DataModels.MealRecord> jcdjlist = BusinessLogic.bSjyyfxjcdj.GetModelFilter(currentOperator.yhid, " and zt=0 and ssdcid='" + sj_Yyfx_Ssdc?.ssdcid + "' order by rq asc");
                    // Weighted diner total. Only the "qt" branch fills it, and it is later the
                    // divisor that turns the summed requirement into a per-person recommended
                    // intake.
                    double jcts = 0;
                    if (sj_Yyfx_Ssdc != null)
                    {
                        // Only the exact value "生成" computes a report. Every other value goes to
                        // the branch that turns posted lists into insert statements, and only "保存"
                        // later executes them.
                        if (type == "生成")
                        {
                            #region 生成结果
                            // The "qt" kind derives its recommended intake from everyone
                            // registered at each meal, not from one person's sex and age. So it
                            // first rebuilds the per-survey requirement table from diner counts.
                            if (fxlx == "qt")
                            {
                                #region 膳食调查
                                // Diner count accumulators, one group per meal value: zc for rows
                                // with cb "早餐", zhc for "午餐", wc for "晚餐" and dx for "点心". The
                                // numeric suffix names the age bucket, and the suffixes match
                                // across all four groups so they can be combined later.
                                double zc0 = 0;
                                double zc5 = 0;
                                double zc12 = 0;
                                double zc23 = 0;
                                double zc34 = 0;
                                double zc45 = 0;
                                double zc56 = 0;
                                double zc67 = 0;
                                double zc78 = 0;
                                double zc89 = 0;
                                double zc910 = 0;
                                double zc1011 = 0;
                                double zc1112 = 0;
                                double zc13 = 0;
                                double zc16 = 0;
                                double zc18 = 0;
                                double zc450 = 0;
                                double zc60 = 0;
                                double zc20 = 0;
                                double zhc0 = 0;
                                double zhc5 = 0;
                                double zhc12 = 0;
                                double zhc23 = 0;
                                double zhc34 = 0;
                                double zhc45 = 0;
                                double zhc56 = 0;
                                double zhc67 = 0;
                                double zhc78 = 0;
                                double zhc89 = 0;
                                double zhc910 = 0;
                                double zhc1011 = 0;
                                double zhc1112 = 0;
                                double zhc13 = 0;
                                double zhc16 = 0;
                                double zhc18 = 0;
                                double zhc450 = 0;
                                double zhc60 = 0;
                                double zhc20 = 0;
                                double wc0 = 0;
                                double wc5 = 0;
                                double wc12 = 0;
                                double wc23 = 0;
                                double wc34 = 0;
                                double wc45 = 0;
                                double wc56 = 0;
                                double wc67 = 0;
                                double wc78 = 0;
                                double wc89 = 0;
                                double wc910 = 0;
                                double wc1011 = 0;
                                double wc1112 = 0;
                                double wc13 = 0;
                                double wc16 = 0;
                                double wc18 = 0;
                                double wc450 = 0;
                                double wc60 = 0;
                                double wc20 = 0;
                                double dx0 = 0;
                                double dx5 = 0;
                                double dx12 = 0;
                                double dx23 = 0;
                                double dx34 = 0;
                                double dx45 = 0;
                                double dx56 = 0;
                                double dx67 = 0;
                                double dx78 = 0;
                                double dx89 = 0;
                                double dx910 = 0;
                                double dx1011 = 0;
                                double dx1112 = 0;
                                double dx13 = 0;
                                double dx16 = 0;
                                double dx18 = 0;
                                double dx450 = 0;
                                double dx60 = 0;
                                double dx20 = 0;
                                // Adds the rs count of each diner row to the bucket for its meal
                                // value and its nl age. Rows whose cb matches none of the four
                                // meal values, or whose nl is not one of the listed ages, add to
                                // no bucket at all.
                                foreach (DataModels.MealRecord jcdj in jcdjlist)
                                {
                                    // Diner rows with zt=0 are fetched separately for each meal
                                    // record, so the number of queries grows with the number of
                                    // records in the survey.
                                    List<DataModels.MealDiner> jcrslist = BusinessLogic.bSjyyfxjcrs.GetModelFilter(currentOperator.yhid, " and zt=0 and jcdjid='" + jcdj.jcdjid + "'");
                                    foreach (DataModels.MealDiner jcrs in jcrslist)
                                    {
                                        // A null entry in the returned list is passed over rather
                                        // than dereferenced.
                                        if (jcrs != null)
                                        {
                                            // Rows with cb "早餐" fill the zc group. The nl tests
                                            // are separate ifs, but the values are distinct, so
                                            // each row adds to one bucket at most.
                                            if (jcrs.cb == "早餐")
                                            {
                                                if (jcrs.nl == 0) { zc0 = zc0 + jcrs.rs; }
                                                if (jcrs.nl == 1) { zc12 = zc12 + jcrs.rs; }
                                                if (jcrs.nl == 2) { zc23 = zc23 + jcrs.rs; }
                                                if (jcrs.nl == 3) { zc34 = zc34 + jcrs.rs; }
                                                if (jcrs.nl == 4) { zc45 = zc45 + jcrs.rs; }
                                                if (jcrs.nl == 5) { zc56 = zc56 + jcrs.rs; }
                                                if (jcrs.nl == 6) { zc67 = zc67 + jcrs.rs; }
                                                if (jcrs.nl == 7) { zc78 = zc78 + jcrs.rs; }
                                                if (jcrs.nl == 8) { zc89 = zc89 + jcrs.rs; }
                                                if (jcrs.nl == 9) { zc910 = zc910 + jcrs.rs; }
                                                if (jcrs.nl == 10) { zc1011 = zc1011 + jcrs.rs; }
                                                if (jcrs.nl == 11) { zc1112 = zc1112 + jcrs.rs; }
                                                // nl 11 and nl 12 both add to the 1112 bucket.
                                                // Below, nl 40, 45 and 50 likewise share the 450
                                                // bucket, so those ages are treated as one
                                                // requirement group.
                                                if (jcrs.nl == 12) { zc1112 = zc1112 + jcrs.rs; }
                                                if (jcrs.nl == 13) { zc13 = zc13 + jcrs.rs; }
                                                if (jcrs.nl == 16) { zc16 = zc16 + jcrs.rs; }
                                                if (jcrs.nl == 18) { zc18 = zc18 + jcrs.rs; }
                                                if (jcrs.nl == 40 || jcrs.nl == 50 || jcrs.nl == 45) { zc450 = zc450 + jcrs.rs; }
                                                if (jcrs.nl == 60) { zc60 = zc60 + jcrs.rs; }
                                                if (jcrs.nl == 20) { zc20 = zc20 + jcrs.rs; }
                                            }
                                            else if (jcrs.cb == "午餐")
                                            {
                                                // Rows with cb "午餐" fill the zhc group. The age
                                                // rules are identical in all four meal groups, so a
                                                // change to one bucket must be repeated in the other
                                                // three and in the weighting that follows.
                                                if (jcrs.nl == 0) { zhc0 = zhc0 + jcrs.rs; }
                                                if (jcrs.nl == 1) { zhc12 = zhc12 + jcrs.rs; }
                                                if (jcrs.nl == 2) { zhc23 = zhc23 + jcrs.rs; }
                                                if (jcrs.nl == 3) { zhc34 = zhc34 + jcrs.rs; }
                                                if (jcrs.nl == 4) { zhc45 = zhc45 + jcrs.rs; }
                                                if (jcrs.nl == 5) { zhc56 = zhc56 + jcrs.rs; }
                                                if (jcrs.nl == 6) { zhc67 = zhc67 + jcrs.rs; }
                                                if (jcrs.nl == 7) { zhc78 = zhc78 + jcrs.rs; }
                                                if (jcrs.nl == 8) { zhc89 = zhc89 + jcrs.rs; }
                                                if (jcrs.nl == 9) { zhc910 = zhc910 + jcrs.rs; }
                                                if (jcrs.nl == 10) { zhc1011 = zhc1011 + jcrs.rs; }
                                                if (jcrs.nl == 11) { zhc1112 = zhc1112 + jcrs.rs; }
                                                if (jcrs.nl == 12) { zhc1112 = zhc1112 + jcrs.rs; }
                                                if (jcrs.nl == 13) { zhc13 = zhc13 + jcrs.rs; }
                                                if (jcrs.nl == 16) { zhc16 = zhc16 + jcrs.rs; }
                                                if (jcrs.nl == 18) { zhc18 = zhc18 + jcrs.rs; }
                                                if (jcrs.nl == 40 || jcrs.nl == 50 || jcrs.nl == 45) { zhc450 = zhc450 + jcrs.rs; }
                                                if (jcrs.nl == 60) { zhc60 = zhc60 + jcrs.rs; }
                                                if (jcrs.nl == 20) { zhc20 = zhc20 + jcrs.rs; }

                                            }
                                            else if (jcrs.cb == "晚餐")
                                            {
                                                // Rows with cb "晚餐" fill the wc group, with the same
                                                // age buckets as the other meals.
                                                if (jcrs.nl == 0) { wc0 = wc0 + jcrs.rs; }
                                                if (jcrs.nl == 1) { wc12 = wc12 + jcrs.rs; }
                                                if (jcrs.nl == 2) { wc23 = wc23 + jcrs.rs; }
                                                if (jcrs.nl == 3) { wc34 = wc34 + jcrs.rs; }
                                                if (jcrs.nl == 4) { wc45 = wc45 + jcrs.rs; }
                                                if (jcrs.nl == 5) { wc56 = wc56 + jcrs.rs; }
                                                if (jcrs.nl == 6) { wc67 = wc67 + jcrs.rs; }
                                                if (jcrs.nl == 7) { wc78 = wc78 + jcrs.rs; }
                                                if (jcrs.nl == 8) { wc89 = wc89 + jcrs.rs; }
                                                if (jcrs.nl == 9) { wc910 = wc910 + jcrs.rs; }
                                                if (jcrs.nl == 10) { wc1011 = wc1011 + jcrs.rs; }
                                                if (jcrs.nl == 11) { wc1112 = wc1112 + jcrs.rs; }
                                                if (jcrs.nl == 12) { wc1112 = wc1112 + jcrs.rs; }
                                                if (jcrs.nl == 13) { wc13 = wc13 + jcrs.rs; }
                                                if (jcrs.nl == 16) { wc16 = wc16 + jcrs.rs; }
                                                if (jcrs.nl == 18) { wc18 = wc18 + jcrs.rs; }
                                                if (jcrs.nl == 40 || jcrs.nl == 50 || jcrs.nl == 45) { wc450 = wc450 + jcrs.rs; }
                                                if (jcrs.nl == 60) { wc60 = wc60 + jcrs.rs; }
                                                if (jcrs.nl == 20) { wc20 = wc20 + jcrs.rs; }

                                            }
                                            else if (jcrs.cb == "点心")
                                            {
                                                // Rows with cb "点心" fill the dx group, with the same
                                                // age buckets as the other meals.
                                                if (jcrs.nl == 0) { dx0 = dx0 + jcrs.rs; }
                                                if (jcrs.nl == 1) { dx12 = dx12 + jcrs.rs; }
                                                if (jcrs.nl == 2) { dx23 = dx23 + jcrs.rs; }
                                                if (jcrs.nl == 3) { dx34 = dx34 + jcrs.rs; }
                                                if (jcrs.nl == 4) { dx45 = dx45 + jcrs.rs; }
                                                if (jcrs.nl == 5) { dx56 = dx56 + jcrs.rs; }
                                                if (jcrs.nl == 6) { dx67 = dx67 + jcrs.rs; }
                                                if (jcrs.nl == 7) { dx78 = dx78 + jcrs.rs; }
                                                if (jcrs.nl == 8) { dx89 = dx89 + jcrs.rs; }
                                                if (jcrs.nl == 9) { dx910 = dx910 + jcrs.rs; }
                                                if (jcrs.nl == 10) { dx1011 = dx1011 + jcrs.rs; }
                                                if (jcrs.nl == 11) { dx1112 = dx1112 + jcrs.rs; }
                                                if (jcrs.nl == 12) { dx1112 = dx1112 + jcrs.rs; }
                                                if (jcrs.nl == 13) { dx13 = dx13 + jcrs.rs; }
                                                if (jcrs.nl == 16) { dx16 = dx16 + jcrs.rs; }
                                                if (jcrs.nl == 18) { dx18 = dx18 + jcrs.rs; }
                                                if (jcrs.nl == 40 || jcrs.nl == 50 || jcrs.nl == 45) { dx450 = dx450 + jcrs.rs; }
                                                if (jcrs.nl == 60) { dx60 = dx60 + jcrs.rs; }
                                                if (jcrs.nl == 20) { dx20 = dx20 + jcrs.rs; }

                                            }
                                        }
                                    }
                                }
                                // Converts diner counts into a weighted person count per age.
                                // Breakfast weighs 0.25, lunch 0.35, dinner 0.3 and snacks 0.1,
                                // which adds up to one full day per person who ate every meal. For
                                // example, 4 breakfast, 4 lunch and 4 dinner diners aged 3 give 1
                                // + 1.4 + 1.2 = 3.6 in rrs34.
                                double rrs0 = zc0 * 0.25;
                                double rrs5 = zc5 * 0.25;
                                double rrs12 = zc12 * 0.25;
                                double rrs23 = zc23 * 0.25;
                                double rrs34 = zc34 * 0.25;
                                double rrs45 = zc45 * 0.25;
                                double rrs56 = zc56 * 0.25;
                                double rrs67 = zc67 * 0.25;
                                double rrs78 = zc78 * 0.25;
                                double rrs89 = zc89 * 0.25;
                                double rrs910 = zc910 * 0.25;
                                double rrs1011 = zc1011 * 0.25;
                                double rrs1112 = zc1112 * 0.25;
                                double rrs13 = zc13 * 0.25;
                                double rrs16 = zc16 * 0.25;
                                double rrs18 = zc18 * 0.25;
                                double rrs450 = zc450 * 0.25;
                                double rrs60 = zc60 * 0.25;
                                double rrs20 = zc20 * 0.25;

                                // Adds the lunch share on top of the breakfast share already held
                                // in each rrs value. This keeps the per-age totals in the same
                                // variables.
                                rrs0 = rrs0 + zhc0 * 0.35;
                                rrs5 = rrs5 + zhc5 * 0.35;
                                rrs12 = rrs12 + zhc12 * 0.35;
                                rrs23 = rrs23 + zhc23 * 0.35;
                                rrs34 = rrs34 + zhc34 * 0.35;
                                rrs45 = rrs45 + zhc45 * 0.35;
                                rrs56 = rrs56 + zhc56 * 0.35;
                                rrs67 = rrs67 + zhc67 * 0.35;
                                rrs78 = rrs78 + zhc78 * 0.35;
                                rrs89 = rrs89 + zhc89 * 0.35;
                                rrs910 = rrs910 + zhc910 * 0.35;
                                rrs1011 = rrs1011 + zhc1011 * 0.35;
                                rrs1112 = rrs1112 + zhc1112 * 0.35;
                                rrs13 = rrs13 + zhc13 * 0.35;
                                rrs16 = rrs16 + zhc16 * 0.35;
                                rrs18 = rrs18 + zhc18 * 0.35;
                                rrs450 = rrs450 + zhc450 * 0.35;
                                rrs60 = rrs60 + zhc60 * 0.35;
                                rrs20 = rrs20 + zhc20 * 0.35;

                                // Adds the dinner share, weighted 0.3, to each age bucket.
                                rrs0 = rrs0 + wc0 * 0.3;
                                rrs5 = rrs5 + wc5 * 0.3;
                                rrs12 = rrs12 + wc12 * 0.3;
                                rrs23 = rrs23 + wc23 * 0.3;
                                rrs34 = rrs34 + wc34 * 0.3;
                                rrs45 = rrs45 + wc45 * 0.3;
                                rrs56 = rrs56 + wc56 * 0.3;
                                rrs67 = rrs67 + wc67 * 0.3;
                                rrs78 = rrs78 + wc78 * 0.3;
                                rrs89 = rrs89 + wc89 * 0.3;
                                rrs910 = rrs910 + wc910 * 0.3;
                                rrs1011 = rrs1011 + wc1011 * 0.3;
                                rrs1112 = rrs1112 + wc1112 * 0.3;
                                rrs13 = rrs13 + wc13 * 0.3;
                                rrs16 = rrs16 + wc16 * 0.3;
                                rrs18 = rrs18 + wc18 * 0.3;
                                rrs450 = rrs450 + wc450 * 0.3;
                                rrs60 = rrs60 + wc60 * 0.3;
                                rrs20 = rrs20 + wc20 * 0.3;

                                // Adds the snack share, weighted 0.1. After this step each rrs
                                // value holds the final weighted count for its age.
                                rrs0 = rrs0 + dx0 * 0.1;
                                rrs5 = rrs5 + dx5 * 0.1;
                                rrs12 = rrs12 + dx12 * 0.1;
                                rrs23 = rrs23 + dx23 * 0.1;
                                rrs34 = rrs34 + dx34 * 0.1;
                                rrs45 = rrs45 + dx45 * 0.1;
                                rrs56 = rrs56 + dx56 * 0.1;
                                rrs67 = rrs67 + dx67 * 0.1;
                                rrs78 = rrs78 + dx78 * 0.1;
                                rrs89 = rrs89 + dx89 * 0.1;
                                rrs910 = rrs910 + dx910 * 0.1;
                                rrs1011 = rrs1011 + dx1011 * 0.1;
                                rrs1112 = rrs1112 + dx1112 * 0.1;
                                rrs13 = rrs13 + dx13 * 0.1;
                                rrs16 = rrs16 + dx16 * 0.1;
                                rrs18 = rrs18 + dx18 * 0.1;
                                rrs450 = rrs450 + dx450 * 0.1;
                                rrs60 = rrs60 + dx60 * 0.1;
                                rrs20 = rrs20 + dx20 * 0.1;

                                // jcts is the weighted total across all age buckets. With only the
                                // 3.6 from the example above, jcts is 3.6, and the recommended
                                // intake later divides by it.
                                jcts = rrs0 + rrs5 + rrs12 + rrs23 + rrs34 + rrs45 + rrs56 + rrs67 + rrs78 + rrs89 + rrs910 + rrs1011 + rrs1112 + rrs13 + rrs16 + rrs18 + rrs450 + rrs60 + rrs20;


                                // The temporary indicator row stores, per age, the raw diner
                                // counts of each meal and the weighted counts, together with the
                                // survey id and the operator's yhid.
                                DataModels.IndicatorTemp zbtemp = new DataModels.IndicatorTemp();
                                // The previous temporary row for this survey and operator is
                                // deleted before the insert below, so generating twice replaces
                                // the row instead of adding a second one.
                                JDBGeneral.DbHelper.ExecuteSql(" delete from " + JDBGeneral.DbHelper._ET + ".dbo.sj_yyfx_zbtemp where ssdcid='" + sj_Yyfx_Ssdc.ssdcid + "' and yhid='" + currentOperator.yhid + "' ");
                                zbtemp.yhid = currentOperator.yhid;
                                zbtemp.ssdcid = sj_Yyfx_Ssdc.ssdcid;
                                // Convert.ToInt32 on a double rounds to the nearest whole number,
                                // and ties go to the even value. So a weighted 3.6 is stored as 4
                                // and 2.5 as 2. The unrounded doubles are still the ones used to
                                // scale requirements below.
                                zbtemp.zrrs = Convert.ToInt32(jcts);
                                zbtemp.zc0 = Convert.ToInt32(zc0);
                                zbtemp.zc5 = Convert.ToInt32(zc5);
                                zbtemp.zc12 = Convert.ToInt32(zc12);
                                zbtemp.zc23 = Convert.ToInt32(zc23);
                                zbtemp.zc34 = Convert.ToInt32(zc34);
                                zbtemp.zc45 = Convert.ToInt32(zc45);
                                zbtemp.zc56 = Convert.ToInt32(zc56);
                                zbtemp.zc67 = Convert.ToInt32(zc67);
                                zbtemp.zc78 = Convert.ToInt32(zc78);
                                zbtemp.zc89 = Convert.ToInt32(zc89);
                                zbtemp.zc910 = Convert.ToInt32(zc910);
                                zbtemp.zc1011 = Convert.ToInt32(zc1011);
                                zbtemp.zc1112 = Convert.ToInt32(zc1112);
                                zbtemp.zc13 = Convert.ToInt32(zc13);
                                zbtemp.zc16 = Convert.ToInt32(zc16);
                                zbtemp.zc18 = Convert.ToInt32(zc18);
                                zbtemp.zc450 = Convert.ToInt32(zc450);
                                zbtemp.zc60 = Convert.ToInt32(zc60);
                                zbtemp.zc20 = Convert.ToInt32(zc20);
                                zbtemp.zhc0 = Convert.ToInt32(zhc0);
                                zbtemp.zhc5 = Convert.ToInt32(zhc5);
                                zbtemp.zhc12 = Convert.ToInt32(zhc12);
                                zbtemp.zhc23 = Convert.ToInt32(zhc23);
                                zbtemp.zhc34 = Convert.ToInt32(zhc34);
                                zbtemp.zhc45 = Convert.ToInt32(zhc45);
                                zbtemp.zhc56 = Convert.ToInt32(zhc56);
                                zbtemp.zhc67 = Convert.ToInt32(zhc67);
                                zbtemp.zhc78 = Convert.ToInt32(zhc78);
                                zbtemp.zhc89 = Convert.ToInt32(zhc89);
                                zbtemp.zhc910 = Convert.ToInt32(zhc910);
                                zbtemp.zhc1011 = Convert.ToInt32(zhc1011);
                                zbtemp.zhc1112 = Convert.ToInt32(zhc1112);
                                zbtemp.zhc13 = Convert.ToInt32(zhc13);
                                zbtemp.zhc16 = Convert.ToInt32(zhc16);
                                zbtemp.zhc18 = Convert.ToInt32(zhc18);
                                zbtemp.zhc450 = Convert.ToInt32(zhc450);
                                zbtemp.zhc60 = Convert.ToInt32(zhc60);
                                zbtemp.zhc20 = Convert.ToInt32(zhc20);
                                zbtemp.wc0 = Convert.ToInt32(wc0);
                                zbtemp.wc5 = Convert.ToInt32(wc5);
                                zbtemp.wc12 = Convert.ToInt32(wc12);
                                zbtemp.wc23 = Convert.ToInt32(wc23);
                                zbtemp.wc34 = Convert.ToInt32(wc34);
                                zbtemp.wc45 = Convert.ToInt32(wc45);
                                zbtemp.wc56 = Convert.ToInt32(wc56);
                                zbtemp.wc67 = Convert.ToInt32(wc67);
                                zbtemp.wc78 = Convert.ToInt32(wc78);
                                zbtemp.wc89 = Convert.ToInt32(wc89);
                                zbtemp.wc910 = Convert.ToInt32(wc910);
                                zbtemp.wc1011 = Convert.ToInt32(wc1011);
                                zbtemp.wc1112 = Convert.ToInt32(wc1112);
                                zbtemp.wc13 = Convert.ToInt32(wc13);
                                zbtemp.wc16 = Convert.ToInt32(wc16);
                                zbtemp.wc18 = Convert.ToInt32(wc18);
                                zbtemp.wc450 = Convert.ToInt32(wc450);
                                zbtemp.wc60 = Convert.ToInt32(wc60);
                                zbtemp.wc20 = Convert.ToInt32(wc20);
                                zbtemp.dx0 = Convert.ToInt32(dx0);
                                zbtemp.dx5 = Convert.ToInt32(dx5);
                                zbtemp.dx12 = Convert.ToInt32(dx12);
                                zbtemp.dx23 = Convert.ToInt32(dx23);
                                zbtemp.dx34 = Convert.ToInt32(dx34);
                                zbtemp.dx45 = Convert.ToInt32(dx45);
                                zbtemp.dx56 = Convert.ToInt32(dx56);
                                zbtemp.dx67 = Convert.ToInt32(dx67);
                                zbtemp.dx78 = Convert.ToInt32(dx78);
                                zbtemp.dx89 = Convert.ToInt32(dx89);
                                zbtemp.dx910 = Convert.ToInt32(dx910);
                                zbtemp.dx1011 = Convert.ToInt32(dx1011);
                                zbtemp.dx1112 = Convert.ToInt32(dx1112);
                                zbtemp.dx13 = Convert.ToInt32(dx13);
                                zbtemp.dx16 = Convert.ToInt32(dx16);
                                zbtemp.dx18 = Convert.ToInt32(dx18);
                                zbtemp.dx450 = Convert.ToInt32(dx450);
                                zbtemp.dx60 = Convert.ToInt32(dx60);
                                zbtemp.dx20 = Convert.ToInt32(dx20);

                                // Weighted counts are rounded the same way as the raw counts
                                // before they are stored.
                                zbtemp.rrs0 = Convert.ToInt32(rrs0);
                                zbtemp.rrs5 = Convert.ToInt32(rrs5);
                                zbtemp.rrs12 = Convert.ToInt32(rrs12);
                                zbtemp.rrs23 = Convert.ToInt32(rrs23);
                                zbtemp.rrs34 = Convert.ToInt32(rrs34);
                                zbtemp.rrs45 = Convert.ToInt32(rrs45);
                                zbtemp.rrs56 = Convert.ToInt32(rrs56);
                                zbtemp.rrs67 = Convert.ToInt32(rrs67);
                                zbtemp.rrs78 = Convert.ToInt32(rrs78);
                                zbtemp.rrs89 = Convert.ToInt32(rrs89);
                                zbtemp.rrs910 = Convert.ToInt32(rrs910);
                                zbtemp.rrs1011 = Convert.ToInt32(rrs1011);
                                zbtemp.rrs1112 = Convert.ToInt32(rrs1112);
                                zbtemp.rrs13 = Convert.ToInt32(rrs13);
                                zbtemp.rrs16 = Convert.ToInt32(rrs16);
                                zbtemp.rrs18 = Convert.ToInt32(rrs18);
                                zbtemp.rrs450 = Convert.ToInt32(rrs450);
                                zbtemp.rrs60 = Convert.ToInt32(rrs60);
                                zbtemp.rrs20 = Convert.ToInt32(rrs20);
                                // The 1213 columns receive nothing from the counting loop and are
                                // written as zero.
                                zbtemp.Rrs1213 = 0;
                                zbtemp.Zc1213 = 0;
                                zbtemp.Zhc1213 = 0;
                                zbtemp.Wc1213 = 0;
                                zbtemp.Dx1213 = 0;

                                // This insert runs at once through ExecuteSql, not through sqlarr.
                                // It therefore stays in place even if a later step throws.
                                JDBGeneral.DbHelper.ExecuteSql(BusinessLogic.bSjyyfxzbtemp.AddSql(zbtemp));

                                // zbtempja gathers one scaled requirement object per age that has
                                // diners. It is both returned as yyxqList and stored as the
                                // per-survey requirement table.
                                JObject zbtempjo = new JObject();
                                JArray zbtempja = new JArray();
                                // The position in this array picks the requirement row, not the
                                // rrs suffix. Positions 0 to 11 query qsnl equal to the position,
                                // so rrs12 at position 1 uses qsnl 1 and rrs1112 at position 11
                                // uses qsnl 11. Positions 12 to 17 query qsnl 13, 16, 18, 45, 60
                                // and 20.
                                double[] zbtempdoublearr = { rrs0, rrs12, rrs23, rrs34, rrs45, rrs56, rrs67, rrs78, rrs89, rrs910, rrs1011, rrs1112, rrs13, rrs16, rrs18, rrs450, rrs60, rrs20 };
                                for (int i = 0; i < zbtempdoublearr.Length; i++)
                                {
                                    // An empty table is the default, so an age with no weighted
                                    // diners produces no row and skips the copy loop.
                                    DataTable dt = new DataTable();
                                    // The weighted count must be above zero. Ages with nobody
                                    // registered are skipped without any query.
                                    if (i <= 11 && zbtempdoublearr[i] > 0)
                                    {
                                        // top 1 without an order by returns a single requirement
                                        // row for this lb, ry and starting age. If several rows
                                        // match, the database decides which one comes back.
                                        dt = JDBGeneral.DbHelper.Query("select top 1 *from " + JDBGeneral.DbHelper._ET + ".dbo.dm_yyfx_yyxq  where  Lb='" + lb + "' and ry='" + ry + "' and  qsnl=" + i + " ").Tables[0];
                                    }
                                    else if (i == 12 && zbtempdoublearr[i] > 0)
                                    {
                                        dt = JDBGeneral.DbHelper.Query("select top 1 *from " + JDBGeneral.DbHelper._ET + ".dbo.dm_yyfx_yyxq  where Lb='" + lb + "' and ry='" + ry + "' and  qsnl=13 ").Tables[0];
                                    }
                                    else if (i == 13 && zbtempdoublearr[i] > 0)
                                    {
                                        dt = JDBGeneral.DbHelper.Query("select top 1 *from " + JDBGeneral.DbHelper._ET + ".dbo.dm_yyfx_yyxq  where Lb='" + lb + "' and ry='" + ry + "' and  qsnl=16 ").Tables[0];
                                    }
                                    else if (i == 14 && zbtempdoublearr[i] > 0)
                                    {
                                        dt = JDBGeneral.DbHelper.Query("select top 1 *from " + JDBGeneral.DbHelper._ET + ".dbo.dm_yyfx_yyxq  where Lb='" + lb + "' and ry='" + ry + "' and  qsnl=18 ").Tables[0];
                                    }
                                    else if (i == 15 && zbtempdoublearr[i] > 0)
                                    {
                                        dt = JDBGeneral.DbHelper.Query("select top 1 *from " + JDBGeneral.DbHelper._ET + ".dbo.dm_yyfx_yyxq  where Lb='" + lb + "' and ry='" + ry + "' and  qsnl=45 ").Tables[0];
                                    }
                                    else if (i == 16 && zbtempdoublearr[i] > 0)
                                    {
                                        dt = JDBGeneral.DbHelper.Query("select top 1 *from " + JDBGeneral.DbHelper._ET + ".dbo.dm_yyfx_yyxq  where  Lb='" + lb + "' and ry='" + ry + "' and  qsnl=60 ").Tables[0];
                                    }
                                    else if (i == 17 && zbtempdoublearr[i] > 0)
                                    {
                                        dt = JDBGeneral.DbHelper.Query("select top 1 *from " + JDBGeneral.DbHelper._ET + ".dbo.dm_yyfx_yyxq  where Lb='" + lb + "' and ry='" + ry + "' and  qsnl=20 ").Tables[0];
                                    }
                                    // Each requirement row is copied column by column into a new
                                    // JSON object, with amount columns scaled by the weighted
                                    // count for that age.
                                    if (dt.Rows.Count > 0)
                                    {
                                        foreach (DataRow dr in dt.Rows)
                                        {
                                            zbtempjo = new JObject();
                                            foreach (DataColumn dc in dt.Columns)
                                            {
                                                string columnname = dc.ColumnName;
                                                object vl = dr[columnname];
                                                // Only columns of type System.Double are scaled.
                                                // qsnl and zznl are left out because they hold ages
                                                // rather than amounts. A column of any other type is
                                                // copied as text unless one of the special names
                                                // below applies.
                                                if (dc.DataType.ToString() == "System.Double" && columnname != "qsnl" && columnname != "zznl")
                                                {
                                                    if (!string.IsNullOrEmpty(vl.ToString())) zbtempjo.Add(columnname, Convert.ToDouble(zbtempdoublearr[i]) * Convert.ToDouble(vl.ToString()));
                                                    else zbtempjo.Add(columnname, 0);
                                                }
                                                else if (columnname == "bbh" || columnname == "cjrq" || columnname == "gxrq")
                                                {
                                                    // bbh, cjrq and gxrq get the current time, so the
                                                    // stored rows carry the generation time rather than
                                                    // the time copied from the requirement table.
                                                    zbtempjo.Add(columnname, DateTime.Now);
                                                }
                                                else if (columnname == "sc")
                                                {
                                                    // sc is written as 0 in every copied row, whatever
                                                    // the requirement row held.
                                                    zbtempjo.Add(columnname, 0);
                                                }
                                                else zbtempjo.Add(columnname, vl.ToString());
                                            }
                                            // Objects are added in array order, so yyxqList lists
                                            // ages in the same order as zbtempdoublearr.
                                            zbtempja.Add(zbtempjo);
                                        }
                                    }

                                }
                                // The scaled rows are returned to the caller as yyxqList and are
                                // also stored just below.
                                jo.Add("yyxqList", zbtempja);

                                // Deserializing the JSON into NutrientDetail maps each column name
                                // onto the model property of the same name, which AddSql then
                                // writes.
                                List<DataModels.NutrientDetail> yyxqlist = JsonConvert.DeserializeObject<List<DataModels.NutrientDetail>>(zbtempja.ToString());
                                // The previous per-survey requirement rows for this survey and
                                // operator are removed first. The sum query further down filters
                                // on ssdcid alone.
                                JDBGeneral.DbHelper.ExecuteSql(" delete from " + JDBGeneral.DbHelper._ET + ".dbo.sj_yyfx_yyxq where ssdcid='" + sj_Yyfx_Ssdc.ssdcid + "' and yhid='" + currentOperator.yhid + "' ");
                                foreach (DataModels.NutrientDetail yyxq in yyxqlist)
                                {
                                    // Each row gets the survey id and a fresh bbh before its
                                    // insert. The inserts run one by one, outside sqlarr.
                                    yyxq.bbh = DateTime.Now;
                                    yyxq.ssdcid = sj_Yyfx_Ssdc.ssdcid;
                                    JDBGeneral.DbHelper.ExecuteSql(BusinessLogic.bSjyyfxyyxq.AddSql(yyxq));
                                }
                                #endregion
                            }

                            // From here on lb has only two values: anything other than "儿童"
                            // becomes "成年". The requirement lookups above used lb as requested.
                            // The evaluation, threshold, standard and advice lookups below all use
                            // this normalized value.
                            if (lb != "儿童") lb = "成年";
                            // The items to grade are the active dm_yyfx_yypj rows marked ypj=1 for
                            // this lb. Each one supplies the code bm, the name mc and the unit dw.
                            JArray dm_Yyfx_Yypj_ja = JDBGeneral.DbHelper.QueryArr("select*from " + JDBGeneral.DbHelper._ET + ".dbo.dm_yyfx_yypj where  ypj=1 and zt=0 and lb='" + lb + "'");
                            // The standard intake row for the survey's szn age. It supplies the
                            // recommended intake when the kind is not "qt", using a column picked
                            // later by sex suffix.
                            DataTable bzslzdd = JDBGeneral.DbHelper.Query("select *from " + JDBGeneral.DbHelper._ET + ".dbo.dm_yyfx_yyxq  where zt=0 and Lb='" + lb + "' and ry='" + ry + "' and  qsnl='" + sj_Yyfx_Ssdc.szn + "' ").Tables[0];
                            // vw_yyfx_view is called several times with the same survey, kind and
                            // method, changing only the section name. This first call returns the
                            // actual intake totals. Its row 0 also carries the jcts and zrs values
                            // that are returned to the caller.
                            string zdlbzsql = "exec " + JDBGeneral.DbHelper._ET + ".dbo.vw_yyfx_view '" + ssdcid + "','sj_yyfx_fxbg_zb','" + fxlx + "','" + fxff + "'";
                            DataTable jcsl = JDBGeneral.DbHelper.Query(zdlbzsql).Tables[0];

                            JArray yypjja = new JArray();
                            JObject yypjjo = new JObject();
                            // Counters for the summary text. zzs counts graded items, zcs counts
                            // items graded "正常", pgs "偏高", pds "偏低", yzds "低", and wpjs counts
                            // items with no threshold row.
                            int zzs = 0;
                            int zcs = 0;
                            int pgs = 0;
                            int pds = 0;
                            int yzds = 0;
                            int wpjs = 0;
                            // The jcts and zrs sent back here come from the procedure's row 0, not
                            // from the weighted total computed above. The save branch reads these
                            // values back from the request into ts and zrrs.
                            jo.Add("jcts", jcsl.Rows[0]["jcts"].ToString());
                            jo.Add("zrs", jcsl.Rows[0]["zrs"].ToString());
                            // The start and end dates come from the first and last meal record,
                            // which is why that query sorted by rq ascending.
                            jo.Add("qsrq", jcdjlist[0].rq);
                            jo.Add("zzrq", jcdjlist[jcdjlist.Count - 1].rq);
                            // Grades only the evaluation items whose code bm is also a column of
                            // the intake result. Items without such a column are left out of
                            // yypjList and of every counter.
                            foreach (JToken jt in dm_Yyfx_Yypj_ja)
                            {
                                yypjjo = new JObject();
                                if (jcsl.Columns.Contains(jt["bm"].ToString()))
                                {
                                    zzs++;
                                    double sjsrl = 0;
                                    double tjsrl = 0;
                                    double bfb = 0;
                                    // ypj is always true for listed items, matching the ypj=1
                                    // filter of the query above.
                                    yypjjo.Add("bm", jt["bm"].ToString());
                                    yypjjo.Add("mc", jt["mc"].ToString());
                                    yypjjo.Add("dw", jt["dw"].ToString());
                                    yypjjo.Add("ypj", true);
                                    // The actual intake sjsrl is the item's column in row 0,
                                    // rounded to two places. An empty value counts as 0.
                                    yypjjo.Add("sjsrl", !string.IsNullOrEmpty(jcsl.Rows[0][jt["bm"].ToString()].ToString()) ? Math.Round(Convert.ToDouble(jcsl.Rows[0][jt["bm"].ToString()].ToString()), 2) : 0);
                                    sjsrl = !string.IsNullOrEmpty(jcsl.Rows[0][jt["bm"].ToString()].ToString()) ? Math.Round(Convert.ToDouble(jcsl.Rows[0][jt["bm"].ToString()].ToString()), 2) : 0;

                                    string dblh = string.Empty; ;

                                    // The recommended intake tjsrl comes from the rebuilt
                                    // per-survey requirement table for "qt", and from the standard
                                    // row by sex for every other kind.
                                    if (fxlx == "qt")
                                    {
                                        dblh = jt["bm"].ToString();
                                        // Sums the item's column over all scaled requirement rows
                                        // stored for the survey. The column name is the item code,
                                        // so the code must match a column of sj_yyfx_yyxq.
                                        object drrq = JDBGeneral.DbHelper.GetSingle("select sum(" + dblh + ")  from " + JDBGeneral.DbHelper._ET + ".dbo.sj_yyfx_yyxq  where   ssdcid='" + sj_Yyfx_Ssdc.ssdcid + "' ");
                                        if (drrq != null)
                                        {
                                            if (!string.IsNullOrEmpty(drrq.ToString()))
                                            {
                                                // The summed requirement is multiplied by the number
                                                // of meal records and divided by the weighted diner
                                                // total. For example, a sum of 4320 with 7 records
                                                // and jcts 3.6 gives 4320 × 7 / 3.6 = 8400, rounded
                                                // to two places.
                                                yypjjo.Add("tjsrl", Math.Round((Convert.ToDouble(drrq.ToString()) * jcdjlist.Count) / jcts, 2));
                                                tjsrl = Math.Round((Convert.ToDouble(drrq.ToString()) * jcdjlist.Count) / jcts, 2);
                                            }
                                            else
                                            {
                                                // A backslash marks a missing recommended value in
                                                // the output, while tjsrl itself stays 0. The save
                                                // branch turns this marker back into 0 when it
                                                // stores the row.
                                                yypjjo.Add("tjsrl", "\\");
                                                tjsrl = 0;
                                            }
                                        }
                                        else
                                        {
                                            yypjjo.Add("tjsrl", "\\");
                                            tjsrl = 0;
                                        }
                                    }
                                    else
                                    {
                                        // A sex value of "男" reads the standard column bm plus _n;
                                        // any other value reads bm plus _v.
                                        if (sj_Yyfx_Ssdc.xb == "男")
                                        {
                                            dblh = jt["bm"].ToString() + "_n";
                                            if (bzslzdd.Rows.Count > 0)
                                            {
                                                // If the standard row exists but lacks the column,
                                                // no tjsrl key is added and tjsrl stays 0, so the
                                                // percentage below becomes 0. An empty cell also
                                                // gives 0 rather than the backslash marker.
                                                if (bzslzdd.Columns.Contains(dblh))
                                                {
                                                    yypjjo.Add("tjsrl", !string.IsNullOrEmpty(bzslzdd.Rows[0][dblh].ToString()) ? Math.Round(Convert.ToDouble(bzslzdd.Rows[0][dblh].ToString()), 2) : 0);
                                                    tjsrl = !string.IsNullOrEmpty(bzslzdd.Rows[0][dblh].ToString()) ? Math.Round(Convert.ToDouble(bzslzdd.Rows[0][dblh].ToString()), 2) : 0;
                                                }
                                            }
                                            else
                                            {
                                                yypjjo.Add("tjsrl", "\\");
                                                tjsrl = 0;
                                            }
                                        }
                                        else
                                        {
                                            // Same lookup for the _v column. A missing standard
                                            // row writes the backslash marker.
                                            dblh = jt["bm"].ToString() + "_v";
                                            if (bzslzdd.Rows.Count > 0)
                                            {
                                                if (bzslzdd.Columns.Contains(dblh))
                                                {
                                                    yypjjo.Add("tjsrl", !string.IsNullOrEmpty(bzslzdd.Rows[0][dblh].ToString()) ? Math.Round(Convert.ToDouble(bzslzdd.Rows[0][dblh].ToString()), 2) : 0);
                                                    tjsrl = !string.IsNullOrEmpty(bzslzdd.Rows[0][dblh].ToString()) ? Math.Round(Convert.ToDouble(bzslzdd.Rows[0][dblh].ToString()), 2) : 0;
                                                }
                                            }
                                            else
                                            {
                                                yypjjo.Add("tjsrl", "\\");
                                                tjsrl = 0;
                                            }
                                        }
                                    }

                                    // The percentage of recommended intake is rounded to two
                                    // places, using the already rounded actual and recommended
                                    // values. For example, 420 actual against 600 recommended
                                    // gives 70. A recommended value of 0 gives 0 instead of
                                    // dividing.
                                    if (tjsrl > 0)
                                    {
                                        yypjjo.Add("bfb", Math.Round((sjsrl / tjsrl) * 100, 2));
                                        bfb = Math.Round((sjsrl / tjsrl) * 100, 2);
                                    }
                                    else yypjjo.Add("bfb", 0);

                                    // Grading thresholds for the item are stored under the code
                                    // yys_ plus bm for the current lb. Only the first row returned
                                    // is used.
                                    List<DataModels.NutrientStandard> bzqjz = BusinessLogic.bDmyyfxbzz.GetModelFilter(currentOperator.yhid, " and zt=0 and  lb='" + lb + "' and xm='yys_" + jt["bm"].ToString() + "'");
                                    if (bzqjz.Count > 0)
                                    {
                                        // bzz1, bzz2 and bzz3 act as rising limits. Above bzz3 is
                                        // "偏高", above bzz2 up to bzz3 is "正常", above bzz1 up to
                                        // bzz2 is "偏低", and anything else is "低". With limits 60,
                                        // 80 and 120, a bfb of 70 is "偏低", exactly 80 is still
                                        // "偏低", and 60 or less is "低".
                                        if (bfb > bzqjz[0].bzz3)
                                        {
                                            yypjjo.Add("pj", "偏高");
                                            pgs++;
                                        }
                                        else if (bfb > bzqjz[0].bzz2 && bfb <= bzqjz[0].bzz3)
                                        {
                                            yypjjo.Add("pj", "正常");
                                            zcs++;
                                        }
                                        else if (bfb > bzqjz[0].bzz1 && bfb <= bzqjz[0].bzz2)
                                        {
                                            yypjjo.Add("pj", "偏低");
                                            pds++;
                                        }
                                        else
                                        {
                                            yypjjo.Add("pj", "低");
                                            yzds++;
                                        }
                                    }
                                    else
                                    {
                                        // With no threshold row, the grade is the backslash marker
                                        // and the item counts toward wpjs. The advice lookup later
                                        // searches for that marker as the grade.
                                        string pj = "\\";
                                        yypjjo.Add("pj", pj);
                                        wpjs++;
                                    }
                                    // Every item that passed the column check is added, whether it
                                    // was graded or not, so zzs equals the number of entries in
                                    // yypjList.
                                    yypjja.Add(yypjjo);


                                }
                            }
                            jo.Add("yypjList", yypjja);

                            //食物份量分析
                            string swfhsql = "exec " + JDBGeneral.DbHelper._ET + ".dbo.vw_yyfx_view '" + ssdcid + "','sj_yyfx_swxhfn','" + fxlx + "','" + fxff + "'";
                            // The food portion section returns one object per row, with the dl
                            // column exposed as lb next to zl, rj, nl and bfb, all written as
                            // text.
                            DataTable swfhdt = JDBGeneral.DbHelper.Query(swfhsql).Tables[0];
                            JArray swfhja = new JArray();
                            JObject swfhjo = new JObject();
                            foreach (System.Data.DataRow dr in swfhdt.Rows)
                            {
                                swfhjo = new JObject();
                                swfhjo.Add("lb", dr["dl"].ToString());
                                swfhjo.Add("zl", dr["zl"].ToString());
                                swfhjo.Add("rj", dr["rj"].ToString());
                                swfhjo.Add("nl", dr["nl"].ToString());
                                swfhjo.Add("bfb", dr["bfb"].ToString());
                                swfhja.Add(swfhjo);
                            }
                            jo.Add("swfhList", swfhja);

                            //食物明细
                            string swfhmxsql = "exec " + JDBGeneral.DbHelper._ET + ".dbo.vw_yyfx_view '" + ssdcid + "','sj_yyfx_swxhmx','" + fxlx + "','" + fxff + "'";
                            // The food detail section copies every column of each row. An empty
                            // value becomes the number 0, and every other value is written as
                            // text.
                            DataTable swfhmxdt = JDBGeneral.DbHelper.Query(swfhmxsql).Tables[0];
                            JArray swfhmxja = new JArray();
                            JObject swfhmxjo = new JObject();
                            foreach (System.Data.DataRow dr in swfhmxdt.Rows)
                            {
                                swfhmxjo = new JObject();
                                foreach (DataColumn dc in swfhmxdt.Columns)
                                {
                                    string columnname = dc.ColumnName;
                                    object vl = dr[columnname];
                                    if (string.IsNullOrEmpty(vl.ToString())) swfhmxjo.Add(columnname, 0);
                                    else swfhmxjo.Add(columnname, vl.ToString());
                                }
                                swfhmxja.Add(swfhmxjo);
                            }
                            jo.Add("swfhmxList", swfhmxja);

                            //能量营养素比例
                            string nllysql = "exec " + JDBGeneral.DbHelper._ET + ".dbo.vw_yyfx_view '" + ssdcid + "','sj_yyfx_fxbg_nlly','" + fxlx + "','" + fxff + "'";
                            // The energy source section grades each row's bfb against thresholds
                            // stored under nlly_ plus the row's bm. It uses the same rising limits
                            // as the nutrient grades.
                            DataTable nllydt = JDBGeneral.DbHelper.Query(nllysql).Tables[0];
                            JArray nllyja = new JArray();
                            JObject nllyjo = new JObject();
                            foreach (System.Data.DataRow dr in nllydt.Rows)
                            {
                                nllyjo = new JObject();
                                nllyjo.Add("bm", dr["bm"].ToString());
                                nllyjo.Add("mc", dr["mc"].ToString());
                                nllyjo.Add("srl", dr["srl"].ToString());
                                nllyjo.Add("bfb", dr["bfb"].ToString());

                                List<DataModels.NutrientStandard> nllyqjz = BusinessLogic.bDmyyfxbzz.GetModelFilter(currentOperator.yhid, " and zt=0 and  lb='" + lb + "' and xm='nlly_" + dr["bm"].ToString() + "'");
                                if (nllyqjz.Count > 0)
                                {
                                    // tjz1 and tjz2 carry bzz2 and bzz3, the lower and upper
                                    // bounds of the "正常" grade, so the output shows the normal
                                    // range next to the grade.
                                    nllyjo.Add("tjz1", nllyqjz[0].bzz2);
                                    nllyjo.Add("tjz2", nllyqjz[0].bzz3);
                                    // For rows named "脂肪", "糖" and "蛋白质", each grade other than
                                    // "正常" appends a sentence to nllysy. A "正常" grade adds
                                    // nothing, and rows with any other name are graded without a
                                    // sentence.
                                    if (Convert.ToDouble(dr["bfb"].ToString()) > nllyqjz[0].bzz3)
                                    {
                                        nllyjo.Add("pj", "偏高");
                                        if (dr["mc"].ToString() == "脂肪") nllysy = nllysy + "摄入的脂肪来源的热量所占总热量的比例偏高；";
                                        if (dr["mc"].ToString() == "糖") nllysy = nllysy + "摄入的糖来源的热量所占总热量的比例偏高；";
                                        if (dr["mc"].ToString() == "蛋白质") nllysy = nllysy + "摄入的蛋白质来源的热量所占总热量的比例偏高；";
                                    }
                                    else if (Convert.ToDouble(dr["bfb"].ToString()) > nllyqjz[0].bzz2 && Convert.ToDouble(dr["bfb"].ToString()) <= nllyqjz[0].bzz3)
                                    {
                                        nllyjo.Add("pj", "正常");
                                    }
                                    else if (Convert.ToDouble(dr["bfb"].ToString()) > nllyqjz[0].bzz1 && Convert.ToDouble(dr["bfb"].ToString()) <= nllyqjz[0].bzz2)
                                    {
                                        nllyjo.Add("pj", "偏低");
                                        if (dr["mc"].ToString() == "脂肪") nllysy = nllysy + "摄入的脂肪来源的热量所占总热量的比例偏低；";
                                        if (dr["mc"].ToString() == "糖") nllysy = nllysy + "摄入的糖来源的热量所占总热量的比例偏低；";
                                        if (dr["mc"].ToString() == "蛋白质") nllysy = nllysy + "摄入的蛋白质来源的热量所占总热量的比例偏低；";
                                    }
                                    else
                                    {
                                        nllyjo.Add("pj", "低");
                                        if (dr["mc"].ToString() == "脂肪") nllysy = nllysy + "摄入的脂肪来源的热量所占总热量的比例低；";
                                        if (dr["mc"].ToString() == "糖") nllysy = nllysy + "摄入的糖来源的热量所占总热量的比例低；";
                                        if (dr["mc"].ToString() == "蛋白质") nllysy = nllysy + "摄入的蛋白质来源的热量所占总热量的比例低；";
                                    }
                                }
                                else
                                {
                                    // Without a threshold row, the grade is the backslash marker
                                    // and no tjz values are added.
                                    string pj = "\\";
                                    nllyjo.Add("pj", pj);
                                }
                                nllyja.Add(nllyjo);
                            }
                            jo.Add("nllyList", nllyja);

                            //动物植物来源
                            string dbzlysql = "exec " + JDBGeneral.DbHelper._ET + ".dbo.vw_yyfx_view '" + ssdcid + "','sj_yyfx_fxbg_dbzly','" + fxlx + "','" + fxff + "'";
                            // The protein source section is graded with thresholds stored under
                            // dbzly_ plus the row's bm. The output object carries mc, srl and bfb
                            // but not bm.
                            DataTable dbzlydt = JDBGeneral.DbHelper.Query(dbzlysql).Tables[0];
                            JArray dbzlyja = new JArray();
                            JObject dbzlyjo = new JObject();
                            foreach (System.Data.DataRow dr in dbzlydt.Rows)
                            {
                                dbzlyjo = new JObject();
                                dbzlyjo.Add("mc", dr["mc"].ToString());
                                dbzlyjo.Add("srl", dr["srl"].ToString());
                                dbzlyjo.Add("bfb", dr["bfb"].ToString());

                                List<DataModels.NutrientStandard> dbzlyqjz = BusinessLogic.bDmyyfxbzz.GetModelFilter(currentOperator.yhid, " and zt=0 and  lb='" + lb + "' and xm='dbzly_" + dr["bm"].ToString() + "'");
                                if (dbzlyqjz.Count > 0)
                                {
                                    dbzlyjo.Add("tjz1", dbzlyqjz[0].bzz2);
                                    dbzlyjo.Add("tjz2", dbzlyqjz[0].bzz3);
                                    if (Convert.ToDouble(dr["bfb"].ToString()) > dbzlyqjz[0].bzz3)
                                    {
                                        dbzlyjo.Add("pj", "偏高");
                                        // zp is assigned rather than appended. So only the last
                                        // "优质蛋白" row graded away from "正常" decides the sentence,
                                        // and a "正常" grade leaves any earlier value in place.
                                        if (dr["mc"].ToString() == "优质蛋白") zp = "摄入的优质蛋白质所占总蛋白比例偏高；";
                                    }
                                    else if (Convert.ToDouble(dr["bfb"].ToString()) > dbzlyqjz[0].bzz2 && Convert.ToDouble(dr["bfb"].ToString()) <= dbzlyqjz[0].bzz3)
                                    {
                                        dbzlyjo.Add("pj", "正常");
                                    }
                                    else if (Convert.ToDouble(dr["bfb"].ToString()) > dbzlyqjz[0].bzz1 && Convert.ToDouble(dr["bfb"].ToString()) <= dbzlyqjz[0].bzz2)
                                    {
                                        dbzlyjo.Add("pj", "偏低");
                                        if (dr["mc"].ToString() == "优质蛋白") zp = "摄入的优质蛋白质所占总蛋白比例偏低；";
                                    }
                                    else
                                    {
                                        dbzlyjo.Add("pj", "低");
                                        if (dr["mc"].ToString() == "优质蛋白") zp = "摄入的优质蛋白质所占总蛋白比例低；";
                                    }
                                }
                                else
                                {
                                    string pj = "\\";
                                    dbzlyjo.Add("pj", pj);
                                }
                                dbzlyja.Add(dbzlyjo);
                            }
                            jo.Add("dbzlyList", dbzlyja);

                            string dxnr = string.Empty;
                            // The summary text is built from the counters, one line per grade with
                            // CRLF line endings. For example, 20 graded items split 12, 3, 4, 1
                            // and 0 give five count lines after the total.
                            dxnr = "本次营养分析共分析了"
                  + zzs
                  + "种营养素,\r\n其中 "
                  + zcs
                  + " 种营养素摄入量在标准范围之内\r\n"
                  + "其中 "
                  + pgs
                  + " 种营养素摄入量偏高\r\n"
                  + "其中 "
                  + pds
                  + " 种营养素摄入量偏低\r\n"
                  + "其中 "
                  + yzds
                  + " 种营养素摄入量严重不足\r\n"
                  + " 其中 "
                  + wpjs
                  + " 种营养素因评价标准暂缺而未评价"
                  + "\r\n";

                            // The advice heading is always included, even when no advice row
                            // matches any item.
                            string strNlly = "参考推荐信息:\r\n";
                            foreach (JToken jt in yypjja)
                            {
                                // Advice rows match lb in their ry column, the survey's szn age in
                                // nl, the item code in bm and the grade text in bz. An item graded
                                // with the backslash marker only matches advice stored under that
                                // marker.
                                List<DataModels.DietAdvice> dytlist = BusinessLogic.bDmyyfxtjsw.GetModelFilter(currentOperator.yhid, " and zt=0  and ry='" + lb + "' and nl='" + sj_Yyfx_Ssdc.szn + "' and bm='" + jt["bm"].ToString() + "' and bz='" + jt["pj"].ToString() + "'  ");
                                if (dytlist.Count > 0)
                                {
                                    foreach (DataModels.DietAdvice dyt in dytlist)
                                    {
                                        // Each advice line holds the nutrient, a spacer, the grade
                                        // and the suggested foods, ending in CRLF.
                                        strNlly = strNlly + dyt.yys + "        " + dyt.bz + ":" + dyt.tjsw + "\r\n";
                                    }
                                }

                            }

                            // The final text order is counts, advice, energy source sentences,
                            // then the single protein source sentence. It goes back to the caller
                            // under zp, and the save branch stores the posted zp on the report
                            // header.
                            dxnr = dxnr + strNlly;
                            dxnr = dxnr + nllysy;
                            dxnr = dxnr + zp;
                            jo.Add("zp", dxnr);

                            // Recommendation rows are picked by lbdm and the survey's szn age,
                            // then serialized and parsed again so they go into jo as a JSON array
                            // under tjspList.
                            List<DataModels.NutritionRecommendation> tjsplist = BusinessLogic.bDmyyfxyhdy.GetModelFilter(currentOperator.yhid, " and zt=0  and Cxmc='" + lbdm + "' and Qsnl='" + sj_Yyfx_Ssdc.szn + "' ");

                            jo.Add("tjspList", JArray.Parse(JsonConvert.SerializeObject(tjsplist)));

                            // The meal energy distribution is produced only when fxff is not
                            // "询问法". Its thresholds come from nlfb_ plus the cbdm column, and its
                            // grading matches the other sections.
                            if (fxff != "询问法")
                            {
                                string nlfbsql = "exec " + JDBGeneral.DbHelper._ET + ".dbo.vw_yyfx_view '" + ssdcid + "','sj_yyfx_fxbg_nlfb','" + fxlx + "','" + fxff + "'";
                                DataTable nlfbjcsl = JDBGeneral.DbHelper.Query(nlfbsql).Tables[0];

                                JArray cbnlfbja = new JArray();
                                JObject cbnlfbjo = new JObject();
                                foreach (System.Data.DataRow dr in nlfbjcsl.Rows)
                                {
                                    cbnlfbjo = new JObject();
                                    cbnlfbjo.Add("cb", dr["cb"].ToString());
                                    cbnlfbjo.Add("srl", dr["srl"].ToString());
                                    cbnlfbjo.Add("bfb", dr["bfb"].ToString());


                                    List<DataModels.NutrientStandard> nlfbqjz = BusinessLogic.bDmyyfxbzz.GetModelFilter(currentOperator.yhid, " and zt=0 and  lb='" + lb + "' and xm='nlfb_" + dr["cbdm"].ToString() + "'");
                                    if (nlfbqjz.Count > 0)
                                    {
                                        // tjz1 and tjz2 again expose the normal range bounds bzz2
                                        // and bzz3 beside each meal's grade.
                                        cbnlfbjo.Add("tjz1", nlfbqjz[0].bzz2);
                                        cbnlfbjo.Add("tjz2", nlfbqjz[0].bzz3);
                                        if (Convert.ToDouble(dr["bfb"].ToString()) > nlfbqjz[0].bzz3)
                                        {
                                            cbnlfbjo.Add("pj", "偏高");
                                        }
                                        else if (Convert.ToDouble(dr["bfb"].ToString()) > nlfbqjz[0].bzz2 && Convert.ToDouble(dr["bfb"].ToString()) <= nlfbqjz[0].bzz3)
                                        {
                                            cbnlfbjo.Add("pj", "正常");
                                        }
                                        else if (Convert.ToDouble(dr["bfb"].ToString()) > nlfbqjz[0].bzz1 && Convert.ToDouble(dr["bfb"].ToString()) <= nlfbqjz[0].bzz2)
                                        {
                                            cbnlfbjo.Add("pj", "偏低");
                                        }
                                        else
                                        {
                                            cbnlfbjo.Add("pj", "低");
                                        }
                                    }
                                    else
                                    {
                                        string pj = "\\";
                                        cbnlfbjo.Add("pj", pj);
                                    }


                                    cbnlfbja.Add(cbnlfbjo);
                                }
                                jo.Add("cbnlfbList", cbnlfbja);
                            }
                            else
                            {
                                // In this case cbnlfbList is the string "[]" rather than a JSON
                                // array. The save branch does not read this key when fxff is
                                // "询问法".
                                jo.Add("cbnlfbList", "[]");
                            }

                            #endregion
                        }
                        else
                        {
                            #region 法评测结果
                            // The save branch builds the report header. yyfxid comes from
                            // GetTableid with the operator's dwid, and every child row below links
                            // back to it through that id.
                            sj_Yyfx_Fxbg_Zb.yhid = currentOperator.yhid;
                            sj_Yyfx_Fxbg_Zb.yyfxid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                            sj_Yyfx_Fxbg_Zb.ssdcid = ssdcid;
                            sj_Yyfx_Fxbg_Zb.fxrq = DateTime.Now;
                            // The dates are taken again from the first and last meal record, not
                            // from the request.
                            sj_Yyfx_Fxbg_Zb.qsrq = jcdjlist[0].rq;
                            sj_Yyfx_Fxbg_Zb.zzrq = jcdjlist[jcdjlist.Count - 1].rq;
                            // ts and zrrs come from the jcts and zrs values the generate branch
                            // returned. An absent value becomes 0, and the "gt" kind sets zrrs to
                            // 1 regardless of the request.
                            sj_Yyfx_Fxbg_Zb.ts = requst["jcts"] == null ? 0 : Convert.ToInt32(requst["jcts"]);
                            if (fxlx == "gt") sj_Yyfx_Fxbg_Zb.zrrs = 1;
                            else sj_Yyfx_Fxbg_Zb.zrrs = requst["zrs"] == null ? 0 : Convert.ToInt32(requst["zrs"]);
                            sj_Yyfx_Fxbg_Zb.zt = 0;
                            // zp stores the posted summary text as sent. It is not rebuilt here.
                            sj_Yyfx_Fxbg_Zb.zp = requst["zp"];
                            sj_Yyfx_Fxbg_Zb.dwid = currentOperator.dwid;
                            sj_Yyfx_Fxbg_Zb.bbh = DateTime.Now;
                            sj_Yyfx_Fxbg_Zb.cjrq = DateTime.Now;
                            sj_Yyfx_Fxbg_Zb.cjczyid = currentOperator.ryid;
                            sj_Yyfx_Fxbg_Zb.cjczyxm = currentOperator.xm;
                            sj_Yyfx_Fxbg_Zb.sctx = "00000";
                            sj_Yyfx_Fxbg_Zb.last_modified = DateTime.Now;
                            // A report is queued only when no active report exists for this
                            // survey. Otherwise nothing is added to sqlarr, and the "保存" ending
                            // still runs the empty list and reports success.
                            List<DataModels.NutritionReportIndicator> sj_Yyfx_Fxbg_Zb_List = BusinessLogic.bSjyyfxfxbgzb.GetModelFilter(currentOperator.yhid, "   and zt=0 and ssdcid='" + ssdcid + "' ");
                            if (sj_Yyfx_Fxbg_Zb_List.Count == 0)
                            {
                                // The header insert is queued first, ahead of all child rows that
                                // refer to its yyfxid.
                                sqlarr.Add(BusinessLogic.bSjyyfxfxbgzb.AddSql(sj_Yyfx_Fxbg_Zb));
                                string yypjList = requst["yypjList"];
                                // yypjList is parsed as raw JSON rather than into a model because
                                // tjsrl may hold the backslash marker instead of a number.
                                JArray yypjListja = JArray.Parse(yypjList);
                                foreach (JToken jt in yypjListja)
                                {
                                    // One model instance is refilled for every item, each time
                                    // with a fresh id from GetTableid. Its insert statement is
                                    // built right after the fields are set.
                                    sj_Yyfx_Fxbg_Yypj.yhid = currentOperator.yhid;
                                    sj_Yyfx_Fxbg_Yypj.yypjid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                    sj_Yyfx_Fxbg_Yypj.yyfxid = sj_Yyfx_Fxbg_Zb.yyfxid;
                                    sj_Yyfx_Fxbg_Yypj.bm = jt["bm"].ToString();
                                    sj_Yyfx_Fxbg_Yypj.mc = jt["mc"].ToString();
                                    sj_Yyfx_Fxbg_Yypj.dw = jt["dw"].ToString();
                                    sj_Yyfx_Fxbg_Yypj.ypj = true;
                                    sj_Yyfx_Fxbg_Yypj.sjsrl = Convert.ToDouble(jt["sjsrl"].ToString());
                                    // The backslash marker written by the generate branch is
                                    // stored as 0. sjsrl and bfb are expected to be numeric here.
                                    sj_Yyfx_Fxbg_Yypj.tjsrl = jt["tjsrl"].ToString() == "\\" ? 0 : Convert.ToDouble(jt["tjsrl"].ToString());
                                    sj_Yyfx_Fxbg_Yypj.bfb = Convert.ToDouble(jt["bfb"].ToString());
                                    sj_Yyfx_Fxbg_Yypj.pj = jt["pj"].ToString();
                                    sj_Yyfx_Fxbg_Yypj.zt = 0;
                                    sj_Yyfx_Fxbg_Yypj.dwid = currentOperator.dwid;
                                    sj_Yyfx_Fxbg_Yypj.bbh = DateTime.Now;
                                    sj_Yyfx_Fxbg_Yypj.cjrq = DateTime.Now;
                                    sj_Yyfx_Fxbg_Yypj.cjczyid = currentOperator.ryid;
                                    sj_Yyfx_Fxbg_Yypj.cjczyxm = currentOperator.xm;
                                    sj_Yyfx_Fxbg_Yypj.sctx = "00000";
                                    sj_Yyfx_Fxbg_Yypj.last_modified = DateTime.Now;

                                    sqlarr.Add(BusinessLogic.bSjyyfxfxbgyypj.AddSql(sj_Yyfx_Fxbg_Yypj));
                                }

                                //能量营养素比例
                                string nllyList = requst["nllyList"];
                                // Energy source entries are copied field by field from the posted
                                // list, each with a fresh nllyid under this report.
                                List<DataModels.EnergySourceReport> nllylist = JsonConvert.DeserializeObject<List<DataModels.EnergySourceReport>>(nllyList);
                                DataModels.EnergySourceReport sj_Yyfx_Fxbg_Nlly = new DataModels.EnergySourceReport();
                                foreach (DataModels.EnergySourceReport nlly in nllylist)
                                {
                                    sj_Yyfx_Fxbg_Nlly.yhid = currentOperator.yhid;
                                    sj_Yyfx_Fxbg_Nlly.nllyid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                    sj_Yyfx_Fxbg_Nlly.yyfxid = sj_Yyfx_Fxbg_Zb.yyfxid;
                                    sj_Yyfx_Fxbg_Nlly.bm = nlly.bm;
                                    sj_Yyfx_Fxbg_Nlly.mc = nlly.mc;
                                    sj_Yyfx_Fxbg_Nlly.srl = nlly.srl;
                                    sj_Yyfx_Fxbg_Nlly.bfb = nlly.bfb;
                                    sj_Yyfx_Fxbg_Nlly.tjz1 = nlly.tjz1;
                                    sj_Yyfx_Fxbg_Nlly.tjz2 = nlly.tjz2;
                                    sj_Yyfx_Fxbg_Nlly.pj = nlly.pj;
                                    sj_Yyfx_Fxbg_Nlly.zt = 0;                
                                    sj_Yyfx_Fxbg_Nlly.dwid = currentOperator.dwid;
                                    sj_Yyfx_Fxbg_Nlly.bbh = DateTime.Now;
                                    sj_Yyfx_Fxbg_Nlly.cjrq = DateTime.Now;
                                    sj_Yyfx_Fxbg_Nlly.cjczyid = currentOperator.ryid;
                                    sj_Yyfx_Fxbg_Nlly.cjczyxm = currentOperator.xm;
                                    sj_Yyfx_Fxbg_Nlly.sctx = "00000";
                                    sj_Yyfx_Fxbg_Nlly.last_modified = DateTime.Now;
                                    sqlarr.Add(BusinessLogic.bSjyyfxfxbgnlly.AddSql(sj_Yyfx_Fxbg_Nlly));
                                }

                                //食物份量分析
                                DataModels.FoodConsumptionSummary sj_Yyfx_Fxbg_Swxhfn = new DataModels.FoodConsumptionSummary();
                                DataModels.FoodConsumption sj_Yyfx_Swxhfn = new DataModels.FoodConsumption();
                                string swfhList = requst["swfhList"];
                                // Each posted food portion entry produces two inserts that share
                                // one swxhfnid: one for the report-level model and one for the
                                // base model, both linked to the same yyfxid.
                                List<DataModels.FoodConsumptionSummary> swxhfnlist = JsonConvert.DeserializeObject<List<DataModels.FoodConsumptionSummary>>(swfhList);
                                foreach (DataModels.FoodConsumptionSummary swxhfn in swxhfnlist)
                                {
                                    sj_Yyfx_Fxbg_Swxhfn = new DataModels.FoodConsumptionSummary();
                                    sj_Yyfx_Fxbg_Swxhfn.yhid = currentOperator.yhid;
                                    sj_Yyfx_Fxbg_Swxhfn.swxhfnid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                    sj_Yyfx_Fxbg_Swxhfn.yyfxid = sj_Yyfx_Fxbg_Zb.yyfxid;
                                    sj_Yyfx_Fxbg_Swxhfn.lb = swxhfn.lb;
                                    sj_Yyfx_Fxbg_Swxhfn.zl = swxhfn.zl;
                                    sj_Yyfx_Fxbg_Swxhfn.rj = swxhfn.rj;
                                    sj_Yyfx_Fxbg_Swxhfn.nl = swxhfn.nl;
                                    sj_Yyfx_Fxbg_Swxhfn.bfb = swxhfn.bfb;
                                    sj_Yyfx_Fxbg_Swxhfn.zt = 0;
                                    sj_Yyfx_Fxbg_Swxhfn.dwid = currentOperator.dwid;
                                    sj_Yyfx_Fxbg_Swxhfn.bbh = DateTime.Now;
                                    sj_Yyfx_Fxbg_Swxhfn.cjrq = DateTime.Now;
                                    sj_Yyfx_Fxbg_Swxhfn.cjczyxm = currentOperator.xm;
                                    sj_Yyfx_Fxbg_Swxhfn.cjczyid = currentOperator.ryid;
                                    sj_Yyfx_Fxbg_Swxhfn.sctx = "00000";
                                    sj_Yyfx_Fxbg_Swxhfn.last_modified = DateTime.Now;
                                    sqlarr.Add(BusinessLogic.bSjyyfxfxbgswxhfn.AddSql(sj_Yyfx_Fxbg_Swxhfn));

                                    // The second record takes its id and figures from the
                                    // report-level record just built, so both tables hold the same
                                    // values for the entry.
                                    sj_Yyfx_Swxhfn = new DataModels.FoodConsumption();
                                    sj_Yyfx_Swxhfn.yhid = currentOperator.yhid;
                                    sj_Yyfx_Swxhfn.swxhfnid = sj_Yyfx_Fxbg_Swxhfn.swxhfnid;
                                    sj_Yyfx_Swxhfn.yyfxid = sj_Yyfx_Fxbg_Zb.yyfxid;
                                    sj_Yyfx_Swxhfn.lb = sj_Yyfx_Fxbg_Swxhfn.lb;
                                    sj_Yyfx_Swxhfn.zl = sj_Yyfx_Fxbg_Swxhfn.zl;
                                    sj_Yyfx_Swxhfn.rj = sj_Yyfx_Fxbg_Swxhfn.rj;
                                    sj_Yyfx_Swxhfn.nl = sj_Yyfx_Fxbg_Swxhfn.nl;
                                    sj_Yyfx_Swxhfn.bfb = sj_Yyfx_Fxbg_Swxhfn.bfb;
                                    sj_Yyfx_Swxhfn.zt = 0;
                                    sj_Yyfx_Swxhfn.dwid = currentOperator.dwid;
                                    sj_Yyfx_Swxhfn.bbh = DateTime.Now;
                                    sj_Yyfx_Swxhfn.cjrq = DateTime.Now;
                                    sj_Yyfx_Swxhfn.cjczyxm = currentOperator.xm;
                                    sj_Yyfx_Swxhfn.cjczyid = currentOperator.ryid;
                                    sqlarr.Add(BusinessLogic.bSjyyfxswxhfn.AddSql(sj_Yyfx_Swxhfn));
                                }



                                //食物明细
                                string swfhmxList = requst["swfhmxList"];
                                DataModels.FoodConsumptionDetail sj_Yyfx_Swxhmx = new DataModels.FoodConsumptionDetail();
                                // Food detail entries keep every measured field exactly as posted.
                                // Only the id, report link, status and audit fields are set here.
                                List<DataModels.FoodConsumptionDetail> swxhmxlist = JsonConvert.DeserializeObject<List<DataModels.FoodConsumptionDetail>>(swfhmxList);
                                foreach (DataModels.FoodConsumptionDetail swxhmx in swxhmxlist)
                                {
                                    sj_Yyfx_Swxhmx = new DataModels.FoodConsumptionDetail();
                                    sj_Yyfx_Swxhmx.yhid = currentOperator.yhid;
                                    sj_Yyfx_Swxhmx.swxhmxid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                    sj_Yyfx_Swxhmx.yyfxid = sj_Yyfx_Fxbg_Zb.yyfxid;
                                    sj_Yyfx_Swxhmx.swid = swxhmx.swid;
                                    sj_Yyfx_Swxhmx.dl = swxhmx.dl;
                                    sj_Yyfx_Swxhmx.xl = swxhmx.xl;
                                    sj_Yyfx_Swxhmx.mc = swxhmx.mc;
                                    sj_Yyfx_Swxhmx.cb = swxhmx.cb;
                                    sj_Yyfx_Swxhmx.zl = swxhmx.zl;
                                    sj_Yyfx_Swxhmx.rj = swxhmx.rj;
                                    sj_Yyfx_Swxhmx.nl = swxhmx.nl;
                                    sj_Yyfx_Swxhmx.sf = swxhmx.sf;
                                    sj_Yyfx_Swxhmx.dbz = swxhmx.dbz;
                                    sj_Yyfx_Swxhmx.zf = swxhmx.zf;
                                    sj_Yyfx_Swxhmx.ssxw = swxhmx.ssxw;
                                    sj_Yyfx_Swxhmx.tshhw = swxhmx.tshhw;
                                    sj_Yyfx_Swxhmx.hf = swxhmx.hf;
                                    sj_Yyfx_Swxhmx.hlbs = swxhmx.hlbs;
                                    sj_Yyfx_Swxhmx.va = swxhmx.va;
                                    sj_Yyfx_Swxhmx.vb1 = swxhmx.vb1;
                                    sj_Yyfx_Swxhmx.vb2 = swxhmx.vb2;
                                    sj_Yyfx_Swxhmx.nks = swxhmx.nks;
                                    sj_Yyfx_Swxhmx.vb6 = swxhmx.vb6;
                                    sj_Yyfx_Swxhmx.vb12 = swxhmx.vb12;
                                    sj_Yyfx_Swxhmx.ys = swxhmx.ys;
                                    sj_Yyfx_Swxhmx.vc = swxhmx.vc;
                                    sj_Yyfx_Swxhmx.vd = swxhmx.vd;
                                    sj_Yyfx_Swxhmx.ve = swxhmx.ve;
                                    sj_Yyfx_Swxhmx.jia = swxhmx.jia;
                                    sj_Yyfx_Swxhmx.na = swxhmx.na;
                                    sj_Yyfx_Swxhmx.gai = swxhmx.gai;
                                    sj_Yyfx_Swxhmx.mei = swxhmx.mei;
                                    sj_Yyfx_Swxhmx.tie = swxhmx.tie;
                                    sj_Yyfx_Swxhmx.meng = swxhmx.meng;
                                    sj_Yyfx_Swxhmx.xin = swxhmx.xin;
                                    sj_Yyfx_Swxhmx.tong = swxhmx.tong;
                                    sj_Yyfx_Swxhmx.lin = swxhmx.lin;
                                    sj_Yyfx_Swxhmx.xi = swxhmx.xi;
                                    sj_Yyfx_Swxhmx.dw = swxhmx.dw;
                                    sj_Yyfx_Swxhmx.zw = swxhmx.zw;
                                    sj_Yyfx_Swxhmx.sc = swxhmx.sc;
                                    sj_Yyfx_Swxhmx.yssc = swxhmx.yssc;
                                    sj_Yyfx_Swxhmx.zfs = swxhmx.zfs;
                                    sj_Yyfx_Swxhmx.dgc = swxhmx.dgc;
                                    sj_Yyfx_Swxhmx.ajs_zl = swxhmx.ajs_zl;
                                    sj_Yyfx_Swxhmx.ajs_yl = swxhmx.ajs_yl;
                                    sj_Yyfx_Swxhmx.ajs_liang = swxhmx.ajs_liang;
                                    sj_Yyfx_Swxhmx.ajs_lai = swxhmx.ajs_lai;
                                    sj_Yyfx_Swxhmx.ajs_guang = swxhmx.ajs_guang;
                                    sj_Yyfx_Swxhmx.ajs_bb = swxhmx.ajs_bb;
                                    sj_Yyfx_Swxhmx.ajs_luo = swxhmx.ajs_luo;
                                    sj_Yyfx_Swxhmx.ajs_su = swxhmx.ajs_su;
                                    sj_Yyfx_Swxhmx.ajs_se = swxhmx.ajs_se;
                                    sj_Yyfx_Swxhmx.ajs_jie = swxhmx.ajs_jie;
                                    sj_Yyfx_Swxhmx.ajs_jing = swxhmx.ajs_jing;
                                    sj_Yyfx_Swxhmx.ajs_zu = swxhmx.ajs_zu;
                                    sj_Yyfx_Swxhmx.ajs_bin = swxhmx.ajs_bin;
                                    sj_Yyfx_Swxhmx.ajs_td = swxhmx.ajs_td;
                                    sj_Yyfx_Swxhmx.ajs_gu = swxhmx.ajs_gu;
                                    sj_Yyfx_Swxhmx.ajs_gan = swxhmx.ajs_gan;
                                    sj_Yyfx_Swxhmx.ajs_pu = swxhmx.ajs_pu;
                                    sj_Yyfx_Swxhmx.ajs_si = swxhmx.ajs_si;

                                    sj_Yyfx_Swxhmx.zt = 0;
                                    sj_Yyfx_Swxhmx.dwid = currentOperator.dwid;
                                    sj_Yyfx_Swxhmx.bbh = DateTime.Now;
                                    sj_Yyfx_Swxhmx.cjrq = DateTime.Now;
                                    sj_Yyfx_Swxhmx.cjczyxm = currentOperator.xm;
                                    sj_Yyfx_Swxhmx.cjczyid = currentOperator.ryid;
                                    sqlarr.Add(BusinessLogic.bSjyyfxswxhmx.AddSql(sj_Yyfx_Swxhmx));
                                }

                                //动物植物来源
                                string dbzlyList = requst["dbzlyList"];
                                // Protein source entries are copied with fresh ids and sy_xz set
                                // to false.
                                List<DataModels.ProteinSourceReport> dbzlylist = JsonConvert.DeserializeObject<List<DataModels.ProteinSourceReport>>(dbzlyList);
                                DataModels.ProteinSourceReport sj_Yyfx_Fxbg_Dbzly = new DataModels.ProteinSourceReport();
                                foreach (DataModels.ProteinSourceReport dbzly in dbzlylist)
                                {
                                    sj_Yyfx_Fxbg_Dbzly.yhid = currentOperator.yhid;
                                    sj_Yyfx_Fxbg_Dbzly.dbzlyid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                    sj_Yyfx_Fxbg_Dbzly.yyfxid = sj_Yyfx_Fxbg_Zb.yyfxid;
                                    sj_Yyfx_Fxbg_Dbzly.mc = dbzly.mc;
                                    sj_Yyfx_Fxbg_Dbzly.srl = dbzly.srl;
                                    sj_Yyfx_Fxbg_Dbzly.bfb = dbzly.bfb;
                                    sj_Yyfx_Fxbg_Dbzly.tjz1 = dbzly.tjz1;
                                    sj_Yyfx_Fxbg_Dbzly.tjz2 = dbzly.tjz2;
                                    sj_Yyfx_Fxbg_Dbzly.pj = dbzly.pj;
                                    sj_Yyfx_Fxbg_Dbzly.zt = 0;                
                                    sj_Yyfx_Fxbg_Dbzly.sy_xz = false;
                                    sj_Yyfx_Fxbg_Dbzly.dwid = currentOperator.dwid;
                                    sj_Yyfx_Fxbg_Dbzly.bbh = DateTime.Now;
                                    sj_Yyfx_Fxbg_Dbzly.cjrq = DateTime.Now;
                                    sj_Yyfx_Fxbg_Dbzly.cjczyid = currentOperator.ryid;
                                    sj_Yyfx_Fxbg_Dbzly.cjczyxm = currentOperator.xm;
                                    sj_Yyfx_Fxbg_Dbzly.sctx = "00000";
                                    sj_Yyfx_Fxbg_Dbzly.last_modified = DateTime.Now;
                                    sqlarr.Add(BusinessLogic.bSjyyfxfxbgdbzly.AddSql(sj_Yyfx_Fxbg_Dbzly));
                                }

                                //早中晚三餐供能比分布
                                if (fxff != "询问法")
                                {
                                    // Meal energy entries are read only when fxff is not "询问法",
                                    // which matches the generate branch that sent the string "[]"
                                    // in that case.
                                    string cbnlfbList = requst["cbnlfbList"];
                                    List<DataModels.EnergyDistribution> cbnlfblist = JsonConvert.DeserializeObject<List<DataModels.EnergyDistribution>>(cbnlfbList);
                                    DataModels.EnergyDistribution sj_Yyfx_Fxbg_Nlfb = new DataModels.EnergyDistribution();
                                    foreach (DataModels.EnergyDistribution nlfb in cbnlfblist)
                                    {
                                        sj_Yyfx_Fxbg_Nlfb.yhid = currentOperator.yhid;
                                        sj_Yyfx_Fxbg_Nlfb.nlfbid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                        sj_Yyfx_Fxbg_Nlfb.yyfxid = sj_Yyfx_Fxbg_Zb.yyfxid;
                                        sj_Yyfx_Fxbg_Nlfb.cb = nlfb.cb;
                                        sj_Yyfx_Fxbg_Nlfb.srl = nlfb.srl;
                                        sj_Yyfx_Fxbg_Nlfb.bfb = nlfb.bfb;
                                        sj_Yyfx_Fxbg_Nlfb.tjz1 = nlfb.tjz1;
                                        sj_Yyfx_Fxbg_Nlfb.tjz2 = nlfb.tjz2;
                                        sj_Yyfx_Fxbg_Nlfb.pj = nlfb.pj;
                                        sj_Yyfx_Fxbg_Nlfb.zt = 0;
                                        sj_Yyfx_Fxbg_Nlfb.sy_xz = false;
                                        sj_Yyfx_Fxbg_Nlfb.dwid = currentOperator.dwid;
                                        sj_Yyfx_Fxbg_Nlfb.bbh = DateTime.Now;
                                        sj_Yyfx_Fxbg_Nlfb.cjrq = DateTime.Now;
                                        sj_Yyfx_Fxbg_Nlfb.cjczyid = currentOperator.ryid;
                                        sj_Yyfx_Fxbg_Nlfb.cjczyxm = currentOperator.xm;
                                        sj_Yyfx_Fxbg_Nlfb.sctx = "00000";
                                        sj_Yyfx_Fxbg_Nlfb.last_modified = DateTime.Now;
                                        sqlarr.Add(BusinessLogic.bSjyyfxfxbgnlfb.AddSql(sj_Yyfx_Fxbg_Nlfb));
                                    }
                                }
                            }


                            #endregion
                        }

                    }
                    else
                    {
                        // A missing survey leaves this message in strMsg. That stops both endings
                        // below from producing data and becomes the callback message.
                        strMsg = "为找到对应的膳食调查表";
                    }

                    // Only "保存" executes the queued statements. "生成" and any other type skip the
                    // transaction.
                    if (type == "保存")
                    {
                        if (string.IsNullOrEmpty(strMsg))
                        {
                            // ExecuteSqlTran runs the whole queue in one call. If it throws, the
                            // catch block reports the message and strCode keeps the value set by
                            // the permission check.
                            JDBGeneral.DbHelper.ExecuteSqlTran(sqlarr);
                            strCode = JGeneral.StatusCode._200;
                            strMsg = "数据评测成功";
                        }
                        // On save, the payload comes from the _json field with a trailing comma
                        // trimmed, not from jo, which the save branch never fills.
                        msg = _json.ToString().TrimEnd(',');
                    }
                    else
                    {
                        // For "生成", the assembled jo becomes the payload. For a type that is
                        // neither value, jo stays empty, so an empty JSON object is returned with
                        // the success code.
                        if (string.IsNullOrEmpty(strMsg))
                        {
                            msg = jo.ToString();
                            strCode = JGeneral.StatusCode._200;
                            strMsg = "数据生成完毕";
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Any exception becomes the message after ReplaceAll. msg keeps whatever payload
                // was set before the failure, and strCode is not changed here.
                strMsg = JGeneral.JString.ReplaceAll(e.Message);
            }
            // Every path ends here, returning the code, the message and the payload under the key
            // data in one callback string.
            return JGeneral.JString.CallBackCode(strCode, strMsg, "data", msg);
        }

    }


}
