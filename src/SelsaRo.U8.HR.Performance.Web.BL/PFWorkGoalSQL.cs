/*
 * Builds the SQL for work goals and runs the load, check and save cycle for one checkee's goals on
 * one appraisal table. Loading first runs the init script, which inserts a default goal for each
 * detail index that has none. It then reads the plan's seal flag through PfTable and PfPlan to
 * choose the query, and returns the rows as a DataTable keyed on PK_hr_pf_WorkGoal. Saving runs
 * Check, Validate and RuleCheck on that table, and then Update deletes the progress reports of
 * removed goals and batch-writes the table inside one transaction scope. Every query branches on
 * CheckType.PersonCheck: a person table matches check objects by rperson, and any other type
 * matches by cDepCode.
 */
namespace SelsaRo.U8.HR.Performance.Web.BL
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using UFIDA.U8.HR.Framework;
    using UFIDA.U8.HR.Framework.Biz;
    using SelsaRo.U8.HR.Performance.BL;


	/// <summary>
	/// Static builders of SQL text. Every value is passed through SqlDb.QuotedStr before it is
	/// placed in the text.
	/// </summary>
	public class PFWorkGoalSQL
	{
		public static string strGetWorkGoal =
			"select hr_pf_workgoal.* from hr_pf_workgoal";

		/// <summary>
		/// Example: a key k gives the base select followed by where pk_hr_pf_workgoal= and the
		/// quoted k.
		/// </summary>
		public static string Get_WorkGoal_ByPK(string strPrimaryKey)
		{
			return strGetWorkGoal + " where pk_hr_pf_workgoal=" + SqlDb.QuotedStr(strPrimaryKey); 
		}

        /**GetPFWorkGoalTable
         * 由于年度考核过程中同一个指标下出现多个目标，所以修改了获取工作目标主键的方法，改为返回表
         * */
        public static string Get_WorkGoalPK_ByTable(string strTableId,string strTableType,string strUser,bool bSeal)
        {
            // Returns a query for the keys of goals that belong to detail indexes (bdetail=1) of
            // the table and to the checkee's check objects on the same table. Goals whose
            // vGoalCode is null are left out. strUser is a person code for a person table and a
            // department code otherwise.
            string SqlText;
            if(!bSeal)//考核计划处于启用或启算封存状态时，用户上一年度修改的目标不在新的年度中出现
            {
                if (strTableType == CheckType.PersonCheck)  //PF_Table:按人考核
                {
                    SqlText = string.Format("select wg.pk_hr_pf_workgoal from hr_pf_WorkGoal wg,hr_v_pf_TIndex2 vti,hr_pf_TableIndex ti,hr_pf_checkobject co where vti.fk_PK_hr_pf_PfTable={0} and vti.rstandard=wg.fk_PK_hr_pf_TableIndex  and vti.rstandard=ti.rstandard and ti.bdetail=1 and wg.fk_PK_hr_pf_CheckObject=co.pk_hr_pf_checkobject  and co.fk_PK_hr_pf_PfTable={0} and rperson={1} and wg.vGoalCode is not null", SqlDb.QuotedStr(strTableId), SqlDb.QuotedStr(strUser));
                }
                else
                {
                    SqlText = string.Format("select wg.pk_hr_pf_workgoal from hr_pf_WorkGoal wg,hr_v_pf_TIndex2 vti,hr_pf_TableIndex ti,hr_pf_checkobject co where vti.fk_PK_hr_pf_PfTable={0} and vti.rstandard=wg.fk_PK_hr_pf_TableIndex  and vti.rstandard=ti.rstandard and ti.bdetail=1 and wg.fk_PK_hr_pf_CheckObject=co.pk_hr_pf_checkobject  and co.fk_PK_hr_pf_PfTable={0} and cdepcode={1} and wg.vGoalCode is not null", SqlDb.QuotedStr(strTableId), SqlDb.QuotedStr(strUser));
                }
            }
            else
            {
                if (strTableType == CheckType.PersonCheck)  //PF_Table:按人考核
                {
                    SqlText = string.Format("select wg.pk_hr_pf_workgoal from hr_pf_WorkGoal wg,hr_v_pf_TIndex2 vti,hr_pf_TableIndex ti,hr_pf_checkobject co where vti.fk_PK_hr_pf_PfTable={0} and vti.rstandard=wg.fk_PK_hr_pf_TableIndex  and vti.rstandard=ti.rstandard and ti.bdetail=1 and wg.fk_PK_hr_pf_CheckObject=co.pk_hr_pf_checkobject  and co.fk_PK_hr_pf_PfTable={0} and rperson={1} and wg.vGoalCode is not null", SqlDb.QuotedStr(strTableId), SqlDb.QuotedStr(strUser));
                }
                else
                {
                    SqlText = string.Format("select wg.pk_hr_pf_workgoal from hr_pf_WorkGoal wg,hr_v_pf_TIndex2 vti,hr_pf_TableIndex ti,hr_pf_checkobject co where vti.fk_PK_hr_pf_PfTable={0} and vti.rstandard=wg.fk_PK_hr_pf_TableIndex  and vti.rstandard=ti.rstandard and ti.bdetail=1 and wg.fk_PK_hr_pf_CheckObject=co.pk_hr_pf_checkobject  and co.fk_PK_hr_pf_PfTable={0} and cdepcode={1} and wg.vGoalCode is not null", SqlDb.QuotedStr(strTableId), SqlDb.QuotedStr(strUser));
                }
            }
            return SqlText;
        }
        /// <summary>
        /// 得到所有目标页面的数据
        /// </summary>
        /// <param name="strTableId"></param>
        /// <param name="strTableType"></param>
        /// <param name="strUser"></param>
        /// <param name="bSeal"></param>
        /// <returns></returns>

		public static string GetEntity(string strTableId,string strTableType, string strUser,bool bSeal)
		{
            // The inner select joins the view's indexes with their goals and keeps only index type
            // '1' from hr_ct407. Because the filter is on the left-joined table, indexes with no
            // matching code row drop out, as with an inner join. vAuditState shows '是' for bAudit
            // 1 and '否' for any other value, and rows are sorted by top index, then index, then
            // goal code.
            string SelectSql;
            if(!bSeal)//计划未处理封存
            {
                if (strTableType == CheckType.PersonCheck)  //PF_Table:按人考核
                {
                    SelectSql = string.Format("select * from (select vti.topindexname,vti.rtopstandard,vti.vstandardname,vti.rstandard,wg.*,case wg.bAudit when 1 then '是' else '否' end as vAuditState from hr_v_pf_TIndex2 vti inner join hr_pf_WorkGoal wg on vti.rStandard= wg.fk_PK_hr_pf_TableIndex left join hr_ct407 c on vti.rIndexType = c.ccodeid  where vti.fk_PK_hr_pf_PfTable={0} and c.ccodeid='1')as ss inner join hr_pf_CheckObject co on ss.fk_PK_hr_pf_CheckObject=co.pk_hr_pf_CheckObject where co.rperson={1}and co.fk_pk_hr_pf_pfTable={0} order by ss.rtopstandard,ss.rstandard,ss.vGoalCode", SqlDb.QuotedStr(strTableId), SqlDb.QuotedStr(strUser));

                }
                else   //Dept_Table:按部门考核
                {
                    SelectSql = string.Format("select * from (select vti.topindexname,vti.rtopstandard,vti.vstandardname,vti.rstandard,wg.*,case wg.bAudit when 1 then '是' else '否' end as vAuditState from hr_v_pf_TIndex2 vti inner join hr_pf_WorkGoal wg on vti.rStandard= wg.fk_PK_hr_pf_TableIndex left join hr_ct407 c on vti.rIndexType = c.ccodeid  where vti.fk_PK_hr_pf_PfTable={0} and c.ccodeid='1')as ss inner join hr_pf_CheckObject co on ss.fk_PK_hr_pf_CheckObject=co.pk_hr_pf_CheckObject where co.cDepCode={1}and co.fk_pk_hr_pf_pfTable={0} order by ss.rtopstandard,ss.rstandard,ss.vGoalCode", SqlDb.QuotedStr(strTableId), SqlDb.QuotedStr(strUser));
                }
            }
            else
            {
                /*启用过的计划处于封存状态时，只显示当前年度的工作目标，
                * 以免计划启算后在系数设置里面显示出上一年度的目标
                * */
                if (strTableType == CheckType.PersonCheck)  //PF_Table:按人考核
                {
                    // Same query with ss.vGoalCode is not null added, so goals without a code are
                    // not returned.
                    SelectSql = string.Format("select * from (select vti.topindexname,vti.rtopstandard,vti.vstandardname,vti.rstandard,wg.*,case wg.bAudit when 1 then '是' else '否' end as vAuditState from hr_v_pf_TIndex2 vti inner join hr_pf_WorkGoal wg on vti.rStandard= wg.fk_PK_hr_pf_TableIndex left join hr_ct407 c on vti.rIndexType = c.ccodeid  where vti.fk_PK_hr_pf_PfTable={0} and c.ccodeid='1')as ss inner join hr_pf_CheckObject co on ss.fk_PK_hr_pf_CheckObject=co.pk_hr_pf_CheckObject where co.rperson={1}and co.fk_pk_hr_pf_pfTable={0} and ss.vGoalCode is not null order by ss.rtopstandard,ss.rstandard,ss.vGoalCode", SqlDb.QuotedStr(strTableId), SqlDb.QuotedStr(strUser));
                }
                else   //Dept_Table:按部门考核
                {
                    SelectSql = string.Format("select * from (select vti.topindexname,vti.rtopstandard,vti.vstandardname,vti.rstandard,wg.*,case wg.bAudit when 1 then '是' else '否' end as vAuditState from hr_v_pf_TIndex2 vti inner join hr_pf_WorkGoal wg on vti.rStandard= wg.fk_PK_hr_pf_TableIndex left join hr_ct407 c on vti.rIndexType = c.ccodeid  where vti.fk_PK_hr_pf_PfTable={0} and c.ccodeid='1')as ss inner join hr_pf_CheckObject co on ss.fk_PK_hr_pf_CheckObject=co.pk_hr_pf_CheckObject where co.cDepCode={1}and co.fk_pk_hr_pf_pfTable={0} and ss.vGoalCode is not null order by ss.rtopstandard,ss.rstandard,ss.vGoalCode", SqlDb.QuotedStr(strTableId), SqlDb.QuotedStr(strUser));
                }
            }
			return SelectSql;
		}

		/// <summary>
		/// init 同时添加多个工作目标的初始化
		/// </summary>
		/// <param name="strTableId"></param>
		/// <param name="strTableType"></param>
		/// <param name="strUser"></param>
		/// <returns></returns>
		public static string init(string strTableId,string strTableType, string strUser)
		{
			// Returns a T-SQL batch that walks a cursor over the table's detail indexes of type
			// '1'. For each index that has no goal yet for the checkee, it inserts one goal per
			// matching check object with code '1', weight 1, bAudit 0 and blastflag 1. Because of
			// the not exists test, running the batch again inserts nothing for indexes that
			// already have goals. A single default goal with weight 1 already meets the 100% rule
			// in RuleCheckPower.
			string strSql = "";
			if (strTableType == CheckType.PersonCheck)  //PF_Table:按人考核
			{
				// The fetch of the next index sits inside the loop body after the if statement, so
				// it runs whether or not a row was inserted; without it the while loop would never
				// end.
				strSql = string.Format(
					"declare @index as uniqueidentifier;" + 
					"declare cursor_index cursor for select rStandard from hr_pf_TableIndex where fk_PK_hr_pf_PfTable={0} and bdetail=1 and rindextype='1';" + 
					"open cursor_index;" +
					"fetch next from cursor_index into @index;" +
					"while @@fetch_status=0 " +
					"begin " + 
						"if not exists(select 1 from hr_pf_WorkGoal wg,hr_pf_CheckObject co where wg.fk_PK_hr_pf_TableIndex=@index and co.fk_PK_hr_pf_PfTable={0} and wg.fk_PK_hr_pf_CheckObject=co.pk_hr_pf_CheckObject and co.rperson={1}) " + 
							"insert into hr_pf_WorkGoal(fk_PK_hr_pf_PfTable,fk_PK_hr_pf_TableIndex,fk_PK_hr_pf_CheckObject,vGoalCode,nPower,bAudit,blastflag)" + 
							"select {0},@index,co.pk_hr_pf_CheckObject,'1',1,0,1 from hr_pf_CheckObject co where co.fk_PK_hr_pf_PfTable={0} and co.rperson={1};fetch next from cursor_index into @index;" + 
					"end;" + 
					"close cursor_index;" + 
					"deallocate cursor_index;", SqlDb.QuotedStr(strTableId), SqlDb.QuotedStr(strUser));
			}
			else  //Dept_Table:按部门考核
			{
				strSql = string.Format(
					"declare @index as uniqueidentifier;" + 
					"declare cursor_index cursor for select rStandard from hr_pf_TableIndex where fk_PK_hr_pf_PfTable={0} and bdetail=1 and rindextype='1';" + 
					"open cursor_index;" +
					"fetch next from cursor_index into @index;" +
					"while @@fetch_status=0 " +
					"begin " + 
						"if not exists(select 1 from hr_pf_WorkGoal wg,hr_pf_CheckObject co where wg.fk_PK_hr_pf_TableIndex=@index and co.fk_PK_hr_pf_PfTable={0} and wg.fk_PK_hr_pf_CheckObject=co.pk_hr_pf_CheckObject and co.cdepcode={1}) " + 
							"insert into hr_pf_WorkGoal(fk_PK_hr_pf_PfTable,fk_PK_hr_pf_TableIndex,fk_PK_hr_pf_CheckObject,vGoalCode,nPower,bAudit,blastflag)" +
							"select {0},@index,co.pk_hr_pf_CheckObject,'1',1,0,1 from hr_pf_CheckObject co where co.fk_PK_hr_pf_PfTable={0} and co.cDepCode={1};fetch next from cursor_index into @index;" + 
					"end;" + 
					"close cursor_index;" + 
					"deallocate cursor_index;", SqlDb.QuotedStr(strTableId), SqlDb.QuotedStr(strUser));
			
			}
			return strSql;
		}

        /// <summary>
        /// Returns a query for the goals under one index (indexId) for the checkee on the table.
        /// When bSeal is true, goals with a null vGoalCode are excluded, as in GetEntity.
        /// </summary>
        public static string GetPFWorkGoal(string tableId,string tableType,string indexId,string checkee,bool bSeal)
        {
            string SqlText;
            if(!bSeal)
            {
                if (tableType == CheckType.PersonCheck)
                {
                    SqlText = string.Format("select wg.* from hr_pf_WorkGoal wg,hr_pf_CheckObject co where wg.fk_PK_hr_pf_PfTable={0} and wg.fk_PK_hr_pf_TableIndex={1} and co.fk_PK_hr_pf_PfTable={0} and wg.fk_PK_hr_pf_CheckObject=co.pk_hr_pf_CheckObject and co.rperson={2}",SqlDb.QuotedStr(tableId),SqlDb.QuotedStr(indexId),SqlDb.QuotedStr(checkee));
                }
                else
                {
                    SqlText = string.Format("select wg.* from hr_pf_WorkGoal wg,hr_pf_CheckObject co where wg.fk_PK_hr_pf_PfTable={0} and wg.fk_PK_hr_pf_TableIndex={1} and co.fk_PK_hr_pf_PfTable={0} and wg.fk_PK_hr_pf_CheckObject=co.pk_hr_pf_CheckObject and co.cDepCode={2}",SqlDb.QuotedStr(tableId),SqlDb.QuotedStr(indexId),SqlDb.QuotedStr(checkee));
                }
            }
            else
            {
                if (tableType == CheckType.PersonCheck)
                {
                    SqlText = string.Format("select wg.* from hr_pf_WorkGoal wg,hr_pf_CheckObject co where wg.fk_PK_hr_pf_PfTable={0} and wg.fk_PK_hr_pf_TableIndex={1} and co.fk_PK_hr_pf_PfTable={0} and wg.fk_PK_hr_pf_CheckObject=co.pk_hr_pf_CheckObject and co.rperson={2} and wg.vGoalCode is not null",SqlDb.QuotedStr(tableId),SqlDb.QuotedStr(indexId),SqlDb.QuotedStr(checkee));
                }
                else
                {
                    SqlText = string.Format("select wg.* from hr_pf_WorkGoal wg,hr_pf_CheckObject co where wg.fk_PK_hr_pf_PfTable={0} and wg.fk_PK_hr_pf_TableIndex={1} and co.fk_PK_hr_pf_PfTable={0} and wg.fk_PK_hr_pf_CheckObject=co.pk_hr_pf_CheckObject and co.cDepCode={2} and wg.vGoalCode is not null",SqlDb.QuotedStr(tableId),SqlDb.QuotedStr(indexId),SqlDb.QuotedStr(checkee));
                }
            }
            return SqlText;
        }
	}

	/// <summary>
	/// Business logic for the goal tables held in PFWorkGoal.UIGridSet. Database sessions come from
	/// the base class's GetDbSession and the user session from UserSession.
	/// </summary>
	public class PFWorkGoalManger:BizBase
	{

		public PFWorkGoalManger(){}

		#region 验证及规则检查
		//数据完整性检查和规则检查
		private void Validate(PFWorkGoal clsPFWorkGoal)
		{

			// GetChanges returns only added, modified and deleted rows, and null when there are
			// none, so unchanged rows are not checked here.
			DataTable dt2Check = clsPFWorkGoal.UIGridSet.GetChanges();
			if (dt2Check == null) return;  //没有任何修改
			foreach(DataRow dr in dt2Check.Rows)
			{
				if (dr.RowState != DataRowState.Deleted)
				{
					// The weight is a fraction: 0.35 passes, while 1.2 or -0.1 throws.
					// Convert.ToSingle throws on a null value; Check reports that case first when
					// it runs before this method.
					float mPower = Convert.ToSingle(dr["nPower"]);
					if( mPower > 1 || mPower < 0 )
					{
						throw new Exception("目标权重应该为0%到100%之间的数值，请重输！");
					}
					// The pattern matches any single one of @ # $ % ^ & *, so a code like A1
					// passes and A#1 throws.
					string rule = @"[@#$%^&*]+"; //对输入的序号和目标名称进行非法字符检查
					if(System.Text.RegularExpressions.Regex.IsMatch(dr["vGoalCode"].ToString(),rule))
					{
						throw new Exception("序号含有非法字符@#$%^&*");
					}
					if(System.Text.RegularExpressions.Regex.IsMatch(dr["vGoalName"].ToString(),rule))
					{
						throw new Exception("目标名称含有非法字符@#$%^&*");
					}
				}
			}
		}

		//数据检查
		private void Check(PFWorkGoal clsPFWorkGoal)
		{
			// DBNull becomes an empty string through ToString, so both a null field and a field of
			// only spaces fail these tests.
			DataTable dt2Check = clsPFWorkGoal.UIGridSet.GetChanges();
			if (dt2Check == null) return;  //没有任何修改
			foreach(DataRow dr in dt2Check.Rows)
			{
				if (dr.RowState != DataRowState.Deleted)
				{
					if(dr["vGoalCode"].ToString().Trim().Length == 0){
						throw new Exception("请输入序号!");
					}
					if(dr["vGoalName"].ToString().Trim().Length == 0){
						throw new Exception("请输入目标名称!");
					}
					if(dr["nPower"].ToString().Trim().Length == 0){
						throw new Exception("请输入权重!");
					}
				}
			}
		}
		//规则检查
		private void RuleCheck(PFWorkGoal clsPFWorkGoal)
		{
			//1.有效日期检查
			//1）日期范围检查
			//2）预计开始时间和预计完成时间之间的关系
			RuleCheckDate(clsPFWorkGoal);
			//2.唯一性检查
			RuleCheckRepeat(clsPFWorkGoal);
			//3.权重检查
			RuleCheckPower(clsPFWorkGoal);
		}

		private void RuleCheckDate(PFWorkGoal clsPFWorkGoal)
		{
			// Unlike Validate and Check, the rule checks walk all rows of UIGridSet, not only the
			// changed ones. Both bounds are compared by date part and are inclusive.
			DateTime dtBeginDate = new DateTime(1, 1, 1);
			DateTime dtEndDate = new DateTime(1, 1, 1);
			DateTime dtMin = System.Convert.ToDateTime("1900-1-1");
			DateTime dtMax = System.Convert.ToDateTime("2999-12-31");
			foreach(DataRow dr in clsPFWorkGoal.UIGridSet.Rows)
			{
				if (dr.RowState != DataRowState.Deleted)
				{
					try
					{
						// An empty date is allowed and skips its range test. Text that cannot be
						// parsed raises FormatException, which the catch below turns into one
						// message; the range exceptions are not FormatException and pass through
						// unchanged.
						if (dr["dPlanBeginDate"].ToString().Length > 0)
						{
							dtBeginDate= Convert.ToDateTime(dr["dPlanBeginDate"]);
							if (dtBeginDate.Date.CompareTo(dtMin.Date) >= 0 && 
								dtBeginDate.Date.CompareTo(dtMax.Date) <= 0)
							{
							}
							else
							{
								throw new Exception("本系统的日期范围要求在1900-1-1到2999-12-31之间！");
							}
						}

						if (dr["dPlanEndDate"].ToString().Length > 0)
						{
							dtEndDate = Convert.ToDateTime(dr["dPlanEndDate"]);
							if (dtEndDate.Date.CompareTo(dtMin.Date) >= 0 && 
								dtEndDate.Date.CompareTo(dtMax.Date) <= 0)
							{
							}
							else
							{
								throw new Exception("本系统的日期范围要求在1900-1-1到2999-12-31之间！");
							}
						}
						if (dr["dPlanBeginDate"].ToString().Length > 0 && 
							dr["dPlanEndDate"].ToString().Length > 0)
						{
							// Reached only when both dates are set on this row, so both variables
							// hold this row's values. Equal dates pass.
							if (dtEndDate.Date.CompareTo(dtBeginDate.Date) < 0)
							{
								throw new Exception("预计完成时间应该晚于预计开始时间！");
							}
						}
					}
					catch (FormatException)
					{
						throw new Exception("录入日期非法！");
					}
				}
			}
		}//RuleCheckDate(PFWorkGoal clsPFWorkGoal)

		//唯一性检查
		private void RuleCheckRepeat(PFWorkGoal clsPFWorkGoal)
		{
			string strExpr;
			DataRow[] foundRows;
			foreach(DataRow dr in clsPFWorkGoal.UIGridSet.Rows)
			{
				if (dr.RowState != DataRowState.Deleted)
				{
					// Finds other rows with the same name by excluding the row's own key. Quotes
					// in the name are doubled so the filter expression stays valid.
					strExpr  = "vGoalName='" + dr["vGoalName"].ToString().Replace("'", "''") 
						+ "' and PK_hr_pf_WorkGoal <>'" + dr["PK_hr_pf_WorkGoal"] + "'";
					foundRows = clsPFWorkGoal.UIGridSet.Select(strExpr);
					if (foundRows.Length > 0)
					{
						foreach (DataRow foundDR in foundRows)
						{
							// Select compares strings without regard to case while the table's
							// CaseSensitive is false, which is its default. This CompareTo test
							// keeps only names that also match under a case-aware comparison, so
							// names that differ only in case are not treated as repeats.
							if (foundDR.RowState != DataRowState.Deleted && 
								dr["vGoalName"].ToString().CompareTo(foundDR["vGoalName"].ToString()) == 0)
							{
								throw new Exception("目标名称不允许重复！");
							}
						}
					}
				}
			}
		}//RuleCheckRepeat(PFWorkGoal clsPFWorkGoal)

		//权重检查：同一指标下的目标权重和必须为100%
		private void RuleCheckPower(PFWorkGoal clsPFWorkGoal)
		{
			float fTotalPower;
			string strTableIndex;
			DataRow[] foundRows;
			float iPowerCount ;
			foreach(DataRow dr in clsPFWorkGoal.UIGridSet.Rows)
			{
				if (dr.RowState != DataRowState.Deleted)
				{
					fTotalPower = 0;
					// For each live row, the weights of all live rows under the same index are
					// summed, so an index with n goals is checked n times with the same result.
					strTableIndex = "fk_PK_hr_pf_TableIndex='" 
						+ dr["fk_PK_hr_pf_TableIndex"] + "'";
					foundRows = clsPFWorkGoal.UIGridSet.Select(strTableIndex);
					foreach (DataRow foundDR in foundRows)
					{
						if (foundDR.RowState != DataRowState.Deleted)
						{
							iPowerCount = Convert.ToSingle(foundDR["nPower"]);
							fTotalPower = fTotalPower + iPowerCount;
						}
					}
					// Rounding to two places absorbs float error. For example, 0.33 + 0.33 + 0.34
					// may sum to a value near but not exactly 1; it rounds to 1.00 and passes. 0.3
					// + 0.3 + 0.3 gives 0.9 and throws.
					fTotalPower = (float)System.Math.Round(fTotalPower, 2, System.MidpointRounding.AwayFromZero);
					if (fTotalPower != 1)
					{
						throw new Exception("同一指标下的工作目标的权重和不等于100%！");
					}
				}
			}
		}//RuleCheckPower(PFWorkGoal clsPFWorkGoal)

		//重新设置已批准指标权重，使同一指标下的目标权重和正常
		public void ResetPower(PFWorkGoal clsPFWorkGoal, string index)
		{
			// Keeps the weights of approved rows (bAudit=1) under the index and shares what is
			// left of 100% among the unapproved rows. The last unapproved row takes the remainder.
			// Example: approved weights sum to 0.4 and three rows are unapproved, so each gets
			// 0.6/3 = 0.2 and the last gets 1 - 0.8 = 0.2. With nothing approved and three rows,
			// the first two get 0.33 and the last gets 0.34.
			string strExpr = "";
			strExpr = "fk_PK_hr_pf_TableIndex=" + DataChecker.QuotedStr(index) + "and bAudit=1"; 
			// CurrentRows leaves deleted rows out of both selections.
			DataRow[] foundRows = clsPFWorkGoal.UIGridSet.Select(strExpr, "", DataViewRowState.CurrentRows);
			float count = 0;
			if (foundRows.Length > 0)
			{
				foreach (DataRow dr in foundRows)
				{
					count += Convert.ToSingle(dr["nPower"]);
				}
			}
			strExpr = "fk_PK_hr_pf_TableIndex=" + DataChecker.QuotedStr(index) + "and bAudit=0"; 
			foundRows = clsPFWorkGoal.UIGridSet.Select(strExpr, "", DataViewRowState.CurrentRows);
			float power = (1 - count) / foundRows.Length;
			float powerTotal = count;
			power = (float)System.Math.Round(power, 2, System.MidpointRounding.AwayFromZero);
			DataRow drTemp;
			// i starts at 1, so i equal to the count marks the last row, which receives the
			// remainder instead of the rounded share.
			for(int i = 1; i <= foundRows.Length; i++)
			{
				drTemp = foundRows[i-1];
				if(i != foundRows.Length)
				{
					drTemp["nPower"] = power;
					powerTotal += power;
				}
				else
				{
					drTemp["nPower"] = 1 - powerTotal;
				}
			} 
		}
		#endregion 验证

		#region get&save方法

		/// <summary>
		/// Returns a Person for a person table and a Department for any other type, both built from
		/// the same code and the current user session.
		/// </summary>
		public object GetCheckee(string tableType,string user)
		{
			if (tableType == CheckType.PersonCheck)  //PF_Table:按人考核
			{
				return new Person(user,base.UserSession);
			}
			else   //Dept_Table:按部门考核
			{
				return new Department(user,base.UserSession);
			}
		}
		/// <summary>
		/// Audit 检查数据、规则、并更新库
		/// </summary>
		/// <param name="objPFWorkGoal"></param>
		public void Audit(PFWorkGoal objPFWorkGoal)
		{
			try
			{
				//数据完整性检查：数据完整性检查也可以放在前台进行
				Check(objPFWorkGoal);
				Validate(objPFWorkGoal);

				//规则检查
				RuleCheck(objPFWorkGoal);

				//更新库
				Update(objPFWorkGoal);
			}
			catch(Exception ex)
			{
                // RejectChanges returns every row to its last accepted state, including rows that
                // passed the checks, so after a failed Audit the caller holds the table as it was
                // last loaded or saved. Save and SaveEvGoal keep the pending edits.
                objPFWorkGoal.UIGridSet.RejectChanges();//保存失败时撤销UIGridSet中未提交的修改
                throw ex;
			}
		}
		/// <summary>
		/// SaveGrid 检查数据、规则、并更新库
		/// </summary>
		/// <param name="objPFWorkGoal"></param>
		public void Save(PFWorkGoal objPFWorkGoal)
		{
			try
			{
				//数据完整性检查：数据完整性检查也可以放在前台进行
				Check(objPFWorkGoal);
				// Check runs first, so an empty weight is reported by its own message instead of
				// failing the conversion here.
				Validate(objPFWorkGoal);

				//规则检查
				RuleCheck(objPFWorkGoal);

				//更新库
				Update(objPFWorkGoal);
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// SaveBasic 检查数据、规则、并更新库
		/// </summary>
		/// <param name="objPFWorkGoal"></param>
		public void SaveEvGoal(PFWorkGoal objPFWorkGoal)
		{
			try
			{
				// Skips Check, so an empty code, name or weight is not reported by message, and a
				// null weight fails the conversion in Validate instead.
				Validate(objPFWorkGoal);

				//规则检查
				RuleCheck(objPFWorkGoal);

				//更新库
				Update(objPFWorkGoal);
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// GetWorkGoalSet 返回所有目标记录			
		/// </summary>
		/// <param name="tableId"></param>
		/// <param name="tableType"></param>
		/// <param name="user"></param>
		public PFWorkGoal GetWorkGoalSet(string tableId,string tableType, string user)
		{ 
			// Only UIGridSet is filled; the scalar fields of the returned object keep their
			// defaults.
			PFWorkGoal objPFWorkGoal = new PFWorkGoal();
			objPFWorkGoal.UIGridSet = GetSet(tableId,tableType, user);
			return objPFWorkGoal;
		}
        /// <summary>
        /// 返回指定指标下的目标
        /// </summary>
        /// <param name="tableId"></param>
        /// <param name="tableType"></param>
        /// <param name="indexId"></param>
        /// <param name="checkee"></param>
        /// <returns></returns>
        public PFWorkGoal GetWorkGoalSet(string tableId,string tableType, string indexId ,string checkee)
        {
            PFWorkGoal objPFWorkGoal = new PFWorkGoal();
            objPFWorkGoal.UIGridSet = GetSet(tableId,tableType, indexId, checkee);
            return objPFWorkGoal;
        }

		//删除已删目标的进度报告并更新工作目标
		public void Update(PFWorkGoal objPFWorkGoal)
		{
			// The transaction scope is created before the session is opened, and Complete is
			// called only after every delete and the batch update succeed. Dispose without
			// Complete rolls back work enlisted in the scope, so progress reports are not lost
			// when the goal update fails.
			UFIDA.U8.HR.Framework.DbAccess.IDbSession dbSession = null;
			//删除进度报告与更新目标同在一个事务中：更新失败时进度报告不被删除
			System.Transactions.TransactionScope scope = new System.Transactions.TransactionScope();
            //** 主键
			string WorkGoalPK;
			string strSqlBase;
			try
			{
				dbSession = GetDbSession();
				dbSession.Open();
				foreach (DataRow dr in objPFWorkGoal.UIGridSet.Rows)
				{
					if (dr.RowState == DataRowState.Deleted)
					{
						// A deleted row exposes only its Original version, so the key is read from
						// there; reading the current value would throw.
						WorkGoalPK = dr["PK_hr_pf_WorkGoal",DataRowVersion.Original].ToString();
						strSqlBase = string.Format("delete from hr_pf_ProgressReport where fk_PK_hr_pf_WorkGoal={0}",DataChecker.QuotedStr(WorkGoalPK));
						//对子表进行删除
						dbSession.Exec(strSqlBase);
					}
				}
				// AcceptChanges comes after this call, because accepting first would clear the row
				// states and remove the deleted rows before they were written.
				dbSession.BatchUpdate(objPFWorkGoal.UIGridSet, objPFWorkGoal.TableCode);
				scope.Complete();
				objPFWorkGoal.UIGridSet.AcceptChanges();
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				dbSession.Close();
				scope.Dispose();
			}
		}
		/// <summary>
		/// GetSet 返回所有目标记录
		/// </summary>
		/// <param name="tableId"></param>
		/// <param name="tableType"></param>
		/// <param name="checkee"></param>
		/// <returns></returns>
		private DataTable GetSet(string tableId,string tableType, string checkee)
		{
			UFIDA.U8.HR.Framework.DbAccess.IDbSession dbSession = null;
			try
			{
				dbSession = GetDbSession();
				dbSession.Open();
				// The init script runs before the read, so each detail index of type '1' has at
				// least one goal row for the checkee to show.
				dbSession.Exec(PFWorkGoalSQL.init(tableId, tableType, checkee));
                // The seal flag of the plan that owns the table decides whether goals without a
                // code are returned.
                PfTable pfTable = new PfTable(tableId, UserSession);
                PfPlan pfPlan = new PfPlan(pfTable.fk_PK_hr_pf_Plan, UserSession);
                string SqlText = PFWorkGoalSQL.GetEntity(tableId, tableType, checkee, pfPlan.bSeal);
				DataTable rd = dbSession.GetDataTable(SqlText);
				// The key on PK_hr_pf_WorkGoal lets rows be found by key and makes the loaded
				// table reject duplicate keys.
				rd.PrimaryKey = new DataColumn[]{rd.Columns["PK_hr_pf_WorkGoal"]};
				return rd;
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				dbSession.Close();
			}
		}
        /// <summary>
        /// 返回某指标下的目标
        /// </summary>
        /// <param name="tableId"></param>
        /// <param name="tableType"></param>
        /// <param name="indexId"></param>
        /// <param name="checkee"></param>
        /// <returns></returns>
        private DataTable GetSet(string tableId, string tableType, string indexId, string checkee)
        {
            UFIDA.U8.HR.Framework.DbAccess.IDbSession dbSession = null;
            try
            {
                dbSession = GetDbSession();
                dbSession.Open();
                dbSession.Exec(PFWorkGoalSQL.init(tableId, tableType, checkee));
                PfTable pfTable = new PfTable(tableId, UserSession);
                PfPlan pfPlan = new PfPlan(pfTable.fk_PK_hr_pf_Plan, UserSession);
                // Same steps as the other GetSet, but limited to one index through GetPFWorkGoal.
                string SqlText = PFWorkGoalSQL.GetPFWorkGoal (tableId, tableType, indexId, checkee, pfPlan.bSeal);
                DataTable rd = dbSession.GetDataTable(SqlText);
                rd.PrimaryKey = new DataColumn[] { rd.Columns["PK_hr_pf_WorkGoal"] };
                return rd;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dbSession.Close();
            }

        }

		//根据主键得到工作目标实体
		public PFWorkGoal GetWorkGoalByPK(string WorkGoalPK)
		{
			UFIDA.U8.HR.Framework.DbAccess.IDbSession dbSession = null;
			try
			{
				dbSession = GetDbSession();
				dbSession.Open();

				string SqlText = PFWorkGoalSQL.Get_WorkGoal_ByPK(WorkGoalPK);

				SqlDataReader rd =dbSession.GetDataReader(SqlText) as SqlDataReader;

				// Only the first row is read. A key with no row gives null.
				if (rd.HasRows)
				{
					rd.Read();

					PFWorkGoal objPFWorkGoal = new PFWorkGoal(WorkGoalPK);
					objPFWorkGoal.vGoalCode = Convert.ToString(rd["vGoalCode"]);
					objPFWorkGoal.vGoalName = Convert.ToString(rd["vGoalName"]);
					objPFWorkGoal.vManHour = Convert.ToString(rd["vManHour"]);
					objPFWorkGoal.nPower = Convert.ToSingle(rd["nPower"]);
					// DBNull prints as an empty string, so a null date is stored as empty text;
					// otherwise the date keeps its date part in the current culture's short form.
					objPFWorkGoal.dPlanBeginDate = rd["dPlanBeginDate"].ToString().Trim() == "" ? "" : Convert.ToDateTime(rd["dPlanBeginDate"]).Date.ToShortDateString();
					objPFWorkGoal.dPlanEndDate = rd["dPlanEndDate"].ToString().Trim() == "" ? "" : Convert.ToDateTime(rd["dPlanEndDate"]).Date.ToShortDateString();
					objPFWorkGoal.vPolicy = Convert.ToString(rd["vPolicy"]);
					objPFWorkGoal.vStandard = Convert.ToString(rd["vStandard"]);
					objPFWorkGoal.vResource = Convert.ToString(rd["vResource"]);
					objPFWorkGoal.vRemark = Convert.ToString(rd["vRemark"]);
					rd.Close();

					return objPFWorkGoal;
				}
				else
				{
					rd.Close();
					return null;
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				dbSession.Close();
			}
		}
		#endregion

	}
}
