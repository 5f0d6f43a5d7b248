/*
 * Carries the pieces of one appraisal result detail: three index DataTables plus score text,
 * evaluation text and a submit flag, with no logic between them. The static GetResultDetail reads
 * the evaluation-grade rows of one checkee from hr_v_pf_EvGrade.
 */
namespace SelsaRo.U8.HR.Performance.Web.BL
{
    using System.Data;
    using System.Data.SqlClient;

    public class PFResultDetail
    {
        private DataTable _AppraiseIndexSet;
        private DataTable _DivideGoalIndexSet;
        private DataTable _CalculateIndexSet;
        private string _Score;
        private string _EvaluateText;
        private bool _SubmitState;

        public DataTable AppraiseIndexSet
        {
            get
            {
                return this._AppraiseIndexSet;
            }
            set
            {
                this._AppraiseIndexSet = value;
            }
        }

        public DataTable DivideGoalIndexSet
        {
            get
            {
                return this._DivideGoalIndexSet;
            }
            set
            {
                this._DivideGoalIndexSet = value;
            }
        }

        public DataTable CalculateIndexSet
        {
            get
            {
                return this._CalculateIndexSet;
            }
            set
            {
                this._CalculateIndexSet = value;
            }
        }

        public string Score
        {
            get
            {
                return this._Score;
            }
            set
            {
                this._Score = value;
            }
        }

        public string EvaluateText
        {
            get
            {
                return this._EvaluateText;
            }
            set
            {
                this._EvaluateText = value;
            }
        }

        public bool SubmitState
        {
            get
            {
                return this._SubmitState;
            }
            set
            {
                this._SubmitState = value;
            }
        }

        /// <summary>
        /// Returns every evaluation-grade row of the checkee on the table, ordered by index key so
        /// rows of the same index sit together. Person tables match the checkee code against
        /// rPersonChecked, and all other table types against rDptChecked.
        /// </summary>
        public static DataTable GetResultDetail(string tableId, string tableType, string checkee)
        {
            string sql;
            if (tableType == CheckType.PersonCheck)
            {
                sql = string.Format("SELECT * FROM hr_v_pf_EvGrade WHERE fk_PK_hr_pf_PfTable={0} AND rPersonChecked={1} ORDER BY fk_PK_hr_pf_Indexes", SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(checkee));
            }
            else
            {
                sql = string.Format("SELECT * FROM hr_v_pf_EvGrade WHERE fk_PK_hr_pf_PfTable={0} AND rDptChecked={1} ORDER BY fk_PK_hr_pf_Indexes", SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(checkee));
            }
            return SqlDb.GetDataTable(sql);
        }
    }
}
