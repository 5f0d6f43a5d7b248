/*
 * Builds SQL text for reading and writing performance results; the static builders only return
 * strings and run no query. Each one branches on strTableType: person checks match on cPsn_Num or
 * rPersonChecked, and other types match on cDepCode. Single values go through
 * DataChecker.QuotedStr or EscapeSql. Checkee id lists, the extra field, from and where fragments,
 * total-result table and column names, and float values are joined in as given, so callers supply
 * them as finished SQL text.
 */
using System;
using UFIDA.U8.HR.Framework;
using UFIDA.U8.HR.Framework.DbAccess;
using UFIDA.U8.HR.Framework.Biz;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    ///<summary>
    ///绩效管理结果数据库服务
    ///</summary>
    public class PFResultSQL:BizBase
    {
        /// <summary>
        /// Doubles single quotes so strTableId can sit inside the quoted literals that GetEntity
        /// builds.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static string GetEntity(string strTableId, string strTableType,string strCheckeeId,string strFields,string strFrom,string strWhere,UserSession us)
        {
            string strSql = "";
            // The table's own TableType, loaded with the given session, decides whether strFields
            // and strWhere are used; strTableType only picks the person or department form.
            PfTable table = new PfTable(strTableId, us);
            if(table.TableType == CheckType.PersonCheck) {
                if(strTableType == CheckType.PersonCheck) {
                    // strFields follows the last select column, strFrom the table list and
                    // strWhere the last condition, so each must bring its own leading comma or
                    // connective. strCheckeeId goes into IN(...) as a ready, quoted list.
                    strSql = "select pinfo.cpsn_name,pinfo.cdepname,pinfo.vjobname,gg.*,case gg.bAuditState when 1 then '是' else '否' end as vAuditState" + strFields
                        + " from hr_pf_GatherGrade gg,hr_v_personInfo pinfo" + strFrom
                        + " where gg.fk_PK_hr_pf_PfTable='" + EscapeSql(strTableId) + "' and gg.cpsn_num in(" + strCheckeeId + ") and gg.cpsn_num=pinfo.cpsn_num" + strWhere;
                } else {
                    // For departments, dDepBeginDate is converted with style 20 and cut to ten
                    // characters, which gives year-month-day text.
                    strSql = "select dt.cdepname,CONVERT(varchar(10), dDepBeginDate, 20) AS DptBeginDate,gg.*,case gg.bAuditState when 1 then '是' else '否' end as vAuditState" + strFields
                        + " from hr_pf_GatherGrade gg,Department dt" + strFrom
                        + " where gg.fk_PK_hr_pf_PfTable='" + EscapeSql(strTableId) + "' and gg.cdepcode in(" + strCheckeeId + ") and gg.cDepCode=dt.cDepCode" + strWhere;
                }
            } else {
                if(strTableType == CheckType.PersonCheck) {
                    // When the table itself is not a person check, strFields and strWhere are left
                    // out; only strFrom is still appended.
                    strSql = "select pinfo.cpsn_name,pinfo.cdepname,pinfo.vjobname,gg.*,case gg.bAuditState when 1 then '是' else '否' end as vAuditState from hr_pf_GatherGrade gg,hr_v_personInfo pinfo"
                        + strFrom + " where gg.fk_PK_hr_pf_PfTable='" + EscapeSql(strTableId) + "' and gg.cpsn_num in(" + strCheckeeId + ") and gg.cpsn_num=pinfo.cpsn_num";
                } else {
                    strSql = "select dt.cdepname,CONVERT(varchar(10), dDepBeginDate, 20) AS DptBeginDate,gg.*,case gg.bAuditState when 1 then '是' else '否' end as vAuditState from hr_pf_GatherGrade gg,Department dt"
                        + strFrom + " where gg.fk_PK_hr_pf_PfTable='" + EscapeSql(strTableId) + "' and gg.cdepcode in(" + strCheckeeId + ") and gg.cDepCode=dt.cDepCode";
                }
            }
            return strSql;
        }

        ///<summary>
        ///获取指标详细信息
        ///</summary>
        public static string GetIndexDetail(string strTableId, string strTableType, string strCheckeeId,string strIndexId)
        {
            string strSql="";
            // The placeholder order differs between the branches. In both, the index key matches
            // fk_PK_hr_pf_Indexes and the checkee matches the person or department column, with
            // rows sorted by rCheckRelation.
            if(strTableType == CheckType.PersonCheck) {
                strSql = string.Format("select nCheckRelationPower,nCheckPersonPower,nStandardValue from hr_pf_TableDetail where fk_PK_hr_pf_PfTable={0} and fk_PK_hr_pf_Indexes={2} and rPersonChecked={1} order by rCheckRelation",
                    DataChecker.QuotedStr(strTableId), DataChecker.QuotedStr(strCheckeeId), DataChecker.QuotedStr(strIndexId));
            } else {
                strSql = string.Format("select nCheckRelationPower,nCheckPersonPower,nStandardValue from hr_pf_TableDetail where fk_PK_hr_pf_PfTable={0} and fk_PK_hr_pf_Indexes={1} and cDepCode={2} order by rCheckRelation",
                    DataChecker.QuotedStr(strTableId), DataChecker.QuotedStr(strIndexId), DataChecker.QuotedStr(strCheckeeId));
            }
            return strSql;
        }

        ///<summary>
        ///获取指标分值
        ///</summary>
        public static string GetIndexPower(string strTableId, string strIndexId)
        {
           
            // Reads both power columns for one index of one table from the hr_v_pf_TIndex2 view.
            string strSql=string.Format("select nStandardPower,nTopStardardPower from hr_v_pf_TIndex2 where fk_PK_hr_pf_PfTable={0} and rStandard={1}"
                ,DataChecker.QuotedStr(strTableId), DataChecker.QuotedStr(strIndexId));
            return strSql;
        }

        ///<summary>
        ///取得涉及总结果的数据取源
        ///</summary>
        public static string GetIndexSourceByIndex(string strIndexPKs)
        {
            // If the index list is only an empty quoted literal, the index filter is dropped and
            // every source whose table code starts with hr_pf_TotalResult is returned. Otherwise
            // strIndexPKs goes into IN(...) as given.
            if(strIndexPKs.Trim() == "''") {
                return string.Format("select ctablecode,citemcode from hr_pf_IndexSource where ctablecode like 'hr_pf_TotalResult%'");
            } else {
                return string.Format("select ctablecode,citemcode from hr_pf_IndexSource where fk_pk_hr_pf_indexes in({0}) and ctablecode like 'hr_pf_TotalResult%'",strIndexPKs);
            }
            
        }

        ///<summary>
        ///审核总结果
        ///</summary>
        public static string AuditTotalResultXXXX(string strTableId,string strTableType,string strCheckeeId,bool isAudit)
        {
            string strSql, auditState;
            // The flag becomes a literal 1 or 0 in the set clause.
            if(isAudit) {
                auditState = "1";
            } else {
                auditState = "0";
            }
            if(strTableType == CheckType.PersonCheck) {
                strSql = string.Format("update hr_pf_GatherGrade set bAuditState=" + auditState + " where fk_PK_hr_pf_PfTable={0} and cPsn_Num={1}",DataChecker.QuotedStr(strTableId), DataChecker.QuotedStr(strCheckeeId));
            } else {
                strSql = string.Format("update hr_pf_GatherGrade set bAuditState=" + auditState + " where fk_PK_hr_pf_PfTable={0} and cDepCode={1}", DataChecker.QuotedStr(strTableId), DataChecker.QuotedStr(strCheckeeId));
            }
            return strSql;
        }

        ///<summary>
        ///获取量表中所包含的所有指标
        ///</summary>
        public static string GetIncludedIndex(string strTableId)
        {
            // Sorts by index type descending, then top standard, standard level and standard.
            string strSql = string.Format("select rstandard from hr_v_pf_tindex2 where fk_pk_hr_pf_pftable={0} order by rindextype desc, rTopStandard,istandardlevel,rStandard",DataChecker.QuotedStr(strTableId));
            return strSql;
        }

        ///<summary>
        ///更新指标结果
        ///</summary>
        public static string UpdateGradeResult(string strTableId, string strTableType, string strCheckeeId, string strIndexPK,string vGradeResult,float nGradeResult)
        {
            string strSql;
            if(strTableType == CheckType.PersonCheck) {
                // Placeholder {3} is the quoted text result. nGradeResult is joined into the
                // format string through its default conversion before the format is applied.
                strSql = string.Format("update hr_pf_GradeResult set vGradeResult={3},nGradeResult=" + nGradeResult + " where fk_PK_hr_pf_PfTable={0} and fk_PK_hr_pf_Indexes={1} and cPsn_Num={2}",
                    DataChecker.QuotedStr(strTableId),DataChecker.QuotedStr(strIndexPK), DataChecker.QuotedStr(strCheckeeId), DataChecker.QuotedStr(vGradeResult));
            } else {
                strSql = string.Format("update hr_pf_GradeResult set vGradeResult={3},nGradeResult=" + nGradeResult + " where fk_PK_hr_pf_PfTable={0} and fk_PK_hr_pf_Indexes={1} and cDepCode={2}",
                    DataChecker.QuotedStr(strTableId), DataChecker.QuotedStr(strIndexPK), DataChecker.QuotedStr(strCheckeeId), DataChecker.QuotedStr(vGradeResult));
            }
            return strSql;
        }

        ///<summary>
        ///更新总结果
        ///</summary>
        public static string UpdateTotalResultXXXX(string strTableId, string strTableType, string strCheckeeId, string TotalResultTableCode, string TotalResultItemCode, string strValue)
        {
            string strSql;
            if(strTableType == CheckType.PersonCheck) {
                // The table and column named by TotalResultTableCode and TotalResultItemCode are
                // joined in unquoted before formatting; only strValue is quoted.
                strSql = "update " + TotalResultTableCode + " set " + TotalResultItemCode + "={2} where fk_PK_hr_pf_PfTable={0} and cPsn_Num={1}";
                strSql = string.Format(strSql, DataChecker.QuotedStr(strTableId), DataChecker.QuotedStr(strCheckeeId), DataChecker.QuotedStr(strValue));
            } else {
                strSql = "update " + TotalResultTableCode + " set " + TotalResultItemCode + "={2} where fk_PK_hr_pf_PfTable={0} and cDepCode={1}";
                strSql = string.Format(strSql, DataChecker.QuotedStr(strTableId), DataChecker.QuotedStr(strCheckeeId), DataChecker.QuotedStr(strValue));
            }
            return strSql;
        }

        ///<summary>
        ///将汇总等级写回总结果
        ///</summary>
        public static string UpdateGatherToResultXXXX(string strTableId, string strTableType, string strCheckeeId, string vGatherGrade)
        {
            string strSql;
            if(strTableType == CheckType.PersonCheck) {
                // The target is fixed as hr_pf_TotalResult0001 and its vGatherGrade column, unlike
                // UpdateTotalResultXXXX, where the caller names both.
                strSql = string.Format("update hr_pf_TotalResult0001 set vGatherGrade={2} where fk_PK_hr_pf_PfTable={0} and cPsn_Num={1}",DataChecker.QuotedStr(strTableId), DataChecker.QuotedStr(strCheckeeId), DataChecker.QuotedStr(vGatherGrade));
            } else {
                strSql = string.Format("update hr_pf_TotalResult0001 set vGatherGrade={2} where fk_PK_hr_pf_PfTable={0} and cDepCode={1}",DataChecker.QuotedStr(strTableId), DataChecker.QuotedStr(strCheckeeId), DataChecker.QuotedStr(vGatherGrade));
            }
            return strSql;
        }

        ///<summary>
        ///将汇总等级写回分值等级
        ///</summary>
        public static string UpdateGatherToGatherGrade(string strTableId, string strTableType, string strCheckeeId, string vGatherGrade, float nGatherGrade)
        {
            string strSql;
            if(strTableType == CheckType.PersonCheck) {
                // Writes both the text grade and the numeric grade to the checkee's
                // hr_pf_GatherGrade row for this table.
                strSql = string.Format("update hr_pf_GatherGrade set vGatherGrade={2},nGatherGrade=" + nGatherGrade + " where fk_PK_hr_pf_PfTable={0} and cPsn_Num={1}",DataChecker.QuotedStr(strTableId), DataChecker.QuotedStr(strCheckeeId), DataChecker.QuotedStr(vGatherGrade));
            } else {
                strSql = string.Format("update hr_pf_GatherGrade set vGatherGrade={2},nGatherGrade=" + nGatherGrade + " where fk_PK_hr_pf_PfTable={0} and cDepCode={1}", DataChecker.QuotedStr(strTableId), DataChecker.QuotedStr(strCheckeeId), DataChecker.QuotedStr(vGatherGrade));
            }
            return strSql;
        }

        ///<summary>
        ///取得计划的等级模式
        ///</summary>
        public static string GetPlanGradeModePK(string strTableId)
        {
            // Follows the table's fk_PK_hr_pf_plan to its plan and returns that plan's rGradeMode.
            string strSql = string.Format("select hr_pf_plan.rGradeMode from hr_pf_plan,hr_pf_PfTable where hr_pf_PfTable.PK_hr_pf_PfTable={0} and hr_pf_plan.PK_hr_pf_plan=hr_pf_PfTable.fk_PK_hr_pf_plan",
                DataChecker.QuotedStr(strTableId));
            return strSql;
        }
    }
}
