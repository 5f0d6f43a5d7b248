/*
 * Holds a progress-report grid, builds the SQL for it, and validates and stores edits to it.
 * GetProgressReportSet reads the seal flag of the table's plan and calls GetSet. GetSet first runs
 * the init script so each work goal of the table has a hr_pf_progressreport row, then loads the
 * joined goal, report and index grid, keyed on PK_hr_pf_ProgressReport. Save, Submit and Audit run
 * Check, RuleCheckDate and Validate in that order; Submit and Audit then add RuleCheck. All three
 * end with Update, a BatchUpdate of the grid into the table named by TableCode, and on failure
 * Submit and Audit reject the grid's pending changes while Save keeps them.
 */
using System;
using UFIDA.U8.HR.Framework.DbAccess;
using System.Data;
using UFIDA.U8.HR.Framework;
using UFIDA.U8.HR.Framework.Biz;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    /// <summary>
    /// PFProgressReport数据实体类
    /// </summary>
    [Serializable()]
    public class PFProgressReport
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public PFProgressReport()
        {
        }

        /// <summary>
        /// Fixed table name that Update hands to BatchUpdate; the property has no setter.
        /// </summary>
        private string _strTableCode = "hr_pf_progressreport";
        /// <summary>
        /// 表名
        /// </summary>
        public string TableCode
        {
            get { return _strTableCode; }
        }

        /// <summary>
        /// Grid filled by GetSet. Besides progress report columns, it carries the goal code and
        /// name, bWGAudit, the yes/no state texts and the index names selected by GetEntity.
        /// </summary>
        private DataTable _dtProgressReport;

        public DataTable UIGridSet
        {
            get { return _dtProgressReport; }
            set { _dtProgressReport = value; }
        }
    }

    public class PFProgressReportSQL
    {
        public PFProgressReportSQL()
        {
        }
        /// <summary>
        /// Base select that GetProgressReportByPK extends with a key filter.
        /// </summary>
        public static string strGetProgressReport = "select hr_pf_progressreport.* from hr_pf_progressreport";

        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal. A null
            // stays null, which concatenation writes as nothing, leaving an empty literal.
            return value == null ? null : value.Replace("'", "''");
        }

        public static string GetProgressReportByPK(string strPrimaryKey)
        {
            return strGetProgressReport + " where pk_hr_pf_progressreport='" + EscapeSql(strPrimaryKey) + "'";
        }

        /// <summary>
        /// strWorkGoalPK is inserted as written into IN(...), so it must be a list of quoted keys
        /// or a select; GetSet passes the SQL from PFWorkGoalSQL.Get_WorkGoalPK_ByTable. The left
        /// join keeps goals without a report, but tp.fk_pk_hr_pf_pftable comes from the report
        /// side, so such goals fail the join with hr_v_pf_tindex2 and are dropped. bAudit or
        /// bSubmitState of 1 becomes the yes text, and anything else the no text.
        /// </summary>
        public static string GetEntity(string strWorkGoalPK)
        {
            string strSql = string.Format("select iv.topindexname,iv.vStandardName,iv.rStandard,tp.* from "
                + "(select wg.PK_hr_pf_WorkGoal,wg.vGoalCode,wg.vGoalName,wg.fk_pk_hr_pf_tableindex,"
                + "isnull(wg.bAudit,0) as bWGAudit,pr.*,case pr.bAudit when 1 then '是' else '否' end as vAuditState,"
                + "case pr.bSubmitState when 1 then '是' else '否' end as vSubmitState from hr_pf_WorkGoal wg left join hr_pf_ProgressReport pr on(wg.PK_hr_pf_WorkGoal=pr.fk_PK_hr_pf_WorkGoal)"
                +
                " where wg.PK_hr_pf_WorkGoal in({0}) ) as tp ,"
                + "hr_v_pf_tindex2 iv where tp.fk_pk_hr_pf_tableindex = iv.rStandard "
                + "and tp.fk_pk_hr_pf_pftable=iv.fk_pk_hr_pf_pftable order by iv.rStandard, tp.vGoalCode", strWorkGoalPK);
            return strSql;
        }

        public static string DelProgressReprotByPK(string strPrimaryKey)
        {
            // Deletes one report row by key, escaped with EscapeSql as in GetProgressReportByPK.
            return "delete from hr_pf_progressreport where pk_hr_pf_progressreport='" + EscapeSql(strPrimaryKey) + "'";
        }

        //设置初始值
        public static string init(string tableId, string strWorkGoalPK)
        {
            // Builds a T-SQL batch that walks the key query {1} with a cursor, so that query must
            // return one uniqueidentifier column. For each goal key without a report, it inserts a
            // row that is unsubmitted and unaudited, with blastflag 1. Goals that already have a
            // row are skipped, so running the batch again for the same table inserts nothing.
            string strSql = string.Format("declare @index as uniqueidentifier;" +
                "declare cursor_index cursor for {1} ;" +
                "open cursor_index;fetch next from cursor_index into @index;while @@fetch_status=0 begin " +
                "if not exists(select 1 from hr_pf_progressreport where fk_PK_hr_pf_workgoal=@index )" +
                "insert into hr_pf_progressreport(fk_PK_hr_pf_PfTable,fk_PK_hr_pf_workgoal,bSubmitState,bAudit,blastflag)" +
                "values({0},@index,0,0,1);" +
                "fetch next from cursor_index into @index;end;" +
                "close cursor_index;deallocate cursor_index;",
                DataChecker.QuotedStr(tableId), strWorkGoalPK);
            return strSql;
        }
    }

    /// <summary>
    /// 提供绩效管理进展报告实体数据存取服务
    /// </summary>
    public class PFProgressReportManger : BizBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public PFProgressReportManger()
        {

        }

        #region private funtion
        private void Validate(PFProgressReport clsPFProgressReport)
        {
            // GetChanges limits the check to added, edited or deleted rows. It returns null when
            // there are none, and then nothing is checked.
            DataTable dt = clsPFProgressReport.UIGridSet.GetChanges();
            if(dt != null) {

                // 判断日期的前后顺序是否正确
                int compareResult;
                float degree;
                foreach(DataRow dr in dt.Rows) {
                    if(dr.RowState != DataRowState.Deleted) {
                        // 判断日期的前后顺序
                        if(dr["dRealEndDate"].ToString().Trim() != "" && dr["dRealBeginDate"].ToString().Trim() != "") {
                            compareResult = DateTime.Compare(Convert.ToDateTime(dr["dRealEndDate"]), Convert.ToDateTime(dr["dRealBeginDate"]));
                            if(compareResult < 0) {
                                throw new Exception("“实际完成时间”必须晚于“实际开始时间”，请重输!");
                            }
                        }
                        // 判断完成程度的数值
                        degree = Convert.ToSingle(dr["nDegree"]);
                        if(degree > 100 || degree < 0) {
                            throw new Exception("完成程度应该为0到100之间的数值，请重输!");
                        }
                    }
                }
            }
        }

        private void Check(PFProgressReport clsPFProgressReport)
        {
            DataTable dt = clsPFProgressReport.UIGridSet.GetChanges();
            if(dt != null) {
                // 判断必填项不能为空
                foreach(DataRow dr in dt.Rows) {
                    if(dr.RowState != DataRowState.Deleted && dr["nDegree"].ToString().Trim().Length == 0) {
                        throw new Exception("请输入待审核的进展报告的完成程度!");
                    }
                }
            }
        }

        private void RuleCheck(PFProgressReport clsPFProgressReport)
        {
            DataTable dt = clsPFProgressReport.UIGridSet.GetChanges();
            if(dt != null) {
                foreach(DataRow dr in dt.Rows) {
                    // bWGAudit is the goal's audit flag, with null read as 0. A changed row whose
                    // goal is not audited therefore blocks Submit and Audit; Save does not call
                    // this rule.
                    if(dr.RowState != DataRowState.Deleted && Convert.ToInt16(dr["bWGAudit"]) == 0) {
                        throw new Exception("进展报告对应的工作目标还没有被审核,请先审核对应的工作目标!");
                    }
                }
            }
        }

        private void RuleCheckDate(PFProgressReport clsPFProgressReport)
        {
            DateTime dFrom, dTo, dBegin, dEnd;
            // Unlike the other checks, this walks every non-deleted row of the grid, not only the
            // changed ones.
            for(int i = 0; i < clsPFProgressReport.UIGridSet.Rows.Count; i++) {
                if(clsPFProgressReport.UIGridSet.Rows[i].RowState != DataRowState.Deleted) {
                    try {
                        // These start values reach the order test only when both date cells are
                        // filled, and by then both have been replaced.
                        dFrom = new DateTime(1, 1, 1);
                        dTo = new DateTime(1, 1, 1);
                        dBegin = Convert.ToDateTime("1900-1-1");
                        dEnd = Convert.ToDateTime("2999-12-31");
                        if(clsPFProgressReport.UIGridSet.Rows[i]["dRealBeginDate"].ToString().Length > 0) {
                            dFrom = Convert.ToDateTime(clsPFProgressReport.UIGridSet.Rows[i]["dRealBeginDate"]);
                            // Only the date part is compared, and both bounds are inclusive.
                            if(dFrom.Date.CompareTo(dBegin.Date) >= 0 && dFrom.Date.CompareTo(dEnd.Date) <= 0) {
                            }
                            else {
                                throw new Exception("本系统的日期范围要求在1900-1-1到2999-12-31之间！");
                            }
                        }
                        if(clsPFProgressReport.UIGridSet.Rows[i]["dRealEndDate"].ToString().Length > 0) {
                            dTo = Convert.ToDateTime(clsPFProgressReport.UIGridSet.Rows[i]["dRealEndDate"]);
                            if(dTo.Date.CompareTo(dBegin.Date) >= 0 && dTo.Date.CompareTo(dEnd.Date) <= 0) {
                            }
                            else {
                                throw new Exception("本系统的日期范围要求在1900-1-1到2999-12-31之间！");
                            }
                        }
                        if(clsPFProgressReport.UIGridSet.Rows[i]["dRealBeginDate"].ToString().Length > 0 && clsPFProgressReport.UIGridSet.Rows[i]["dRealEndDate"].ToString().Length > 0) {
                            if(dTo.Date.CompareTo(dFrom.Date) < 0) {
                                throw new Exception("预计完成时间应该晚于预计开始时间！");
                            }
                        }
                    }
                    catch(FormatException) {
                        throw new Exception("录入日期非法！");
                    }

                }
            }

        }

        #endregion

        #region exposed service

        /// <summary>
        /// 获取考核对象
        /// </summary>
        /// <param name="tableType"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public object GetCheckee(string tableType, string user)
        {
            // The user string is read as a person number for person checks and as a department key
            // for any other table type.
            if(tableType == CheckType.PersonCheck) {
                return new Person(user, this.UserSession);
            }
            else {
                return new Department(user, this.UserSession);
            }
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="clsPFProgressReport"></param>
        public void Audit(PFProgressReport clsPFProgressReport)
        {
            try {
                // Order matters: Check rejects a blank nDegree before Validate converts it, and
                // RuleCheckDate reports unparsable dates before Validate calls Convert.ToDateTime
                // on them.
                this.Check(clsPFProgressReport);
                this.RuleCheckDate(clsPFProgressReport);
                this.Validate(clsPFProgressReport);
                this.RuleCheck(clsPFProgressReport);
                //保存更新到数据库
                this.Update(clsPFProgressReport);
            }
            catch(Exception ex) {
                // RejectChanges rolls every grid row back to its last accepted values, so the
                // caller's grid loses all pending edits before the exception is rethrown.
                clsPFProgressReport.UIGridSet.RejectChanges();
                throw ex;
            }
        }

        /// <summary>
        /// 提交
        /// </summary>
        /// <param name="clsPFProgressReport"></param>
        public void Submit(PFProgressReport clsPFProgressReport)
        {
            try {
                //基本检查
                this.Check(clsPFProgressReport);
                //检查日期规则
                this.RuleCheckDate(clsPFProgressReport);
                //合法性校验
                this.Validate(clsPFProgressReport);
                //规则检查
                this.RuleCheck(clsPFProgressReport); ;
                //保存更新到数据库
                this.Update(clsPFProgressReport);
            }
            catch(Exception ex) {
                clsPFProgressReport.UIGridSet.RejectChanges();
                throw ex;
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="clsPFProgressReport"></param>
        public void Save(PFProgressReport clsPFProgressReport)
        {
            try {
                //基本检查
                this.Check(clsPFProgressReport);
                //检查日期规则
                this.RuleCheckDate(clsPFProgressReport);
                //合法性校验
                this.Validate(clsPFProgressReport);

                //保存更新到数据库
                this.Update(clsPFProgressReport);
            }
            catch(Exception ex) {
                // There is no RejectChanges here, so after a failed save the grid still holds the
                // edits.
                throw ex;
            }
        }

        /// <summary>
        /// 取得绩效管理进展报告实体
        /// </summary>
        /// <param name="tableId"></param>
        /// <param name="tableType"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public PFProgressReport GetProgressReportSet(string tableId, string tableType, string user)
        {
            PFProgressReport clsPFProgressReport = new PFProgressReport();
            PfTable table = new PfTable(tableId, this.UserSession);
            PfPlan plan = new PfPlan(table.fk_PK_hr_pf_Plan, this.UserSession);
            // The plan's bSeal flag is passed through to the work goal key query that GetSet
            // builds.
            clsPFProgressReport.UIGridSet = this.GetSet(tableId, tableType, user, plan.bSeal);
            return clsPFProgressReport;
        }

        public DataTable GetProgressReportDataByGoal(string goalId)
        {
            IDbSession db = null;
            try {
                db = this.GetDbSession();
                db.Open();
                // Returns every report row of one goal together with the goal's code and name,
                // with the goal key quoted through DataChecker.QuotedStr.
                string strSql = string.Format("select pg.*,wg.vGoalCode,"
                    + "wg.vGoalName from hr_pf_progressreport pg "
                    + ",hr_pf_workgoal wg where pg.fk_pk_hr_pf_workgoal=wg.pk_hr_pf_workgoal "
                    + "and wg.pk_hr_pf_workgoal={0}", DataChecker.QuotedStr(goalId));
                return db.GetDataTable(strSql);
            }
            catch(Exception ex) {
                throw ex;
            }
            finally {
                db.Close();
            }
        }

        #endregion

        #region private function

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="clsPFProgressReport"></param>
        private void Update(PFProgressReport clsPFProgressReport)
        {
            IDbSession db = null;
            try {
                db = this.GetDbSession();
                db.Open();
                // BatchUpdate writes the grid's changes into hr_pf_progressreport through this
                // session, which finally closes whether or not the write throws.
                db.BatchUpdate(clsPFProgressReport.UIGridSet, clsPFProgressReport.TableCode);
            }
            catch(Exception ex) {
                throw ex;
            }
            finally {
                db.Close();
            }

        }

        /// <summary>
        /// 取得进展报告数据
        /// </summary>
        /// <param name="tableId"></param>
        /// <param name="tableType"></param>
        /// <param name="user"></param>
        /// <param name="bSeal"></param>
        private DataTable GetSet(string tableId, string tableType, string user, bool bSeal)
        {
            IDbSession db = null;
            try {
                db = this.GetDbSession();
                db.Open();
                // init must run before GetEntity, so each goal has a report row and survives the
                // index join. The key query is built again from the same arguments for each
                // statement.
                db.Exec(PFProgressReportSQL.init(tableId, PFWorkGoalSQL.Get_WorkGoalPK_ByTable(tableId, tableType, user, bSeal)));
                string strSql = PFProgressReportSQL.GetEntity(PFWorkGoalSQL.Get_WorkGoalPK_ByTable(tableId, tableType, user, bSeal));
                DataTable dt = db.GetDataTable(strSql);
                // After init and the join, each row carries a report key, so that column can serve
                // as the table's primary key.
                dt.PrimaryKey = new DataColumn[] { dt.Columns["PK_hr_pf_ProgressReport"] };
                return dt;
            }
            catch(Exception ex) {
                throw ex;
            }
            finally {
                db.Close();
            }
        }

        #endregion

    }
}
