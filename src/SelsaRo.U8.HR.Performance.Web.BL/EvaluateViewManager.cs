/*
 * Loads checkee lists and evaluation rows for a performance table, choosing person or department
 * SQL by comparing tableType with CheckType.PersonCheck. Each public method opens its own session
 * from GetDbSession, runs one query and closes the session in finally, so calls share no state
 * beyond any DataList the caller passes in. CheckReleaseCheckee returns a list of check-object ids
 * in the same form that the list overloads of GetCheckObjects and GetEvaluateView accept.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using UFIDA.U8.HR.Framework;
using UFIDA.U8.HR.Framework.Biz;
using UFIDA.U8.HR.Framework.DbAccess;
using System.Collections.Generic;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    public class EvaluateViewManager : BizBase
    {
        public EvaluateViewManager()
        {
        }

        /// <summary>
        /// Resolves one check-object key to a person code and name, or to a department code and
        /// name. An empty checkObject skips the query and returns a DataTable with no columns. A
        /// null value is not equal to the empty string, so it still runs the query.
        /// </summary>
        public DataTable GetCheckObjects(string tableType, string checkObject)
        {
            IDbSession conn = null;
            try
            {
                conn = GetDbSession();
                conn.Open();
                DataTable tbl = new DataTable();
                string strSql = "";
                if (checkObject != "")
                {
                    if (tableType == CheckType.PersonCheck)
                    {
                        // The left join keeps the check-object row even when no person matches,
                        // leaving cPsn_name NULL.
                        strSql = string.Format(@"select a.rPerson,b.cPsn_name from hr_pf_checkobject as a left join hr_hi_person as b on a.rPerson=b.cPsn_num where a.pk_hr_pf_checkobject={0}", DataChecker.QuotedStr(checkObject));
                    }
                    else
                    {
                        strSql = string.Format(@"select a.cDepCode,b.cDepName from hr_pf_checkobject as a left join department as b on a.cDepCode=b.cDepCode where a.pk_hr_pf_checkobject={0}", DataChecker.QuotedStr(checkObject));
                    }
                    tbl = conn.GetDataTable(strSql);
                }
                return tbl;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// List form: an empty list returns a column-less table. Otherwise the ids are inlined with
        /// DataList.ToStringForSql, and the rows are sorted by name.
        /// </summary>
        public DataTable GetCheckObjects(string tableType, DataList checkObjects)
        {
            IDbSession conn = null;
            try
            {
                conn = GetDbSession();
                conn.Open();
                DataTable tbl = new DataTable();
                string strSql = "";
                if (checkObjects.Count != 0)
                {
                    if (tableType == CheckType.PersonCheck)
                    {
                        strSql = string.Format(@"select a.rPerson,b.cPsn_name from hr_pf_checkobject as a left join hr_hi_person as b on a.rPerson=b.cPsn_num where a.pk_hr_pf_checkobject in ({0}) order by b.cPsn_Name", checkObjects.ToStringForSql());
                    }
                    else
                    {
                        strSql = string.Format(@"select a.cDepCode,b.cDepName from hr_pf_checkobject as a left join department as b on a.cDepCode=b.cDepCode where a.pk_hr_pf_checkobject in ({0}) order by b.cDepName", checkObjects.ToStringForSql());
                    }
                    tbl = conn.GetDataTable(strSql);
                }
                return tbl;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Returns one checkee's evaluation rows, with codes resolved to names through left joins.
        /// Both the person and department queries alias mainKey, code, rCheckRelationDesc,
        /// rCheckPersonName and bSubmitStateDesc, so callers can read these columns without
        /// checking the type. bSubmitStateDesc is "是" only when bSubmitState is 1, so NULL also
        /// gives "否".
        /// </summary>
        public DataTable GetEvaluateView(string tableId, string tableType, string checkee)
        {
            IDbSession conn = null;
            try
            {
                conn = GetDbSession();
                conn.Open();

                string strSql = "";
                if (tableType == CheckType.PersonCheck)
                {
                    // Although g is left joined, the g.bReleaseState=1 test in WHERE drops rows
                    // without a matching released check object, so an unreleased checkee yields an
                    // empty table.
                    strSql = string.Format(@"select a.pk_hr_v_pf_psnwordscore as mainKey, a.cPsn_num as code,a.cPsn_num,b.cPsn_Name,a.cDept_num,c.cDepName,a.cJobCode,d.vJobName, a.rCheckRelation,e.vdescription as rCheckRelationDesc, a.rCheckPerson,f.cPsn_name as rCheckPersonName, a.bSubmitState,(case when a.bSubmitState=1 then '是' else '否' end) as bSubmitStateDesc from hr_v_pf_psnwordscore as a left join hr_hi_person as b on a.cPsn_num=b.cPsn_num left join department as c on a.cDept_num= c.cDepCode left join hr_om_job as d on a.cJobCode=d.cJobCode left join hr_ct406 as e on a.rCheckRelation=e.ccodeid left join hr_hi_person as f on a.rCheckPerson=f.cPsn_num left join hr_pf_checkobject as g on a.fk_pk_hr_pf_pftable=g.fk_pk_hr_pf_pftable and a.cPsn_num=g.rPerson where a.cPsn_num={0} and a.fk_pk_hr_pf_pftable={1} and g.bReleaseState=1",DataChecker.QuotedStr(checkee),DataChecker.QuotedStr(tableId));
                }
                else
                {
                    // CONVERT style 20 gives yyyy-mm-dd hh:mi:ss, and varchar(10) keeps only the
                    // yyyy-mm-dd part of dDepBeginDate.
                    strSql = string.Format(@"select a.pk_hr_v_pf_dptwordscore as mainKey, a.cDepCode as code,a.cDepCode,c.cDepName,CONVERT(varchar(10), c.dDepBeginDate, 20) AS DptBeginDate,a.rDptCheckPsn,b.cPsn_Name, a.rCheckRelation,e.vdescription as rCheckRelationDesc, a.rCheckPerson,f.cPsn_name as rCheckPersonName, a.bSubmitState,(case when a.bSubmitState=1 then '是' else '否' end) as bSubmitStateDesc from hr_v_pf_dptwordscore as a left join hr_hi_person as b on a.rDptCheckPsn=b.cPsn_num left join department as c on a.cDepCode= c.cDepCode left join hr_ct406 as e on a.rCheckRelation=e.ccodeid left join hr_hi_person as f on a.rCheckPerson=f.cPsn_num left join hr_pf_checkobject as g on a.fk_pk_hr_pf_pftable=g.fk_pk_hr_pf_pftable and a.cDepCode=g.cDepCode where a.cDepCode={0} and a.fk_pk_hr_pf_pftable={1} and g.bReleaseState=1", DataChecker.QuotedStr(checkee), DataChecker.QuotedStr(tableId));
                }
                DataTable tbl = conn.GetDataTable(strSql);
                return tbl;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Removes from checkObjects each id that belongs to tableId and still has bReleaseState 0,
        /// and appends each such checkee to msg as name(code) followed by a full-width comma. It
        /// then returns the same list. Ids not found for the table stay in the list. For example,
        /// with ids A, B and C, where only B is unreleased with name N and code 01, the method
        /// returns A and C and appends N(01).
        /// </summary>
        public DataList CheckReleaseCheckee(string tableId, string tableType, DataList checkObjects, ref string msg)
        {
            IDbSession conn = null;
            try
            {
                conn = GetDbSession();
                conn.Open();
                string strSql = "";
                if (tableType == CheckType.PersonCheck)
                {
                    strSql = string.Format(@"select a.pk_hr_pf_checkobject,b.cPsn_num,b.cPsn_name from hr_pf_checkobject as a,hr_hi_person as b where a.rPerson=b.cPsn_num and a.fk_pk_hr_pf_pftable={0} and a.pk_hr_pf_checkobject in ({1}) and a.bReleaseState=0", DataChecker.QuotedStr(tableId), checkObjects.ToStringForSql());
                }
                else
                {
                    strSql = string.Format(@"select a.pk_hr_pf_checkobject,b.cDepCode,b.cDepName from hr_pf_checkobject as a,department as b where a.cDepCode=b.cDepCode and a.fk_pk_hr_pf_pftable={0} and a.pk_hr_pf_checkobject in ({1}) and a.bReleaseState=0", DataChecker.QuotedStr(tableId), checkObjects.ToStringForSql());
                }
                
                SqlDataReader dr = conn.GetDataReader(strSql) as SqlDataReader;
                while (dr.Read())
                {
                    checkObjects.Remove(Convert.ToString(dr["pk_hr_pf_checkobject"]));
                    if (tableType == CheckType.PersonCheck)
                    {
                        msg += Convert.ToString(dr["cPsn_name"]) + "(" + Convert.ToString(dr["cPsn_num"]) + ")，";
                    }
                    else
                    {
                        msg += Convert.ToString(dr["cDepName"]) + "(" + Convert.ToString(dr["cDepCode"]) + ")，";
                    }
                }
                if (msg != "")
                {
                    // Drops the final character, which is the separator added after the last
                    // entry.
                    msg = msg.Substring(0, msg.Length - 1);
                }
                return checkObjects;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Unlike the single-checkee overload, this query has no release-state test. It selects
        /// score rows whose person or department code belongs to any listed check object of the
        /// table.
        /// </summary>
        public DataTable GetEvaluateView(string tableId, string tableType, DataList checkObjects)
        {
            IDbSession conn = null;
            try
            {
                conn = GetDbSession();
                conn.Open();
                if (checkObjects.Count == 0)
                {
                    // A placeholder id is added when the list is empty, so the generated IN (...)
                    // list always has at least one entry; an empty IN () is not valid SQL.
                    checkObjects.AddUnique("00000000-0000-0000-0000-000000000000");
                }
                string strSql = "";
                if (tableType == CheckType.PersonCheck)
                {
                    strSql = string.Format(@"select a.pk_hr_v_pf_psnwordscore as mainKey, a.cPsn_num as code,a.cPsn_num,b.cPsn_Name,a.cDept_num,c.cDepName,a.cJobCode,d.vJobName, a.rCheckRelation,e.vdescription as rCheckRelationDesc, a.rCheckPerson,f.cPsn_name as rCheckPersonName, a.bSubmitState,(case when a.bSubmitState=1 then '是' else '否' end) as bSubmitStateDesc from hr_v_pf_psnwordscore as a left join hr_hi_person as b on a.cPsn_num=b.cPsn_num left join department as c on a.cDept_num= c.cDepCode left join hr_om_job as d on a.cJobCode=d.cJobCode left join hr_ct406 as e on a.rCheckRelation=e.ccodeid left join hr_hi_person as f on a.rCheckPerson=f.cPsn_num where a.cPsn_num in (select rPerson from hr_pf_checkobject where pk_hr_pf_checkobject in ({0})) and a.fk_pk_hr_pf_pftable={1}", checkObjects.ToStringForSql(), DataChecker.QuotedStr(tableId));
                }
                else
                {
                    strSql = string.Format(@"select a.pk_hr_v_pf_dptwordscore as mainKey, a.cDepCode as code,a.cDepCode,c.cDepName,CONVERT(varchar(10), c.dDepBeginDate, 20) AS DptBeginDate,a.rDptCheckPsn,b.cPsn_Name, a.rCheckRelation,e.vdescription as rCheckRelationDesc, a.rCheckPerson,f.cPsn_name as rCheckPersonName, a.bSubmitState,(case when a.bSubmitState=1 then '是' else '否' end) as bSubmitStateDesc from hr_v_pf_dptwordscore as a left join hr_hi_person as b on a.rDptCheckPsn=b.cPsn_num left join department as c on a.cDepCode= c.cDepCode left join hr_ct406 as e on a.rCheckRelation=e.ccodeid left join hr_hi_person as f on a.rCheckPerson=f.cPsn_num where a.cDepCode in (select cDepCode from hr_pf_checkobject where pk_hr_pf_checkobject in ({0})) and a.fk_pk_hr_pf_pftable={1}", checkObjects.ToStringForSql(), DataChecker.QuotedStr(tableId));
                }
                DataTable tbl = conn.GetDataTable(strSql);
                return tbl;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                conn.Close();
            }
        }
    }
}
