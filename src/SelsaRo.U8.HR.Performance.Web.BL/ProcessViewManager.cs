/*
 * Builds the process views that show the state of each step for the check objects in a measure
 * table. GetTableProcessViewType reads the table's rTableType and, for a person table with no
 * index of rIndexType 1, returns "0" instead. That string matches the "0", "1" and "2" cases of
 * GetProcessView, which picks a person or department view and joins names, departments, jobs and
 * hr_ct412 descriptions. It keeps only the check objects to which the given reviewer is assigned
 * in hr_pf_principal. GetEvaluateRate returns, for one check object, how many score rows carry a
 * submit state and how many of those are submitted.
 */
using System;
using System.Data.SqlClient;
using SelsaRo.U8.HR.Performance.BL;

using UFIDA.U8.HR.Framework;
using UFIDA.U8.HR.Framework.DbAccess;
using UFIDA.U8.HR.Framework.Biz;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    /// <summary>
    /// 过程视图管理
    /// </summary>
    public class ProcessViewManager : BizBase
    {
        /// <summary>
        /// 构造器
        /// </summary>
        public ProcessViewManager()
        {
        }

        /// <summary>
        /// 取得量表的过程视图类型
        /// </summary>
        /// <param name="tableId">量表ID</param>
        /// <returns>过程视图类型</returns>
        public  string GetTableProcessViewType(string tableId)
        {
            IDbSession db = null;
            try
            {
                db = this.GetDbSession();
                db.Open();

                // Holds the value returned to the caller; it is assigned on the found-row path,
                // and the other path throws.
                string strTableType;
                string strSQL = string.Format("select rTableType from hr_pf_pftable where pk_hr_pf_pftable={0}",
                DataChecker.QuotedStr(tableId));
                SqlDataReader objSqlReader = db.GetDataReader(strSQL) as SqlDataReader;

                if(objSqlReader.HasRows)
                {
                    objSqlReader.Read();
                    strTableType = objSqlReader["rTableType"].ToString();
                    // The first reader is closed before the session is asked for the second query.
                    objSqlReader.Close();
                    //如果是个人量表则继续判断个人量表是属于哪种过程视图类型
                    //如果个人量表没有指标加权的指标，则过程视图类型返回0

                    if (strTableType == CheckType.PersonCheck)
                    {
                        // Only whether a row exists matters; select 1 returns nothing that is
                        // read.
                        strSQL = string.Format("select 1 from hr_pf_tableIndex where fk_pk_hr_pf_pftable={0} and rIndexType=1",
                           DataChecker.QuotedStr(tableId));
                        objSqlReader = db.GetDataReader(strSQL) as SqlDataReader;
                        // A person table with no index of rIndexType 1 reports "0"; one with any
                        // such index keeps its rTableType, and department tables keep rTableType
                        // unchanged.
                        if (!objSqlReader.HasRows)
                        {
                            strTableType = "0";
                        }
                                             
                    }

                }
                else
                {
                    // A table id with no hr_pf_pftable row throws, and the message asks the user
                    // to refresh the function tree.
                    throw new Exception("数据错误，没找到相应的量表，请刷新功能树！");
                }

                return strTableType;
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
        /// 取得过程视图
        /// </summary>
        /// <param name="tableId">量表ID</param>
        /// <param name="tableType">量表类型</param>
        /// <param name="processViewType">过程视图类型</param>
        /// <param name="principal">考评人</param>
        /// <returns>过程视图记录集</returns>
        public  System.Data.DataTable GetProcessView(string tableId, string tableType, string processViewType,string principal)
        {
            IDbSession db = null;
            try
            {
                db = this.GetDbSession();
                db.Open();

                // There is no default case, so for a processViewType other than "0", "1" or "2"
                // strSQL stays empty and is passed to GetDataTable as it is.
                string strSQL = "";
                #region 用一个Select语句搞定


                // Each case pairs a person view with a department view, and the cases differ in
                // how many state columns they return; every state code is joined to hr_ct412 so
                // its vdescription appears as a ...Value column next to the raw code.
                switch (processViewType)
                {
                    case "0"://个人-结果考评流程

                        if(tableType==CheckType.PersonCheck)//个人的
                        {
                            // {0} is the reviewer's person code and {1} the table id; the IN
                            // subquery keeps only rows whose view key appears as a check object
                            // assigned to that reviewer in that table, so mainKey holds a check
                            // object key.
                            strSQL = string.Format(@"select 
a.pk_hr_v_pf_PsnAllCaprocview as mainKey,a.rPerson,b.cPsn_name,c.cDepName,d.vjobname,
h.vdescription as rWorkReportStateValue,
j.vdescription as rResultStateValue,
k.vdescription as rFeedBackStateValue,
l.vdescription as rInterviewStateValue,
a.rWorkReportState,a.rResultState,a.rFeedBackState,a.rInterviewState
from hr_v_pf_PsnAllCaprocview as a 
left join hr_hi_person as b on a.rPerson=b.cPsn_num 
left join department c on a.cDept_num=c.cDepCode
left join hr_om_job as d on a.cjobcode = d.cjobcode
left join hr_ct412 as h on a.rWorkReportState=h.cCodeId
left join hr_ct412 as j on a.rResultState=j.cCodeId 
left join hr_ct412 as k on a.rFeedBackState=k.cCodeId 
left join hr_ct412 as l on a.rInterviewState=l.cCodeId 
where a.pk_hr_v_pf_PsnAllCaprocview in 
(select distinct fk_pk_hr_pf_checkobject from hr_pf_principal where fk_pk_hr_pf_pftable={1} and cPsn_num = {0})",
DataChecker.QuotedStr(principal),DataChecker.QuotedStr(tableId));
                        }
                        else//部门的
                        {
                            // Department rows take the name from rDptCheckPsn, and CONVERT style
                            // 20 cut to varchar(10) turns dDepBeginDate into the yyyy-mm-dd form.
                            strSQL = string.Format(@"select 
a.pk_hr_v_pf_DptAllCaprocview as mainKey,a.cDepCode,c.cDepName,
CONVERT(varchar(10), c.dDepBeginDate, 20) AS DptBeginDate,a.rDptCheckPsn,b.cPsn_name,
h.vdescription as rWorkReportStateValue,
j.vdescription as rResultStateValue,
k.vdescription as rFeedBackStateValue,
l.vdescription as rInterviewStateValue,
a.rWorkReportState,a.rResultState,a.rFeedBackState,a.rInterviewState
from hr_v_pf_DptAllCaprocview as a 
left join hr_hi_person as b on a.rDptCheckPsn=b.cPsn_num
left join department as c on a.cDepCode=c.cDepCode
left join hr_ct412 as h on a.rWorkReportState=h.cCodeId
left join hr_ct412 as j on a.rResultState=j.cCodeId 
left join hr_ct412 as k on a.rFeedBackState=k.cCodeId 
left join hr_ct412 as l on a.rInterviewState=l.cCodeId 
where a.pk_hr_v_pf_DptAllCaprocview in 
(select distinct fk_pk_hr_pf_checkobject from hr_pf_principal where fk_pk_hr_pf_pftable={1} and cPsn_num = {0})",
DataChecker.QuotedStr(principal), DataChecker.QuotedStr(tableId));
                        }
                        break;
                    case "1"://个人-目标考评
                        if (tableType == CheckType.PersonCheck)
                        {
                            // The fullest view, with eight states from work goal through
                            // interview, each returned both as code and as description.
                            strSQL = string.Format(@"select 
a.PK_hr_v_pf_psncomprocview as mainKey,a.rPerson,b.cPsn_name,c.cDepName,d.vjobname,
e.vdescription as rWorkGoalStateValue,
f.vdescription as rProgressReportStateValue,
g.vdescription as rTableDetailStateValue,
h.vdescription as rWorkReportStateValue,
i.vdescription as rEvaluateStateValue,
j.vdescription as rResultStateValue,
k.vdescription as rFeedBackStateValue,
l.vdescription as rInterviewStateValue,
a.rWorkGoalState,a.rProgressReportState,a.rTableDetailState,a.rWorkReportState,a.rEvaluateState,a.rResultState,a.rFeedBackState,a.rInterviewState
from hr_v_pf_psncomprocview as a 
left join hr_hi_person as b on a.rPerson=b.cPsn_num 
left join department as c on a.cDept_num=c.cDepCode
left join hr_om_job as d on a.cjobcode = d.cjobcode
left join hr_ct412 as e on a.rWorkGoalState=e.cCodeId
left join hr_ct412 as f on a.rProgressReportState=f.cCodeId
left join hr_ct412 as g on a.rTableDetailState=g.cCodeId
left join hr_ct412 as h on a.rWorkReportState=h.cCodeId
left join hr_ct412 as i on a.rEvaluateState=i.cCodeId
left join hr_ct412 as j on a.rResultState=j.cCodeId 
left join hr_ct412 as k on a.rFeedBackState=k.cCodeId 
left join hr_ct412 as l on a.rInterviewState=l.cCodeId 
where a.PK_hr_v_pf_psncomprocview in (select distinct fk_pk_hr_pf_checkobject 
from hr_pf_principal where fk_pk_hr_pf_pftable={1} and cPsn_num = {0})",
DataChecker.QuotedStr(principal), DataChecker.QuotedStr(tableId));
                        }
                        else//部门的
                        {

                            // Same eight states as the person case, but keyed by department, with
                            // the department check person in place of rPerson and job.
                            strSQL = string.Format(@"select 
a.pk_hr_v_pf_dptcomprocview as mainKey,a.cDepCode,c.cDepName,
CONVERT(varchar(10), c.dDepBeginDate, 20) AS DptBeginDate,a.rDptCheckPsn,b.cPsn_name,
e.vdescription as rWorkGoalStateValue,
f.vdescription as rProgressReportStateValue,
g.vdescription as rTableDetailStateValue,
h.vdescription as rWorkReportStateValue,
i.vdescription as rEvaluateStateValue,
j.vdescription as rResultStateValue,
k.vdescription as rFeedBackStateValue,
l.vdescription as rInterviewStateValue,
a.rWorkGoalState,a.rProgressReportState,a.rTableDetailState,a.rWorkReportState,a.rEvaluateState,a.rResultState,a.rFeedBackState,a.rInterviewState
from hr_v_pf_dptcomprocview as a 
left join hr_hi_person as b on a.rDptCheckPsn=b.cPsn_num
left join department as c on a.cDepCode=c.cDepCode
left join hr_ct412 as e on a.rWorkGoalState=e.cCodeId
left join hr_ct412 as f on a.rProgressReportState=f.cCodeId
left join hr_ct412 as g on a.rTableDetailState=g.cCodeId
left join hr_ct412 as h on a.rWorkReportState=h.cCodeId
left join hr_ct412 as i on a.rEvaluateState=i.cCodeId
left join hr_ct412 as j on a.rResultState=j.cCodeId 
left join hr_ct412 as k on a.rFeedBackState=k.cCodeId 
left join hr_ct412 as l on a.rInterviewState=l.cCodeId 
where a.pk_hr_v_pf_dptcomprocview in (select distinct fk_pk_hr_pf_checkobject 
from hr_pf_principal where fk_pk_hr_pf_pftable={1} and cPsn_num = {0})",
DataChecker.QuotedStr(principal), DataChecker.QuotedStr(tableId));

                        }
                        break;
                    case "2":
                        //个人摘要流程
                        if (tableType == CheckType.PersonCheck)
                        {
                            // Summary view with only the result, feedback and interview states.
                            strSQL = string.Format(@"select 
a.pk_hr_v_pf_psnsumprocview as mainKey,a.rPerson,b.cPsn_name,c.cDepName,d.vjobname,
j.vdescription as rResultStateValue,
k.vdescription as rFeedBackStateValue,
l.vdescription as rInterviewStateValue,
a.rResultState,a.rFeedBackState,a.rInterviewState 
from hr_v_pf_psnsumprocview as a 
left join hr_hi_person as b on a.rPerson=b.cPsn_num 
left join department as c on a.cDept_num=c.cDepCode
left join hr_om_job as d on a.cjobcode = d.cjobcode
left join hr_ct412 as j on a.rResultState=j.cCodeId 
left join hr_ct412 as k on a.rFeedBackState=k.cCodeId 
left join hr_ct412 as l on a.rInterviewState=l.cCodeId 
where a.pk_hr_v_pf_psnsumprocview in (select distinct fk_pk_hr_pf_checkobject 
from hr_pf_principal where fk_pk_hr_pf_pftable={1} and cPsn_num = {0})",
DataChecker.QuotedStr(principal),DataChecker.QuotedStr(tableId));
                        }
                        else
                        {

                            // Department form of the summary view, with the same three states.
                            strSQL = string.Format(@"select 
a.pk_hr_v_pf_dptsumprocview as mainKey,a.cDepCode,c.cDepName,
CONVERT(varchar(10), c.dDepBeginDate, 20) AS DptBeginDate,a.rDptCheckPsn,b.cPsn_name,
j.vdescription as rResultStateValue,
k.vdescription as rFeedBackStateValue,
l.vdescription as rInterviewStateValue,
a.rResultState,a.rFeedBackState,a.rInterviewState 
from hr_v_pf_dptsumprocview as a 
left join hr_hi_person as b on a.rDptCheckPsn=b.cPsn_num
left join department as c on a.cDepCode=c.cDepCode
left join hr_ct412 as j on a.rResultState=j.cCodeId 
left join hr_ct412 as k on a.rFeedBackState=k.cCodeId 
left join hr_ct412 as l on a.rInterviewState=l.cCodeId 
where a.pk_hr_v_pf_dptsumprocview in (select distinct fk_pk_hr_pf_checkobject 
from hr_pf_principal where fk_pk_hr_pf_pftable={1} and cPsn_num = {0})",
DataChecker.QuotedStr(principal), DataChecker.QuotedStr(tableId));
                        }
                        break;
                }
                #endregion
                // Whatever the case, the result is a DataTable whose first column is aliased
                // mainKey.
                System.Data.DataTable dt = db.GetDataTable(strSQL);
                return dt;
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
        /// 取得量表的评价率
        /// </summary>
        /// <param name="tableType">量表类型</param>
        /// <param name="checkObjectPK">被考核对象的主键</param>
        /// <returns>评价率</returns>
        public int[] GetEvaluateRate(string tableType, string checkObjectPK)
        {
            IDbSession db = null;
            try
            {
                db = this.GetDbSession();
                db.Open();

                // Slot 0 receives the count and slot 1 the submitted sum; both stay 0 if no row is
                // read.
                int[] resultArray=new int[2];
                string strSQL="";
                if (tableType == CheckType.PersonCheck)
                {
                    // Score rows are joined to the check object by person and table, and only
                    // while the object's bReleaseState is 1. COUNT(bSubmitState) skips NULL, and
                    // the SUM treats NULL as 0: submit states 1, 0 and NULL give [2, 1].
                    strSQL = string.Format(@"select count(bSubmitState),isnull(sum(cast(isnull(bSubmitState,0) as int)),0) from hr_pf_wordscore as a,hr_pf_checkobject as b 
                where a.cPsn_num=b.rPerson and a.fk_pk_hr_pf_pftable = b.fk_pk_hr_pf_pftable and b.pk_hr_pf_checkobject={0} and b.bReleaseState=1",
                    DataChecker.QuotedStr(checkObjectPK)); 
                }
                else
                {
                    // Same counting as the person branch, with score rows matched by cDepCode
                    // instead of person.
                    strSQL = string.Format(@"select count(bSubmitState),isnull(sum(cast(isnull(bSubmitState,0) as int)),0) from hr_pf_wordscore as a,hr_pf_checkobject as b 
                where a.cDepCode=b.cDepCode and a.fk_pk_hr_pf_pftable = b.fk_pk_hr_pf_pftable and b.pk_hr_pf_checkobject={0} and b.bReleaseState=1",
                    DataChecker.QuotedStr(checkObjectPK)); 
                }

                SqlDataReader objSqlReader = db.GetDataReader(strSQL) as SqlDataReader;
                // An aggregate without GROUP BY returns one row even when nothing matches, and the
                // outer isnull turns the empty SUM into 0, giving [0, 0].
                if (objSqlReader.Read())
                {
                   // Convert.ToInt16 throws OverflowException for a count above 32767.
                   resultArray[0] = System.Convert.ToInt16(objSqlReader[0]);
                   resultArray[1] = System.Convert.ToInt16(objSqlReader[1]); 
                }
                 
                 return resultArray;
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
    }
}
