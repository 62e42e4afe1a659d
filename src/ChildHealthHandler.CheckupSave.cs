/*
 * Saves a child health checkup submitted from a form, after an operator permission check. jkjcSave
 * reads values from requst, builds model objects and collects their SQL statements in one
 * ArrayList, which DbHelper.ExecuteSqlTran runs as a single transaction near the end.
 * jkjcWriteModel copies form fields onto the checkup model and derives ages and summary text.
 * WriteModelWyzd loads or creates the ExamStatus record for the same tjid. Depending on the data,
 * the save can also write the child's base records, a screening record and a new HighRiskCase with
 * one factor row. Outcome and errors pass through the shared strCode, strMsg and _json fields into
 * the string returned by JString.CallBackCode.
 */
namespace AppEtbj
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Web;

    using JDBGeneral;
    using JGeneral;

    using DataModels;
    using BusinessLogic;
    using System.Collections;

    /// <summary>
    /// 接待服务、录入和查询
    /// </summary>
    public partial class ChildHealthHandler
    {
        	/// <summary>
		/// 保存健康检查数据
		/// </summary>
		/// <returns></returns>       
		public string jkjcSave()
		{

			// Any exception, including a FormatException from Convert on a bad form value or a
			// database error, ends up in the catch below. Because statements are only collected
			// until ExecuteSqlTran, an exception raised before that call leaves the database
			// untouched.
			try
			{
				// The permission check for "edit" on sj_etbj_jkjc fills strCode and strMsg by ref.
				// If it fails, nothing below runs and the response carries whatever the check set.
				if (BusinessLogic.bLoginCzy.AppCheckOperator(currentOperator, "sj_etbj_jkjc", "edit", ref strCode, ref strMsg))
				{
                    // Every INSERT or UPDATE built in this method goes into this list, in the
                    // order it is added. The statements run together only when ExecuteSqlTran is
                    // called.
                    ArrayList arraySql = new ArrayList();

                    DataModels.ChildRecord xse = new ChildRecord();

                    DataModels.ChildBasicCondition xseJBQK = new DataModels.ChildBasicCondition();

                    DataModels.ChildBasicInfo jbzl = new DataModels.ChildBasicInfo();

                    MaternalPersonInfo grxx = new MaternalPersonInfo();

					// All work below requires a non-empty etid in the request. Without one, no SQL
					// is built and the method returns only the permission-check outcome.
					HealthCheckup _jkjc = new HealthCheckup();
					//条件参数

					if (!string.IsNullOrEmpty(requst["etid"]))
					{
                        
                        // Looks up basic-info rows for this child that have jd=1, escaping the
                        // etid by doubling single quotes. An empty result is what triggers the
                        // branch that writes the child's base records.
                        List<ChildBasicInfo> jbzl_list = ChildBasicBusiness.GetModelFilter(currentOperator.yhid, "and etid='" + requst["etid"].Replace("'", "''") + "'" + " and jd=1 ");
                        // The child record loaded here supplies etid, grid and birth dates for the
                        // checkup, even when the branch below is skipped.
                        xse = ChildInfoBusiness.GetModel(currentOperator.yhid, requst["etid"]);

						// isAdjust is true when no tjid was sent. In this method, true selects the
						// new-record path (fresh tjid, AddSql) and false selects editing an
						// existing checkup (GetModel, UpdateSql).
						bool isAdjust = string.IsNullOrEmpty(requst["tjid"]);  //如果当前检查信息是开新体检记录，那么tjid参数将为空
                        if (jbzl_list.Count <= 0)
                        {
                            xse = ChildInfoBusiness.GetModel(currentOperator.yhid, requst["etid"]);
                            
                            // When no child record exists yet, one is created with creation fields
                            // taken from the current operator.
                            if (xse == null)
                            {
                                xse = new DataModels.ChildRecord();
                                xse.yhid = currentOperator.yhid;

                                if (!string.IsNullOrEmpty(requst["etid"]))
                                {
                                    xse.etid = requst["etid"];
                                }
                                else
                                {

                                    xse.etid = JImportData.GetTableid(currentOperator.dwid);
                                }

                                // grid receives a new id from JImportData.GetTableid for the
                                // operator's unit; the same generator supplies tjid, scid, gwezaid
                                // and sjid later.
                                xse.grid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);

                                xse.sjmc = "医生诊断";

                                xse.cjczyid = currentOperator.czyid;
                                xse.cjczyxm = currentOperator.xm;
                                xse.cjrq = DateTime.Now;

                                // zt = 0 matches the zt=0 filter used by the lookups in this
                                // method.
                                xse.zt = 0;
                                xse.dwid = currentOperator.dwid;

                                xse.last_modified = DateTime.Now;
                            }
                            else
                            {

                                // An existing child record only gets its updater name and time
                                // stamped.
                                xse.gxczyxm = currentOperator.xm;
                                xse.gxrq = DateTime.Now;
                            }
                            // Order matters here: jbzlWriteModel receives the xse already updated
                            // by xseWriteModel, jbqkWriteModel uses both results, and
                            // grxxWriteModel uses xse.
                            xse = xseWriteModel(xse, jbzl);
                            //入职人员新增档案，没有基本资料表
                            jbzl = jbzlWriteModel(xse, jbzl);
                            // The row is saved with jd=false, while the lookup above matches only
                            // jd=1. A later save for the same etid will therefore still find no
                            // match and run this branch again.
                            jbzl.jd = false;

                            xseJBQK = jbqkWriteModel(xse, jbzl, xseJBQK);
                            grxx = grxxWriteModel(grxx, xse);

                            //保存

                            arraySql.Add(bSjfybjgrxx.InsertUpdateSqlForValue(grxx));

                            arraySql.Add(ChildInfoBusiness.InsertUpdateSqlForValue(xse));

                            arraySql.Add(ChildBasicBusiness.InsertUpdateSqlForValue(jbzl));

                            arraySql.Add(bSjetxsejbqk.InsertUpdateSqlForValue(xseJBQK));

                        }
						
						if (isAdjust)
						{
							// A new checkup gets a fresh tjid, and its creation and entry fields
							// come from the operator. etid and grid come from xse, so a null xse
							// at this point throws and ends in the catch.
							_jkjc = new HealthCheckup();
							_jkjc.tjid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
							_jkjc.yhid = currentOperator.yhid;
							_jkjc.cjczyid =currentOperator.czyid;
							_jkjc.cjrq =DateTime.Now;
							_jkjc.dwid =currentOperator.dwid;
							_jkjc.etid = xse.etid;
							_jkjc.zt = 0;
							_jkjc.grid =xse.grid;
							_jkjc.lrczyid =currentOperator.czyid;
							_jkjc.lrczyxm = currentOperator.xm;
							_jkjc.lrdwid =currentOperator.dwid;
							_jkjc.lrdwmc = currentOperator.dwmc;
						}
						else
						{
							// For an edit, the existing checkup is loaded by tjid. If it is
							// missing, strMsg is set, which skips the model-filling block below.
							_jkjc = ChildCheckBusiness.GetModel(currentOperator.yhid, requst["tjid"]);

							if (_jkjc == null)
							{
								strMsg = "体检数据错误，修改失败！";
							}
							else
							{
								_jkjc.gxczyxm = currentOperator.xm;
								_jkjc.gxrq = System.DateTime.Now;
							}
						}
		

						if (string.IsNullOrEmpty(strMsg))
						{
							// Fills _jkjc in place from the form. The jbsj and tgfypj values it
							// sets are read later by the high-risk check.
							jkjcWriteModel(xse, _jkjc);
							// Returns either the existing ExamStatus for this tjid, with update
							// stamps, or a new one. In both cases its fields come from the form.
							DataModels.ExamStatus jkjcWyzt = WriteModelWyzd(_jkjc);

							string scid = requst["scid"];

							// A live (zt=0) screening row already linked to this checkup through
							// dyb/dybid under the same pc_mc takes precedence over any scid sent
							// by the client. pc_mc is quote-escaped before use.
							object objScid = DbHelper.GetSingle("select top 1 scid from " + DbHelper._ET + ".dbo.sj_et_slsc where zt=0 and dyb='sj_etbj_jkjc' and dybid='" + _jkjc.tjid + "' and pc_mc='" + (requst["pc_mc"] ?? string.Empty).Replace("'", "''") + "' ");
							if (objScid!=null)
							{
								scid=objScid.ToString();
							}

							DataModels.ScreeningRecord modelSljk = null;

							// A screening record is built only when pc_mc is sent. Without a scid,
							// a new record is created and linked back through dyb = sj_etbj_jkjc
							// and dybid = tjid.
							if (!string.IsNullOrEmpty(requst["pc_mc"])) 
							{
								if (string.IsNullOrEmpty(scid))
								{
                                    modelSljk = new DataModels.ScreeningRecord();
									modelSljk.scid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
									modelSljk.yhid = currentOperator.yhid;
									modelSljk.sjmc = "健康体检";
									modelSljk.dyb = "sj_etbj_jkjc";
									modelSljk.dybid = _jkjc.tjid;
									modelSljk.etid = _jkjc.etid;
									modelSljk.cjczyxm = currentOperator.xm;
									modelSljk.last_modified = System.DateTime.Now;
									modelSljk.zt =0;
									modelSljk.dwid = currentOperator.dwid;
									modelSljk.zz="无";
									modelSljk.cjrq = System.DateTime.Now;
									modelSljk = WriteModelSljk(modelSljk, _jkjc.etid);
								}
								else
								{
                                    // With a scid, the existing record is loaded and a null result
                                    // throws on the next line. The return value of WriteModelSljk
                                    // is not assigned, so only changes it makes to modelSljk
                                    // itself are kept.
                                    modelSljk = BusinessLogic.HearingScreeningService.GetModel(currentOperator.yhid,scid);
									modelSljk.last_modified = System.DateTime.Now;
									WriteModelSljk(modelSljk, _jkjc.etid); 

								}

							}


							if (isAdjust) //新增
							{
								// New checkup: the checkup, exam status and screening record are
								// all queued as inserts.
								arraySql.Add(ChildCheckBusiness.AddSql(_jkjc));

                                if (jkjcWyzt!=null)
                                {

                                    arraySql.Add(bSjetbjtjwyzt.AddSql(jkjcWyzt));
                                }

                                if (modelSljk != null)
                                {

                                    arraySql.Add(BusinessLogic.HearingScreeningService.AddSql(modelSljk));
                                }
							}
							else //修改
							{
								// Edit: the checkup is updated. The exam status is inserted or
								// updated depending on whether a row already exists for this tjid.
								arraySql.Add(ChildCheckBusiness.UpdateSql(_jkjc));

								if (jkjcWyzt!=null)
								{
                                    if (bSjetbjtjwyzt.GetModel(currentOperator.yhid, _jkjc.tjid) == null)
                                        arraySql.Add(bSjetbjtjwyzt.AddSql(jkjcWyzt));
                                    else
                                        arraySql.Add(bSjetbjtjwyzt.UpdateSql(jkjcWyzt));
								}

                                if (modelSljk != null)
                                {

                                    // An empty scid here means modelSljk was newly created above,
                                    // so it needs an insert rather than an update.
                                    if (string.IsNullOrEmpty(scid))
                                        arraySql.Add(BusinessLogic.HearingScreeningService.AddSql(modelSljk));
                                    else
                                        arraySql.Add(BusinessLogic.HearingScreeningService.UpdateSql(modelSljk));
                                }
							}
						}

						// strMsg is overwritten with ValidateCheck's result. An empty result lets
						// the save proceed; anything else returns code 400 with that message and
						// no SQL is executed.
						strMsg = ValidateCheck(isAdjust, _jkjc);

						if (string.IsNullOrEmpty(strMsg))
						{
							//处理高危儿数据

							string gwDisease = string.Empty;

							// gwDisease collects matched keywords from jbsj (disease summary) and
							// tgfypj (growth evaluation), each followed by a comma. Both strings
							// are non-null after jkjcWriteModel, because jbsj is a string
							// concatenation and tgfypj defaults to empty.
							if (_jkjc.jbsj.Contains("营养不良")||_jkjc.tgfypj.Contains("营养不良"))
							{
								gwDisease+="营养不良,";
							}

							if (_jkjc.tgfypj.Contains("低体重"))
							{
								gwDisease+="低体重,";
							}
							if (_jkjc.tgfypj.Contains("生长迟缓"))
							{
								gwDisease+="生长迟缓,";
							}
							if (_jkjc.tgfypj.Contains("消瘦"))
							{
								gwDisease+="消瘦,";
							}
							if (_jkjc.jbsj.Contains("肥胖")||_jkjc.tgfypj.Contains("肥胖"))
							{
								gwDisease+="肥胖,";
							}
							if (_jkjc.jbsj.Contains("佝偻病"))
							{
								gwDisease+="佝偻病,";
							}
							if (_jkjc.jbsj.Contains("贫血"))
							{
								// The anemia entry appends the xss_pj value rather than a fixed
								// word. If xss_pj is null, only a comma is added.
								gwDisease+=_jkjc.xss_pj+",";
							}
							if (_jkjc.jbsj.Contains("先天畸形"))
							{
								gwDisease+="先天畸形,";
							}
							if (_jkjc.jbsj.Contains("心血管疾病"))
							{
								gwDisease+="心血管疾病,";
							}

                            // Removes the trailing separator. For example, two matches give "A,B,"
                            // and become "A,B".
                            gwDisease = gwDisease.TrimEnd(',');

                            if (!string.IsNullOrEmpty(gwDisease))//存在符合高危儿的体征
                            {
								// Looks for an open case for this child (zt=0, ja=0). If one
								// exists, no new case or factor row is added, but the rest of the
								// save proceeds.
								List<DataModels.HighRiskCase> modelList = BusinessLogic.bSjetbjgweza.GetModelFilter(currentOperator.yhid," and etid='" + (_jkjc.etid ?? string.Empty).Replace("'", "''") + "' and zt=0 and ja=0");

								if (modelList.Count>0)//该儿童存在未结案高危儿档案，按业务逻辑，不予新增
								{
									strMsg ="该儿童已存在未结案的高危儿档案";
								}
								else
								{
                                    HighRiskCase gweza = new HighRiskCase();

                                    gweza.gwezaid = JImportData.GetTableid(currentOperator.dwid);
                                    gweza.yhid = currentOperator.yhid;
                                    gweza.etid = _jkjc.etid;
                                    gweza.zabh = string.Empty;
                                    gweza.ja = false;

                                    gweza.zhg = "存在";
                                    gweza.zt = 0;
                                    gweza.dwid = currentOperator.dwid;
                                    gweza.cjrq = DateTime.Now;
                                    gweza.cjczyxm = currentOperator.xm;
                                    gweza.last_modified = System.DateTime.Now;
                                    gweza.ly = "健康体检";
                                    gweza.dyb = "sj_etbj_jkjc";
                                    gweza.dybid = _jkjc.tjid;

                                    gweza.gwlb = "不限";
                                    gweza.jdrq = _jkjc.rq;
                                    gweza.sznl = _jkjc.sznl;
                                    gweza.nl = _jkjc.nl;
                                    gweza.yl = _jkjc.yl;
                                    gweza.wyfs = string.Empty;
                                    gweza.jdys = currentOperator.xm;
                                    gweza.jddwid = currentOperator.dwid;
                                    gweza.jddwmc = currentOperator.dwmc;
                                    gweza.clcs = requst["clcs"];
                                    gweza.dqgljb = currentOperator.czyjb;
                                    gweza.glys = currentOperator.xm;
                                    gweza.dqgljgmc = currentOperator.dwmc;
                                    gweza.dqgljgid = currentOperator.dwid;

                                    // The old management level and organisation start equal to the
                                    // current ones.
                                    gweza.old_gljb = gweza.dqgljb;
                                    gweza.old_gljgid = gweza.dqgljgid;


                                    gweza.zhg = "存在";
                                    gweza.zhg_qt = string.Empty;
                                    gweza.ja = false;
                                    gweza.xxb = false;
                                    gweza.zygwe_la = false;
                                    gweza.lrr = currentOperator.xm;

                                    arraySql.Add(BusinessLogic.bSjetbjgweza.InsertUpdateSqlForValue(gweza));

                                    DataModels.HighRiskCaseFactor gweza_gwys = new DataModels.HighRiskCaseFactor();

                                    gweza_gwys.sjid = JDBGeneral.JImportData.GetTableid(currentOperator.dwid);
                                    gweza_gwys.yhid = currentOperator.yhid;
                                    gweza_gwys.gwezaid = gweza.gwezaid;

                                    // The factor's xh is MAX(xh)+1 over live factor rows of this
                                    // case, or 1 when nothing is returned; a maximum of 3 gives 4.
                                    // Convert.ToByte throws for values above 255.
                                    object objXh = DbHelper.GetSingle("select MAX(xh) from " + DbHelper._ET+ ".dbo.sj_etbj_gweza_gwys where gwezaid='" + gweza.gwezaid + "' and zt=0");
                                    if (objXh != null)
                                    {

                                        gweza_gwys.xh = Convert.ToByte(objXh);

                                        gweza_gwys.xh += 1;
                                    }
                                    else
                                    {
                                        gweza_gwys.xh = 1;
                                    }



                                    gweza_gwys.ja = false;
                                    gweza_gwys.zhg = "存在";
                                    gweza_gwys.zt = 0;
                                    gweza_gwys.dwid = currentOperator.dwid;
                                    gweza_gwys.last_modified = System.DateTime.Now;

                                    // The factor row stores the whole comma-separated list, for
                                    // example "A,B", as a single gwys value.
                                    gweza_gwys.gwys = gwDisease;
                                    gweza_gwys.yslb = "不限";
                                    gweza_gwys.fxsj = _jkjc.rq;
                                    gweza_gwys.fxdwid = currentOperator.dwid;
                                    gweza_gwys.fxdwmc = currentOperator.dwmc;
                                    gweza_gwys.fxys=currentOperator.xm;
                                    gweza_gwys.ly="健康体检";


                                    arraySql.Add(BusinessLogic.bSjetbjgwezagwys.InsertUpdateSqlForValue(gweza_gwys));
								}

                            }

                            // Runs every queued statement, from base records to high-risk rows, in
                            // one transaction. This happens only when validation passed.
                            DbHelper.ExecuteSqlTran(arraySql);
							
							strCode = StatusCode._200;

							strMsg = "数据保存成功";
							
							// Builds the data object from the saved checkup and the high-risk
							// list, with values inserted as they are. CallBackCode wraps it with
							// strCode and strMsg.
							_json.AppendFormat("{{\"tjid\":\"{0}\",\"gwys\":\"{1}\",\"yyrq\":\"{2}\",\"etid\":\"{3}\",\"rq\":\"{4}\",\"jcdwid\":\"{5}\",\"jcdwmc\":\"{6}\",\"jcys\":\"{7}\",\"yyrq\":\"{8}\",\"xinqi\":\"{9}\",\"yyys\":\"{10}\",\"jcdwid\":\"{11}\",\"jcdwmc\":\"{12}\"}}",_jkjc.tjid,gwDisease,_jkjc.yyrq,_jkjc.etid,_jkjc.rq,_jkjc.jcdwid,_jkjc.jcdwmc,_jkjc.jcys,_jkjc.yyrq,_jkjc.xinqi,_jkjc.yyys,_jkjc.jcdwid,_jkjc.jcdwmc);
						}
						else
						{
							strCode = StatusCode._400;
						}
					}
				}

			}

			catch (Exception ex)
			{
				// The exception message is passed through JString.ReplaceAll before being
				// returned. strCode keeps whatever value it had before the exception.
				strMsg = JString.ReplaceAll(ex.Message);
			}

			// Trailing commas are trimmed from _json before it is sent as the data payload.
			return JString.CallBackCode(strCode, strMsg, "data", _json.ToString().TrimEnd(','));

		}

		/// <summary>
		/// Copies form values onto _jkjc. Plain text fields are assigned directly, so a missing key
		/// sets null. Most numeric fields change only when a non-empty value is sent, so an edit
		/// keeps earlier values for blank inputs.
		/// </summary>
		public void jkjcWriteModel(DataModels.ChildRecord xse,DataModels.HealthCheckup _jkjc)
		{

			// rq is replaced only when sent; otherwise the ages below are computed from the rq
			// already on the model.
			if (!string.IsNullOrEmpty(requst["rq"])) _jkjc.rq = JGeneral.JString.GMTToLocal(requst["rq"]);

			// Only the presence of the sznl key matters; its value is ignored, and the text is
			// computed from the birth date xse.csrq and rq.
			_jkjc.sznl = requst["sznl"] == null ? string.Empty : ChildBasicBusiness.SZNL( xse.csrq,_jkjc.rq);

			// Years and total months between birth and checkup go through Convert.ToByte, which
			// throws for results above 255 or below 0.
			_jkjc.nl = Convert.ToByte(ChildBasicBusiness.getYears(xse.csrq,_jkjc.rq));
			_jkjc.yl = Convert.ToByte(ChildBasicBusiness.getTotalMonths(xse.csrq,_jkjc.rq));
			// This if governs only the next statement. A corrected age from csqk_ycq is computed
			// only when csqk_zc is set, csqk_ycq differs from the null-date default and the
			// nl_jztl_sznl key is present.
			if (xse.csqk_zc && xse.csqk_ycq != eroStandComm.DefaultValue.DefaultValueForNullDate)
			_jkjc.nl_jztl_sznl = requst["nl_jztl_sznl"] == null ? string.Empty : ChildBasicBusiness.SZNL( xse.csqk_ycq,_jkjc.rq) ;

			//来访

			if (!string.IsNullOrEmpty(requst["dhsf"])) 
			{
				// Any non-empty dhsf value sets the flag. dhsf_sj falls back to
				// DefaultValueForNullDate when the key is absent.
				_jkjc.dhsf = true;

				_jkjc.dhsf_gxr =  requst["dhsf_gxr"]==null?string.Empty:requst["dhsf_gxr"].ToString();
				_jkjc.dhsf_sj = requst["dhsf_sj"] == null ? eroStandComm.DefaultValue.DefaultValueForNullDate : JGeneral.JString.GMTToLocal(requst["dhsf_sj"]);
			}
			else
			{
				_jkjc.dhsf = false;
			} 

			if (!string.IsNullOrEmpty(requst["yyrq"])) _jkjc.yyrq = JGeneral.JString.GMTToLocal(requst["yyrq"]);
			_jkjc.xinqi = requst["xinqi"];


			//生长态
			if (!string.IsNullOrEmpty(requst["tz"])) _jkjc.tz = Convert.ToDecimal(requst["tz"]);
			// Convert.ToDecimal throws FormatException on non-numeric text, which aborts the whole
			// save through jkjcSave's catch.
			if (!string.IsNullOrEmpty(requst["sc"])) _jkjc.sc = Convert.ToDecimal(requst["sc"]);
			if (!string.IsNullOrEmpty(requst["tw"])) _jkjc.tw = Convert.ToDecimal(requst["tw"]);

			_jkjc.tz_lcpj1 =  requst["tz_lcpj1"];
			_jkjc.tz_lcpj2 =  requst["tz_lcpj2"];
			_jkjc.tz_bfpj1 =  requst["tz_bfpj1"];
			_jkjc.tz_bfpj2 =  requst["tz_bfpj2"];
			_jkjc.tz_lcpj6 = requst["tz_lcpj6"];

			_jkjc.sc_lcpj1 =  requst["sc_lcpj1"];
			_jkjc.sc_lcpj2 = requst["sc_lcpj2"];
			_jkjc.sc_bfpj1 =  requst["sc_bfpj1"];
			_jkjc.sc_bfpj2 =  requst["sc_bfpj2"];
			_jkjc.sc_lcpj6 =  requst["sc_lcpj6"];

			_jkjc.sgtz_lcpj1 = requst["sgtz_lcpj1"];
			_jkjc.sgtz_lcpj2 =  requst["sgtz_lcpj2"];
			_jkjc.sgtz_lcpj6 = requst["sgtz_lcpj6"];

			// tgfypj is never null, which the keyword checks in jkjcSave rely on.
			_jkjc.tgfypj = requst["tgfypj"] ?? string.Empty;

			//诊断处理
			_jkjc.yszd = requst["yszdcl"];

			_jkjc.tj_yybl_pj = requst["tj_yybl_pj"];

			//生理检查

			if (!string.IsNullOrEmpty(requst["tw"])) _jkjc.tw = Convert.ToDecimal(requst["tw"]);

			_jkjc.tw_pj = requst["tw_pj"];

			//望诊
			_jkjc.ms = requst["ms"];
			_jkjc.ms_qt = requst["ms_qt"];
			_jkjc.pf = requst["pf"];
			_jkjc.pf_mx = requst["pf_mx"];

			_jkjc.qx = requst["qx"];

			
			if (!string.IsNullOrEmpty(requst["qx_dx1"])) _jkjc.qx_dx1 = Convert.ToDecimal(requst["qx_dx1"]);
			if (!string.IsNullOrEmpty(requst["qx_dx2"])) _jkjc.qx_dx2 = Convert.ToDecimal(requst["qx_dx2"]);


			_jkjc.jbbk = requst["jbbk"];
			_jkjc.ywg = requst["ywg"];
			_jkjc.ywg_mx = requst["ywg_mx"];
			_jkjc.tj_lb = requst["tj_lb"];
			_jkjc.ewg = requst["ewg"];
			_jkjc.ewg_mx = requst["ewg_mx"];

			_jkjc.tl_z = requst["tl_z"];
			_jkjc.tl_y = requst["tl_y"];

			// Unlike the other numeric fields, a blank visual value overwrites the model with
			// DefaultValueForDecimal.
			_jkjc.wg_sl_zuo = string.IsNullOrEmpty(requst["wg_sl_zuo"]) ? eroStandComm.DefaultValue.DefaultValueForDecimal :Convert.ToDecimal(requst["wg_sl_zuo"]);
			_jkjc.wg_sl_you = string.IsNullOrEmpty(requst["wg_sl_you"]) ? eroStandComm.DefaultValue.DefaultValueForDecimal :Convert.ToDecimal(requst["wg_sl_you"]);
			_jkjc.bi = requst["bi"];
			_jkjc.yan_btt = requst["yan_btt"];
			if (!string.IsNullOrEmpty(requst["ys"])) _jkjc.ys = Convert.ToByte(requst["ys"]);
			_jkjc.kq = requst["kq"];
			_jkjc.kq_mx = requst["kq_mx"];
			_jkjc.xf = requst["xf"];
			_jkjc.xf_yc_mx = requst["xf_yc_mx"];
			_jkjc.fb = requst["fb"];
			_jkjc.fb_mx = requst["fb_mx"];
			_jkjc.jb = requst["jb"];

			_jkjc.qb_mx = requst["qb_mx"];

			_jkjc.sz = requst["sz"];
			_jkjc.sz_mx = requst["sz_mx"];
			_jkjc.glb_zz = requst["glb_zz"];
			_jkjc.glb_tz = requst["glb_tz"];
			_jkjc.gmszq = requst["gmszq"];

			_jkjc.gmszq_yc = requst["gmszq_yc"];
			_jkjc.xtxkgjsc = requst["xtxkgjsc"];
			_jkjc.kgjsc_yc = requst["kgjsc_yc"];
			_jkjc.wyfs = requst["wyfs"];
			if (!string.IsNullOrEmpty(requst["ys"])) _jkjc.ys = Convert.ToByte(requst["ys"]);
			_jkjc.fstjpz = requst["fstjpz"];

			if (!string.IsNullOrEmpty(requst["wssd"])) _jkjc.wssd = Convert.ToInt32(requst["wssd"]);

			if (!string.IsNullOrEmpty(requst["hwhd"])) _jkjc.hwhd = Convert.ToDecimal(requst["hwhd"]);

			_jkjc.tj_fei = requst["tj_fei"];
			_jkjc.tj_xin = requst["tj_xin"];
			_jkjc.tj_pi = requst["tj_pi"];
			_jkjc.tj_bt = requst["tj_bt"];

			if (!string.IsNullOrEmpty(requst["hyjc_vd"])) _jkjc.hyjc_vd = Convert.ToDecimal(requst["hyjc_vd"]);
			_jkjc.hyjc_vd_jg = requst["hyjc_vd_jg"];
			_jkjc.fypg = requst["fypg"];
			_jkjc.fypg_mx = requst["fypg_mx"];
			_jkjc.sl = requst["sl"];

            //血项
            if (!string.IsNullOrEmpty(requst["hb_w"])) _jkjc.hb_w = true;else _jkjc.hb_w=false;
			if (!string.IsNullOrEmpty(requst["hb_fy_cs"])) _jkjc.hb_fy_cs = Convert.ToByte(requst["hb_fy_cs"]);
			// Each flag follows its count, being true only when the count is not the byte default
			// and above 0. For example, hb_fy_cs "2" gives true, and "0" gives false.
			_jkjc.hb_fy = _jkjc.hb_fy_cs != eroStandComm.DefaultValue.DefaultValueForByte && _jkjc.hb_fy_cs > 0;
			if (!string.IsNullOrEmpty(requst["hb_fx_cs"])) _jkjc.hb_fx_cs = Convert.ToByte(requst["hb_fx_cs"]);
			_jkjc.hb_fx = _jkjc.hb_fx_cs != eroStandComm.DefaultValue.DefaultValueForByte && _jkjc.hb_fx_cs > 0;
			if (!string.IsNullOrEmpty(requst["hb_ws_cs"])) _jkjc.hb_ws_cs =  Convert.ToByte(requst["hb_ws_cs"]);
			_jkjc.hb_ws = _jkjc.hb_ws_cs != eroStandComm.DefaultValue.DefaultValueForByte && _jkjc.hb_ws_cs > 0;
			_jkjc.hb_qt_mx = JGeneral.JString.ReplaceAll(requst["hb_qt_mx"]);
			// hb_qt is true exactly when the cleaned detail text is non-empty.
			_jkjc.hb_qt = !string.IsNullOrEmpty(_jkjc.hb_qt_mx);

			// xss is parsed through Convert.ToByte, so only 0–255 is accepted before widening to
			// Int16. One literal value is skipped.
			if (!string.IsNullOrEmpty(requst["xss"]) && requst["xss"] != "-18428") _jkjc.xss =(Int16)Convert.ToByte(requst["xss"]);
			_jkjc.xss_pj = requst["xss_pj"];
			if (!string.IsNullOrEmpty(requst["fzjc_hxbjs"])) _jkjc.fzjc_hxbjs = Convert.ToDecimal(requst["fzjc_hxbjs"]);
			_jkjc.fzjc_hxbjs_pj = requst["fzjc_hxbjs_pj"];
			if (!string.IsNullOrEmpty(requst["fzjc_hxbyj"])) _jkjc.fzjc_hxbyj = Convert.ToDecimal(requst["fzjc_hxbyj"]);
			_jkjc.fzjc_hxbyj_pj = requst["fzjc_hxbyj_pj"];

			// True when the key is present, whatever its value.
			_jkjc.hyjc_wlys = (((requst["hyjc_wlys"])) == null ? 0 : 1) == 1;

			_jkjc.fzjc_wlys_jg = requst["fzjc_wlys_jg"];

			_jkjc.qt = requst["qt"];

			_jkjc.zz = requst["zz"];
			_jkjc.zz_yy = requst["zz_yy"];
			_jkjc.zz_jgks = requst["zz_jgks"];

			//临床诊断
			string jb_select = string.Empty;
			// Each present diagnosis field is appended with a trailing comma. For example, yb="X"
			// and fp="Y" give jb_pd "X,Y,".
			if (!string.IsNullOrEmpty(requst["yb"])) jb_select = jb_select + requst["yb"] + ",";

			if (!string.IsNullOrEmpty(requst["xhd"])) jb_select = jb_select + requst["xhd"] + ",";

			if (!string.IsNullOrEmpty(requst["glb"])) jb_select = jb_select + requst["glb"] + ",";

			if (!string.IsNullOrEmpty(requst["hxd"])) jb_select = jb_select + requst["hxd"] + ",";

			if (!string.IsNullOrEmpty(requst["fp"])) jb_select = jb_select + requst["fp"] + ",";

			if (!string.IsNullOrEmpty(requst["px"])) jb_select = jb_select + requst["px"] + ",";

			if (!string.IsNullOrEmpty(requst["yybl"])) jb_select = jb_select + requst["yybl"] + ",";

			_jkjc.jb_pd = jb_select;

			_jkjc.jb_qt_mx = requst["jb_qt_mx"];

			// jb_xz is not set in this method, so its existing value on the model leads the
			// combined disease text.
			_jkjc.jbsj =  _jkjc.jb_xz+ _jkjc.jb_pd + _jkjc.jb_qt_mx;

			//缺点诊断
			_jkjc.qd_pd = requst["qd_pd"];
			_jkjc.qd_qt = (((requst["hyjc_wlys"])) == null ? 0 : 1) == 1;
			_jkjc.qd_qt_mx = requst["qd_qt_mx"];
			// The defect summary concatenates its parts with no separator between them.
			_jkjc.qdsj = _jkjc.qd_pd + _jkjc.qd_xz + _jkjc.qd_qt_mx;

			//保健指导

			_jkjc.fzjc_ddst = requst["fzjc_ddst"];
			_jkjc.ddst_pj = requst["ddst_pj"];
			// True only when the value exactly equals the screened-status string; any other value,
			// or none, gives false.
			_jkjc.sjxt_20x = (("已筛查")== (requst["sjxt_20x"]) ? 1 : 0) == 1;
			_jkjc.tsjc_sjxt = requst["tsjc_sjxt"];
			_jkjc.gmd = requst["gmd"];

			_jkjc.gmd_jc = (("已筛查")==(requst["gmd_jc"]) ? 1 : 0) == 1;

			// jcjg is rebuilt on every save. It gets a disease part ending in a full-width
			// semicolon, then a defect part, and becomes the normal marker when both are empty.
			_jkjc.jcjg = "";

			if (!string.IsNullOrEmpty(_jkjc.jbsj)) 
			{
				_jkjc.jcjg = _jkjc.jcjg + "疾病：" + _jkjc.jbsj + "；";
			}
			if (!string.IsNullOrEmpty(_jkjc.qdsj)) 
			{
				_jkjc.jcjg = _jkjc.jcjg + "缺点：" + _jkjc.qdsj;
			} 

			// A trailing full-width semicolon is trimmed and doubled ones are collapsed. For
			// example, jbsj "A," with no defects gives the disease label followed by "A,".
			_jkjc.jcjg = string.IsNullOrEmpty(_jkjc.jcjg)?"正常":_jkjc.jcjg.TrimEnd('；').Replace("；；", "；");

			_jkjc.ysyj = requst["ysyj"];
			_jkjc.zdlr = requst["zdlr"];
			_jkjc.fypg = requst["fypg"];

			_jkjc.bjzt = requst["bjzd"];

			// The exam unit is accepted only when its id is numeric. Its name comes from the unit
			// lookup, falling back to the operator's unit name. Without a valid id, jcdwid and
			// jcdwmc keep their existing values.
			if (!string.IsNullOrEmpty(requst["jcdwid"])&&IsNumberic(requst["jcdwid"]))
			{
				_jkjc.jcdwid = requst["jcdwid"];

				DataModels.OrgUnit modelJcdw = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid,requst["jcdwid"]);
				object objDwmc = modelJcdw == null ? null : modelJcdw.mc;

				if(objDwmc!=null)
				{
					_jkjc.jcdwmc = objDwmc.ToString();
				}
				else
				{
					_jkjc.jcdwmc=currentOperator.dwmc;
				}
			}

			// The examining doctor's id is accepted only when numeric, and the name falls back to
			// the operator's name when the lookup finds nothing.
			if (!string.IsNullOrEmpty(requst["jcysid"])&&IsNumberic(requst["jcysid"]))
			{
				_jkjc.jcysid=requst["jcysid"];
				DataModels.StaffDictionary modelJcys = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid,requst["jcysid"]);
				object objYsxm = modelJcys == null ? null : modelJcys.xm;

				if (objYsxm!=null)
				{
					_jkjc.jcys = objYsxm.ToString();
				}
				else
				{

					_jkjc.jcys=currentOperator.xm;
				}
			}

			// The entry operator is overridden only by a numeric id, with the operator's own name
			// as the fallback.
			if (!string.IsNullOrEmpty(requst["lrczyid"])&&IsNumberic(requst["lrczyid"]))
			{

				_jkjc.lrczyid=requst["lrczyid"];

				DataModels.StaffDictionary modelRyxx = BusinessLogic.UnitPersonnelBll.GetModel(currentOperator.yhid, requst["lrczyid"]);
				if (modelRyxx!=null)
				{
					_jkjc.lrczyxm =modelRyxx.xm;
				}
				else
				{

					_jkjc.lrczyxm=currentOperator.xm;

				}

			}

			// The entry unit follows the same pattern: numeric id, unit lookup, then the
			// operator's unit name as fallback.
			if (!string.IsNullOrEmpty(requst["lrdwid"])&&IsNumberic(requst["lrdwid"]))
			{

				_jkjc.lrdwid=requst["lrdwid"];

				DataModels.OrgUnit modelDwdm = BusinessLogic.bDmxtgldwdm.GetModel(currentOperator.yhid, requst["lrdwid"]);
				if (modelDwdm!=null)
				{
					_jkjc.lrdwmc =modelDwdm.mc;
				}
				else
				{
					_jkjc.lrdwmc=currentOperator.dwmc;
				}
			}
			_jkjc.bjzt = requst["bjzt"];
		}

		/// <summary>
		/// Returns the exam-status record keyed by tjid, never creating a second one for the same
		/// checkup. An existing record gets update stamps, and a new one gets creation fields from
		/// the operator plus etid and jqid from the checkup. Either way, the remaining fields are
		/// then overwritten from the form.
		/// </summary>
		private DataModels.ExamStatus WriteModelWyzd(DataModels.HealthCheckup jkjc)
		{

			DataModels.ExamStatus model = bSjetbjtjwyzt.GetModel(currentOperator.yhid,jkjc.tjid);

			if (model != null)
			{
				model = bSjetbjtjwyzt.GetModel(currentOperator.yhid, jkjc.tjid);
				model.last_modified = DateTime.Now;
				model.gxczyxm = currentOperator.xm;
				model.gxrq = System.DateTime.Now;
				model.jqid = jkjc.jqid;
			}
			else
			{
				model = new DataModels.ExamStatus();
				model.tjid = jkjc.tjid;
				model.yhid = currentOperator.yhid;
				model.cjczyid = currentOperator.czyid;
				model.cjczyxm = currentOperator.xm;
				model.cjrq = System.DateTime.Now;
				model.dwid = currentOperator.dwid;
				model.etid = jkjc.etid;
				model.jqid = jkjc.jqid;
				model.last_modified = System.DateTime.Now;
				model.zt = 0;

			}
			model.sctx = requst["mr"];
			model.mr = requst["mr"];
			model.nn = requst["nn"];
			model.dan = requst["dan"];
			model.cai = requst["cai"];
			model.tshhw = requst["tshhw"];
			model.ygy = requst["ygy"];
			model.dzp = requst["dzp"];
			model.rou = requst["rou"];
			model.gan = requst["gan"];
			model.sg = requst["sg"];
			model.qtsm = requst["qtsm"];

			return model;
        }
    }
}
