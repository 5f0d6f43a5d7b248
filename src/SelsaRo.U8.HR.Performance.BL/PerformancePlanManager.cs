/*
 * Moves a performance plan through its states in hr_pf_Plan by counting unfinished rows. In the
 * allocation phase the plan goes to "3" once no check object of any of its tables is unreleased,
 * and to "2" otherwise. In the evaluation phase it goes to "4" once no word score is unsubmitted.
 * AllocateAuth separately grants evaluator rights per account and year, skipping people missing
 * from hr_hi_person and reporting them through the ref message. Every value is passed through
 * SqlDb.QuotedStr before being put into the SQL text.
 */
using System;
using SelsaRo.U8.HR.Performance.Web.BL;

namespace SelsaRo.U8.HR.Performance.BL
{
	/// <summary>
	/// 计划所处的阶段(见 PfPlan.Phase)
	/// </summary>
	public enum PlanStatus
	{
		/// <summary>
		/// 分配(细化)阶段，计划状态"2"
		/// </summary>
		Diversification = 2,
		/// <summary>
		/// 评价阶段，计划状态"3"
		/// </summary>
		EvaluateDone = 3
	}

	/// <summary>
	/// 考核计划管理
	/// </summary>
	public class PerformancePlanManager
	{
		public PerformancePlanManager()
		{
		}

		#region AutoUpdatePlanStatus 按当前阶段的完成情况推进计划状态
		/// <summary>
		/// 分配阶段：计划下各量表的考评对象全部发布后进入评价("3")，否则停在分配("2")；
		/// 评价阶段：计划的评价(hr_pf_WordScore)全部提交后进入待审("4")。
		/// </summary>
		public void AutoUpdatePlanStatus(string planId, PlanStatus currentPhase)
		{
			string strSql;
			// 只推进处于所给阶段的计划：分配阶段为"2"或"3"，评价阶段为"3"
			string state = Convert.ToString(SqlDb.GetScalar("SELECT rPlanState FROM hr_pf_Plan WHERE PK_hr_pf_Plan=" + SqlDb.QuotedStr(planId)));
			// The state is compared as a string. An allocation call goes on for "2" or "3", and an
			// evaluation call goes on only for "3". A plan at "4", or a missing plan (read as an
			// empty string), returns without change. For example, state "2" with the EvaluateDone
			// phase returns here.
			if (state != "3" && (currentPhase != PlanStatus.Diversification || state != "2")) return;
			if (currentPhase == PlanStatus.Diversification)
			{
				strSql = string.Format("SELECT COUNT(*) FROM hr_pf_CheckObject A INNER JOIN hr_pf_PfTable B ON A.fk_PK_hr_pf_PfTable=B.PK_hr_pf_PfTable WHERE B.fk_PK_hr_pf_Plan={0} AND isnull(A.bReleaseState,0)=0", SqlDb.QuotedStr(planId));
				// The count spans every table of the plan and treats a null bReleaseState as
				// unreleased. A plan with no check objects counts 0 and goes to "3". A plan
				// already at "3" drops back to "2" if any object is unreleased.
				SetPlanState(planId, Convert.ToInt32(SqlDb.GetScalar(strSql)) == 0 ? "3" : "2");
			}
			else
			{
				strSql = string.Format("SELECT COUNT(*) FROM hr_pf_WordScore WHERE fk_PK_hr_pf_Plan={0} AND isnull(bSubmitState,0)=0", SqlDb.QuotedStr(planId));
				// If some word score is still unsubmitted, the state is left as it is. A plan with
				// no word-score rows counts 0 and is moved to "4".
				if (Convert.ToInt32(SqlDb.GetScalar(strSql)) == 0)
				{
					SetPlanState(planId, "4");
				}
			}
		}

		private static void SetPlanState(string planId, string state)
		{
			// The state is written as a quoted string literal, matching how it is read and
			// compared above.
			SqlDb.Exec(string.Format("UPDATE hr_pf_Plan SET rPlanState={0} WHERE PK_hr_pf_Plan={1}", SqlDb.QuotedStr(state), SqlDb.QuotedStr(planId)));
		}
		#endregion

		#region AllocateAuth 分配考评人权限
		/// <summary>
		/// 授予 users(逗号分隔)中每个人员该账套年度的考评人权限，记入 hr_pf_EvaluatorAuth；
		/// 人员档案(hr_hi_person)中没有的人员写入 message，由调用方抛出。
		/// </summary>
		/// <param name="flag">网页端只授权(false)</param>
		public void AllocateAuth(string accId, string year, string role, string users, bool flag, ref string message)
		{
			string missing = "";
			// Blank entries from doubled or trailing commas are skipped after trimming. The same
			// person listed twice is checked twice but inserted only once, because of the
			// existence check below.
			foreach (string item in users.Split(','))
			{
				string user = item.Trim();
				if (user == "") continue;
				string strSql = string.Format("SELECT COUNT(*) FROM hr_hi_person WHERE cPsn_Num={0}", SqlDb.QuotedStr(user));
				if (Convert.ToInt32(SqlDb.GetScalar(strSql)) == 0)
				{
					missing += user + ",";
					continue;
				}
				strSql = string.Format("SELECT COUNT(*) FROM hr_pf_EvaluatorAuth WHERE cAcc_Id={0} AND iYear={1} AND cPsn_Num={2}", SqlDb.QuotedStr(accId), SqlDb.QuotedStr(year), SqlDb.QuotedStr(user));
				// An existing grant for the same account, year and person is left untouched, so
				// its role is not updated.
				if (Convert.ToInt32(SqlDb.GetScalar(strSql)) == 0)
				{
					SqlDb.Exec(string.Format("INSERT INTO hr_pf_EvaluatorAuth (cAcc_Id, iYear, cPsn_Num, vRole) VALUES ({0}, {1}, {2}, {3})",
						SqlDb.QuotedStr(accId), SqlDb.QuotedStr(year), SqlDb.QuotedStr(user), role == null ? "NULL" : SqlDb.QuotedStr(role)));
				}
			}
			if (missing != "")
			{
				// The message is appended to rather than replaced, and the trailing comma is cut.
				// For example, missing "X9" and "Y" gives 【X9,Y】.
				message += string.Format("考评人【{0}】不在人员档案中，不能分配权限!", missing.Substring(0, missing.Length - 1));
			}
		}
		#endregion
	}
}
