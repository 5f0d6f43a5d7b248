/*
 * Saves and recalculates appraisal results for one scale table. TableId, TableType and ScoreSet
 * must be set before Save or Sum; ScoreSet is a DataTable of per-index grade rows that may cover
 * several checkees. Both methods filter ScoreSet to one checkee and copy each index grade into its
 * mapped total-result column. They then store the overall grade in hr_pf_TotalResult0001, write
 * ScoreSet back to hr_pf_GradeResult and update the summary through PFResultSum. Save stores
 * grades as supplied, while Sum computes them through Score and ScoreMode.
 */
namespace SelsaRo.U8.HR.Performance.Web.BL
{
    using System;
    using System.Data;
    using System.Data.SqlClient;

    [Serializable]
    public class PFResult
    {
        private string _TableId;
        private string _TableType;
        private bool _IsEmpty;
        private DataTable _ScoreSet;

        /// <summary>
        /// Sets the checkee's audit state to 1; Save refuses any checkee whose CheckObject reports
        /// bAuditState.
        /// </summary>
        public void Check(string checkee)
        {
            CheckObject.SetAuditState(this._TableId, this._TableType, checkee, 1);
        }

        /// <summary>
        /// Stores grades entered by hand: each of the checkee's rows supplies its vGradeResult
        /// text, and score becomes the overall grade. The whole ScoreSet table is passed to
        /// BatchUpdate, not just the filtered rows.
        /// </summary>
        public void Save(string checkee, string score)
        {
            CheckObject checkObject = new CheckObject(this._TableId, this._TableType, checkee);
            if (checkObject.bAuditState)
            {
                throw new Exception("考评对象【" + checkObject.ObjectName + "】的考评结果已审核，不能进行修改!");
            }
            string filterExpression = "";
            // Person tables key rows by cPsn_Num and department tables by cDepCode, so the checkee
            // code must match that column.
            if (this._TableType == CheckType.PersonCheck)
            {
                filterExpression = "cPsn_Num =" + SqlDb.QuotedStr(checkee);
            }
            else
            {
                filterExpression = "cDepCode =" + SqlDb.QuotedStr(checkee);
            }
            DataRow[] rowArray = this._ScoreSet.Select(filterExpression);
            foreach (DataRow row in rowArray)
            {
                string indexId = row["fk_PK_hr_pf_Indexes"].ToString();
                string gradeResult = row["vGradeResult"].ToString();
                SaveToIndexRst(this._TableId, this._TableType, checkee, indexId, gradeResult);
            }
            SaveToTotalRst(this._TableId, this._TableType, checkee, score);
            SqlDb.BatchUpdate(this.ScoreSet, "hr_pf_GradeResult");
            PFResultSum.UpdateScore(this._TableId, this._TableType, checkee, score);
        }

        /// <summary>
        /// Copies one index grade into the total-result column mapped to that index in
        /// hr_pf_indexsource. Only the first mapping row whose table code starts with
        /// hr_pf_totalresult is used, and an index with no such mapping is skipped. The table and
        /// column names come from the mapping and are placed into the SQL as identifiers.
        /// </summary>
        private static void SaveToIndexRst(string tableId, string tableType, string checkee, string index, string score)
        {
            string tableCode = "";
            string itemCode = "";
            string sql = string.Format("SELECT * FROM hr_pf_indexsource WHERE fk_PK_hr_pf_Indexes={0} AND cTableCode LIKE 'hr_pf_totalresult%'", SqlDb.QuotedStr(index));
            SqlDataReader dataReader = SqlDb.GetDataReader(sql);
            if (dataReader.Read())
            {
                tableCode = dataReader["cTableCode"].ToString();
                itemCode = dataReader["cItemCode"].ToString();
            }
            dataReader.Close();
            if (tableCode == "") return;  //指标没有对应的总结果表列
            if (tableType == CheckType.PersonCheck)
            {
                sql = string.Format("UPDATE {0} SET {1} = {2} WHERE fk_PK_hr_pf_PfTable={3} AND cPsn_Num={4}", tableCode, itemCode, SqlDb.QuotedStr(score), SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(checkee));
            }
            else
            {
                sql = string.Format("UPDATE {0} SET {1} = {2} WHERE fk_PK_hr_pf_PfTable={3} AND cDepCode={4}", tableCode, itemCode, SqlDb.QuotedStr(score), SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(checkee));
            }
            SqlDb.Exec(sql);
        }

        private static void SaveToTotalRst(string tableId, string tableType, string checkee, string score)
        {
            string sql;
            if (tableType == CheckType.PersonCheck)
            {
                sql = string.Format("UPDATE hr_pf_TotalResult0001 SET vGatherGrade={0} WHERE fk_PK_hr_pf_PfTable={1} AND cPsn_Num={2}", SqlDb.QuotedStr(score), SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(checkee));
            }
            else
            {
                sql = string.Format("UPDATE hr_pf_TotalResult0001 SET vGatherGrade={0} WHERE fk_PK_hr_pf_PfTable={1} AND cDepCode={2}", SqlDb.QuotedStr(score), SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(checkee));
            }
            SqlDb.Exec(sql);
        }

        /// <summary>
        /// Recalculates a checkee's result. Score.CanSum runs first, so its failure stops the
        /// method before any row changes. Each index row gets its raw score in nGradeResult and the
        /// index ScoreMode's text form in vGradeResult. The overall score is then converted with
        /// the table-level ScoreMode before being stored as vGatherGrade, while PFResultSum
        /// receives the raw float.
        /// </summary>
        public void Sum(string checkee)
        {
            Score.CanSum(this._TableId, this._TableType, checkee);
            string filterExpression = "";
            if (this._TableType == CheckType.PersonCheck)
            {
                filterExpression = "cPsn_Num =" + SqlDb.QuotedStr(checkee);
            }
            else
            {
                filterExpression = "cDepCode =" + SqlDb.QuotedStr(checkee);
            }
            DataRow[] rowArray = this._ScoreSet.Select(filterExpression);
            foreach (DataRow row in rowArray)
            {
                string indexId = row["fk_PK_hr_pf_Indexes"].ToString();
                float indexScore = Score.GetIndexScore(this._TableId, this._TableType, indexId, checkee);
                ScoreMode scoreMode = ScoreModeFactory.GetScoreMode(this._TableId, this._TableType, indexId, checkee);
                string score = scoreMode.ToActualScore(indexScore);
                row["nGradeResult"] = indexScore;
                row["vGradeResult"] = score;
                SaveToIndexRst(this._TableId, this._TableType, checkee, indexId, score);
            }
            // The rows were changed in memory in the loop above; this writes them to
            // hr_pf_GradeResult only after every index is done.
            SqlDb.BatchUpdate(this._ScoreSet, "hr_pf_GradeResult");
            float checkeeScore = Score.GetCheckeeScore(this._TableId, this._TableType, checkee);
            PFResultSum.UpdateScore(this._TableId, this._TableType, checkee, checkeeScore);
            ScoreMode tableScoreMode = ScoreModeFactory.GetScoreMode(this._TableId);
            string totalScore = tableScoreMode.ToActualScore(checkeeScore);
            SaveToTotalRst(this._TableId, this._TableType, checkee, totalScore);
        }

        /// <summary>
        /// Loads the scale table on each read to find its plan key. Plan builds on this, so each
        /// Plan read costs two lookups.
        /// </summary>
        public string PlanId
        {
            get
            {
                PfTable table = new PfTable(this._TableId);
                return table.fk_PK_hr_pf_Plan;
            }
        }

        public PfPlan Plan
        {
            get
            {
                return new PfPlan(this.PlanId);
            }
        }

        public string TableId
        {
            get
            {
                return this._TableId;
            }
            set
            {
                this._TableId = value;
            }
        }

        public string TableType
        {
            get
            {
                return this._TableType;
            }
            set
            {
                this._TableType = value;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return this._IsEmpty;
            }
            set
            {
                this._IsEmpty = value;
            }
        }

        public DataTable ScoreSet
        {
            get
            {
                return this._ScoreSet;
            }
            set
            {
                this._ScoreSet = value;
            }
        }
    }
}
