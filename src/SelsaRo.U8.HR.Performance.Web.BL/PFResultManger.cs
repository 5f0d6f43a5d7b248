/*
 * Reads, calculates, totals, saves and audits the results of one performance evaluation table,
 * where each working-grid row is one checkee (a person or a department). GetResult builds a
 * PFResult from the grid query, the included index attributes and the plan grade mode. Caculate,
 * CaculateByCalSchema, Sum and SumByNewSchema find a grid row by its gather-grade key and write
 * index scores or a gathered total to the database. Formula scores are translated to SQL by the HR
 * query translator and cached per instance. Save, Audit and UnAudit write grid edits, so they must
 * run before the grid's changes are accepted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using U8Login;
using ADODB;
using HRQueryDefine;
using HRRptDBWrap;
using UFIDA.U8.HR.Framework.DbAccess;
using UFIDA.U8.HR.Framework;
using SelsaRo.U8.HR.Common.DataType;
using System.EnterpriseServices;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    /// <summary>
    /// Business object for evaluation results that uses GetDbSession and UserSession from BizBase.
    /// Every helper that touches the database opens its own session from GetDbSession and closes it
    /// in finally, so calls share no connection. Helper objects such as Score, PfTable and the
    /// various managers get this object's UserSession before they are used.
    /// </summary>
    public class PFResultManger : UFIDA.U8.HR.Framework.Biz.BizBase
    {
        /// <summary>
        /// Cache of translated sum-formula SQL parts, keyed by table id and filled by Sum and
        /// SumByNewSchema. A null translation result is stored as well, so a table whose formula
        /// failed to translate is not translated again while this instance lives.
        /// </summary>
        private Hashtable SumFormular;
        /// <summary>
        /// Cache of translated per-index formula SQL parts, filled by CaculateIndexForScore. The
        /// key is the table id joined directly to the index id (tableId + rStandard), so for
        /// example table "T1" and index "05" give the key "T105".
        /// </summary>
        private Hashtable IndexFormular;
        /// <summary>
        /// Both caches start empty for every new manager, so a new instance, such as the helper
        /// built inside Sum, never sees formulas translated by another instance.
        /// </summary>
        public PFResultManger()
        {
            SumFormular = new Hashtable(); 
            IndexFormular = new Hashtable(); 
        }

        #region 方法
        #region 验证
        private void Validate(PFResult clsPFResult)
        {
        }
        #endregion

        #region 检查事务性
        private void Check(PFResult clsPFResult)
        {
        }
        #endregion

        #region 业务规则检查
        private void RuleCheck(PFResult clsPFResult)
        {
        }
        #endregion

        #region 检查某登陆用户是否是某量表某员工的负责人。
        /// <summary>
        /// Returns true when the user has a hr_pf_Principal row for this table that links to the
        /// checkee's check object. tableType picks the join column: when it equals
        /// CheckType.PersonCheck the checkee is matched to co.rPerson, otherwise to co.cDepCode.
        /// Only whether a row exists matters; no column is read.
        /// </summary>
        public bool isPrincipal(string tableId, string tableType, string checkee, string user)
        {
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();
                string strSql;
                if (tableType == CheckType.PersonCheck)
                    strSql = string.Format("select * from hr_pf_Principal pp,hr_pf_CheckObject co where pp.fk_PK_hr_pf_PfTable={0} and pp.cPsn_Num={1} and pp.fk_PK_hr_pf_CheckObject=co.PK_hr_pf_CheckObject and co.fk_PK_hr_pf_PfTable={0} and co.rPerson={2}", DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(user), DataChecker.QuotedStr(checkee));
                else
                    strSql = string.Format("select * from hr_pf_Principal pp,hr_pf_CheckObject co where pp.fk_PK_hr_pf_PfTable={0} and pp.cPsn_Num={1} and pp.fk_PK_hr_pf_CheckObject=co.PK_hr_pf_CheckObject and co.fk_PK_hr_pf_PfTable={0} and co.cDepCode={2}", DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(user), DataChecker.QuotedStr(checkee));

                // HasRows tells whether any match exists without reading a row. The reader is
                // closed on both paths before finally closes the session.
                SqlDataReader dr = session.GetDataReader(strSql) as SqlDataReader;
                if (dr.HasRows)
                {
                    dr.Close();
                    return true;
                }
                dr.Close();
                return false;
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }
        #endregion

        #region 判断某个登陆员工是否有审核的权限
        /// <summary>
        /// Runs the same principal lookup as isPrincipal, then looks at the flags on the first row.
        /// A principal not marked bLastLevel may always audit. A last-level principal may audit
        /// only when bCanAudit is set. A user with no principal row may not audit. Example:
        /// bLastLevel=1 with bCanAudit=0 gives false, while bLastLevel=0 gives true whatever
        /// bCanAudit holds.
        /// </summary>
        public bool hasAuditPower(string tableId, string tableType, string checkee, string user)
        {
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();
                string strSql;
                if (tableType == CheckType.PersonCheck)
                    strSql = string.Format("select * from hr_pf_Principal pp,hr_pf_CheckObject co where pp.fk_PK_hr_pf_PfTable={0} and pp.cPsn_Num={1} and pp.fk_PK_hr_pf_CheckObject=co.PK_hr_pf_CheckObject and co.fk_PK_hr_pf_PfTable={0} and co.rPerson={2}", DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(user), DataChecker.QuotedStr(checkee));
                else
                    strSql = string.Format("select * from hr_pf_Principal pp,hr_pf_CheckObject co where pp.fk_PK_hr_pf_PfTable={0} and pp.cPsn_Num={1} and pp.fk_PK_hr_pf_CheckObject=co.PK_hr_pf_CheckObject and co.fk_PK_hr_pf_PfTable={0} and co.cDepCode={2}", DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(user), DataChecker.QuotedStr(checkee));

                SqlDataReader dr = session.GetDataReader(strSql) as SqlDataReader;
                // Only the first matching row is read, so if the user is principal through several
                // check objects, the later rows do not affect the answer.
                if(dr.Read())
                {
                    // bLastLevel and bCanAudit are read through Convert.ToBoolean, so the columns
                    // must hold values it can convert, such as bit values.
                    if (Convert.ToBoolean(dr["bLastLevel"]))//末级审核人
                    {
                        if (Convert.ToBoolean(dr["bCanAudit"]))
                        {
                            dr.Close();
                            return true;
                        }
                        else 
                        {
                            dr.Close();
                            return false;
                        }
                    }
                    else
                    {
                        dr.Close();
                        return true;
                    }
                }
                dr.Close();
                return false;
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }
        #endregion
        
        #region 根据量表ID和用户生成结果结构
        /// <summary>
        /// 根据量表ID和用户生成结果结构
        /// </summary>
        /// <param name="tableId">量表ID</param>
        /// <param name="user">登陆用户</param>
        /// <returns></returns>
        public PFResult GetResult(string tableId,string tableType, string user)
        {
            // Fills the result structure in a fixed order. The grid, the index attribute list and
            // the plan grade mode are loaded first, because the validity test below needs the
            // grid's row count.
            PFResult clsPFResult = new PFResult();

            //1主键
            clsPFResult.TableId = tableId;
            //2量表类型
            clsPFResult.TableType = tableType;
            //3获取GRID数据集
            clsPFResult.UIGridSet = GetSet(tableId, tableType, user);
            //4获取指标属性集
            clsPFResult.indexAttribute = GetIndexAttrs(tableId);
            //5获取评分模式
            clsPFResult.PlanGradeMode = GetPlanGradeMode(tableId);
            //6是否允许计算或者汇总----计划封存或计划截止或者没有可以打分的指标
            PfTable tmpTable = new PfTable(tableId, base.UserSession);
            // The plan is loaded through the table's fk_PK_hr_pf_Plan, and its seal flag and plan
            // state decide below whether calculating and summing are offered.
            PfPlan tmpPlan = new PfPlan(tmpTable.fk_PK_hr_pf_Plan, base.UserSession);
            // isValid is false when there is no checkee row, when the plan is sealed, or when
            // rPlanState is "5" or "6". Any other state with at least one row gives true.
            if (clsPFResult.UIGridSet.Rows.Count == 0 || tmpPlan.bSeal || tmpPlan.rPlanState=="5" || tmpPlan.rPlanState=="6")
            {
                clsPFResult.isValid = false;
            }
            else
            {
                clsPFResult.isValid = true;
            }

            return clsPFResult;
        }
        #endregion

        #region 计算
        /// <summary>
        /// 计算
        /// </summary>
        /// <param name="conn">ADODB连接</param>
        /// <param name="clsPFResult">结果结构</param>
        public void Caculate(U8Login.clsLogin login, Connection conn, PFResult clsPFResult, object key, string user)
        {
            // Calculates every index of one checkee row. Problems are collected in exceptionMsg
            // instead of being thrown at once, so a failure on one index does not stop the rest.
            // Everything collected is raised as one exception at the end, after the updates that
            // succeeded have already run.
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();
                string gatherGradePK;
                // key must be a PK_hr_pf_GatherGrade value present in the grid, whose primary key
                // GetSet sets. Find returns null for a missing key, and the column reads below
                // then fail.
                DataRow tmpRow = clsPFResult.UIGridSet.Rows.Find(key);
                string strCheckeeId;//被考评者
                string exceptionMsg = "";
                //被考评者及必要属性获取
                if (clsPFResult.TableType == "1")
                {
                    // TableType "1" is the person table, whose grid carries cPsn_Num. Any other
                    // value is treated as a department table keyed by cDepCode.
                    strCheckeeId = tmpRow["cPsn_Num"].ToString();
                    Person person = new Person(strCheckeeId, base.UserSession);
                }
                else
                {
                    strCheckeeId = tmpRow["cDepCode"].ToString();
                    Department dep = new Department(strCheckeeId, base.UserSession);
                }
                // The gather-grade key goes to CaculateIndexForScore, which uses it to find the
                // checkee code and the index formula rows.
                gatherGradePK = tmpRow["PK_hr_pf_GatherGrade"].ToString();

                CheckObject checkObject = new CheckObject(clsPFResult.TableId, clsPFResult.TableType, strCheckeeId, base.UserSession);

                // IsAllCalcIndex starts as true and is set by Score.CanCaculate. When it is false,
                // non-formula indexes stay unscored in the loop below. An exception from
                // CanCaculate is recorded, and the calculation still goes ahead.
                bool IsAllCalcIndex = true;
                try
                {
                    Score clsScore = new Score();
                    clsScore.UserSession = base.UserSession;
                    clsScore.CanCaculate(clsPFResult.TableId, clsPFResult.TableType, strCheckeeId, out IsAllCalcIndex);
                }
                catch (Exception e)
                {
                    exceptionMsg += e.Message + "\n";
                }
                //被考评者是否有考评结果已经被审核或者被提交
                if (!checkObject.bAuditState)
                {
                    PfTable clsPFTable = new PfTable();
                    clsPFTable.UserSession = base.UserSession;
                    //如果是按计划流程考评的，但是没有发布的，需要分配考评人
                    if (!checkObject.bReleaseState && clsPFTable.IsPlanGoFlow(clsPFResult.TableId) && !clsPFTable.IsAllCaculateIndex(clsPFResult.TableId))
                    {
                        exceptionMsg += string.Format("【{0}】没有分配考评人！\n", checkObject.ObjectName);
                    }

                    //计算
                    foreach (IndexAttribute attr in clsPFResult.indexAttribute)
                    {
                        // IsCaculateIndex returns false when the table's index row has rIndexType
                        // "1". Such indexes take the weighted evaluator-score path, and every
                        // other index runs its stored formula.
                        if (!IsCaculateIndex(clsPFResult.TableId, attr.rStandard))
                        {
                            if (checkObject.bReleaseState)
                            {
                                if (IsAllCalcIndex)
                                {
                                    // The weighted score from GetIndexScore is turned into the
                                    // index's grade text by GetvGradeResult. Both the number and
                                    // the text go to the grade result table, and the text alone
                                    // goes to the index's column in its own total result table.
                                    float tmpScoreValue = GetIndexScore(clsPFResult.TableId, clsPFResult.TableType, strCheckeeId, attr.rStandard);
                                    string tmpGradeResultbyute = this.GetvGradeResult(attr, tmpScoreValue);
                                    //修改考评结果表中的值
                                    session.Exec(PFResultSQL.UpdateGradeResult(clsPFResult.TableId, clsPFResult.TableType, strCheckeeId,
                                        attr.rStandard, tmpGradeResultbyute, tmpScoreValue));
                                    //修改量表结果
                                    session.Exec(PFResultSQL.UpdateTotalResultXXXX(clsPFResult.TableId, clsPFResult.TableType, strCheckeeId,
                                        attr.TableCode, attr.ItemCode, tmpGradeResultbyute));
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                // Formula errors are caught for each index and reported with the
                                // check object name and the index name, so the remaining indexes
                                // are still calculated.
                                CaculateIndexForScore(login, conn, clsPFResult.TableId, clsPFResult.TableType, strCheckeeId, gatherGradePK, attr);
                            }
                            catch (Exception e)
                            {
                                exceptionMsg += string.Format("【{0}】的指标【{1}】：{2} \n", checkObject.ObjectName, attr.vStandardName, e.Message);
                            }
                        }
                    }
                }
                else
                {
                    // Only the audit message is produced, and it is thrown below like the other
                    // collected messages.
                    exceptionMsg += string.Format("【{0}】考评结果已经审核，不能再进行计算！", checkObject.ObjectName);
                }
                              

                // A non-empty message list becomes one exception, and the outer catch rethrows it
                // unchanged.
                if (exceptionMsg != "")
                    throw new Exception(exceptionMsg);
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }
        #endregion

        #region 按照考核方案计算
        /// <summary>
        /// 计算
        /// </summary>
        /// <param name="conn">ADODB连接</param>
        /// <param name="clsPFResult">结果结构</param>
        public void CaculateByCalSchema(U8Login.clsLogin login, Connection conn, PFResult clsPFResult, object key, string user,out string noEvaluatePsn)
        {
            // Works like Caculate, but scores non-formula indexes through the table's calculation
            // schema (GetIndexScoreBySchema). It also returns, through noEvaluatePsn, the names of
            // evaluators who have not submitted. noEvaluatePsn is set to an empty string first, so
            // it holds a value even when the method leaves with an exception.
            IDbSession session = null;
            noEvaluatePsn = "";
            try
            {
                session = this.GetDbSession();
                session.Open();
                string gatherGradePK;
                DataRow tmpRow = clsPFResult.UIGridSet.Rows.Find(key);
                string strCheckeeId;//被考评者
                string exceptionMsg = "";
                //被考评者及必要属性获取
                if (clsPFResult.TableType == "1")
                {
                    strCheckeeId = tmpRow["cPsn_Num"].ToString();
                    Person person = new Person(strCheckeeId, base.UserSession);
                }
                else
                {
                    strCheckeeId = tmpRow["cDepCode"].ToString();
                    Department dep = new Department(strCheckeeId, base.UserSession);
                }
                gatherGradePK = tmpRow["PK_hr_pf_GatherGrade"].ToString();

                CheckObject checkObject = new CheckObject(clsPFResult.TableId, clsPFResult.TableType, strCheckeeId, base.UserSession);
                // When the table has any index with rIndexType '1', the check object must be
                // released first; otherwise nothing is calculated and only the message is
                // recorded. Tables without such indexes skip this check.
                if (IsExistEvaluateIndex(clsPFResult.TableId) && !checkObject.bReleaseState)
                {
                    exceptionMsg += string.Format("【{0}】还未发布，不能再进行计算！", checkObject.ObjectName);
                }
                else
                {
                    //被考评者是否有考评结果已经被审核或者被提交
                    if (!checkObject.bAuditState)
                    {
                        //计算
                        foreach (IndexAttribute attr in clsPFResult.indexAttribute)
                        {
                            if (!IsCaculateIndex(clsPFResult.TableId, attr.rStandard))
                            {
                                try
                                {
                                    // A checkee with no submitted detail rows for the index gets
                                    // float.NegativeInfinity from GetIndexScoreBySchema. The >= 0
                                    // test skips the write, so the result stored earlier stays.
                                    float tmpScoreValue = GetIndexScoreBySchema(clsPFResult.TableId, clsPFResult.TableType, strCheckeeId, attr.rStandard);
                                    if (tmpScoreValue >= 0)
                                    {
                                        string tmpGradeResultbyute = this.GetvGradeResult(attr, tmpScoreValue);
                                        //修改考评结果表中的值
                                        session.Exec(PFResultSQL.UpdateGradeResult(clsPFResult.TableId, clsPFResult.TableType, strCheckeeId,
                                            attr.rStandard, tmpGradeResultbyute, tmpScoreValue));
                                        //修改量表结果
                                        session.Exec(PFResultSQL.UpdateTotalResultXXXX(clsPFResult.TableId, clsPFResult.TableType, strCheckeeId,
                                            attr.TableCode, attr.ItemCode, tmpGradeResultbyute));
                                    }
                                }
                                catch (Exception e)
                                {
                                    // A failure while scoring one index, including one from the
                                    // schema lookup, is recorded, and the loop goes on to the next
                                    // index.
                                    exceptionMsg += e.Message + "\n";
                                }
                            }
                            else
                            {
                                try
                                {
                                    CaculateIndexForScore(login, conn, clsPFResult.TableId, clsPFResult.TableType, strCheckeeId, gatherGradePK, attr);
                                }
                                catch (Exception e)
                                {
                                    exceptionMsg += string.Format("【{0}】的指标【{1}】：{2} \n", checkObject.ObjectName, attr.vStandardName, e.Message);
                                }
                            }
                        }                                        
                        try
                        {
                            // Collected only after the index loop and only for an object that is
                            // not audited. GetNoEvaluatePsn returns an empty string when its own
                            // query fails.
                            noEvaluatePsn = GetNoEvaluatePsn(clsPFResult.TableId, clsPFResult.TableType, strCheckeeId);
                        }
                        catch (Exception e)
                        {
                            exceptionMsg += e.Message + "\n";
                        }
                    }
                    else
                    {
                        exceptionMsg += string.Format("【{0}】考评结果已经审核，不能再进行计算！", checkObject.ObjectName);                        
                    }
                }

                if (exceptionMsg != "")
                    throw new Exception(exceptionMsg);
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }
        #endregion

        #region 汇总
        /// <summary>
        /// 汇总
        /// </summary>
        /// <param name="conn">ADODB连接</param>
        /// <param name="clsPFResult">结果结构</param>
        public void Sum(U8Login.clsLogin login, Connection conn, PFResult clsPFResult, object key, string user)
        {
            // Totals one checkee's index scores into a single grade. Tables without a sum formula
            // use the weighted path: each grid cell is turned into a percent, weighted by
            // GetIndexGradeByPower and added up, then converted to the plan grade mode and written
            // to the result table and hr_pf_gathergrade. Tables with a sum formula run that
            // formula through the query translator instead.
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();
                string strSum = "";
                string exceptionMsg = "";
                DataRow tmpRow = clsPFResult.UIGridSet.Rows.Find(key);
                string strCheckeeId;
                Person person = null;
                Department dep = null;
                if (clsPFResult.TableType == "1")
                {
                    strCheckeeId = tmpRow["cPsn_Num"].ToString();
                    person = new Person(strCheckeeId, base.UserSession);
                    // strSum is the query class code passed to CaculateFormular for the
                    // translation. It differs between person tables and department tables.
                    strSum = "10021";
                }
                else
                {
                    strCheckeeId = tmpRow["cDepCode"].ToString();
                    dep = new Department(strCheckeeId, base.UserSession);
                    strSum = "10024";
                }
                PfTable clsPFTable = new PfTable();
                clsPFTable.UserSession = base.UserSession;
                //若考评结果表本身没有汇总公式，则按指标权重汇总
                if (!clsPFTable.IsSumTable(clsPFResult.TableId))
                {
                    //审核状态判断
                    Score clsScore = new Score();
                    clsScore.UserSession = base.UserSession;
                    // CanSum is called outside any inner try, so an exception from it leaves the
                    // method before any index is read or any row is written.
                    clsScore.CanSum(clsPFResult.TableId,clsPFResult.TableType,strCheckeeId);

                    float sumValue = 0;
                    //汇总
                    foreach (IndexAttribute attr in clsPFResult.indexAttribute)
                    {
                        // The grid column named by the index's ItemCode holds this checkee's
                        // displayed score text for that index.
                        String percent = tmpRow[attr.ItemCode].ToString();//获取指标分值

                        #region 权重计算
                        float scorePercent = 0F;

                        // In numeric grade mode ("1") the text must parse as a number within
                        // [nMinValue, nMaxValue]. A value out of range, or text that does not
                        // parse, adds a message and breaks out of the index loop, so indexes after
                        // the bad one are not checked.
                        if ((attr.GradeMode as PFGradeMode).rGradeModeType == "1")//数据型
                        {
                            float numPercent = 0;
                            try
                            {
                                numPercent = Convert.ToSingle(percent);
                                if (numPercent > ((attr.GradeMode as PFGradeMode).Mode as PFNumMode).nMaxValue || numPercent < ((attr.GradeMode as PFGradeMode).Mode as PFNumMode).nMinValue)
                                {
                                    if (clsPFResult.TableType == "1")
                                        exceptionMsg += string.Format("【{0}】：指标【{1}】的分数应介于{2}和{3}之间！\n", person.Name, attr.vStandardName, ((attr.GradeMode as PFGradeMode).Mode as PFNumMode).nMinValue, ((attr.GradeMode as PFGradeMode).Mode as PFNumMode).nMaxValue);
                                    else
                                        exceptionMsg += string.Format("【{0}】：指标【{1}】的分数应介于{2}和{3}之间！\n", dep.Name, attr.vStandardName, ((attr.GradeMode as PFGradeMode).Mode as PFNumMode).nMinValue, ((attr.GradeMode as PFGradeMode).Mode as PFNumMode).nMaxValue);
                                    break;
                                }
                            }
                            catch (Exception)
                            {
                                if (clsPFResult.TableType == "1")
                                    exceptionMsg += string.Format("【{0}】：指标【{1}】的分数格式与评分方式不符！\n", person.Name, attr.vStandardName);
                                else
                                    exceptionMsg += string.Format("【{0}】：指标【{1}】的分数格式与评分方式不符！\n", dep.Name, attr.vStandardName);
                                break;
                            }
                            // Turns the numeric score into a percent under the index's numeric
                            // mode. Character modes instead map the raw text through
                            // PFCharModeManger.
                            scorePercent = PFNumModeManger.percentValue((attr.GradeMode as PFGradeMode).Mode as PFNumMode, numPercent);
                        }
                        else//字符型
                        {
                            scorePercent = PFCharModeManger.percentValue((attr.GradeMode as PFGradeMode).Mode as PFCharMode, percent);
                        }

                        // Each index adds percent × index power × top-index power. Example: a
                        // percent of 90 with powers 0.5 and 0.4 adds 18 to sumValue.
                        sumValue += this.GetIndexGradeByPower(clsPFResult.TableId, attr.rStandard, scorePercent);
                        #endregion

                    }
                    //有指标分数不合法时不写汇总结果
                    if (exceptionMsg != "")
                        throw new Exception(exceptionMsg);
                    //评分模式转换
                    string scoreValue = "";
                    // The weighted sum is converted back into the plan's own grade scale, numeric
                    // or character. The text is written to the result table, and hr_pf_gathergrade
                    // gets both the text and the raw sum.
                    if (clsPFResult.PlanGradeMode.rGradeModeType == "1")
                    {
                        scoreValue = PFNumModeManger.vPercent2GradeValue((PFNumMode)clsPFResult.PlanGradeMode.Mode, sumValue);
                    }
                    else
                    {
                        scoreValue = PFCharModeManger.vPercent2GradeValue((PFCharMode)clsPFResult.PlanGradeMode.Mode, sumValue);
                    }

                    session.Exec(PFResultSQL.UpdateGatherToResultXXXX(clsPFResult.TableId, clsPFResult.TableType, strCheckeeId, scoreValue));//考评结果表

                    //总结果表
                    session.Exec(PFResultSQL.UpdateGatherToGatherGrade(clsPFResult.TableId, clsPFResult.TableType, strCheckeeId, scoreValue, sumValue));
                    
                }
                else//若为汇总表则进入如下模式
                {
                    try
                    {   //审核状态判断
                        Score clsScore = new Score();
                        clsScore.UserSession = base.UserSession;
                        // ResultIsAudit does the audit-state check for formula tables. Because it
                        // runs inside this try, anything it throws becomes part of the collected
                        // message instead of escaping directly.
                        clsScore.ResultIsAudit(clsPFResult.TableId, clsPFResult.TableType, strCheckeeId);
                        
                        //取得公式
                        PFResultManger clsResult = new PFResultManger();
                        // A second manager instance does the formula work, but the translation is
                        // cached in this instance's SumFormular, so it is reused across calls on
                        // this manager.
                        clsResult.UserSession = base.UserSession;
                        // GetFormularObject throws when the table has no vScoreFormula, and its
                        // message, which asks for the total to be entered by hand, reaches the
                        // caller through exceptionMsg.
                        HRRptDBWrap.clsNormalQuery oCond = clsResult.GetFormularObject(clsPFResult.TableId);
                        //动态生成公式sql                
                        clsSqlPart oSqlPart;
                        if (this.SumFormular.ContainsKey(clsPFResult.TableId))
                            oSqlPart = this.SumFormular[clsPFResult.TableId] as clsSqlPart;
                        else
                        {
                            // CaculateFormular returns null when the translation fails. GetSql
                            // then cannot build its query, and that failure is reported through
                            // exceptionMsg like any other.
                            oSqlPart = clsResult.CaculateFormular(login, conn, oCond, strSum);
                            SumFormular.Add(clsPFResult.TableId, oSqlPart);
                        }
                        //能否获取公式
                        string strSql = clsResult.GetSql(oSqlPart, clsPFResult.TableId, clsPFResult.TableType, strCheckeeId);
                        //执行公式
                        session.Exec(strSql);
                                               
                    }
                    catch (Exception e)
                    {
                        // Every failure in the formula branch ends up here, so the caller receives
                        // them all as one exception.
                        exceptionMsg += string.Format("{0} \n", e.Message);
                    }
                }

                if (exceptionMsg != "")
                    throw new Exception(exceptionMsg);
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }
        #endregion

        #region 获取汇总的公式对象
        /// <summary>
        /// 获取汇总的公式对象
        /// </summary>
        /// <param name="tableId"></param>
        /// <returns></returns>
        private HRRptDBWrap.clsNormalQuery GetFormularObject(string tableId)
        {
            // Loads the sum formula stored on the hr_pf_pftable row. It fills a clsNormalQuery
            // with the formula text, analysis way, join method, repeat flag and the condition XML
            // from hr_bd_queryxml. When no table row matches, the query object comes back with
            // only vClsCode set.
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();
                HRRptDBWrap.clsNormalQuery oCond = new HRRptDBWrap.clsNormalQueryClass();
                HRRptDBWrap.clsDB_QueryXML oQuery = new HRRptDBWrap.clsDB_QueryXMLClass();
                HRRptDBWrap.HRQueryXmlOper oXmlOper = new HRRptDBWrap.HRQueryXmlOperClass();
                // The class code stays empty here; the query class used for the translation is
                // passed separately to CaculateFormular.
                oCond.vClsCode = "";

                string strSql = string.Format("select * from hr_pf_pftable where pk_hr_pf_pftable={0}", DataChecker.QuotedStr(tableId));
                DataTable table = session.GetDataTable(strSql);
                foreach (DataRow row in table.Rows)
                {
                    string FormulaStr = row["vScoreFormula"] == DBNull.Value ? "" : row["vScoreFormula"].ToString();

                    // An empty or null vScoreFormula stops with an exception, so no query object
                    // is returned for a table without a formula.
                    if (FormulaStr == "")
                    {
                        throw new Exception("该量表没有定义公式，请手工输入汇总的分值！");
                    }
                    oCond.vStatContent = row["vScoreFormula"].ToString();
                    oCond.iStatWay = (eumRptGatherDataType)row["iAnalysisWay"];
                    oCond.iJoinMethod = (eumQueryJoinMethod)row["iQueryJoinMethod"];
                    oCond.bRepeat = (bool)row["bRepeat"];
                    int a = (int)row["iXmlID"];
                    // The condition XML is fetched by the row's iXmlID and parsed into CondItems
                    // by Xml2CondItems. Because that call takes its argument by ref, the text is
                    // first copied into the local vXml.
                    string strXml = Convert.ToString(session.GetScalar("select vxml from hr_bd_queryxml where iId=" + (int)row["ixmlid"]));
                    oCond.vXml = strXml;
                    string vXml = oCond.vXml;
                    oCond.CondItems = oXmlOper.Xml2CondItems(ref vXml);
                }
                return oCond;
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }
        #endregion

        #region 根据汇总的公式对象产生具体的执行对象
        /// <summary>
        /// 根据条件对象返回SQL语句对象
        /// </summary>
        /// <param name="login">User login info</param>
        /// <param name="conn">ADODB connection</param>
        /// <param name="oCond">clsNormalQuery conditon</param>
        /// <param name="strQueryClass">Query Class</param>
        /// <returns></returns>
        private HRQueryDefine.clsSqlPart CaculateFormular(U8Login.clsLogin login, ADODB.Connection conn, HRRptDBWrap.clsNormalQuery oCond, string strQueryClass)
        {
            // Translates a condition object into SQL parts through the HR query translator, which
            // is set up with the U8 login and the ADODB connection before translating. It returns
            // null for a null condition, a failed translation or any exception, so callers must
            // expect null.
            HRQueryDefine.HRQueryTransClass oTransClass = new HRQueryDefine.HRQueryTransClass();
            HRQueryDefine.clsSqlPart oSqlPart = new HRQueryDefine.clsSqlPart();
            string strDsStructSql = "";
            if (oCond == null)
            {
                return null;
            }
            // InitForWeb takes its arguments by ref, so the login is first put into an object
            // local.
            object objLogin = login;
            ((HRQueryDefine._HRQueryTrans)oTransClass).InitForWeb(ref objLogin, ref conn);
            HRRptDBWrap.clsAddTables oAddTables = new HRRptDBWrap.clsAddTablesClass();
            try
            {
                // TranslateSqlWeb fills oSqlPart in place; its boolean result alone decides
                // whether the parts are returned.
                if (!((HRQueryDefine._HRQueryTrans)oTransClass).TranslateSqlWeb(ref oCond, ref oSqlPart, strQueryClass, ref strDsStructSql))
                {
                    return null;
                }
                return oSqlPart;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region 根据量表编码、被考评者编码和计算公式对象得到具体的执行语句

        /// <summary>
        /// 根据量表编码、被考评者编码和计算公式对象得到具体的执行语句
        /// </summary>
        /// <param name="oSqlPart"></param>
        /// <param name="tableid"></param>
        /// <param name="tableType"></param>
        /// <param name="checkee"></param>
        /// <returns></returns>
        private string GetSql(HRQueryDefine.clsSqlPart oSqlPart,string tableid,string tableType,string checkee)
        {
            // Runs the translated formula for one checkee and turns its first column into the
            // stored total. The select is limited to the checkee by hr_hi_person.cpsn_num or
            // department.cdepcode, which the translated FROM clause must contain, and takes the
            // first row only. The value is written to the result table here. The returned string
            // is an update of hr_pf_gathergrade that the caller still has to execute.
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();
                string strSql = "";
                string strWhere = "";
                string strReturn = "";
                // When the translator produced WHERE text, it is added after the checkee filter
                // with a leading " and ". Example: "x>1" gives "... where
                // hr_hi_person.cpsn_num='001' and x>1".
                if (oSqlPart.strWhere.Trim() != "")
                {
                    strWhere = " and " + oSqlPart.strWhere.Trim();
                }
                if (tableType == "1")//员工类型量表
                {
                    strSql = string.Format("SELECT top 1 {0} from {1} where hr_hi_person.cpsn_num ={2} {3} ",
                        oSqlPart.strSelect,
                        oSqlPart.strFrom,
                        DataChecker.QuotedStr(checkee),
                        strWhere);
                }
                else//部门类型量表
                {
                    strSql = string.Format("SELECT top 1 {0} from {1} where department.cdepcode ={2} {3} ",
                        oSqlPart.strSelect,
                        oSqlPart.strFrom,
                        DataChecker.QuotedStr(checkee),
                        strWhere);                
                }
                SqlDataReader dr = session.GetDataReader(strSql) as SqlDataReader;

                // With no row, strReturn stays empty, and an empty total is written to both
                // tables.
                if (dr.Read())
                {
                    strReturn = dr[0].ToString();
                }
                if (tableType == "1")//员工类型量表
                {
                    strSql = string.Format("update hr_pf_gathergrade set vGatherGrade={0} where hr_pf_gathergrade.cpsn_num={1}  and fk_pk_hr_pf_pftable={2}",
                        DataChecker.QuotedStr(strReturn),
                        DataChecker.QuotedStr(checkee),
                        DataChecker.QuotedStr(tableid));
                }
                else//部门类型量表
                {
                    strSql = string.Format("update hr_pf_gathergrade set vGatherGrade={0} where hr_pf_gathergrade.cdepcode={1}  and fk_pk_hr_pf_pftable={2}",
                        DataChecker.QuotedStr(strReturn),
                        DataChecker.QuotedStr(checkee),
                        DataChecker.QuotedStr(tableid));
                } 
                dr.Close();
                // The result table is updated at once, whereas the gather grade update is only
                // built and returned.
                session.Exec(PFResultSQL.UpdateGatherToResultXXXX(tableid, tableType, checkee, strReturn));//考评结果表

                return strSql;
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }
        #endregion

        #region 获取某指标的分值
        /// <summary>
        /// 获取某指标的分值
        /// </summary>
        /// <param name="strTableId"></param>
        /// <param name="strCheckeeId"></param>
        /// <param name="strIndexId"></param>
        /// <returns></returns>
        private float GetIndexScore(string strTableId, string strTableType, string strCheckeeId, string strIndexId)
        {
            // Weighted sum over all evaluator detail rows for one checkee and index: each row adds
            // nStandardValue × nCheckPersonPower × nCheckRelationPower. Example: rows (80, 0.5,
            // 0.6) and (90, 0.5, 0.6) give 24 + 27 = 51. With no rows the result is 0.
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();
                SqlDataReader dr = session.GetDataReader(PFResultSQL.GetIndexDetail(strTableId, strTableType, strCheckeeId, strIndexId)) as SqlDataReader;
                float Score = 0;
                float CheckRelationPower = 0;
                float CheckPersonPower = 0;

                while (dr.Read())
                {
                    CheckRelationPower = (float)Convert.ToSingle(dr["nCheckRelationPower"]);
                    CheckPersonPower = (float)Convert.ToSingle(dr["nCheckPersonPower"]);
                    float value = (float)Convert.ToSingle(dr["nStandardValue"]);
                    Score = Score + value * CheckPersonPower * CheckRelationPower;
                }
                dr.Close();
                return Score;
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }
        #endregion

        #region 按照权重运算得到某指标的汇总分数
        /// <summary>
        /// 按照权重运算得到某指标的汇总分数
        /// </summary>
        /// <param name="strTableId"></param>
        /// <param name="strIndexId"></param>
        /// <param name="nGradeResult"></param>
        /// <returns></returns>
        private float GetIndexGradeByPower(string strTableId, string strIndexId, float nGradeResult)
        {
            // Weights an index percent by the index's own power and the power of its top-level
            // index, both read through PFResultSQL.GetIndexPower. Only the first row is used. With
            // no row the result is 0, so the index adds nothing to the Sum total.
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();
                float IndexPower = 0; //指标权重
                float TopIndexPower = 0; //顶层指标权重
                float IndexGrade = 0;  //指标分数

                SqlDataReader dr = session.GetDataReader(PFResultSQL.GetIndexPower(strTableId, strIndexId)) as SqlDataReader;
                if (dr.Read())
                {
                    IndexPower = (float)Convert.ToSingle(dr["nStandardPower"]);
                    TopIndexPower = (float)Convert.ToSingle(dr["nTopStardardPower"]);
                    IndexGrade = nGradeResult * IndexPower * TopIndexPower;
                }
                dr.Close();

                return IndexGrade;
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }
        #endregion

        #region 保存
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="clsPFResult">结果结构</param>
        public void Save(PFResult clsPFResult)
        {
            // Save only calls Update. On success, Update itself accepts the grid's changes.
            try
            {
                Update(clsPFResult);
            }
            catch (Exception err)
            {
                throw err;
            }
        }
        #endregion

        #region 审核
        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="clsPFResult">结果结构</param>
        public void Audit(PFResult clsPFResult)
        {
            try
            {
                // AuditUpdate writes the rows and sets their audit flag. On success the grid's
                // changes are accepted. On failure they are rejected, so the grid goes back to its
                // last accepted values before the exception is rethrown.
                this.AuditUpdate(clsPFResult,true);
                clsPFResult.UIGridSet.AcceptChanges();
            }
            catch (Exception err)
            {
                clsPFResult.UIGridSet.RejectChanges();
                throw err;
            }
        }
        #endregion

        #region 弃审
        /// <summary>
        /// 弃审
        /// </summary>
        /// <param name="clsPFResult">结果结构</param>
        public void UnAudit(PFResult clsPFResult)
        {
            // Follows the same steps as Audit, but passes false, so AuditTotalResultXXXX is called
            // with isAudit set to false.
            try
            {
                this.AuditUpdate(clsPFResult,false); //修改主、子表内容并弃审
                clsPFResult.UIGridSet.AcceptChanges();
            }
            catch (Exception err)
            {
                clsPFResult.UIGridSet.RejectChanges();
                throw err;
            }
        }

        public void canUnAudit(string tableId, string tableType, string checkeeId)
        {
        }
        #endregion

        #region 取得某个被考评者审核状态
        /// <summary>
        /// 取得某个被考评者审核状态
        /// </summary>
        /// <param name="tableId"></param>
        /// <param name="tableType"></param>
        /// <param name="checkeeId"></param>
        /// <returns></returns>
        public string GetAuditState(string tableId, string tableType, string checkeeId)
        {
            // The audit state comes from CheckObjectManger, which is given this object's
            // UserSession.
            CheckObjectManger manger = new CheckObjectManger();
            manger.UserSession = this.UserSession;
            return manger.GetAuditState(tableId, tableType, checkeeId);
        }
        #endregion

        #region 取得某个表的评分模型主键
        /// <summary>
        /// 取得某个表的评分模型主键
        /// </summary>
        /// <param name="tableId"></param>
        /// <returns></returns>
        private string GetPlanGradeModePK(string tableId)
        {
            // Returns rGradeMode from the first row of PFResultSQL.GetPlanGradeModePK, or an empty
            // string when there is no row. GetPlanGradeMode passes that key unchanged to
            // PFGradeModeManger.
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();
                SqlDataReader dr = session.GetDataReader(PFResultSQL.GetPlanGradeModePK(tableId)) as SqlDataReader;
                if (dr.Read())
                {
                    string strAll = Convert.ToString(dr["rGradeMode"]);
                    dr.Close();
                    return strAll;
                }
                dr.Close();
                return "";
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }
        #endregion

        #region 取得某个量表的评分模型
        /// <summary>
        /// 取得某个量表的评分模型
        /// </summary>
        /// <param name="tableId"></param>
        /// <returns></returns>
        private PFGradeMode GetPlanGradeMode(string tableId)
        {
            string planGradeModePK = GetPlanGradeModePK(tableId);
            PFGradeModeManger manger = new PFGradeModeManger();
            manger.UserSession = this.UserSession;
            return manger.GetPFGradeMode(planGradeModePK);
        }
        #endregion

        #region 数据更新
        [AutoComplete]
        private void Update(PFResult clsPFResult)
        {
            // Writes grid edits in a fixed order. The per-index grade results and the total result
            // columns are written first, and both read GetChanges. Then BatchUpdate writes the
            // grid itself into TableCode, and AcceptChanges comes last. Accepting any earlier
            // would leave both helpers with no changed rows to write.
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();

                UpdateGradeResult(clsPFResult);
                UpdateTotalResultXXXX(clsPFResult);

                session.BatchUpdate(clsPFResult.UIGridSet, clsPFResult.TableCode);
                clsPFResult.UIGridSet.AcceptChanges();
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }
        #endregion

        #region 考评结果表数据更新
        /// <summary>
        /// For every Modified grid row, works out each index's numeric score from the cell text
        /// through GetnGradeResult and writes the text and the number to the grade result table.
        /// Added and deleted rows are skipped, and when GetChanges returns null, because nothing
        /// was edited, nothing is written.
        /// </summary>
        private void UpdateGradeResult(PFResult clsPFResult)
        {
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();

                DataTable changetable = clsPFResult.UIGridSet.GetChanges();
                if (changetable != null)
                {
                    foreach (DataRow row in changetable.Rows)
                    {
                        if (row.RowState == DataRowState.Modified)
                        {
                            string tmpCheckee;
                            if (clsPFResult.TableType == "1")
                            {
                                tmpCheckee = row["cPsn_Num"].ToString();
                            }
                            else
                            {
                                tmpCheckee = row["cDepCode"].ToString();
                            }

                            foreach (IndexAttribute attr in clsPFResult.indexAttribute)
                            {
                                string tmpGradeResultbyute = row[attr.ItemCode].ToString();
                                // Text that cannot be converted gives 0 instead of an exception,
                                // so a bad cell is stored with a numeric score of zero.
                                float tmpScore = GetnGradeResult(attr, tmpGradeResultbyute);
                                session.Exec(PFResultSQL.UpdateGradeResult(clsPFResult.TableId, clsPFResult.TableType,
                                    tmpCheckee, attr.rStandard, tmpGradeResultbyute, tmpScore));
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }
        #endregion

        #region 根据评分批次和得分获取具体数值
        /// <summary>
        /// Turns a displayed grade into a percent using the index's grade mode. Numeric mode parses
        /// the text and maps it through PFNumModeManger; character mode maps the text through
        /// PFCharModeManger. Any exception, including a failed parse or cast, returns 0.
        /// </summary>
        private float GetnGradeResult(IndexAttribute attr, string vGradeResult)
        {
            try
            {
                PFGradeMode model = (PFGradeMode)attr.GradeMode;
                if (model.rGradeModeType == "1")
                {
                    PFNumMode tmpMode = (PFNumMode)model.Mode;
                    return PFNumModeManger.percentValue(tmpMode, Convert.ToSingle(vGradeResult));
                }
                else
                {
                    PFCharMode tmpMode = (PFCharMode)model.Mode;
                    return PFCharModeManger.percentValue(tmpMode, vGradeResult);
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }
        #endregion

        #region 根据评分批次和得分文字描述
        /// <summary>
        /// Does the reverse of GetnGradeResult and turns a percent into grade text in the index's
        /// mode. Unlike GetnGradeResult it catches nothing, so conversion errors reach the caller.
        /// </summary>
        private string GetvGradeResult(IndexAttribute attr, float nGradeResult)
        {
            PFGradeMode model = (PFGradeMode)attr.GradeMode;
            if (model.rGradeModeType == "1")
            {
                PFNumMode tmpMode = (PFNumMode)model.Mode;
                return PFNumModeManger.vPercent2GradeValue(tmpMode, nGradeResult);
            }
            else
            {
                PFCharMode tmpMode = (PFCharMode)model.Mode;
                return PFCharModeManger.vPercent2GradeValue(tmpMode, nGradeResult);
            }
        }
        #endregion

        #region 量表结果表数据更新
        /// <summary>
        /// For every Modified row, writes the vGatherGrade text to the result table, with null
        /// written as an empty string. It also writes each index cell's text to that index's own
        /// TableCode and ItemCode column.
        /// </summary>
        private void UpdateTotalResultXXXX(PFResult clsPFResult)
        {
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();

                DataTable changetable = clsPFResult.UIGridSet.GetChanges();
                if (changetable != null)
                {
                    foreach (DataRow row in changetable.Rows)
                    {
                        if (row.RowState == DataRowState.Modified)
                        {
                            string tmpCheckee;
                            if (clsPFResult.TableType == "1")
                            {
                                tmpCheckee = row["cPsn_Num"].ToString();
                            }
                            else
                            {
                                tmpCheckee = row["cDepCode"].ToString();
                            }

                            string tmpGatherGrade = row["vGatherGrade"] == DBNull.Value ? "" : row["vGatherGrade"].ToString();
                            session.Exec(PFResultSQL.UpdateGatherToResultXXXX(clsPFResult.TableId, clsPFResult.TableType, tmpCheckee, tmpGatherGrade));

                            foreach (IndexAttribute attr in clsPFResult.indexAttribute)
                            {
                                string tmpGradeResultbyute = row[attr.ItemCode].ToString();
                                session.Exec(PFResultSQL.UpdateTotalResultXXXX(clsPFResult.TableId, clsPFResult.TableType,
                                    tmpCheckee, attr.TableCode, attr.ItemCode, tmpGradeResultbyute));
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }
        #endregion

        #region 列表审核操作
        /// <summary>
        /// Goes through the grid directly instead of GetChanges, but still acts only on rows in the
        /// Modified state. It rewrites their gathered grade and index texts as
        /// UpdateTotalResultXXXX does, then sets the audit flag through AuditTotalResultXXXX. Rows
        /// without edits are not touched, so their audit state stays as it was.
        /// </summary>
        private void AuditUpdateTotalResultXXXX(PFResult clsPFResult, bool isAudit)
        {
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();

                DataTable changetable = clsPFResult.UIGridSet;
                if (changetable != null)
                {
                    foreach (DataRow row in changetable.Rows)
                    {
                        if (row.RowState == DataRowState.Modified)
                        {
                            string tmpCheckee;
                            if (clsPFResult.TableType == "1")
                            {
                                tmpCheckee = row["cPsn_Num"].ToString();
                            }
                            else
                            {
                                tmpCheckee = row["cDepCode"].ToString();
                            }

                            string tmpGatherGrade = row["vGatherGrade"] == DBNull.Value ? "" : row["vGatherGrade"].ToString();
                            session.Exec(PFResultSQL.UpdateGatherToResultXXXX(clsPFResult.TableId, clsPFResult.TableType, tmpCheckee, tmpGatherGrade));

                            foreach (IndexAttribute attr in clsPFResult.indexAttribute)
                            {
                                string tmpGradeResultbyute = row[attr.ItemCode].ToString();
                                session.Exec(PFResultSQL.UpdateTotalResultXXXX(clsPFResult.TableId, clsPFResult.TableType,
                                    tmpCheckee, attr.TableCode, attr.ItemCode, tmpGradeResultbyute));
                            }

                            session.Exec(PFResultSQL.AuditTotalResultXXXX(clsPFResult.TableId, clsPFResult.TableType, tmpCheckee, isAudit));
                        }
                    }
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }

        /// <summary>
        /// 保存并审核
        /// </summary>
        /// <param name="clsPFResult"></param>
        [AutoComplete]
        private void AuditUpdate(PFResult clsPFResult, bool isAudit)
        {
            // Joins audit flagging with a full save. isAudit only affects the
            // AuditUpdateTotalResultXXXX step; the save in Update is the same for auditing and for
            // unauditing.
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();

                //1 修改量表结果及审核状态（须在 Update 接受更改之前，此后已无修改过的行）
                AuditUpdateTotalResultXXXX(clsPFResult, isAudit);
                //2 修改考评结果表
                Update(clsPFResult);
                session.BatchUpdate(clsPFResult.UIGridSet, clsPFResult.TableCode);
                clsPFResult.UIGridSet.AcceptChanges();

                
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }
        #endregion
        #endregion

        #region 属性
        #region 结果表数据
        /// <summary>
        /// Builds the working grid for a table. The checkee list from UserPermission is rendered
        /// for SQL, and PFResultSQL.GetEntity selects the gather grade rows for those checkees,
        /// joined with the index columns from GetTotalResultSQL when that applies.
        /// </summary>
        private DataTable GetSet(string tableId, string tableType, string user)
        {
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();
                UserPermission permission = new UserPermission(tableId, tableType, user, base.UserSession);
                string strCheckee;
                DataList tmpchecklist;
                PfTable clsPFTable = new PfTable();
                clsPFTable.UserSession = base.UserSession;

                //若是计划流程考评而且不是由用户计算/汇总需要根据分配对象分配给登陆员工的
                if (clsPFTable.IsPlanGoFlow(tableId) && !clsPFTable.IsAllCaculateIndex(tableId) && !clsPFTable.IsSumTable(tableId))
                {
                    // The list is fetched with the true argument only for plans that follow the
                    // flow, are not all calculated, and are not summed by a formula, the case in
                    // which checkees are handed out to evaluators by assignment.
                    tmpchecklist = permission.GetTotalScoreCheckeeList(true);
                    strCheckee = tmpchecklist.ToStringForSql();
                }
                else
                {
                    tmpchecklist = permission.GetTotalScoreCheckeeList(false);
                    strCheckee = tmpchecklist.ToStringForSql();
                }

                string strSql;

                if (!clsPFTable.IsSumTable(tableId))//如果是一般模式
                {
                    // Index columns are joined only for non-formula tables that follow the plan
                    // flow or still have indexes. Other tables get the plain checkee list, with
                    // null field, from and where fragments.
                    if (clsPFTable.IsPlanGoFlow(tableId) || clsPFTable.HasIndexes(tableId))//按计划流程考评或还有指标参与考评
                    {
                        Hashtable h2 = this.GetTotalResultSQL(tableId, tableType);
                        string fieldstr = h2["Fields"].ToString();
                        string fromstr = h2["From"].ToString();
                        string wherestr = h2["Where"].ToString();

                        strSql = PFResultSQL.GetEntity(tableId,tableType, strCheckee, fieldstr, fromstr, wherestr,base.UserSession);
                    }
                    else//不按计划流程且没有指标参与考评的返回被考评者列表
                    {
                        strSql = PFResultSQL.GetEntity(tableId,tableType, strCheckee, null, null, null,base.UserSession);
                    }
                }
                else//汇总公式模式
                {
                    strSql = PFResultSQL.GetEntity(tableId, tableType, strCheckee, null, null, null, base.UserSession);
                }

                DataTable returntable = session.GetDataTable(strSql);
                // This primary key is what lets Caculate, CaculateByCalSchema, Sum and
                // SumByNewSchema find a checkee row with Rows.Find(key).
                returntable.PrimaryKey = new DataColumn[] { returntable.Columns["PK_hr_pf_GatherGrade"] };
                return returntable;
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }
        #endregion

        #region 考评结果表指标结构数据
        /// <summary>
        /// Returns one IndexAttribute for each row of PFResultSQL.GetIncludedIndex, in reader
        /// order. This list drives every per-index loop in the class. A new IndexAttributeManger is
        /// made for each row.
        /// </summary>
        private ArrayList GetIndexAttrs(string tableId)
        {
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();
                ArrayList list = new ArrayList();
                SqlDataReader dr = session.GetDataReader(PFResultSQL.GetIncludedIndex(tableId)) as SqlDataReader;
                string indexId;
                while (dr.Read())
                {
                    indexId = dr["rstandard"].ToString();
                    IndexAttributeManger manger = new IndexAttributeManger();
                    manger.UserSession = this.UserSession;
                    list.Add(manger.GetIndexAttribute(tableId, indexId));
                }
                dr.Close();
                return list;
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }
        #endregion

        #region 生成量表结果表查询SQL
        /// <summary>
        /// Builds three SQL fragments that join each index's result table onto the gather grade
        /// alias gg. Each fragment starts with its own separator, "," or " and ", so it can be
        /// added after existing text. Example: items a and b in table X and item c in table Y give
        /// the fields ",X.a,X.b,Y.c", the from text ",X,Y" and one join condition per table.
        /// </summary>
        private Hashtable GetTotalResultSQL(string tableId, string tableType)
        {
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();
                DataTable dtInced = session.GetDataTable(PFResultSQL.GetIncludedIndex(tableId));

                DataList strIndexId = new DataList();
                foreach (DataRow row in dtInced.Rows)
                {
                    // AddUnique keeps each index id only once before ToStringForSql renders the
                    // list for the index source query.
                    strIndexId.AddUnique(row["rstandard"].ToString());
                }

                DataTable dtIndex = session.GetDataTable(PFResultSQL.GetIndexSourceByIndex(strIndexId.ToStringForSql()));

                string fields = "";
                string funcFrom = "";
                string funcWhere = "";
                string curfrom = "";

                foreach (DataRow row in dtIndex.Rows)
                {
                    curfrom = row["ctablecode"].ToString();
                    fields = fields + "," + curfrom + "." + row["citemcode"].ToString();
                    // A table's FROM entry and join condition are added only the first time the
                    // table appears, while every item still gets its own field.
                    if (funcFrom.IndexOf("," + curfrom) == -1)
                    {
                        if (tableType == "1")
                        {
                            funcFrom = funcFrom + "," + curfrom;
                            // Person tables join on cpsn_num and department tables on cDepCode.
                            // Each joined table is also limited to this evaluation table by its
                            // fk_PK_hr_pf_PfTable.
                            funcWhere = funcWhere + " and gg.cpsn_num=" + curfrom + ".cpsn_num and " + curfrom + ".fk_PK_hr_pf_PfTable=" + DataChecker.QuotedStr(tableId);
                        }
                        else
                        {
                            funcFrom = funcFrom + "," + curfrom;
                            funcWhere = funcWhere + " and gg.cDepCode=" + curfrom + ".cDepCode and " + curfrom + ".fk_PK_hr_pf_PfTable=" + DataChecker.QuotedStr(tableId);
                        }

                    }
                }
                Hashtable h2 = new Hashtable();
                h2.Add("Fields", fields);
                h2.Add("From", funcFrom);
                h2.Add("Where", funcWhere);
                return h2;
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }
        #endregion

        /// <summary>
        /// 取得是否是计算指标
        /// </summary>
        /// <param name="tableId"></param>
        /// <param name="standard"></param>
        /// <returns></returns>
        private bool IsCaculateIndex(string tableId, string standard)
        {
            // Returns false as soon as a matching hr_pf_tableIndex row has rIndexType "1" after
            // trimming. It returns true for any other type, for a null type, and when no row
            // matches, so an unknown index is treated as a formula index.
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();
                string strSql = string.Format("select rIndexType from hr_pf_tableIndex where fk_pk_hr_pf_pftable={0} and rStandard={1} ",
                    DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(standard));

                SqlDataReader dr = session.GetDataReader(strSql) as SqlDataReader;
                while (dr.Read())
                {
                    if (dr[0] != DBNull.Value && dr[0].ToString().Trim() == "1")
                    {
                        dr.Close();
                        return false;
                    }
                }

                dr.Close();
                return true;
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }

        /// <summary>
        /// 按照量表模板设定的模式计算得到考评得分指标得分
        /// </summary>
        private void CaculateIndexForScore(U8Login.clsLogin login, ADODB.Connection conn, string tableId, string tableType, string checkeeId, string gatherGradePK, IndexAttribute attr)
        {
            // Works out a formula index for one checkee. It loads the index formula from the
            // gather grade and table index join, translates it once per table and index, runs it
            // against the checkee's person or department record, and writes the first column's
            // text as vGradeResult and into the total result table. With no formula, or a failed
            // translation, nothing is written.
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();
                HRRptDBWrap.clsNormalQuery oCond = new HRRptDBWrap.clsNormalQueryClass();
                HRRptDBWrap.clsDB_QueryXML oQuery = new HRRptDBWrap.clsDB_QueryXMLClass();
                HRRptDBWrap.HRQueryXmlOper oXmlOper = new HRRptDBWrap.HRQueryXmlOperClass();
                string strClsCode = "";
                // The query class code depends on the table type and is passed to TranslateSqlWeb.
                if (tableType == "1")
                    strClsCode = "10016";
                else
                    strClsCode = "10017";

                string strSql = string.Format("select * from hr_pf_gathergrade gg,hr_pf_tableIndex ti where gg.pk_hr_pf_gathergrade={0} and gg.fk_pk_hr_pf_pftable=ti.fk_pk_hr_pf_pftable and ti.rstandard ={1} ",
                    DataChecker.QuotedStr(gatherGradePK),
                    DataChecker.QuotedStr(attr.rStandard));

                DataTable table = session.GetDataTable(strSql);
                oCond.vClsCode = strClsCode;

                string FormulaStr = "";
                // FormulaStr is overwritten on every row, so the decision below uses the last
                // row's formula, while the condition object is filled only from rows that have
                // one.
                foreach (DataRow row in table.Rows)
                {
                    FormulaStr = row["vScoreFormula"] == DBNull.Value ? "" : row["vScoreFormula"].ToString();

                    if (FormulaStr != "")
                    {
                        oCond.vStatContent = row["vScoreFormula"].ToString();
                        oCond.iStatWay = (eumRptGatherDataType)row["iAnalysisWay"];
                        oCond.iJoinMethod = (eumQueryJoinMethod)row["iQueryJoinMethod"];
                        oCond.bRepeat = (bool)row["bRepeat"];
                        int a = (int)row["iXmlID"];
                        string strXml = Convert.ToString(session.GetScalar("select vxml from hr_bd_queryxml where iId=" + (int)row["ixmlid"]));
                        oCond.vXml = strXml;
                        string vXml = oCond.vXml;
                        oCond.CondItems = oXmlOper.Xml2CondItems(ref vXml);
                    }
                }
                if (FormulaStr != "")//如果有公式，则执行公式
                {
                    string tmpScore = "";
                    //条件转换类
                    HRQueryDefine.HRQueryTransClass oTransClass = new HRQueryDefine.HRQueryTransClass();
                    HRQueryDefine.clsSqlPart oSqlPart;
                    HRRptDBWrap.clsAddTables oAddTables = new HRRptDBWrap.clsAddTablesClass();
                    string strDsStructSql = "";
                    if (oCond != null)
                    {
                        object objLogin = login;
                        ((HRQueryDefine._HRQueryTrans)oTransClass).InitForWeb(ref objLogin, ref conn);
                        //转化为查询计划
                        if (IndexFormular.ContainsKey(tableId + attr.rStandard))
                        {
                            oSqlPart = IndexFormular[tableId + attr.rStandard] as clsSqlPart;
                        }
                        else
                        {
                            // A new clsSqlPartClass is made for each translation. When
                            // TranslateSqlWeb reports failure, null is cached, and the index is
                            // skipped on later calls as well.
                            oSqlPart = new HRQueryDefine.clsSqlPartClass();
                            if (!((HRQueryDefine._HRQueryTrans)oTransClass).TranslateSqlWeb(ref oCond, ref oSqlPart, strClsCode, ref strDsStructSql))
                            {
                                oSqlPart = null;
                            }
                            IndexFormular.Add(tableId + attr.rStandard, oSqlPart);
                        }

                        if (oSqlPart != null)
                        {
                            string strWhere = "";
                            // The translated WHERE text is added with a leading " and " after the
                            // checkee filter, as GetSql does.
                            if (oSqlPart.strWhere.Trim() != "")
                            {
                                strWhere = " and " + oSqlPart.strWhere.Trim();
                            }
                            if (tableType == "1")//员工类型量表
                            {
                                // The checkee code is read back from the gather grade row. If the
                                // row is missing, an empty code is used.
                                strSql = string.Format("select hr_pf_gathergrade.cPsn_Num from hr_pf_gathergrade where pk_hr_pf_gathergrade ={0}",
                                    DataChecker.QuotedStr(gatherGradePK));
                            }
                            else//部门类型量表
                            {
                                strSql = string.Format("select a.cDepCode from hr_pf_gathergrade as a where a.pk_hr_pf_gathergrade ={0}",
                                    DataChecker.QuotedStr(gatherGradePK));
                            }
                            string strObjCode = "";
                            SqlDataReader dr = session.GetDataReader(strSql) as SqlDataReader;
                            if (dr.HasRows)
                            {
                                dr.Read();
                                strObjCode = dr[0] == DBNull.Value ? "" : dr[0].ToString();
                            }
                            dr.Close();

                            if (tableType == "1")//员工类型量表
                            {
                                strSql = string.Format("select top 1 {0} from {1} where hr_hi_person.cPsn_Num={2} {3} ",
                                    oSqlPart.strSelect, oSqlPart.strFrom,
                                    DataChecker.QuotedStr(strObjCode),
                                    strWhere);
                            }
                            else//部门类型量表
                            {
                                strSql = string.Format("select top 1 {0} from {1} where department.cDepCode={2} {3} ",
                                    oSqlPart.strSelect, oSqlPart.strFrom,
                                    DataChecker.QuotedStr(strObjCode),
                                    strWhere);
                            }
                            dr = session.GetDataReader(strSql) as SqlDataReader;
                            if (dr.HasRows)
                            {
                                dr.Read();
                                // The first column of the formula's first row becomes the score
                                // text. No row, or a null value, stores an empty string.
                                tmpScore = dr[0] == DBNull.Value ? "" : dr[0].ToString();
                            }
                            dr.Close();

                            if (tableType == "1")//员工类型量表
                            {
                                // Only the text column vGradeResult is updated here. The numeric
                                // score written by UpdateGradeResult is not changed.
                                strSql = string.Format("update hr_pf_graderesult set vGradeResult={0}  where fk_pk_hr_pf_pftable ={1} and fk_pk_hr_pf_indexes={2} and cPsn_num={3}",
                                    DataChecker.QuotedStr(tmpScore),
                                    DataChecker.QuotedStr(tableId),
                                    DataChecker.QuotedStr(attr.rStandard),
                                    DataChecker.QuotedStr(strObjCode));
                            }
                            else//部门类型量表
                            {
                                strSql = string.Format("update hr_pf_graderesult set vGradeResult={0}  where fk_pk_hr_pf_pftable ={1} and fk_pk_hr_pf_indexes={2} and cDepCode={3}",
                                    DataChecker.QuotedStr(tmpScore),
                                    DataChecker.QuotedStr(tableId),
                                    DataChecker.QuotedStr(attr.rStandard),
                                    DataChecker.QuotedStr(strObjCode));
                            }
                            session.Exec(strSql);
                            session.Exec(PFResultSQL.UpdateTotalResultXXXX(tableId, tableType,
                                    checkeeId, attr.TableCode, attr.ItemCode, tmpScore));
                        }
                    }
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }

        /// <summary>
        /// Returns true when the table has at least one hr_pf_tableIndex row with rIndexType '1',
        /// the type that IsCaculateIndex treats as non-formula. A null reader counts as having no
        /// such index.
        /// </summary>
        private bool IsExistEvaluateIndex(string tableId)
        {
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();
                string str = string.Format("select distinct rIndexType from hr_pf_tableIndex where fk_pk_hr_pf_pftable={0} and rIndexType='1' ",DataChecker.QuotedStr(tableId));
                SqlDataReader dr = session.GetDataReader(str) as SqlDataReader;
                if (dr == null)
                    return false;
                if (dr.Read() && dr[0]!=DBNull.Value)
                {
                    dr.Close();
                    return true;
                }
                dr.Close();
                return false;
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }

        /// <summary>
        /// 获取未提交员工
        /// </summary>
        /// <param name="tableId"></param>
        /// <param name="tableType"></param>
        /// <param name="checkee"></param>
        /// <returns></returns>
        public string GetNoEvaluatePsn(string tableId, string tableType, string checkee)
        {
            // Builds a comma-separated list of names of the evaluators in hr_pf_WordScore whose
            // bSubmitState is null or false for this checkee. Example: rows for A (false), B
            // (true) and C (null) give "A,C" once the trailing comma is removed. Any exception
            // gives an empty string, which looks the same as everyone having submitted.
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();
                string str;
                string noEvaluatePsn="";
                BoolEx isSubmit = new BoolEx();
                CheckObject checkObject = new CheckObject(tableId, tableType, checkee, base.UserSession);
                if (tableType == "1")
                {
                    str = string.Format("SELECT rCheckPerson,bSubmitState FROM hr_pf_WordScore WHERE fk_PK_hr_pf_PfTable={0} AND cPsn_Num={1}",
                    DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(checkee));
                }
                else
                {
                    str = string.Format("SELECT rCheckPerson,bSubmitState FROM hr_pf_WordScore WHERE fk_PK_hr_pf_PfTable={0} AND cDepCode={1}",
                    DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(checkee));
                }
                SqlDataReader dr = session.GetDataReader(str) as SqlDataReader;
                while (dr.Read())
                {
                    Person p = new Person(dr["rCheckPerson"].ToString(), base.UserSession);
                    isSubmit.Value = dr["bSubmitState"].ToString();
                    // BoolEx holds the text of bSubmitState. A value it reports as null, or one
                    // equal to "false" ignoring case, counts as not submitted.
                    if (isSubmit.IsNull || isSubmit.Value.ToUpper() == "false".ToUpper())
                    {
                        noEvaluatePsn = noEvaluatePsn+p.Name+",";
                    }
                }
                if (noEvaluatePsn.Length > 0)
                {
                    // Each name is followed by a comma, so the last character is cut only when at
                    // least one name was added.
                    noEvaluatePsn = noEvaluatePsn.Substring(0, noEvaluatePsn.Length - 1);
                }
                dr.Close();
                return noEvaluatePsn;
            }
            catch (Exception)
            {
                return "";
            }
            finally
            {
                session.Close();
            }
        }

        #endregion

        #region 按照新的汇总方案重载的函数

        /// <summary>
        /// 按照新的汇总模式汇总
        /// </summary>
        /// <param name="login"></param>
        /// <param name="conn"></param>
        /// <param name="clsPFResult"></param>
        /// <param name="key"></param>
        /// <param name="user"></param>
        public void SumByNewSchema(U8Login.clsLogin login, Connection conn, PFResult clsPFResult, object key, string user)
        {
            // Works like Sum, but non-formula tables are totalled from the stored grade results by
            // GetCheckeeScoreBySchema instead of from the grid percents. The grid cells are still
            // checked first: a numeric-mode cell out of its range stops the loop and blocks the
            // total. Text that is not numeric is passed over without a message, and character-mode
            // cells are not checked.
            IDbSession session = null;
            try
            {
                //1 首先按照新的汇总模式汇总
                session = this.GetDbSession();
                session.Open();
                string strSum = "";
                string exceptionMsg = "";
                DataRow tmpRow = clsPFResult.UIGridSet.Rows.Find(key);
                string strCheckeeId;
                Person person = null;
                Department dep = null;
                if (clsPFResult.TableType == "1")
                {
                    strCheckeeId = tmpRow["cPsn_Num"].ToString();
                    person = new Person(strCheckeeId, base.UserSession);
                    strSum = "10021";
                }
                else
                {
                    strCheckeeId = tmpRow["cDepCode"].ToString();
                    dep = new Department(strCheckeeId, base.UserSession);
                    strSum = "10024";
                }
#region 具体汇总
                PfTable clsPFTable = new PfTable();
                clsPFTable.UserSession = base.UserSession;
                //若汇总方式考评结果表本身没有汇总公式，进入新的汇总方式
                if (!clsPFTable.IsSumTable(clsPFResult.TableId))
                {
                    bool flag = true;
                    //汇总---隐含对考评指标分数进行检查，如果有超出范围的进行提示
                    foreach(IndexAttribute attr in clsPFResult.indexAttribute)
                    {
                        String percent = tmpRow[attr.ItemCode].ToString();//获取指标分值
                        if ((attr.GradeMode as PFGradeMode).rGradeModeType == "1")//数据型
                        {
                            float numPercent = 0;
                            try
                            {
                                // A non-numeric cell is skipped here instead of being reported,
                                // unlike Sum.
                                if (DataChecker.IsNum(percent))
                                {
                                    numPercent = Convert.ToSingle(percent);
                                    if (numPercent > ((attr.GradeMode as PFGradeMode).Mode as PFNumMode).nMaxValue || numPercent < ((attr.GradeMode as PFGradeMode).Mode as PFNumMode).nMinValue)
                                    {
                                        if (clsPFResult.TableType == "1")
                                            exceptionMsg += string.Format("【{0}】：指标【{1}】的分数应介于{2}和{3}之间！\n", person.Name, attr.vStandardName, ((attr.GradeMode as PFGradeMode).Mode as PFNumMode).nMinValue, ((attr.GradeMode as PFGradeMode).Mode as PFNumMode).nMaxValue);
                                        else
                                            exceptionMsg += string.Format("【{0}】：指标【{1}】的分数应介于{2}和{3}之间！\n", dep.Name, attr.vStandardName, ((attr.GradeMode as PFGradeMode).Mode as PFNumMode).nMinValue, ((attr.GradeMode as PFGradeMode).Mode as PFNumMode).nMaxValue);
                                        flag = false;
                                        break;
                                    }                                
                                }                                
                            }
                            catch (Exception)
                            {
                                if (clsPFResult.TableType == "1")
                                    exceptionMsg += string.Format("【{0}】：指标【{1}】的分数格式与评分方式不符！\n", person.Name, attr.vStandardName);
                                else
                                    exceptionMsg += string.Format("【{0}】：指标【{1}】的分数格式与评分方式不符！\n", dep.Name, attr.vStandardName);
                                flag = false;
                                break;
                            }
                        }                        
                    }
                    // flag stays true only if no numeric cell failed the range or parse check;
                    // otherwise the collected message is thrown below without any write.
                    if (flag)
                    {
                        float sumValue = this.GetCheckeeScoreBySchema(clsPFResult.TableId, clsPFResult.TableType,strCheckeeId);
                        // Only a positive total is written. An empty index view gives
                        // NegativeInfinity, and a total of zero is also skipped, so the total
                        // stored earlier stays.
                        if (sumValue > 0)
                        {
                            string scoreValue = "";
                            //评分模式转换
                            if (clsPFResult.PlanGradeMode.rGradeModeType == "1")
                            {
                                scoreValue = PFNumModeManger.vPercent2GradeValue((PFNumMode)clsPFResult.PlanGradeMode.Mode, sumValue);
                            }
                            else
                            {
                                scoreValue = PFCharModeManger.vPercent2GradeValue((PFCharMode)clsPFResult.PlanGradeMode.Mode, sumValue);
                            }
                            session.Exec(PFResultSQL.UpdateGatherToResultXXXX(clsPFResult.TableId, clsPFResult.TableType, strCheckeeId, scoreValue));//考评结果表
                            //总结果表
                            session.Exec(PFResultSQL.UpdateGatherToGatherGrade(clsPFResult.TableId, clsPFResult.TableType, strCheckeeId, scoreValue, sumValue));
                        }
                    }
                }
                else//若为汇总表则进入如下模式
                {
                    try
                    {   //审核状态判断
                        // This formula branch is the same as Sum's and uses the same per-instance
                        // SumFormular cache.
                        Score clsScore = new Score();
                        clsScore.UserSession = base.UserSession;
                        clsScore.ResultIsAudit(clsPFResult.TableId, clsPFResult.TableType, strCheckeeId);

                        //取得公式
                        PFResultManger clsResult = new PFResultManger();
                        clsResult.UserSession = base.UserSession;
                        HRRptDBWrap.clsNormalQuery oCond = clsResult.GetFormularObject(clsPFResult.TableId);
                        //动态生成公式sql                
                        clsSqlPart oSqlPart;
                        if (this.SumFormular.ContainsKey(clsPFResult.TableId))
                            oSqlPart = this.SumFormular[clsPFResult.TableId] as clsSqlPart;
                        else
                        {
                            oSqlPart = clsResult.CaculateFormular(login, conn, oCond, strSum);
                            SumFormular.Add(clsPFResult.TableId, oSqlPart);
                        }
                        //能否获取公式
                        string strSql = clsResult.GetSql(oSqlPart, clsPFResult.TableId, clsPFResult.TableType, strCheckeeId);
                        //执行公式
                        session.Exec(strSql);

                    }
                    catch (Exception e)
                    {
                        exceptionMsg += string.Format("{0} \n", e.Message);
                    }
                } 
#endregion
                if (exceptionMsg != "")
                    throw new Exception(exceptionMsg);
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }

        /// <summary>
        /// 根据考核方案计算出指标分数
        /// </summary>
        /// <param name="tableId"></param>
        /// <param name="tableType"></param>
        /// <param name="checkee"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public float GetIndexScoreBySchema(string tableId, string tableType, string checkee, string index)
        {
            // Works out one index score for a checkee from submitted evaluator details. Rows are
            // sorted by nStandardValue, trimmed by the calculation schema and grouped by check
            // relation. Each relation's score is then weighted by its relation power, normalised
            // over the relations present. With no submitted row the result is NegativeInfinity,
            // which callers treat as not scored.
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();

                float returnValue=0;
                float returnTotalpower = 0;

                //关系人信息的Hashtable，以考评关系为键
                Hashtable htrelationInfoTable = new Hashtable();

                string strSql;
                if (tableType == "1")
                {
                    // Sorting by nStandardValue ascending is required, because
                    // GetCancelIndexInCalSchema removes the lowest scores from the start of the
                    // table and the highest from its end.
                    strSql = string.Format("SELECT * FROM hr_pf_tabledetail WHERE fk_PK_hr_pf_PfTable={0} AND fk_PK_hr_pf_Indexes={1} AND rPersonChecked={2} AND bSubmitState=1 order by nStandardValue",
                        DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(index), DataChecker.QuotedStr(checkee));
                }
                else
                {
                    strSql = string.Format("SELECT * FROM hr_pf_tabledetail WHERE fk_PK_hr_pf_PfTable={0} AND fk_PK_hr_pf_Indexes={1} AND cDepCode={2} AND bSubmitState=1 order by nStandardValue",
                        DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(index), DataChecker.QuotedStr(checkee));
                }

                DataTable dt = session.GetDataTable(strSql);
                if (dt.Rows.Count > 0)
                {
                    // The trimmed copy replaces dt, so evaluators removed by the schema add
                    // neither their score nor their person power below.
                    dt = this.GetCancelIndexInCalSchema(tableId,dt);
                    foreach (DataRow row in dt.Rows)
                    {
                        CheckPersonInfo checkPersonInfo = new CheckPersonInfo();
                        checkPersonInfo.Checkee = row["rCheckPerson"].ToString();
                        checkPersonInfo.CheckPersonPower = Convert.ToSingle(row["nCheckPersonPower"]);
                        checkPersonInfo.CheckScore = Convert.ToSingle(row["nStandardValue"]);

                        if (htrelationInfoTable.ContainsKey(row["rCheckRelation"].ToString()))
                        {
                            // Later rows of a relation already seen only add their evaluator entry
                            // and person power. The relation power kept is the one from that
                            // relation's first row.
                            RelationPowerInfo relationInfoAdd = (RelationPowerInfo)htrelationInfoTable[row["rCheckRelation"].ToString()];

                            relationInfoAdd.CheckpersonInfoList.Add(checkPersonInfo);

                            relationInfoAdd.TotalCheckerPower = relationInfoAdd.TotalCheckerPower + checkPersonInfo.CheckPersonPower;
                        }
                        else
                        {
                            RelationPowerInfo relationInfoSave = new RelationPowerInfo();

                            relationInfoSave.Relation = row["rCheckRelation"].ToString();

                            relationInfoSave.RelationPower = Convert.ToSingle(row["nCheckRelationPower"]);

                            relationInfoSave.CheckpersonInfoList.Add(checkPersonInfo);

                            relationInfoSave.TotalCheckerPower = checkPersonInfo.CheckPersonPower;

                            // returnTotalpower adds each relation's power once, so it is the sum
                            // over the distinct relations that have rows after trimming.
                            returnTotalpower = returnTotalpower + relationInfoSave.RelationPower;

                            htrelationInfoTable.Add(relationInfoSave.Relation, relationInfoSave);
                        }
                    }
                    foreach (DictionaryEntry de in htrelationInfoTable)
                    {
                        RelationPowerInfo relationInfo = (RelationPowerInfo)de.Value;
                        // (P + P·(1−T)/T) equals P/T, so the relation powers are rescaled to add
                        // up to 1 over the relations present. Example: powers 0.3 and 0.5 give T =
                        // 0.8 and weights 0.375 and 0.625. RelationScore is supplied by
                        // RelationPowerInfo from its evaluator list.
                        returnValue = returnValue + (relationInfo.RelationPower + relationInfo.RelationPower * (1 - returnTotalpower) / returnTotalpower) * relationInfo.RelationScore;
                    }
                }
                else
                {
                    returnValue = float.NegativeInfinity;
                }
                // Rounds to two decimals with midpoints away from zero, so 82.125 becomes 82.13.
                // NegativeInfinity stays unchanged after rounding.
                returnValue = (float)Math.Round(returnValue, 2, MidpointRounding.AwayFromZero);
                return returnValue;

            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }

        /// <summary>
        /// 取得被剔除的分数
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="tmpDT"></param>
        /// <returns></returns>
        public DataTable GetCancelIndexInCalSchema(string tableid,DataTable tmpDT)       
        {
            // Returns a copy of the sorted detail rows with the lowest and highest scores removed
            // according to the table's calculation schema. The caller's table is not changed.
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();

                DataTable dt;

                ArrayList list = new ArrayList();

                string strSql="";
                // Both cancel counts start at 0, so without a usable schema item no row is
                // removed.
                int mostPointNum = Convert.ToInt32(0);
                int lowestPointNum = Convert.ToInt32(0);

                //获取考核方案
                strSql = string.Format("select a.* from  hr_pf_CalSchemaItems a left join hr_pf_pftable b on a.fk_pk_hr_pf_CalSchema=b.fk_pk_hr_pf_CalSchema where b.pk_hr_pf_pftable={0} and a.iCompareItemNum<={1} order by a.iCompareItemNum desc",DataChecker.QuotedStr(tableid),DataChecker.QuotedStr(tmpDT.Rows.Count));
                SqlDataReader dr = (SqlDataReader)session.GetDataReader(strSql);
                // Because the query sorts in descending order, only the first row is read, and it
                // is the highest qualifying iCompareItemNum.
                if (dr.Read())
                {
                    lowestPointNum = Convert.ToInt32(dr["iCancelLowestPointNum"]);      //最低取消分数项
                    mostPointNum = Convert.ToInt32(dr["iCancelMostPointNum"]);          //最高取消分数项 
                }
                dr.Close();

                dt = tmpDT.Copy();
                for (int i = 0; i < lowestPointNum ; i++)
                {
                    list.Add(dt.Rows[i]);
                }
                // Rows are collected first and removed afterwards, so removing them does not shift
                // the indexes still being collected.
                for (int j = dt.Rows.Count - 1; j >= dt.Rows.Count - mostPointNum; j--)
                {
                    list.Add(dt.Rows[j]);
                }

                foreach (DataRow oRow in list)
                {
                    dt.Rows.Remove(oRow);
                }                
                return dt;
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }
     
        /// <summary>
        /// 按照新的汇总模式计算员工的总分
        /// </summary>
        /// <param name="tableId"></param>
        /// <param name="tableType"></param>
        /// <param name="checkee"></param>
        /// <returns></returns>
        public float GetCheckeeScoreBySchema(string tableId, string tableType, string checkee)
        {
            // Works out the total for one checkee under the new scheme. For each index in
            // hr_v_pf_TIndex2 it takes the percent from GetIndexScoreByNewCalSchema and groups the
            // scored indexes under their top index. Each top index is then weighted by its power,
            // normalised over the top indexes that have any scored child.
            IDbSession session = null;
            try
            {
                session = this.GetDbSession();
                session.Open();
                float returnValue = 0;
                
                //顶层指标及指标的hashtable
                Hashtable typeHt = new Hashtable();                

                float rankright = 0;
                string strSql;

                strSql = string.Format("SELECT * FROM hr_v_pf_TIndex2 WHERE fk_PK_hr_pf_PfTable={0}",DataChecker.QuotedStr(tableId));
                SqlDataReader dr = (SqlDataReader)(session.GetDataReader(strSql));
                //顶级指标、子级指标权重                
                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        string rStandard = dr["rStandard"].ToString();//指标编码
                        float indexResult = this.GetIndexScoreByNewCalSchema(tableId, tableType, rStandard, checkee);//指标分数
                        // Indexes without a stored result come back negative and are left out. If
                        // none of a top index's children scored, that top index's power is left
                        // out too.
                        if (indexResult >= 0)
                        {
                            IndexPowerInfo curIndex = new IndexPowerInfo();
                            curIndex.IndexPK = rStandard;
                            curIndex.IndexScore = indexResult;
                            curIndex.IndexPower = Convert.ToSingle(dr["nStandardPower"]);
                            if (typeHt.ContainsKey(dr["rTopStandard"].ToString()))
                            {
                                TopIndexPowerInfo tmpTopIndex = (TopIndexPowerInfo)typeHt[dr["rTopStandard"].ToString()];
                                // TotalIndexPower adds up the powers of the scored children, so it
                                // covers only the children that have a result.
                                tmpTopIndex.TotalIndexPower = tmpTopIndex.TotalIndexPower + curIndex.IndexPower ;
                                tmpTopIndex.ChildIndexList.Add(curIndex);
                            }
                            else
                            {
                                TopIndexPowerInfo tmpTopIndex = new TopIndexPowerInfo();
                                tmpTopIndex.TopIndexPK = dr["rTopStandard"].ToString();
                                tmpTopIndex.TopIndexPower = Convert.ToSingle(dr["nTopStardardPower"]);
                                tmpTopIndex.TotalIndexPower = curIndex.IndexPower;
                                tmpTopIndex.ChildIndexList.Add(curIndex);
                                typeHt.Add(tmpTopIndex.TopIndexPK, tmpTopIndex);
                                // rankright grows once per top index, when its first scored child
                                // is seen.
                                rankright = rankright + tmpTopIndex.TopIndexPower;
                            }
                        }
                    }
                    foreach (DictionaryEntry de in typeHt)
                    {
                        TopIndexPowerInfo tmpTopIndex = (TopIndexPowerInfo)de.Value;
                        // Uses the same rescaling as GetIndexScoreBySchema, a weight of
                        // TopIndexPower / rankright. Example: top indexes with powers 0.6 and 0.4,
                        // where only the first has scores, give rankright 0.6 and a weight of 1.0
                        // for that one. TopIndexScore is supplied by TopIndexPowerInfo from its
                        // child list.
                        returnValue = returnValue + (tmpTopIndex.TopIndexPower + tmpTopIndex.TopIndexPower * (1 - rankright) / rankright) * tmpTopIndex.TopIndexScore;
                    }
                }
                else
                {
                    // An empty view gives NegativeInfinity, which SumByNewSchema does not write.
                    returnValue = float.NegativeInfinity;
                }
                dr.Close();
                returnValue = (float)Math.Round(returnValue, 2, MidpointRounding.AwayFromZero);
                return returnValue;

            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }
        }

        /// <summary>
        /// 新方式取得个指标的总分
        /// </summary>
        /// <param name="tableId"></param>
        /// <param name="tableType"></param>
        /// <param name="index"></param>
        /// <param name="checkee"></param>
        /// <returns></returns>
        public float GetIndexScoreByNewCalSchema(string tableId, string tableType, string index, string checkee)
        {
            // Reads the first stored grade result with a non-null vGradeResult for the checkee and
            // index, joined to hr_pf_tableIndex to get its rGradeMode. The text is turned into a
            // percent through the ScoreRank that ScoreRankFactory returns. An empty result text,
            // or no row, gives NegativeInfinity.
            IDbSession session = null;
            try
            {                
                session = this.GetDbSession();
                session.Open();                
                float returnValue=0;
                string strSql;                
                if (tableType == "1")
                {
                    strSql = string.Format("select * from hr_pf_graderesult gr,hr_pf_tableIndex ti where gr.fk_pk_hr_pf_pftable = ti.fk_pk_hr_pf_pftable and gr.fk_pk_hr_pf_indexes=ti.rstandard and gr.fk_pk_hr_pf_pftable ={0} and gr.fk_PK_hr_pf_Indexes={1} and gr.cPsn_num={2} and gr.vGradeResult is not null", DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(index), DataChecker.QuotedStr(checkee));
                }
                else
                {
                    strSql = string.Format("select * from hr_pf_graderesult gr,hr_pf_tableIndex ti where gr.fk_pk_hr_pf_pftable = ti.fk_pk_hr_pf_pftable and gr.fk_pk_hr_pf_indexes=ti.rstandard and gr.fk_pk_hr_pf_pftable ={0} and gr.fk_PK_hr_pf_Indexes={1} and gr.cDepCode={2} and gr.vGradeResult is not null", DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(index), DataChecker.QuotedStr(checkee));
                }
                SqlDataReader dr = (SqlDataReader)session.GetDataReader(strSql);
                if (dr.Read())
                {
                    string gradeMode = Convert.ToString(dr["rGradeMode"]);
                    string vscore = Convert.ToString(dr["vGradeResult"]);
                    if (vscore != "")
                    {
                        ScoreRankFactory tmpFactory = new ScoreRankFactory();
                        tmpFactory.UserSession = base.UserSession;
                        // The grade mode from the table index decides how ScoreRankFactory reads
                        // the text, and ToPercentScore gives the value on the percent scale that
                        // GetCheckeeScoreBySchema weights.
                        ScoreRank tmpRank = tmpFactory.GetScoreRankByMode(gradeMode, vscore);
                        returnValue = tmpRank.ToPercentScore();
                    }  
                    else
                    {
                        returnValue = float.NegativeInfinity;
                    }                                      
                }
                else
                {
                    returnValue = float.NegativeInfinity;
                }
                dr.Close();
                // Rounded to two decimals with midpoints away from zero, as the other schema
                // scores are.
                returnValue = (float)Math.Round(returnValue, 2, MidpointRounding.AwayFromZero);
                return returnValue;
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                session.Close();
            }

        }      
        #endregion
    }
}
