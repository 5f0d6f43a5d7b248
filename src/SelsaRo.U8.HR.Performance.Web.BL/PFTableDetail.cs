/*
 * Holds the detail of one scale table for one checkee: IndexSet has one row per index, check
 * relation and checker, stored in hr_pf_TableDetail. Save resolves checker names to codes, checks
 * weights and self-checker rules, writes the row changes, mirrors them into hr_pf_EVGrade and
 * hr_pf_WordScore, then moves the checkee and plan states. The mirroring reads _IndexSetChanged, a
 * copy of the pending changes taken before AcceptChanges clears the row states of IndexSet.
 * TableId, TableType, CheckeeId and CheckeeInfo must be set before Save or Submit, and CanDo runs
 * first and throws.
 */
namespace SelsaRo.U8.HR.Performance.Web.BL
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Data.SqlClient;
    using SelsaRo.U8.HR.Performance.BL;
    using System.EnterpriseServices;
    /// <summary>
    /// 绩效考核量表表详细类
    /// </summary>
    [Serializable]
    public class PFTableDetail
    {
        /// <summary>
        /// 量表Id
        /// </summary>
        private string _TableId;
        /// <summary>
        /// 量表类型
        /// </summary>
        private string _TableType;
        /// <summary>
        /// 被考评人(组织）Id
        /// </summary>
        private string _CheckeeId;
        /// <summary>
        /// 该量表的所有指标
        /// </summary>
        private DataTable _IndexSet;
        /// <summary>
        /// 该量表的有更改的指标
        /// </summary>
        private DataTable _IndexSetChanged;
        /// <summary>
        /// 量表未被分配
        /// </summary>
        private bool _IsEmpty;

        /// <summary>
        /// 被分配的考评对象
        /// </summary>
        private CheckObject _CheckeeInfo;

        /// <summary>
        /// 获取表明量表是否被分配的标识，true：未被分配，false: 已被分配
        /// </summary>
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

        /// <summary>
        /// 获取或设置量表的ID
        /// </summary>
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

        /// <summary>
        /// 获取或设置量表类型
        /// </summary>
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

        /// <summary>
        /// 获取被分配的考评对象（员工)量表的ID
        /// </summary>
        public string CheckeeId
        {
            get
            {
                return this._CheckeeId;
            }
            set
            {
                this._CheckeeId = value;
            }
        }

        /// <summary>
        /// 获取被分配的考评对象（员工)的Person(只读）
        /// </summary>
        public Person PersonInfo
        {
            get
            {
                // Returns null for any table type other than CheckType.PersonCheck, and builds a
                // new Person from the checkee id on each read.
                if (this._TableType == CheckType.PersonCheck)
                {
                    return new Person( this._CheckeeId);
                }
                return null;
            }
        }

        /// <summary>
        /// 获取被分配的考评对象（员工)的Department(只读）
        /// </summary>
        public Department DepInfo
        {
            get
            {
                // This mirrors PersonInfo: only CheckType.DepartmentCheck yields a Department, so
                // a type that is neither gives null from both properties.
                if ( this._TableType == CheckType.DepartmentCheck)
                {
                    return new Department( this._CheckeeId);
                }
                return null;
            }
        }

        /// <summary>
        /// 获取或设置被分配的考评对象的信息
        /// </summary>
        public CheckObject CheckeeInfo
        {
            get
            {
                return this._CheckeeInfo;
            }
            set
            {
                this._CheckeeInfo = value;
            }
        }

        /// <summary>
        /// 量表的分配情况，类型：DataTalbe
        /// </summary>
        public DataTable IndexSet
        {
            get
            {
                return this._IndexSet;
            }
            set
            {
                this._IndexSet = value;
            }
        }

        /// <summary>
        /// 获取分配的量表所在的计划ID
        /// </summary>
        public string PlanId
        {
            get
            {
                // Loads the table row on every read just to get its plan id; Plan and CanDo go
                // through here, so each of their reads repeats that lookup.
                PfTable table = new PfTable(this._TableId);
                return table.fk_PK_hr_pf_Plan;
            }
        }

        /// <summary>
        /// 获取分配的量表所在的计划
        /// </summary>
        public PfPlan Plan
        {
            get
            {
                return new PfPlan(this.PlanId);
            }
        }

        /// <summary>
        /// 判断该量表是否有变化（添加并且没有保存）
        /// </summary>
        public bool HasChanged
        {
            get
            {
                // GetChanges returns null when IndexSet has no added, modified or deleted rows,
                // and that is the usual no-change result. IndexSet itself must be set, or this
                // throws.
                DataTable table = this.IndexSet.GetChanges();
                if (table == null)
                {
                    return false;
                }
                if (table.Rows.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 检查
        /// </summary>
        private void Check()
        {
            // Runs the four row checks on every row not marked deleted. The first failure throws,
            // so Save stops before anything is written.
            foreach (DataRow dr in this._IndexSet.Rows)
            {
                if (dr.RowState != DataRowState.Deleted)
                {
                    //检查指标关系权重和
                    this.CheckRelPower(dr);

                    //检查指标的各考评人的权重和
                    this.CheckPower(dr);

                    //检查指标自评人的设置是否正确
                    this.CheckSelfChecker(dr);

                    //检查同一指标上是否有重复考评人                    
                    this.CheckCheckerIsDouble(dr);
                }
            }
        }

        /// <summary>
        /// 检查指标的各考评人的权重和
        /// </summary>
        /// <param name="dr">量表指标的一行</param>
        private void CheckPower(DataRow dr)
        {
            float totalPower = 0;
            // The filter puts single quotes by hand around this row's raw index and relation
            // values, so it selects all rows sharing both with dr, dr included.
            string sql = "fk_PK_hr_pf_Indexes='" + dr["fk_PK_hr_pf_Indexes"] + "' and rCheckRelation='" + dr["rCheckRelation"] + "'";
            DataRow[] rows = this._IndexSet.Select(sql);
            foreach (DataRow row in rows)
            {
                if (dr.RowState != DataRowState.Deleted)
                {
                    float power = Convert.ToSingle(row["nCheckPersonPower"]);
                    totalPower += power;
                }
            }
            // Rounding to two decimals keeps float error from failing a sum such as 0.33 + 0.33 +
            // 0.34, which rounds to exactly 1. A sum like 0.5 + 0.4 = 0.9 still throws.
            totalPower = (float)Math.Round(totalPower, 2);
            if (totalPower != 1)
            {
                throw new Exception("同一指标同一维度的各考评人员的权重和不等于1！");
            }
        }

        /// <summary>
        /// 检查指标关系权重和
        /// </summary>
        /// <param name="dr">量表指标的一行</param>
        private void CheckRelPower(DataRow dr)
        {
            float totalPower = 0;
            string indexId = dr["fk_PK_hr_pf_Indexes"].ToString();
            string indexName = dr["vStandardName"].ToString();
            // Only current rows of the same index are selected, so rows marked deleted do not
            // count toward the sum.
            string sRelFilter = "fk_PK_hr_pf_Indexes=" + SqlDb.QuotedStr( indexId);
            DataRow[] rows = this.IndexSet.Select( sRelFilter, "", DataViewRowState.CurrentRows);
            Hashtable table = new Hashtable();
            foreach ( DataRow row in rows)
            {
                string rCheckRelation = row["rCheckRelation"].ToString();
                float relPower = Convert.ToSingle( row["nCheckRelationPower"]);
                // Each relation adds the weight of the first row seen for it, and later rows with
                // that relation are skipped even if their nCheckRelationPower differs. Example:
                // Superior at 0.6 on two rows and Self at 0.4 on one give 0.6 + 0.4 = 1, which
                // passes.
                if ( ! table.ContainsKey( rCheckRelation))
                {
                    table.Add( rCheckRelation, relPower);
                }

            }
            foreach ( float v in table.Values)
            {
                totalPower += v;
            }

            // Uses the same two-decimal rounding as CheckPower, and the message names the index by
            // vStandardName.
            totalPower = ( float) Math.Round( totalPower, 2);
            if ( totalPower != 1)
            {
                string msg = string.Format( "考评指标【{0}】各考评关系的权重和不等于1！", indexName);
                throw new Exception( msg);
            }
        }

        /// <summary>
        /// 检查指标自评人的设置是否正确
        /// </summary>
        /// <param name="dr">量表指标的一行</param>
        private void CheckSelfChecker(DataRow dr)
        {
            // Only rows in the RelationType.Self relation are checked; rows with any other
            // relation pass this check unchanged.
            if (dr["rCheckRelation"].ToString() == RelationType.Self)
            {
                if (this._TableType == CheckType.PersonCheck)
                {
                    // For a person table, the self checker must be the same person as the row's
                    // checked person.
                    if (dr["rPersonChecked"].ToString() != dr["rCheckPerson"].ToString())
                    {
                        throw new Exception( string.Format("考评对象【{0}】的自评人设置不正确!", this._CheckeeInfo.ObjectName));
                    }
                }
                else
                {
                    // For any other table type, the self checker must be the person that
                    // GetDptCheckPsn returns for this table and the row's department. The error
                    // message reads CheckeeInfo, so it must be set.
                    Person pInfo = Checker.GetDptCheckPsn(this._TableId, dr["cDepCode"].ToString());
                    if ( dr["rCheckPerson"].ToString() != pInfo.Code)
                    {
                        throw new Exception( string.Format("考评对象【{0}】的自评人设置不正确!", this._CheckeeInfo.ObjectName));
                    }
                }
            }
        }

        /// <summary>
        /// 检查考评人设置的角色
        /// </summary>
        private void CheckSelfChecker()
        {
            // Takes the checker of the first current self-relation row only, and the check passes
            // when there are no self rows.
            string selfFilter = "rCheckRelation=" + SqlDb.QuotedStr(RelationType.Self);
            DataRow[] selfRows = IndexSet.Select( selfFilter, "", DataViewRowState.CurrentRows);
            if ( selfRows.Length > 0)
            {
                string selfCheckerId = selfRows[0]["rCheckPerson"].ToString();
                // Any current row with this checker and an rCheckRelation other than '4' makes the
                // save fail, naming the person loaded from the checker id.
                selfFilter = string.Format( "rCheckRelation <> '4' AND rCheckPerson={0}", SqlDb.QuotedStr( selfCheckerId));
                DataRow[] otherRelationRows = IndexSet.Select( selfFilter, "", DataViewRowState.CurrentRows);
                if ( otherRelationRows.Length > 0)
                {
                    Person pInfo = new Person( selfCheckerId);
                    throw new Exception( string.Format("自评人【{0}】不能出现在其他考评关系上!", pInfo.Name));
                }
            }
        }

        /// <summary>
        /// 填充考评人ID列
        /// </summary>
        private void FillCheckChecker()
        {
            // Deleted rows are skipped because their current values cannot be read.
            foreach (DataRow dr in this._IndexSet.Rows)
            {
                if (dr.RowState != DataRowState.Deleted)
                {
                    string cPsn_Name = dr["cPsn_Name"].ToString();
                    // Every live row is looked up by its display name, unchanged rows included, so
                    // a name that no longer resolves blocks the save. When the name is empty, the
                    // error shows rCheckPerson instead.
                    Person pInfo = Person.GetPerson( cPsn_Name);
                    if (pInfo == null)
                    {
                        string msg = string.Format("指定的考评人【{0}】不存在!", cPsn_Name != "" ? cPsn_Name : dr["rCheckPerson"]);
                        throw new Exception(msg);
                    }
                    // For a modified row, name and code are rewritten only when the name itself
                    // changed, so a row whose code alone was edited keeps that code.
                    if (dr.RowState == DataRowState.Modified)
                    {
                        if (dr["cPsn_Name", DataRowVersion.Original].ToString() != dr["cPsn_Name", DataRowVersion.Current].ToString())
                        {
                            dr["cPsn_Name"] = pInfo.Name;
                            if (dr["rCheckPerson"].ToString() != pInfo.Code)
                            {
                                dr["rCheckPerson"] = pInfo.Code;
                            }
                        }
                    }
                    else if (dr.RowState == DataRowState.Added)
                    {
                        // New rows always take both name and code from the lookup, which replaces
                        // any code entered directly.
                        dr["cPsn_Name"] = pInfo.Name;
                        dr["rCheckPerson"] = pInfo.Code;
                    }
                }
            }
        }

        /// <summary>
        /// 检查量表是否有重复的考评人记录
        /// </summary>
        /// <param name="dr">指标行</param>
        private void CheckCheckerIsDouble(DataRow dr)
        {
            // Counts current rows with this index and checker. dr is one of them, so a count above
            // one means a duplicate.
            string filter = string.Format("fk_PK_hr_pf_Indexes={0} AND rCheckPerson={1}", SqlDb.QuotedStr( dr["fk_PK_hr_pf_Indexes"]), SqlDb.QuotedStr( dr["rCheckPerson"]));
            DataRow[] drows = _IndexSet.Select(filter, "", DataViewRowState.CurrentRows);
            if ( drows.Length > 1)
            {
                string msg = string.Format("指标【{0}】上的考评人【{1}】重复出现! ", dr["vStandardName"], dr["cPsn_Name"]);
                throw new Exception( msg);
            }
        }

        /// <summary>
        /// 保存绩效考核量表详细指标
        /// </summary>
        [AutoComplete]
        public void Save()
        {
            // CanDo either returns true or throws, so this branch is always entered when the call
            // returns.
            if (this.CanDo())
            {
                // Names are resolved to codes first, so the checks below and the later
                // synchronisation compare rCheckPerson values that match cPsn_Name.
                this.FillCheckChecker();
                // 检查量表是否符合要求
                this.Check();

                //考核结果确认时，检查自评人的设置
                CheckSelfChecker();
                // With no pending changes, nothing is written and no state is moved.
                if (this.HasChanged)
                {
                    // The snapshot keeps row states and Original values after AcceptChanges runs
                    // below. SynPFEvaluate and SynPFTextEvaluate read only this copy, so it must
                    // be taken first.
                    this._IndexSetChanged = this._IndexSet.GetChanges();
                    if (this._IndexSetChanged != null)
                    {
                        // Writes a second GetChanges copy instead of the snapshot; both hold the
                        // same rows because IndexSet does not change between the two calls.
                        SqlDb.BatchUpdate(this._IndexSet.GetChanges(), "hr_pf_TableDetail");
                        // 保存量表
                        this._IndexSet.AcceptChanges();
                        // 同步绩效考核结果
                        this.SynPFEvaluate();
                        // Runs after hr_pf_TableDetail is written, so PFTextEvaluate.Delete can
                        // see whether an old checker still appears on another detail row.
                        this.SynPFTextEvaluate();
                    }
                    //考核结果确认时，考评设置未发布
                    //设置考评任务为未发布
                    CheckObject.SetReleaseState(this.CheckeeInfo.PK_hr_pf_CheckObject, 0);
                    // Keeps the in-memory CheckeeInfo in step with the release state 0 just
                    // written to the database.
                    this.CheckeeInfo.bReleaseState = false;
                    //设置考评任务状态
                    CheckObject.SetState(_TableId, this._TableType, this.CheckeeInfo.ObjectCode, 2);
                    this.CheckeeInfo.ResetEvaluateState();
                    //计划状态变量为细化阶段
                    this.Plan.ToNextState( PlanStatus.Diversification);
                }
            }
        }

        /// <summary>
        /// 确认绩效考核量表详细指标
        /// </summary>
        [AutoComplete]
        public void Submit()
        {
            // Does not write IndexSet; edits must go through Save first. This only writes release
            // state 1, moves the plan and sets task state 3 for the current checkee.
            if (this.CanDo())
            {
                //设置该员工考评任务为发布
                CheckObject.SetReleaseState(this.CheckeeInfo.PK_hr_pf_CheckObject, 1);
                this.CheckeeInfo.bReleaseState = true;
                //确认评价指标启动评价
                this.Plan.ToNextState( PlanStatus.Diversification);
                //设置考评任务状态
                CheckObject.SetState( _TableId, this._TableType, this._CheckeeInfo.ObjectCode, 3);
            }
        }

        /// <summary>
        /// 批量确定绩效考核量表详细指标
        /// </summary>
        /// <param name="checkList">需要启动的考评者Id列表</param>
        /// <param name="accId">账套Id</param>
        /// <param name="year">账套年度</param>
        [AutoComplete]
        public void Submit( ArrayList checkList, string accId, string year)
        {
            // CanDo here checks this instance's plan and CheckeeInfo; each checkee's own Save
            // repeats the check for that checkee's detail.
            if ( CanDo())
            {
                // checkList must hold strings, and an exception raised for one checkee ends the
                // loop at that checkee.
                foreach ( string checkee in checkList)
                {
                    // Each checkee gets its own detail from EntityBuilder for this table and type
                    // and goes through the full Save path before being released, given task state
                    // 3 and given permissions.
                    PFTableDetail pfTableDetail = EntityBuilder.GetPFTableDetail( TableId, TableType, checkee);
                    pfTableDetail.Save();
                    //设置该员工考评任务为发布
                    CheckObject.SetReleaseState( _TableId, _TableType, checkee, 1);
                    //确认评价指标启动评价
                    Plan.ToNextState( PlanStatus.Diversification);
                    //设置考评任务状态
                    CheckObject.SetState( _TableId, _TableType, checkee, 3);
                    this._CheckeeInfo.bReleaseState = true;
                    //设置考评人权限分配信息
                    Permission.AllocateAuth(accId, year, this.TableId, this.TableType, checkee);
                }
                
            }
        }

 
     
        /// <summary>
        /// 是否可以进行量表分配操作
        /// </summary>
        /// <returns>true or false</returns>
        private bool CanDo()
        {
            // rPlanState is compared as a string, so only "2" or "3" pass. Each Plan read builds a
            // new PfPlan through PlanId, which loads the table again.
            if ( Plan.rPlanState != "2" && Plan.rPlanState != "3")
            {
                throw new Exception( "只有计划在细化阶段和评价阶段才能进行量表分配操作!");
            }
            if ( Plan.bSeal)
            {
                throw new Exception( string.Format("计划【{0}】已封存，不能进行量表分配操作!", Plan.vPlanName));
            }
            // CheckeeInfo must be set here, and an audited checkee blocks every action that calls
            // CanDo.
            if ( CheckeeInfo.bAuditState)
            {
                throw new Exception( string.Format("考评对象【{0}】的考评结果已审核，不能进行量表分配操作!", CheckeeInfo.ObjectName));
            }            
            return true;            
        }

        /// <summary>
        /// 同步量表成绩表
        /// </summary>
        private void SynPFEvaluate()
        {
            // Existing grade rows for this table and checkee are loaded so that changed and
            // deleted detail rows can be matched to them.
            string sqlFilter;
            if (this._TableType == CheckType.PersonCheck)
            {
                sqlFilter = string.Format("SELECT * FROM hr_pf_EVGrade WHERE fk_PK_hr_pf_PfTable={0} AND rPersonChecked={1}", SqlDb.QuotedStr( this._TableId), SqlDb.QuotedStr( this._CheckeeId));
            }
            else
            {
                sqlFilter = string.Format("SELECT * FROM hr_pf_EVGrade WHERE fk_PK_hr_pf_PfTable={0} AND cDepCode={1}", SqlDb.QuotedStr( this._TableId), SqlDb.QuotedStr( this._CheckeeId));
            }
            DataTable dtEvaluate = SqlDb.GetDataTable(sqlFilter);
            foreach (DataRow dr in this._IndexSetChanged.Rows)
            { 
                // A new detail row gets a new grade row with a fresh Guid key, the same table,
                // index, checkee, relation and checker, and bSubmitState 0.
                if (dr.RowState == DataRowState.Added)
                {
                    DataRow drNew = dtEvaluate.NewRow();
                    drNew["PK_hr_pf_EVGrade"] = System.Guid.NewGuid();
                    drNew["fk_PK_hr_pf_PfTable"] = dr["fk_PK_hr_pf_PfTable"];
                    drNew["fk_PK_hr_pf_Indexes"] = dr["fk_PK_hr_pf_Indexes"];
                    if (this._TableType == CheckType.PersonCheck)
                    {
                        drNew["rPersonChecked"] = dr["rPersonChecked"];
                    }
                    else
                    {
                        drNew["cDepCode"] = dr["cDepCode"];
                    }
                    drNew["rCheckRelation"] = dr["rCheckRelation"];
                    drNew["rCheckPerson"] = dr["rCheckPerson"];
                    drNew["bSubmitState"] = 0;
                    dtEvaluate.Rows.Add(drNew);
                }
                else if (dr.RowState == DataRowState.Modified || dr.RowState == DataRowState.Deleted)
                {
                    // Deleted rows can only be read through their Original version, and modified
                    // rows must be matched on the values the grade row was created with, so every
                    // part of the filter uses DataRowVersion.Original.
                    string filter = "fk_PK_hr_pf_Indexes=" + 
                        SqlDb.QuotedStr( dr["fk_PK_hr_pf_Indexes", DataRowVersion.Original].ToString());
                    filter += " AND fk_PK_hr_pf_PfTable=" +
                        SqlDb.QuotedStr( dr["fk_PK_hr_pf_PfTable", DataRowVersion.Original].ToString());
                    if (this._TableType == CheckType.PersonCheck)
                    {
                        filter += " AND rPersonChecked=" +
                            SqlDb.QuotedStr( dr["rPersonChecked", DataRowVersion.Original].ToString());
                    }
                    else
                    {
                        filter += " AND cDepCode=" +
                            SqlDb.QuotedStr( dr["cDepCode", DataRowVersion.Original].ToString());
                    }
                    filter += " AND rCheckPerson=" +
                        SqlDb.QuotedStr( dr["rCheckPerson", DataRowVersion.Original].ToString());
                    filter += " AND rCheckRelation=" +
                        SqlDb.QuotedStr( dr["rCheckRelation", DataRowVersion.Original].ToString());
                    DataRow[] drows = dtEvaluate.Select( filter);
                    if ( drows.Length > 0)
                    {
                        // Only the first matching grade row is updated or deleted, and with no
                        // match the change is not mirrored.
                        DataRow drChanged = drows[0];

                        if ( dr.RowState == DataRowState.Modified)
                        {
                            // A modified row with the same checker leaves its grade row as it was.
                            // A new checker moves the grade row to the new checker and relation
                            // and clears vStandardValue.
                            if (!dr["rCheckPerson", DataRowVersion.Original]
                                .Equals(dr["rCheckPerson", DataRowVersion.Current]))
                            {
                                drChanged["rCheckPerson"] = dr["rCheckPerson", DataRowVersion.Current];
                                drChanged["rCheckRelation"] = dr["rCheckRelation", DataRowVersion.Current];
                                drChanged["vStandardValue"] = "";
                            }
                        }
                        else
                        {
                            drChanged.Delete();
                        }
                    }
                }
            }
            // GetChanges is null when nothing was added, moved or deleted, and then nothing is
            // written.
            DataTable dtb = dtEvaluate.GetChanges();
            if ( dtb != null)
            {
                SqlDb.BatchUpdate( dtb, "hr_pf_EVGrade");
            }
        }

        /// <summary>
        /// 同步量表文字得分表
        /// </summary>
        private void SynPFTextEvaluate()
        {
            string checkPsnId;
            string originalCperson, curCperson;
            string checkelmt;
            // Like SynPFEvaluate, this walks the snapshot taken in Save, because IndexSet no
            // longer carries row states.
            foreach (DataRow row in this._IndexSetChanged.Rows)
            {
                if (row.RowState == DataRowState.Added)
                {
                    checkPsnId = row["rCheckPerson"].ToString();
                    // Add does nothing when a word-score row for this checker already exists, so a
                    // checker on several indexes keeps a single row.
                    PFTextEvaluate.Add(_TableId, this._TableType, this._CheckeeId, checkPsnId);
                }
                else if (row.RowState == DataRowState.Modified)
                {
                    //原始考核人的Id
                    originalCperson = row["rCheckPerson", DataRowVersion.Original].ToString();
                    //现在的考核人的Id
                    curCperson = row["rCheckPerson", DataRowVersion.Current].ToString();
                    // Only a change of checker affects word scores: the old checker is removed
                    // unless it still appears in hr_pf_TableDetail, and the new one is added.
                    if (originalCperson != curCperson)
                    {
                        PFTextEvaluate.Delete(_TableId, this._TableType, this._CheckeeId, originalCperson);
                        PFTextEvaluate.Add(_TableId, this._TableType, this._CheckeeId, curCperson);
                    }
                }
                else if (row.RowState == DataRowState.Deleted)
                {
                    // The deleted row's checker comes from its Original version, and Delete keeps
                    // the word-score row while that checker still appears on another detail row.
                    checkelmt = row["rCheckPerson", DataRowVersion.Original].ToString();
                    PFTextEvaluate.Delete(_TableId, this._TableType, this._CheckeeId, checkelmt);
                }
            }
        }
    }
}
