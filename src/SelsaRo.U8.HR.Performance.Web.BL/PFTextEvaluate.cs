/*
 * Keeps hr_pf_WordScore in step with the detail rows of hr_pf_TableDetail, one row per table,
 * checkee and checker. Add inserts a row only when none exists for that triple, and Delete removes
 * it only once no detail row for the triple remains. Each query picks the checkee column from the
 * table type: cPsn_Num in hr_pf_WordScore or rPersonChecked in hr_pf_TableDetail for person
 * checks, and cDepCode for any other type.
 */
using System;
namespace SelsaRo.U8.HR.Performance.Web.BL
{
    using System.Data.SqlClient;
    /// <summary>
    /// 绩效考核等次打分类
    /// </summary>
    public class PFTextEvaluate
    {
        /// <summary>
        /// 添加文字得分记录
        /// </summary>
        /// <param name="tableId">量表Id</param>
        /// <param name="tableType">量表类型</param>
        /// <param name="checkee">被考评人（组织)</param>
        /// <param name="checker">考评人</param>
        public static void Add(string tableId, string tableType, string checkee, string checker)
        {
            // Repeated calls for the same table, checkee and checker leave a single row.
            if (IsExist(tableId, tableType, checkee, checker))
            {
                return;
            }
            string strGuid;
            Guid id = System.Guid.NewGuid();
            strGuid = id.ToString();
            //获取计划ID
            PfTable tbInfo = new PfTable(tableId);
            // The plan id is read from the table so the new row carries fk_PK_hr_pf_Plan; an
            // unknown table id gives a null plan id here.
            string planId = tbInfo.fk_PK_hr_pf_Plan;
            string sql;
            if (tableType == CheckType.PersonCheck)
            {
                // The new row starts with bSubmitState 0 and a fresh Guid as its key.
                sql = string.Format("INSERT INTO hr_pf_WordScore (PK_hr_pf_WordScore, fk_PK_hr_pf_Plan, fk_PK_hr_pf_PfTable, cPsn_Num, rCheckPerson, bSubmitState)VALUES({0}, {1}, {2}, {3}, {4}, {5})", SqlDb.QuotedStr( strGuid), SqlDb.QuotedStr((planId)), SqlDb.QuotedStr( tableId), SqlDb.QuotedStr( checkee), SqlDb.QuotedStr( checker), 0);
            }
            else
            {
                sql = string.Format("INSERT INTO hr_pf_WordScore (PK_hr_pf_WordScore, fk_PK_hr_pf_Plan, fk_PK_hr_pf_PfTable, cDepCode, rCheckPerson, bSubmitState)VALUES({0}, {1}, {2}, {3}, {4}, {5})", SqlDb.QuotedStr( strGuid), SqlDb.QuotedStr((planId)), SqlDb.QuotedStr( tableId), SqlDb.QuotedStr( checkee), SqlDb.QuotedStr( checker), 0);
            }
            SqlDb.Exec(sql);
        }

        /// <summary>
        /// 删除文字评分记录
        /// </summary>
        /// <param name="tableId">量表Id</param>
        /// <param name="tableType">量表类型</param>
        /// <param name="checkee">被考评人（组织)</param>
        /// <param name="checker">考评人</param>
        public static void Delete(string tableId, string tableType, string checkee, string checker)
        {
            //当表存在时不删除
            if (IsExistInTable(tableId, tableType, checkee, checker))
            {
                // Example: a checker rates one checkee on two indexes. Deleting the first detail
                // row leaves the second in hr_pf_TableDetail, so the word-score row stays, and
                // only removing the last detail row deletes it. PFTableDetail writes detail rows
                // before calling this, so the count reflects the saved state.
                return;
            }
            string sql;
            if (tableType == CheckType.PersonCheck)
            {
                // Removes every word-score row that matches this triple, not just one.
                sql = string.Format("DELETE FROM hr_pf_WordScore WHERE fk_PK_hr_pf_PfTable={0} AND cPsn_Num={1} AND rCheckPerson={2}", SqlDb.QuotedStr( tableId), SqlDb.QuotedStr( checkee), SqlDb.QuotedStr( checker));
            }
            else
            {
                sql = string.Format("DELETE FROM hr_pf_WordScore WHERE fk_PK_hr_pf_PfTable={0} AND cDepCode={1} AND rCheckPerson={2}", SqlDb.QuotedStr( tableId), SqlDb.QuotedStr( checkee), SqlDb.QuotedStr( checker));
            }
            SqlDb.Exec( sql);
        }

        /// <summary>
        /// 是否存在文字评分记录(在hr_pf_WordScore表中查找)
        /// </summary>
        /// <param name="tableId">量表Id</param>
        /// <param name="tableType">量表类型</param>
        /// <param name="checkee">被考评人（组织)</param>
        /// <param name="checker">考评人</param>
        /// <returns>true or false</returns>
        private static bool IsExist(string tableId, string tableType, string checkee, string checker)
        {
            string sql;
            if (tableType == CheckType.PersonCheck)
            {
                sql = string.Format("SELECT COUNT(*) FROM hr_pf_WordScore WHERE fk_PK_hr_pf_PfTable={0} AND cPsn_Num={1} AND rCheckPerson={2}", SqlDb.QuotedStr( tableId), SqlDb.QuotedStr( checkee), SqlDb.QuotedStr( checker));
            }
            else
            {
                sql = string.Format("SELECT COUNT(*) FROM hr_pf_WordScore WHERE fk_PK_hr_pf_PfTable={0} AND cDepCode={1} AND rCheckPerson={2}", SqlDb.QuotedStr( tableId), SqlDb.QuotedStr( checkee), SqlDb.QuotedStr( checker));
            }
            // COUNT(*) returns a single value, converted to int, and any count above zero means
            // the record exists.
            if (Convert.ToInt32( SqlDb.GetScalar( sql)) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 是否存在文字评分记录（在hr_pf_TableDetail中查找）
        /// </summary>
        /// <param name="tableId">量表Id</param>
        /// <param name="tableType">量表类型</param>
        /// <param name="checkee">被考评人（组织)</param>
        /// <param name="checker">考评人</param>
        /// <returns>true or false</returns>
        private static bool IsExistInTable(string tableId, string tableType, string checkee, string checker)
        {
            string sql;
            if (tableType == CheckType.PersonCheck)
            {
                // In hr_pf_TableDetail the checked person sits in rPersonChecked, not in the
                // cPsn_Num column used by hr_pf_WordScore.
                sql = string.Format("SELECT COUNT(*) FROM hr_pf_TableDetail WHERE fk_PK_hr_pf_PfTable={0} AND rPersonChecked={1} AND rCheckPerson={2}", SqlDb.QuotedStr( tableId), SqlDb.QuotedStr( checkee), SqlDb.QuotedStr( checker));
            }
            else
            {
                sql = string.Format("SELECT COUNT(*) FROM hr_pf_TableDetail WHERE fk_PK_hr_pf_PfTable={0} AND cDepCode={1} AND rCheckPerson={2}", SqlDb.QuotedStr( tableId), SqlDb.QuotedStr( checkee), SqlDb.QuotedStr( checker));
            }
            if (Convert.ToInt32( SqlDb.GetScalar(sql)) > 0)
            {
                return true;
            }
            return false;
        }
    }
}
