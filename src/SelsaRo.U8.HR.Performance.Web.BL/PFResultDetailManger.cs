/*
 * Builds the data behind a printed scoring sheet for one assessment table, one person or
 * department being scored, and one scorer. GetPFResultDetailSet fills a PFResultDetail from four
 * private queries in turn: appraisal indexes, decomposed goal indexes, calculated indexes and the
 * overall word score. Each query method opens its own session from GetDbSession, picks its SQL by
 * whether tableType equals CheckType.PersonCheck (match on person number) or not (match on
 * department code), and closes the session in finally. Every argument is passed through
 * DataChecker.QuotedStr before being formatted into the SQL text.
 */
using System;
using System.Data;
using UFIDA.U8.HR.Framework.DbAccess;
using UFIDA.U8.HR.Framework;
using UFIDA.U8.HR.Framework.Biz;
using SelsaRo.U8.HR.Performance.BL;
using System.EnterpriseServices;
using UFMail8Config.Net;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    /// <summary>
    /// 打分单详细信息
    /// </summary>
    public class PFResultDetailManger:BizBase 
    {

        #region 打分单打印的数据源设置
        /// <summary>
        /// 打分单打印数据源
        /// </summary>
        /// <param name="tableId">考核表编号</param>
        /// <param name="tableType">考核表类型</param>
        /// <returns>打分单详细信息</returns>
        public SelsaRo.U8.HR.Performance.Web.BL.PFResultDetail GetPFResultDetailSet(string tableId, string tableType, string checkee, string checker)
        {
           
            // Score, EvaluateText and SubmitState are only assigned when a word score row exists,
            // so otherwise they keep whatever PFResultDetail sets by default.
            SelsaRo.U8.HR.Performance.Web.BL.PFResultDetail re = new PFResultDetail();

            // Both of these sets filter on checkee and checker together and return only submitted
            // rows.
            re.AppraiseIndexSet = GetAppraiseIndexSet(tableId, tableType, checkee, checker);
            re.DivideGoalIndexSet = GetDivideGoalIndexSet(tableId, tableType, checkee, checker);
            // Calculated indexes do not depend on the scorer; when checker is exactly "", an empty
            // string is sent as the checkee instead of the real one. A null checker takes the else
            // branch.
            if (checker == "")
            {
                re.CalculateIndexSet = GetCalculateIndexSet(tableId, tableType, "");
            }
            else
            {
                re.CalculateIndexSet = GetCalculateIndexSet(tableId, tableType, checkee);
            }
            // Only submitted word scores are returned; if several rows match, only the first is
            // read below.
            DataTable uWordScoreTable = GetWordScore(tableId, tableType, checkee, checker);
            if (uWordScoreTable.Rows.Count != 0)
            {
                // Convert.ToString turns a DBNull score into an empty string rather than throwing.
                re.Score = Convert.ToString(uWordScoreTable.Rows[0]["nCalScore"]);
                re.EvaluateText = uWordScoreTable.Rows[0]["vEvaluate"].ToString();
                // When DataChecker.IsBool rejects the stored value, SubmitState falls back to
                // false instead of calling Convert.ToBoolean on it.
                if (DataChecker.IsBool(uWordScoreTable.Rows[0]["bSubmitState"]))
                {
                    re.SubmitState = Convert.ToBoolean(uWordScoreTable.Rows[0]["bSubmitState"]);
                }
                else
                {
                    re.SubmitState = false;
                }
            }
            return re;
        }
        /// <summary>
        /// 获取评议指标数据源
        /// </summary>
        /// <param name="tableId">考核表编号</param>
        /// <param name="tableType">考核表类型</param>
        private DataTable GetAppraiseIndexSet(string tableId, string tableType, string checkee, string checker)
        {
            // Declared outside the try so the finally block can reach it.
            IDbSession db = null;
            try
            {
                db = this.GetDbSession();
                db.Open();
                string sql = "";
                // The two branches differ only in how the checkee is matched: td.rPersonChecked
                // and gr.cPsn_Num for a person check, td.cDepCode and gr.cDepCode otherwise.
                if (tableType == CheckType.PersonCheck)
                {
                    // Joins table details, the index view, grade results and the hr_ct406 code
                    // table on the same table id, keeping rIndexType '1' with bDetail=0. Weights
                    // are scaled by 100, so 0.25 becomes 25. Because td.bSubmitState=1 is
                    // required, vSubmitState is always '是'. Rows are ordered by top index, index
                    // level, index, then check relation.
                    sql = string.Format(
                        "select td.PK_hr_pf_TableDetail,vti.rtopstandard,vti.topindexname,ntopstardardpower=vti.ntopstardardpower*100,vti.rstandard,vti.vstandardname,nStandardPower=vti.nstandardpower*100,td.rCheckRelation,hr_ct406.vdescription as vCheckRelation,nCheckRelationPower=td.nCheckRelationPower*100,td.rCheckPerson,nCheckPersonPower=td.nCheckPersonPower*100,vti.vDependName,gr.nDependence,td.vStandardValue,case td.bSubmitState when 1 then '是' else '否' end as vSubmitState " +
                        "  from hr_pf_TableDetail td,hr_v_pf_TIndex2 vti,hr_pf_GradeResult gr,hr_ct406 where td.fk_pk_hr_pf_pftable={0} and vti.fk_pk_hr_pf_pftable={0} and gr.fk_pk_hr_pf_pftable={0} and td.fk_PK_hr_pf_Indexes = vti.rStandard and td.fk_PK_hr_pf_Indexes = gr.fk_PK_hr_pf_Indexes and td.rPersonChecked={1} and td.rCheckPerson={2}  and gr.cPsn_Num={1} and vti.rIndexType='1' and vti.bDetail=0 and td.bSubmitState=1  and td.rCheckRelation=hr_ct406.ccodeid " +
                        "order by vti.rTopStandard,vti.istandardlevel, vti.rStandard, td.rCheckRelation ", DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(checkee), DataChecker.QuotedStr(checker));
                }
                else
                {
                    sql =string.Format(
                        "select td.PK_hr_pf_TableDetail,vti.rtopstandard,vti.topindexname,ntopstardardpower=vti.ntopstardardpower*100,vti.rstandard,vti.vstandardname,nStandardPower=vti.nstandardpower*100,td.rCheckRelation,hr_ct406.vdescription as vCheckRelation,nCheckRelationPower=td.nCheckRelationPower*100,td.rCheckPerson,nCheckPersonPower=td.nCheckPersonPower*100,vti.vDependName,gr.nDependence,td.vStandardValue,case td.bSubmitState when 1 then '是' else '否' end as vSubmitState " +
                        "  from hr_pf_TableDetail td,hr_v_pf_TIndex2 vti,hr_pf_GradeResult gr,hr_ct406 where td.fk_pk_hr_pf_pftable={0} and vti.fk_pk_hr_pf_pftable={0} and gr.fk_pk_hr_pf_pftable={0} and td.fk_PK_hr_pf_Indexes = vti.rStandard and td.fk_PK_hr_pf_Indexes = gr.fk_PK_hr_pf_Indexes and td.cDepCode={1} and td.rCheckPerson={2} and gr.cDepCode={1} and vti.rIndexType='1' and vti.bDetail=0 and td.bSubmitState=1 and td.rCheckRelation=hr_ct406.ccodeid  " +
                        "order by vti.rTopStandard,vti.istandardlevel, vti.rStandard, td.rCheckRelation", DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(checkee), DataChecker.QuotedStr(checker));
                }
               
                DataTable uAppraiseIndexTable = db.GetDataTable(sql);

                // PK_hr_pf_TableDetail becomes the primary key so callers can look rows up with
                // Rows.Find. Assigning PrimaryKey throws if the join returns the same detail key
                // twice.
                DataColumn[] columns = new DataColumn[1];
                columns[0] = uAppraiseIndexTable.Columns["PK_hr_pf_TableDetail"];
                uAppraiseIndexTable.PrimaryKey = columns;
             
                return uAppraiseIndexTable;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and on error. The returned DataTable is disconnected and stays
                // usable after the session is closed.
                db.Close();
            }
        }
        /// <summary>
        /// 获取分解指标数据源
        /// </summary>
        /// <param name="tableId">考核表编号</param>
        /// <param name="tableType">考核表类型</param>
        private DataTable GetDivideGoalIndexSet(string tableId, string tableType, string checkee, string checker)
        {

            // Same session pattern as GetAppraiseIndexSet.
            IDbSession db = null;
            try
            {
                db = this.GetDbSession();
                db.Open();
                string sql = "";
                // The person branch matches the checkee on gr.cPsn_Num, ewg.rPersonChecked and
                // td.rPersonChecked. The department branch uses cDepCode on all three tables.
                if (tableType == CheckType.PersonCheck)
                {
                    // Walks scored work goal → work goal → index view (bDetail=1, detail indexes
                    // only) → table detail → grade result. The scorer must match both
                    // ewg.rCheckPerson and td.rCheckPerson. Only ewg.bSubmitState=1 rows are kept,
                    // so vSubmitState is always '是'. There is no ORDER BY, so row order is left to
                    // the database.
                    sql = string.Format("select ewg.PK_hr_pf_EvWorkGoal,ewg.vAimValue,wg.vGoalName,nPower=wg.nPower*100,vti.rtopstandard,vti.topindexname,ntopstardardpower=vti.ntopstardardpower*100,vti.rstandard,vti.vstandardname,nStandardPower=vti.nstandardpower*100,td.rCheckRelation,hr_ct406.vdescription as vCheckRelation,nCheckRelationPower=td.nCheckRelationPower*100,ewg.rCheckPerson,nCheckPersonPower=td.nCheckPersonPower*100,vti.vDependName,gr.nDependence,td.vStandardValue,case ewg.bSubmitState when 1 then '是' else '否' end as vSubmitState " +
                        "  from hr_pf_EvWorkGoal ewg,hr_pf_WorkGoal wg,hr_v_pf_tindex2 vti,hr_pf_tableDetail td,hr_pf_GradeResult gr,hr_ct406 " +
                        " where ewg.fk_pk_hr_pf_pftable={0} and wg.fk_pk_hr_pf_pftable={0} and vti.fk_pk_hr_pf_pftable={0} and td.fk_pk_hr_pf_pftable={0} and gr.fk_pk_hr_pf_pftable={0} " +
                        " and ewg.fk_pk_hr_pf_workgoal=wg.pk_hr_pf_workgoal and wg.fk_pk_hr_pf_tableIndex=vti.rStandard and vti.rStandard=td.fk_pk_hr_pf_Indexes and td.fk_PK_hr_pf_Indexes = gr.fk_PK_hr_pf_Indexes " +
                        " and gr.cPsn_Num={1} and td.rCheckRelation=hr_ct406.ccodeid and ewg.rPersonChecked={1} and ewg.rCheckPerson={2} and vti.bDetail=1 and ewg.bSubmitState=1 and td.rPersonChecked={1} and td.rCheckPerson={2}", DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(checkee), DataChecker.QuotedStr(checker));
                }
                else
                {
                    // The department variant of the same query; its SELECT list ends directly
                    // before the "  from" string, which starts with its own spaces.
                    sql = string.Format("select ewg.PK_hr_pf_EvWorkGoal,ewg.vAimValue,wg.vGoalName,nPower=wg.nPower*100,vti.rtopstandard,vti.topindexname,ntopstardardpower=vti.ntopstardardpower*100,vti.rstandard,vti.vstandardname,nStandardPower=vti.nstandardpower*100,td.rCheckRelation,hr_ct406.vdescription as vCheckRelation,nCheckRelationPower=td.nCheckRelationPower*100,ewg.rCheckPerson,nCheckPersonPower=td.nCheckPersonPower*100,vti.vDependName,gr.nDependence,td.vStandardValue,case ewg.bSubmitState when 1 then '是' else '否' end as vSubmitState" +
                        "  from hr_pf_EvWorkGoal ewg,hr_pf_WorkGoal wg,hr_v_pf_tindex2 vti,hr_pf_tableDetail td,hr_pf_GradeResult gr,hr_ct406 " +
                        " where ewg.fk_pk_hr_pf_pftable={0} and wg.fk_pk_hr_pf_pftable={0} and vti.fk_pk_hr_pf_pftable={0} and td.fk_pk_hr_pf_pftable={0} and gr.fk_pk_hr_pf_pftable={0} " +
                        " and ewg.fk_pk_hr_pf_workgoal=wg.pk_hr_pf_workgoal and wg.fk_pk_hr_pf_tableIndex=vti.rStandard and vti.rStandard=td.fk_pk_hr_pf_Indexes and td.fk_PK_hr_pf_Indexes = gr.fk_PK_hr_pf_Indexes " +
                        " and gr.cDepCode={1} and td.rCheckRelation=hr_ct406.ccodeid and ewg.cDepCode={1} and ewg.rCheckPerson={2} and vti.bDetail=1 and ewg.bSubmitState=1 and td.cDepCode={1} and td.rCheckPerson={2}", DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(checkee), DataChecker.QuotedStr(checker));
                }

                DataTable uDivideGoalIndexTable = db.GetDataTable(sql);
                // Keyed on the scored work goal id; the same duplicate-key rule applies as for the
                // appraisal set.
                DataColumn[] columns = new DataColumn[1];
                columns[0] = uDivideGoalIndexTable.Columns["PK_hr_pf_EvWorkGoal"];
                uDivideGoalIndexTable.PrimaryKey = columns;
               
                return uDivideGoalIndexTable;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                db.Close();
            }
        }
        /// <summary>
        /// 获取核算指标数据源
        /// </summary>
        /// <param name="tableId">考核表编号</param>
        /// <param name="tableType">考核表类型</param>
        private DataTable GetCalculateIndexSet(string tableId, string tableType, string checkee)
        {
            
            // Takes no scorer, because calculated results come from hr_pf_GradeResult per checkee
            // rather than per scorer.
            IDbSession db = null;
            try
            {
                db = this.GetDbSession();
                db.Open();
                string sql = "";
                // Keeps only indexes with rIndexType '2' and bBrowse=1, joined through
                // hr_pf_TableIndex for vDependName and through the view for names and weights.
                // gr.cPsn_Num or gr.cDepCode selects the checkee.
                if (tableType == CheckType.PersonCheck)
                {
                    sql = string.Format("select gr.pk_hr_pf_GradeResult,vti.rtopstandard,vti.topindexname,ntopstardardpower=vti.ntopstardardpower*100,vti.rstandard,vti.vstandardname,nstandardpower=vti.nstandardpower*100,ti.vDependName,gr.nDependence,gr.vGradeResult from hr_pf_GradeResult gr,hr_v_pf_TIndex2 vti,hr_pf_TableIndex ti where gr.fk_pk_hr_pf_pftable={0} and ti.fk_pk_hr_pf_pftable={0} and vti.fk_pk_hr_pf_pftable={0} and gr.fk_PK_hr_pf_Indexes=vti.rstandard and gr.fk_PK_hr_pf_Indexes=ti.rStandard and gr.cPsn_Num={1} and ti.rIndexType='2' and ti.bBrowse=1 order by vti.rtopstandard,vti.istandardlevel,vti.rstandard", DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(checkee));
                }
                else
                {
                    // The standard weight alias is nStandardPower here and nstandardpower in the
                    // person branch. Code reading the column by name should match either form.
                    sql = string.Format("select gr.pk_hr_pf_GradeResult,vti.rtopstandard,vti.topindexname,ntopstardardpower=vti.ntopstardardpower*100,vti.rstandard,vti.vstandardname,nStandardPower=vti.nstandardpower*100,ti.vDependName,gr.nDependence,gr.vGradeResult from hr_pf_GradeResult gr,hr_v_pf_TIndex2 vti,hr_pf_TableIndex ti where gr.fk_pk_hr_pf_pftable={0} and ti.fk_pk_hr_pf_pftable={0} and vti.fk_pk_hr_pf_pftable={0}  and gr.fk_PK_hr_pf_Indexes=vti.rstandard and gr.fk_PK_hr_pf_Indexes=ti.rStandard and gr.cDepCode={1} and ti.rIndexType='2' and ti.bBrowse=1  order by vti.rtopstandard,vti.istandardlevel,vti.rstandard", DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(checkee));
                }
                DataTable uCalculateIndexTable = db.GetDataTable(sql);
                DataColumn[] columns = new DataColumn[1];
                // Keyed on the grade result id, one row per result for this checkee.
                columns[0] = uCalculateIndexTable.Columns["pk_hr_pf_GradeResult"];
                uCalculateIndexTable.PrimaryKey = columns;
          

                return uCalculateIndexTable;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                db.Close();
            }
        }
        /// <summary>
        /// 获取打分单数据源
        /// </summary>
        /// <param name="tableId">考核表编号</param>
        /// <param name="tableType">考核表类型</param>
        private DataTable GetWordScore(string tableId, string tableType, string checkee, string checker)
        {
            
            // Same session pattern as the other query methods; no primary key is set on this
            // table.
            IDbSession db = null;
            try
            {
                db = this.GetDbSession();
                db.Open();
                string sql = "";
                // The caller reads nCalScore, vEvaluate and bSubmitState from this select *, and
                // only rows with bSubmitState=1 come back.
                if (tableType == CheckType.PersonCheck)
                {
                    sql = string.Format("select * from hr_pf_WordScore where fk_pk_hr_pf_pftable={0} and cPsn_Num={1} and rCheckPerson={2} and bSubmitState=1", DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(checkee), DataChecker.QuotedStr(checker));
                }
                else
                {
                    sql = string.Format("select * from hr_pf_WordScore where fk_pk_hr_pf_pftable={0} and cDepCode={1} and rCheckPerson={2}  and bSubmitState=1", DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(checkee), DataChecker.QuotedStr(checker));
                }
              

                // Returned directly; finally still closes the session after the table has been
                // filled.
                return db.GetDataTable(sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                db.Close();
            }
        }
        #endregion 

       
        
    }
}
