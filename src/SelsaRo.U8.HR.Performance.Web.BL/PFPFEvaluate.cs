/*
 * PFEvaluate is one checker's evaluation of one checkee on one scale: grade rows in IndexSet, plus
 * the text evaluation (Score, Text, IsSubmitted) from hr_pf_WordScore. EntityBuilder.GetPFEvaluate
 * fills it. Save writes changed grade rows through SqlDb.BatchUpdate and then updates the text
 * row. Submit marks both tables submitted and then advances the checkee and plan state. Both run
 * CanDo first, which throws unless the plan and checkee allow changes. PersonInfo, CheckerInfo,
 * PlanId, Plan, CheckeeInfo and IsSelfEva query the database again on every access.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.EnterpriseServices;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    [Serializable]
    public class PFEvaluate
    {
        #region Property Public
        
        // 获得或设置考评量表记录Id
        private String _TableId;
        public String TableId
        {
            get{return _TableId;}
            set{_TableId = value;}
        }

        // 获得或设置考评量表类型
        private String _TableType;
        public String TableType
        {
            get{return _TableType;}
            set{_TableType = value;}
        }

        // 获得或设置考评对象记录Id
        private String _CheckeeId;
        public String CheckeeId
        {
            get{return _CheckeeId;}
            set{_CheckeeId = value;}
        }

        // 获得或设置考评者记录Id
        private String _CheckerId;
        public String CheckerId
        {
            get{return _CheckerId;}
            set{_CheckerId = value;}
        }

        private string _PK_hr_pf_WordScore;

        public string PK_hr_pf_WordScore
        {
            get { return _PK_hr_pf_WordScore; }
            set { _PK_hr_pf_WordScore = value; }
        }

        // 获得考评对象对象的信息
        public Person PersonInfo
        {
            // Returns null unless the table type is a person check. DptInfo does the reverse for
            // department checks, so a type equal to neither gets null from both.
            get { if (_TableType == CheckType.PersonCheck) return new Person(_CheckeeId); else return null; }
        }

        public Department DptInfo
        {
            get { if (_TableType == CheckType.DepartmentCheck) return new Department(_CheckeeId); else return null; }
        }

        // 获得考评者的信息
        public Person CheckerInfo
        {
            get{return new Person(_CheckerId);}
        }

        // 获得或设置分数
        private Single _Score;
        public Single Score
        {
            get{return _Score;}
            set{_Score= value;}
        }

        // 获得或设置文字评价
        private String _Text;
        public String Text
        {
            get{return _Text;}
            set{_Text = value;}
        }

        // 获得或设置评价状态
        private Boolean _IsSubmitted;
        public Boolean IsSubmitted
        {
            get{return _IsSubmitted;}
            set{_IsSubmitted =value;}
        }

        // 获得或设置表记录集
        private DataTable _IndexSet;
        public DataTable IndexSet
        {
            get{return _IndexSet;}
            set{_IndexSet=value;}
        }

        // 获得计划记录ID
        public String PlanId
        {
            get{
                PfTable table = new PfTable(_TableId);
                return table.fk_PK_hr_pf_Plan;
            }
        }

        public bool IsEmpty
        {
            get { return _IsEmpty; }
            set { _IsEmpty = value; }
        }
        
        // 获得对应的考评计划
        public PfPlan Plan
        {
            // Each access builds a new PfPlan from PlanId, which builds a new PfTable in turn, so
            // repeated reads of Plan in CanDo each query again.
            get { return new PfPlan(PlanId); }
        }

        // 获取考评对象信息
        public CheckObject CheckeeInfo
        {
            get{return new CheckObject(_TableId, _TableType, _CheckeeId);}
        }

        #endregion

        #region Function

        // 清空所有的评价内容
        public void Clear()
        {
            // DataTable.Clear removes the rows outright instead of marking them Deleted. Only
            // memory changes; nothing in the database is touched.
            _IndexSet.Clear();
            _Text = "";
            _Score = 0;
        }

        public bool IsSelfEva
        {
            get { return _IsSelfEva(_TableId, _TableType, _CheckeeId, _CheckerId); }
        }

        // 是否自评
        bool _IsSelfEva(string tableId, string tableType, string checkee, string checker)
        {
            string cmdText;

            if (tableType == CheckType.PersonCheck)
            {
                // The method returns true when at least one detail row for this scale, checkee and
                // checker has relation code '4'. The reader is closed on both return paths.
                cmdText = string.Format(@"SELECT * FROM hr_pf_TableDetail WHERE fk_PK_hr_pf_PfTable={0} AND rPersonChecked={1} AND rCheckPerson={2} AND rCheckRelation='4'", 
                   SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(checkee), SqlDb.QuotedStr(checker));
            }
            else
            {
                cmdText = string.Format(@"SELECT * FROM hr_pf_TableDetail WHERE fk_PK_hr_pf_PfTable={0} AND cDepCode={1} AND rCheckPerson={2} AND rCheckRelation='4'",
                   SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(checkee), SqlDb.QuotedStr(checker));
            }

            SqlDataReader dreader =SqlDb.GetDataReader (cmdText);
            if (dreader.Read())
            {
                dreader.Close();
                return true;
            }
            dreader.Close();
            return false;
        }

        // 保存评价
        // 自动事务处理
        [AutoComplete] 
        public void Save()
        {
            if (!CanDo()) return;

            // The order is grade rows first, then AcceptChanges, which resets row states so a
            // second Save does not send the same changes again, then the text row.
            Check();

            // 提交数据库
            SqlDb.BatchUpdate(_IndexSet, "hr_pf_EVGrade");
            _IndexSet.AcceptChanges();

            // The text row is only updated, never inserted, so with no matching hr_pf_WordScore
            // row this step changes nothing.
            SaveTextEvaluate();
        }

        // 提交评价
        [AutoComplete]
        public void Submit()
        {
            if (!CanDo()) return;

            // Grade and text rows are flagged first, then the checkee state is set to 4, then the
            // plan is moved on with EvaluateDone.
            SetSubmitStatus(1);

            CheckObject.SetState(_TableId, _TableType, _CheckeeId, 4); // 设置考评对象的评价状态为评价完

            Plan.ToNextState(SelsaRo.U8.HR.Performance.BL.PlanStatus.EvaluateDone); // 设置计划进入下一个状态
        }
        #endregion

        #region Function Private
        // 分析评价
        private void Check()
        {

        }

        // 设置已提交状态
        private void SetSubmitStatus(int status)
        {
            string sql1, sql2;

            if (_TableType == CheckType.PersonCheck) // 对个人进行考评
            {
                // Every grade row of this checker for this checkee gets the status. The person
                // branch matches grades on rPersonChecked but the text row on cPsn_Num.
                sql1 = String.Format("UPDATE hr_pf_EVGrade SET bSubmitState={0} WHERE fk_PK_hr_pf_PfTable={1} AND rPersonChecked={2} AND rCheckPerson={3}", status, SqlDb.QuotedStr(_TableId), SqlDb.QuotedStr(_CheckeeId), SqlDb.QuotedStr(CheckerId));
                sql2 = String.Format("UPDATE hr_pf_WordScore SET bSubmitState={0} WHERE fk_PK_hr_pf_PfTable={1} AND cPsn_Num={2} AND rCheckPerson={3}", status, SqlDb.QuotedStr(_TableId), SqlDb.QuotedStr(_CheckeeId), SqlDb.QuotedStr(CheckerId));
            }
            else // 对部门进行考评
            {
                sql1 = String.Format("UPDATE hr_pf_EVGrade SET bSubmitState={0} WHERE fk_PK_hr_pf_PfTable={1} AND cDepCode={2} AND rCheckPerson={3}", status, SqlDb.QuotedStr(_TableId), SqlDb.QuotedStr(_CheckeeId), SqlDb.QuotedStr(CheckerId));
                sql2 = String.Format("UPDATE hr_pf_WordScore SET bSubmitState={0} WHERE fk_PK_hr_pf_PfTable={1} AND cDepCode={2} AND rCheckPerson={3}", status, SqlDb.QuotedStr(_TableId), SqlDb.QuotedStr(_CheckeeId), SqlDb.QuotedStr(CheckerId));
            }

            SqlDb.Exec(sql1);
            SqlDb.Exec(sql2);

            // Any non-zero status counts as submitted in memory.
            if (status == 0)
            {
                _IsSubmitted = false;
            }
            else
            {
                _IsSubmitted = true;
            }
        }
        

        // 保存文本评价
        private void SaveTextEvaluate()
        {
            string sql;
            if (_TableType == CheckType.PersonCheck) // 对个人进行考评
            {
                // Only the text is quoted, and the score is placed into the SQL as a number.
                sql = String.Format("UPDATE hr_pf_WordScore SET nCalScore={0}, vEvaluate={1} WHERE fk_PK_hr_pf_PfTable={2} AND cPsn_Num={3} AND rCheckPerson={4}", _Score, SqlDb.QuotedStr(_Text), SqlDb.QuotedStr(_TableId), SqlDb.QuotedStr(_CheckeeId), SqlDb.QuotedStr(CheckerId));
            }
            else // 对部门进行考评
            {
                sql = String.Format("UPDATE hr_pf_WordScore SET nCalScore={0}, vEvaluate={1} WHERE fk_PK_hr_pf_PfTable={2} AND cDepCode={3} AND rCheckPerson={4}", _Score, SqlDb.QuotedStr(_Text), SqlDb.QuotedStr(_TableId), SqlDb.QuotedStr(_CheckeeId), SqlDb.QuotedStr(CheckerId));
            }
            SqlDb.Exec(sql);
        }

        private bool _IsEmpty;
        private bool CanDo()
        {
            // Changes are allowed only when the plan state is "2" or "3", the plan is not sealed,
            // the checkee is not audited and the checkee's scale is released. Each failed check
            // throws an Exception whose message names the plan or checkee.
            if (Plan.rPlanState != "2" && Plan.rPlanState != "3")
            {
                throw new Exception("只有计划在细化阶段和评价阶段才能进行绩效评价操作!");
            }
            if (Plan.bSeal)
            {
                throw new Exception(string.Format("计划【{0}】已封存，不能进行绩效评价操作!", Plan.vPlanName));
            }
            if (CheckeeInfo.bAuditState == true)
            {
                throw new Exception(string.Format("考评对象【{0}】的考评结果已审核，不能进行绩效评价操作!", CheckeeInfo.ObjectName));
            }
            if (CheckeeInfo.bReleaseState == false)
            {
                throw new Exception(string.Format("考评对象【{0}】的考评量表还未发布，不能进行绩效评价操作!", CheckeeInfo.ObjectName));
            }
            return true;
        }
        #endregion
    }
}
