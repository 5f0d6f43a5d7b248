/*
 * Answers who evaluates what within one evaluation. It finds the department objects assigned to a
 * department checker, the checker of a single department, and the checkers of one evaluatee.
 * Checkers are read either from distinct grade rows or from the index that UserPermission returns.
 * Results are wrapped as CheckObject or Person, and each of these runs its own lookup.
 */
using System.Data;
using System.Data.SqlClient;
using System.Collections;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	/// <summary>
	/// 每个考评时间段可能有多个考评人
	/// </summary>
	public class Checker
	{
		public Checker() {
		}

		#region GetSelfDpt 获取指定id和考评人指定的部门信息
		/// <summary>
		/// Matches rDptCheckPsn exactly. Each row becomes a department CheckObject, built while
		/// this reader is still open.
		/// </summary>
		public static ArrayList GetSelfDpt(string tableId,string checker)
		{
			ArrayList alSelf = new ArrayList();
			string strSql = string.Format("SELECT * FROM hr_pf_CheckObject WHERE fk_PK_hr_pf_PfTable={0} AND rDptCheckPsn={1}",SqlDb.QuotedStr(tableId),SqlDb.QuotedStr(checker));
			SqlDataReader dr = SqlDb.GetDataReader(strSql);
			while(dr.Read())
			{
				CheckObject self = new CheckObject(tableId,CheckType.DepartmentCheck,dr["cDepCode"].ToString());
				alSelf.Add(self);
			}
			dr.Close();

			return alSelf;
		}
		#endregion

		#region GetDptCheckPsn 根据考评ID和部门得到考评人
		public static Person GetDptCheckPsn(string tableId,string depCode)
		{
			string strSql = string.Format("SELECT * FROM hr_pf_CheckObject WHERE fk_PK_hr_pf_PfTable={0} AND cDepCode={1}",
				SqlDb.QuotedStr(tableId),
				SqlDb.QuotedStr(depCode));
			SqlDataReader dr = SqlDb.GetDataReader(strSql);
			// Only the first row for the department is used. The reader is closed before Person is
			// built, and null is returned when the department has no object row.
			if(dr.Read())
			{
				string checkPerson = dr["rDptCheckPsn"].ToString();
				dr.Close();
				return new Person(checkPerson);
			}
			dr.Close();
			return null;
		}
		#endregion

		#region GetCheckerList 得到考评人Person对象的集合
		/// <summary>
		/// Builds one Person for each distinct rCheckPerson among the grade rows of the evaluatee.
		/// </summary>
		public static ArrayList GetCheckerList(string tableId,string tableType,string checkee)
		{
			ArrayList alChecker = new ArrayList();

			string strSql;
			if (tableType == CheckType.PersonCheck)
			{
				strSql = string.Format("SELECT DISTINCT rCheckPerson from hr_pf_EVGrade where fk_PK_hr_pf_PfTable={0} and rPersonChecked={1}",
					SqlDb.QuotedStr(tableId),SqlDb.QuotedStr(checkee));
			}
			else //部门类型
			{
				strSql = string.Format("SELECT DISTINCT rCheckPerson from hr_pf_EVGrade where fk_PK_hr_pf_PfTable={0} and cDepCode={1}",
					SqlDb.QuotedStr(tableId),SqlDb.QuotedStr(checkee));
			}
			DataTable dt = SqlDb.GetDataTable(strSql);
			foreach(DataRow row in dt.Rows)
			{
				string psn = row["rCheckPerson"].ToString();
				Person checker = new Person(psn);
				alChecker.Add(checker);
			}
			return alChecker;
		}
		#endregion

		#region GetOtherCheckerList 得到被考评对象checkee的考评人的除考评者user以外的其他考评人集合
		/// <summary>
		/// The checkers are the keys of the CheckerIndexCollection that UserPermission gives for
		/// checkee, in the order CheckerList returns them.
		/// </summary>
		public static ArrayList GetOtherCheckerList(string tableId,string tableType,string checkee,string user)
		{
			ArrayList alChecker = new ArrayList();

			UserPermission userPermission = new UserPermission(tableId,tableType,user);
			CheckerIndexCollection checkerIndexCollection = userPermission.GetCheckerIndexCollection(checkee);
			foreach(string checker in checkerIndexCollection.CheckerList)
			{
				Person psn = new Person(checker);
				alChecker.Add(psn);
			}
			return alChecker;
		}
		#endregion
	}
}
