/*
 * Holds one performance-appraisal feedback record from hr_pf_FeedBack and moves it through its
 * life: loaded by key or filled through setters, validated and inserted, edited, submitted, or
 * deleted while still unsubmitted. Static helpers decide whether a user may give feedback on a
 * scale table. They also list feedback rows as DataTables, joined to person details for person
 * checks or to department details otherwise. The rules lean on other classes: CheckObject and
 * Checker for audit state, User for who is a checkee or department self-assessor, PfTable for
 * sealing, and the owning plan for seal and close state. A typical flow is CanFeedBack, then
 * Insert, any Update calls, and finally Submit, after which deletion is refused.
 */
namespace SelsaRo.U8.HR.Performance.Web.BL
{
    using System;
    using System.Data;
    using System.Data.SqlClient;

    [Serializable]
    public class PFFeedBack
    {
        /// <summary>
        /// Person built from the feedback author's code when the record is loaded by key; it stays
        /// null for instances filled through setters.
        /// </summary>
        private Person _CheckeeInfo;
        private string _PK_hr_pf_FeedBack;
        private int _iRecordID;
        private bool _blastflag;
        private string _vRemark;
        private string _rFeedBackPsn;
        private string _cDepCode;
        private bool _bIsDepFeedBack;
        private string _vCheckOpinion;
        private string _vOpinionForSup;
        private string _vWantTraining;
        private string _vWantHelp;
        private string _vNextWork;
        private string _vOtherOpinion;
        private bool _bSubmitState;
        /// <summary>
        /// Key of the scale table the feedback belongs to; the Plan property and the duplicate
        /// count in Check both go through it.
        /// </summary>
        private string _fk_PK_hr_pf_PfTable;
        private float _nStatus2;
        private string _vStatus1;

        public PFFeedBack()
        {
        }

        /// <summary>
        /// Loads the row whose key equals id. When no row matches, every field keeps its default
        /// (null strings, false flags) and CheckeeInfo stays null, so callers such as Delete see an
        /// unsubmitted record.
        /// </summary>
        public PFFeedBack(string id)
        {
            string sql = string.Format("SELECT * FROM hr_pf_FeedBack WHERE PK_hr_pf_FeedBack={0}", SqlDb.QuotedStr(id));
            SqlDataReader dataReader = SqlDb.GetDataReader(sql);
            if (dataReader.Read())
            {
                this._PK_hr_pf_FeedBack = dataReader["PK_hr_pf_FeedBack"].ToString();
                this._rFeedBackPsn = dataReader["rFeedBackPsn"].ToString();
                this._cDepCode = dataReader["cDepCode"].ToString();
                this._bIsDepFeedBack = Convert.ToBoolean(dataReader["bIsDepFeedBack"]);
                this._vCheckOpinion = dataReader["vCheckOpinion"].ToString();
                this._vOpinionForSup = dataReader["vOpinionForSup"].ToString();
                this._vWantTraining = dataReader["vWantTraining"].ToString();
                this._vWantHelp = dataReader["vWantHelp"].ToString();
                this._vNextWork = dataReader["vNextWork"].ToString();
                this._vOtherOpinion = dataReader["vOtherOpinion"].ToString();
                this._bSubmitState = Convert.ToBoolean(dataReader["bSubmitState"]);
                this._fk_PK_hr_pf_PfTable = dataReader["fk_PK_hr_pf_PfTable"].ToString();
                this._vRemark = dataReader["vRemark"].ToString();
                this._CheckeeInfo = new Person(this._rFeedBackPsn);
            }
            dataReader.Close();
        }

        /// <summary>
        /// Validation run by Insert before writing. It throws an Exception with a user-facing
        /// message on the first rule broken: an existing feedback for the same table, author and
        /// department; an unaudited department for department feedback; or all six opinion fields
        /// empty.
        /// </summary>
        private void Check()
        {
            // The count matches table, author and department together, so one author may hold one
            // row per department of a table. For example, author P with departments D1 and D2 can
            // insert two rows, but a second D1 row fails here.
            string sql = string.Format("SELECT COUNT(*) FROM hr_pf_FeedBack WHERE fk_PK_hr_pf_PfTable={0} AND rFeedBackPsn={1} AND cDepCode={2}", SqlDb.QuotedStr(this._fk_PK_hr_pf_PfTable), SqlDb.QuotedStr(this._rFeedBackPsn), SqlDb.QuotedStr(this._cDepCode));
            int result = (int) SqlDb.GetScalar(sql);
            if (result > 0)
            {
                throw new Exception("该部门的考评反馈已存在，不能再进行反馈!");
            }
            // Only department feedback waits on the department's audit here; for person tables
            // CanFeedBack checks the checkee's own audit state instead.
            if (this._bIsDepFeedBack)
            {
                CheckObject department = new CheckObject(this._fk_PK_hr_pf_PfTable, CheckType.DepartmentCheck, this._cDepCode);
                if (!department.bAuditState)
                {
                    throw new Exception(string.Format("部门【{0}】的考评结果还没有审核，不能填写反馈!", department.ObjectName));
                }
            }
            // At least one of the six opinion texts must be non-empty; vRemark is not counted.
            if (this._vCheckOpinion == "" && this._vOpinionForSup == "" && this._vWantTraining == "" && this._vWantHelp == "" && this._vNextWork == "" && this._vOtherOpinion == "")
            {
                throw new Exception("请至少填写一项反馈意见!");
            }
        }

        /// <summary>
        /// Throws when the user may not give feedback on the table and returns normally otherwise.
        /// The checks run in a fixed order, so the message shown is for the first failure:
        /// membership (checkee for person tables, department self-assessor for others), then plan
        /// sealing, then audit state, then how many feedback rows the user already has.
        /// </summary>
        public static void CanFeedBack(string tableId, string tableType, string user)
        {
            if (tableType == CheckType.PersonCheck)
            {
                if (!User.IsACheckee(tableId, user))
                {
                    throw new Exception("您不属于该量表的考评对象，不能提交反馈!");
                }
            }
            else if (!User.IsDptCheckPsn(tableId, user))
            {
                throw new Exception("您不属于该量表中任何考评部门的自评人，不能提交反馈!");
            }
            if (PfTable.IsPlanSealed(tableId))
            {
                throw new Exception("计划已经封存,不能提交反馈意见!");
            }
            if (tableType == CheckType.PersonCheck)
            {
                CheckObject checkObject = new CheckObject(tableId, tableType, user);
                if (!checkObject.bAuditState)
                {
                    throw new Exception("您的考评结果还没有审核,不能提交反馈意见!");
                }
            }
            else
            {
                // For department tables, one audited department among those the user self-assesses
                // is enough to pass.
                bool audited = false;
                foreach (CheckObject department in Checker.GetSelfDpt(tableId, user))
                {
                    if (department.bAuditState)
                    {
                        audited = true;
                        break;
                    }
                }
                if (!audited)
                {
                    throw new Exception("您部门的考评结果还没有审核,不能提交反馈意见!");
                }
            }
            DataTable myFeedBackList = GetMyFeedBackList(tableId, tableType, user);
            // A person may hold only one row per table. For department tables the check fails only
            // once the user's row count equals the number of their departments. With three
            // departments and two rows a further feedback is still allowed; with three rows it is
            // not.
            if (tableType == CheckType.PersonCheck)
            {
                if (myFeedBackList.Rows.Count > 0)
                {
                    throw new Exception("每个人只允许填写一条反馈意见!");
                }
            }
            else if (myFeedBackList.Rows.Count == Checker.GetSelfDpt(tableId, user).Count)
            {
                throw new Exception("每个部门只允许填写一条反馈意见!");
            }
        }

        /// <summary>
        /// Deletes this instance's row by its loaded key and then its attachments. It refuses when
        /// the in-memory submit flag is set, so it relies on the instance reflecting the stored
        /// state.
        /// </summary>
        public void Del()
        {
            if (this._bSubmitState)
            {
                throw new Exception("反馈已提交，不能删除!");
            }
            string sql = string.Format("DELETE FROM hr_pf_FeedBack WHERE PK_hr_pf_FeedBack={0}", SqlDb.QuotedStr(this._PK_hr_pf_FeedBack));
            SqlDb.Exec(sql);
            // Attachments are removed by the same key under the PF / PF06 grouping passed to
            // Accessory.
            Accessory.Delete("PF", "PF06", this._PK_hr_pf_FeedBack);
        }

        /// <summary>
        /// Static counterpart of Del: it reloads the record first so the submitted check uses the
        /// stored flag, then deletes the row and its attachments.
        /// </summary>
        public static void Delete(string id)
        {
            PFFeedBack feedBack = new PFFeedBack(id);
            if (feedBack.bSubmitState)
            {
                throw new Exception("反馈已提交，不能删除!");
            }
            string sql = string.Format("DELETE FROM hr_pf_FeedBack WHERE PK_hr_pf_FeedBack={0}", SqlDb.QuotedStr(id));
            SqlDb.Exec(sql);
            Accessory.Delete("PF", "PF06", id);
        }

        /// <summary>
        /// Returns the user's own feedback rows for a table. Both branches filter on rFeedBackPsn,
        /// so department feedback is also found through its author. The left join keeps feedback
        /// rows even when no matching person or department exists.
        /// </summary>
        public static DataTable GetMyFeedBackList(string tableId, string tableType, string user)
        {
            string sql;
            if (tableType == CheckType.PersonCheck)
            {
                sql = string.Format("SELECT hr_v_personInfo.*, hr_pf_FeedBack.* FROM hr_pf_FeedBack LEFT OUTER JOIN hr_v_personInfo ON hr_pf_FeedBack.rFeedBackPsn = hr_v_personInfo.cPsn_Num WHERE fk_PK_hr_pf_PfTable={0} AND rFeedBackPsn={1}", SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(user));
            }
            else
            {
                // DptBeginDate takes the first 10 characters of style 20 (yyyy-mm-dd hh:mi:ss),
                // leaving just the yyyy-mm-dd date.
                sql = string.Format("SELECT Department.*, hr_pf_FeedBack.*, CONVERT(varchar(10), Department.dDepBeginDate, 20) AS DptBeginDate FROM hr_pf_FeedBack LEFT OUTER JOIN Department ON hr_pf_FeedBack.cDepCode = Department.cDepCode WHERE fk_PK_hr_pf_PfTable={0} AND rFeedBackPsn={1}", SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(user));
            }
            return SqlDb.GetDataTable(sql);
        }

        /// <summary>
        /// Lists submitted feedback by others whom the user manages on this table, excluding the
        /// user's own rows. The author codes come from the user's managed checkees: the person code
        /// for person tables, the department self-assessor code otherwise.
        /// </summary>
        public static DataTable GetOtherFeedBackList(string tableId, string tableType, string user)
        {
            string feedBackPsns = "";
            User currentUser = new User(tableId, tableType, user);
            foreach (CheckObject checkee in currentUser.GetCheckeesManaged())
            {
                if (tableType == CheckType.PersonCheck)
                {
                    feedBackPsns = feedBackPsns + SqlDb.QuotedStr(checkee.ObjectCode) + ",";
                }
                else
                {
                    feedBackPsns = feedBackPsns + SqlDb.QuotedStr(checkee.rDptCheckPsn) + ",";
                }
            }
            // Drops the trailing comma left by the loop; for two checkees a and b the result is
            // QuotedStr(a) + "," + QuotedStr(b).
            if (feedBackPsns.Length > 0)
            {
                feedBackPsns = feedBackPsns.Substring(0, feedBackPsns.Length - 1);
            }
            else
            {
                // With no managed checkees the list becomes a single quoted literal, so the IN
                // clause still has an operand.
                feedBackPsns = "''";
            }
            string sql = "";
            if (tableType == CheckType.PersonCheck)
            {
                sql = string.Format("SELECT hr_v_personInfo.*, hr_pf_FeedBack.* FROM hr_pf_FeedBack LEFT OUTER JOIN hr_v_personInfo ON hr_pf_FeedBack.rFeedBackPsn = hr_v_personInfo.cPsn_Num WHERE fk_PK_hr_pf_PfTable={0} AND rFeedBackPsn<>{1} AND bSubmitState=1 AND rFeedBackPsn IN ({2})", SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(user), feedBackPsns);
            }
            else
            {
                sql = string.Format("SELECT Department.*, hr_pf_FeedBack.*, CONVERT(varchar(10), Department.dDepBeginDate, 20) AS DptBeginDate FROM hr_pf_FeedBack LEFT OUTER JOIN Department ON hr_pf_FeedBack.cDepCode = Department.cDepCode WHERE fk_PK_hr_pf_PfTable={0} AND rFeedBackPsn<>{1} AND bSubmitState=1 AND rFeedBackPsn IN ({2})", SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(user), feedBackPsns);
            }
            return SqlDb.GetDataTable(sql);
        }

        /// <summary>
        /// Writes a new row from the current fields once Check passes. The key is not generated
        /// here, so PK_hr_pf_FeedBack must be set beforehand; the two bool flags go out as 1 or 0
        /// literals.
        /// </summary>
        public void Insert()
        {
            this.Check();
            int submitState = 0;
            if (this._bSubmitState)
            {
                submitState = 1;
            }
            int isDepFeedBack = 0;
            if (this._bIsDepFeedBack)
            {
                isDepFeedBack = 1;
            }
            // The column list and the VALUES list must match one for one, so adding a column means
            // changing both.
            string sql = "INSERT INTO hr_pf_FeedBack (PK_hr_pf_FeedBack, rFeedBackPsn, cDepCode,bIsDepFeedBack,vCheckOpinion,vOpinionForSup,vWantTraining,vWantHelp,vNextWork, vOtherOpinion,bSubmitState, fk_PK_hr_pf_PfTable, vRemark)" + "VALUES(" + SqlDb.QuotedStr(this._PK_hr_pf_FeedBack) + "," + SqlDb.QuotedStr(this._rFeedBackPsn) + "," + SqlDb.QuotedStr(this._cDepCode) + "," + isDepFeedBack + "," + SqlDb.QuotedStr(this._vCheckOpinion) + "," + SqlDb.QuotedStr(this._vOpinionForSup) + "," + SqlDb.QuotedStr(this._vWantTraining) + "," + SqlDb.QuotedStr(this._vWantHelp) + "," + SqlDb.QuotedStr(this._vNextWork) + "," + SqlDb.QuotedStr(this._vOtherOpinion) + "," + submitState + "," + SqlDb.QuotedStr(this._fk_PK_hr_pf_PfTable) + "," + SqlDb.QuotedStr(this._vRemark) + ")";
            SqlDb.Exec(sql);
        }

        /// <summary>
        /// Marks the stored row submitted unless the owning plan is sealed or closed. The Plan
        /// property rebuilds PfTable and PfPlan from the database on every access, so the two
        /// checks load the plan twice.
        /// </summary>
        public void Submit()
        {
            if (this.Plan.bSeal)
            {
                throw new Exception("计划已封存，不能提交反馈!");
            }
            // "6" is the plan state that PfPlan.Phase labels as closed.
            if (this.Plan.rPlanState == "6")
            {
                throw new Exception("计划已关闭，不能提交反馈!");
            }
            string sql = "UPDATE hr_pf_FeedBack SET bSubmitState=1 WHERE PK_hr_pf_FeedBack=" + SqlDb.QuotedStr(this._PK_hr_pf_FeedBack);
            SqlDb.Exec(sql);
            // Keeps the instance in step with the database, so a later Del on this object refuses
            // deletion.
            this._bSubmitState = true;
        }

        /// <summary>
        /// Rewrites the six opinion texts and vRemark of the stored row; key, author, department,
        /// table and submit flag stay as stored. The same at-least-one-opinion rule as in Check
        /// applies, but the duplicate and audit checks do not.
        /// </summary>
        public void Update()
        {
            if (this._vCheckOpinion == "" && this._vOpinionForSup == "" && this._vWantTraining == "" && this._vWantHelp == "" && this._vNextWork == "" && this._vOtherOpinion == "")
            {
                throw new Exception("请至少填写一项反馈意见!");
            }
            string sql = "UPDATE hr_pf_FeedBack SET vCheckOpinion =" + SqlDb.QuotedStr(this._vCheckOpinion) + ",vOpinionForSup =" + SqlDb.QuotedStr(this._vOpinionForSup) + ",vWantTraining =" + SqlDb.QuotedStr(this._vWantTraining) + ",vWantHelp =" + SqlDb.QuotedStr(this._vWantHelp) + ",vNextWork =" + SqlDb.QuotedStr(this._vNextWork) + ",vOtherOpinion =" + SqlDb.QuotedStr(this._vOtherOpinion) + ",vRemark =" + SqlDb.QuotedStr(this._vRemark) + " WHERE PK_hr_pf_FeedBack = " + SqlDb.QuotedStr(this._PK_hr_pf_FeedBack);
            SqlDb.Exec(sql);
        }

        public Person CheckeeInfo
        {
            get
            {
                return this._CheckeeInfo;
            }
        }

        public string PK_hr_pf_FeedBack
        {
            get
            {
                return this._PK_hr_pf_FeedBack;
            }
            set
            {
                this._PK_hr_pf_FeedBack = value;
            }
        }

        public string rFeedBackPsn
        {
            get
            {
                return this._rFeedBackPsn;
            }
            set
            {
                this._rFeedBackPsn = value;
            }
        }

        public string cDepCode
        {
            get
            {
                return this._cDepCode;
            }
            set
            {
                this._cDepCode = value;
            }
        }

        public bool bIsDepFeedBack
        {
            get
            {
                return this._bIsDepFeedBack;
            }
            set
            {
                this._bIsDepFeedBack = value;
            }
        }

        public string vCheckOpinion
        {
            get
            {
                return this._vCheckOpinion;
            }
            set
            {
                this._vCheckOpinion = value;
            }
        }

        public string vOpinionForSup
        {
            get
            {
                return this._vOpinionForSup;
            }
            set
            {
                this._vOpinionForSup = value;
            }
        }

        public string vWantTraining
        {
            get
            {
                return this._vWantTraining;
            }
            set
            {
                this._vWantTraining = value;
            }
        }

        public string vWantHelp
        {
            get
            {
                return this._vWantHelp;
            }
            set
            {
                this._vWantHelp = value;
            }
        }

        public string vNextWork
        {
            get
            {
                return this._vNextWork;
            }
            set
            {
                this._vNextWork = value;
            }
        }

        public string vOtherOpinion
        {
            get
            {
                return this._vOtherOpinion;
            }
            set
            {
                this._vOtherOpinion = value;
            }
        }

        public bool bSubmitState
        {
            get
            {
                return this._bSubmitState;
            }
            set
            {
                this._bSubmitState = value;
            }
        }

        public string fk_PK_hr_pf_PfTable
        {
            get
            {
                return this._fk_PK_hr_pf_PfTable;
            }
            set
            {
                this._fk_PK_hr_pf_PfTable = value;
            }
        }

        public float nStatus2
        {
            get
            {
                return this._nStatus2;
            }
            set
            {
                this._nStatus2 = value;
            }
        }

        public string vStatus1
        {
            get
            {
                return this._vStatus1;
            }
            set
            {
                this._vStatus1 = value;
            }
        }

        public int iRecordID
        {
            get
            {
                return this._iRecordID;
            }
            set
            {
                this._iRecordID = value;
            }
        }

        public bool blastflag
        {
            get
            {
                return this._blastflag;
            }
            set
            {
                this._blastflag = value;
            }
        }

        public string vRemark
        {
            get
            {
                return this._vRemark;
            }
            set
            {
                this._vRemark = value;
            }
        }

        /// <summary>
        /// Resolves the plan through the scale table each time it is read. Nothing is cached, so
        /// the values reflect the database at the moment of access.
        /// </summary>
        public PfPlan Plan
        {
            get
            {
                PfTable table = new PfTable(this._fk_PK_hr_pf_PfTable);
                return table.Plan;
            }
        }
    }
}
