/*
 * Loads, edits and writes the aggregated result rows of hr_pf_GatherGrade for one scale table,
 * either as a whole DataTable or one checkee at a time. The constructor fills ScoreSet, callers
 * edit it, and Save passes it to BatchUpdate for hr_pf_GatherGrade. The static methods work on one
 * checkee: GetSore reads the stored grade text, and the UpdateScore overloads keep the numeric
 * nGatherGrade and the text vGatherGrade in step by deriving one from the other before a single
 * UPDATE. Every query picks the checkee column from the table type: cPsn_Num for
 * CheckType.PersonCheck, cDepCode for any other value.
 */
using System;
namespace SelsaRo.U8.HR.Performance.Web.BL
{
    using System.Data;
    using System.Data.SqlClient;
    using SelsaRo.U8.HR.Performance.BL;
    /// <summary>
    /// 绩效考核表结果统计类
    /// </summary>
    public class PFResultSum
    {
        /// <summary>
        /// 绩效考核表考核结果
        /// </summary>
        private DataTable _ScoreSet;

        /// <summary>
        /// 初始化 PFResultSum 的新实例
        /// </summary>
        public PFResultSum()
        {
        }

        /// <summary>
        /// 初始化 PFResultSum 的新实例
        /// </summary>
        /// <param name="tableCode">量表Id</param>
        /// <param name="tableType">量表类型，1个人，2部门</param>
        public PFResultSum( string tableCode, string tableType)
        {
            string sql;
            // Any table type other than CheckType.PersonCheck takes the department query, which
            // joins Department for cDepName instead of the person view's name, job and department
            // columns.
            if ( tableType == CheckType.PersonCheck)
            {
                sql = "SELECT A.*, hr_v_personInfo.cPsn_Name, hr_v_personInfo.vjobname, hr_v_personInfo.cDepName FROM hr_pf_GatherGrade A LEFT OUTER JOIN hr_v_personInfo ON A.cPsn_Num = hr_v_personInfo.cPsn_Num WHERE fk_PK_hr_pf_PfTable=" + SqlDb.QuotedStr( tableCode);
            }
            else
            {
                sql = "SELECT A.*, Department.cDepName FROM hr_pf_GatherGrade A LEFT OUTER JOIN Department ON A.cDepCode = Department.cDepCode WHERE fk_PK_hr_pf_PfTable=" + SqlDb.QuotedStr( tableCode);
            }
            DataTable table = SqlDb.GetDataTable( sql);
            this._ScoreSet = table;
            // A.* comes first in both queries, so column 0 is the first column of
            // hr_pf_GatherGrade. Making it the primary key lets callers use Rows.Find on it, and
            // setting it throws if the loaded rows repeat a value in that column.
            table.PrimaryKey =new DataColumn[] {  table.Columns[0] };
        }

        /// <summary>
        /// 获取或设置绩效考核得分，类型：DataTable
        /// </summary>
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

        /// <summary>
        /// 保存修改
        /// </summary>
        public void Save()
        {
            this.Check();
            // ScoreSet must be set first, either by the table constructor or through the setter;
            // with the parameterless constructor it is null until then.
            SqlDb.BatchUpdate( this._ScoreSet, "hr_pf_GatherGrade");
        }

        /// <summary>
        /// 检查考核结果
        /// </summary>
        private void Check()
        {
        }

        /// <summary>
        /// 获取被考评人的考评结果
        /// </summary>
        /// <param name="tableId">考核表ID</param>
        /// <param name="tableType">考核表类型</param>
        /// <param name="checkee">被考评人(组织)Id</param>
        /// <returns>考评等次</returns>
        public static string GetSore( string tableId, string tableType, string checkee)
        {
            string sql;
            if ( tableType == CheckType.PersonCheck)
            {
                sql = string.Format("SELECT * FROM hr_pf_GatherGrade WHERE fk_PK_hr_pf_PfTable={0} AND cPsn_Num={1}", SqlDb.QuotedStr( tableId), SqlDb.QuotedStr( checkee));
            }
            else
            {
                sql = string.Format("SELECT * FROM hr_pf_GatherGrade WHERE fk_PK_hr_pf_PfTable={0} AND cDepCode={1}", SqlDb.QuotedStr( tableId), SqlDb.QuotedStr( checkee));
            }
            SqlDataReader reader = SqlDb.GetDataReader( sql);
            // Only the first matching row is read. A missing row throws instead of returning an
            // empty grade, and the reader is closed on both paths before returning or throwing.
            if ( reader.Read())
            {
                string gatherGrade = reader["vGatherGrade"].ToString();
                reader.Close();
                return gatherGrade;
            }
            reader.Close();
            throw new Exception( "没有找到指定的记录!");
        }

        /// <summary>
        /// 更新量表考核结果
        /// </summary>
        /// <param name="tableId">考核表ID</param>
        /// <param name="tableType">考核表类型</param>
        /// <param name="checkee">被考评人(组织)Id</param>
        public static void UpdateScore(string tableId, string tableType, string checkee)
        {
            // The checkee's percent score comes from Score.GetCheckeeScore and goes to the float
            // overload, which derives the grade text from it.
            float nGatherGrade = Score.GetCheckeeScore( tableId, tableType, checkee);
            UpdateScore( tableId, tableType, checkee, nGatherGrade);
        }

        /// <summary>
        /// 更新量表考核结果
        /// </summary>
        /// <param name="tableId">考核表ID</param>
        /// <param name="tableType">考核表类型</param>
        /// <param name="checkee">被考评人(组织)Id</param>
        /// <param name="percentScore">百分制考评得分</param>
        public static void UpdateScore(string tableId, string tableType, string checkee, float percentScore)
        {
            // The table's score mode turns the percent score into the grade text stored in
            // vGatherGrade, so both columns describe the same result.
            ScoreMode scMode = ScoreModeFactory.GetScoreMode( tableId);
            string vGatherGrade = scMode.ToActualScore( percentScore);
            string sql;
            if ( tableType == CheckType.PersonCheck)
            {
                // This is an UPDATE, so nothing is written when no hr_pf_GatherGrade row exists
                // yet for this table and checkee.
                sql = string.Format("UPDATE hr_pf_GatherGrade SET nGatherGrade={0}, vGatherGrade={1} WHERE fk_PK_hr_pf_PfTable={2} AND cPsn_Num={3}", percentScore, SqlDb.QuotedStr( vGatherGrade), SqlDb.QuotedStr( tableId), SqlDb.QuotedStr( checkee));
            }
            else
            {
                sql = string.Format("UPDATE hr_pf_GatherGrade SET nGatherGrade={0}, vGatherGrade={1} WHERE fk_PK_hr_pf_PfTable={2} AND cDepCode={3}", percentScore, SqlDb.QuotedStr( vGatherGrade), SqlDb.QuotedStr( tableId), SqlDb.QuotedStr( checkee));
            }
            SqlDb.Exec( sql);
        }

        /// <summary>
        /// 更新量表考核结果
        /// </summary>
        /// <param name="tableId">考核表ID</param>
        /// <param name="tableType">考核表类型</param>
        /// <param name="checkee">被考评人(组织)Id</param>
        /// <param name="score">等次</param>
        public static void UpdateScore(string tableId, string tableType, string checkee, string score)
        {
            // This is the reverse of the float overload. The given grade is looked up as this
            // table's ScoreRank and converted to the percent score stored in nGatherGrade, while
            // the grade text itself is stored as passed.
            ScoreRank scRank = ScoreRankFactory.GetScoreRank( tableId, score);
            float nGatherGrade = scRank.ToPercentScore();
            string sql;
            if ( tableType == CheckType.PersonCheck)
            {
                sql = string.Format("UPDATE hr_pf_GatherGrade SET nGatherGrade={0}, vGatherGrade={1} WHERE fk_PK_hr_pf_PfTable={2} AND cPsn_Num={3}", nGatherGrade, SqlDb.QuotedStr( score), SqlDb.QuotedStr( tableId), SqlDb.QuotedStr( checkee));
            }
            else
            {
                sql = string.Format("UPDATE hr_pf_GatherGrade SET nGatherGrade={0}, vGatherGrade={1} WHERE fk_PK_hr_pf_PfTable={2} AND cDepCode={3}", nGatherGrade, SqlDb.QuotedStr( score), SqlDb.QuotedStr( tableId), SqlDb.QuotedStr( checkee));
            }
            SqlDb.Exec( sql);
        }
    }
}
