/*
 * Writes and lists interview records in hr_pf_Interview through the static SqlDb helper. Insert
 * creates the row with its key and bSubmitState 0, then calls Update to fill the rest. Submit
 * later sets bSubmitState to 1, and Delete removes a row by key. GetMyPFInterviewList finds
 * interviews the user conducted; GetOtherPFInterviewList finds interviews about the user or about
 * the departments the user is responsible for.
 */
using System.Data.SqlClient;
using System.Data;

using UFIDA.U8.HR.Framework.DbAccess;
using UFIDA.U8.HR.Framework;
using SelsaRo.U8.HR.Common.DataType;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	/// <summary>
	/// PFInterviewManger 的摘要说明。
	/// </summary>
	public class PFInterviewManger
	{
		private string DBTableCode = "hr_pf_Interview";
		public PFInterviewManger()
		{
		}

		public bool Insert(PFInterview objPFInterview)
		{
			// The row must exist before Update runs, because Update only issues an UPDATE keyed on
			// PK_hr_pf_Interview.
			string strInsert = "insert into " + DBTableCode +" (PK_hr_pf_Interview, bSubmitState) values (" + SqlDb.QuotedStr(objPFInterview.PK_hr_pf_Interview.Value) + ", 0)";
			SqlDb.Exec(strInsert);
			return Update(objPFInterview); 
		}

		public bool Delete(string strPK)
		{
			SqlDb.Exec("delete from " + DBTableCode + " where PK_hr_pf_Interview=" + SqlDb.QuotedStr(strPK));
			return true; 
		}

		/// <summary>
		/// Every StringEX field, VisiterPerson and the visited object for the type must be
		/// non-null, because each one is dereferenced while the statement is built; SubmitState is
		/// not written here.
		/// </summary>
		public bool Update(PFInterview objPFInterview)
		{
			//人员面谈记被面谈人，部门面谈记被面谈部门
			string strVisited;
			// A person interview stores the interviewee number in cPsn_Num; any other type stores
			// the department code in cDepCode, and the other column keeps its value.
			if(objPFInterview.TableTypeCode.ToString() == CheckType.PersonCheck)
				strVisited = "cPsn_Num=" + SqlDb.QuotedStr(objPFInterview.VisitedPerson.Code);
			else
				strVisited = "cDepCode=" + SqlDb.QuotedStr(objPFInterview.VisitedObject.Code);
			string strUpdate = string.Format("update " + DBTableCode + " set fk_PK_hr_pf_PfTable={0}, rTableType={1}, {2}, rVisitor={3}, dDate={4}, vAddress={5}, vOpinion={6}, vAdvantage={7}, vDisadvantage={8}, vSuggestion={9}, vMainContent={10} where PK_hr_pf_Interview={11}",
				SqlDb.QuotedStr(objPFInterview.fk_PK_hr_pf_PfTable.Value), SqlDb.QuotedStr(objPFInterview.TableTypeCode.ToString()), strVisited, SqlDb.QuotedStr(objPFInterview.VisiterPerson.Code),
				SqlDb.QuotedStr(objPFInterview.Date.ToString()), SqlDb.QuotedStr(objPFInterview.Address.ToString()), SqlDb.QuotedStr(objPFInterview.Opinion.ToString()), SqlDb.QuotedStr(objPFInterview.Advantage.ToString()),
				SqlDb.QuotedStr(objPFInterview.Disadvantage.ToString()), SqlDb.QuotedStr(objPFInterview.Suggestion.ToString()), SqlDb.QuotedStr(objPFInterview.NeedingTutorContent.ToString()), SqlDb.QuotedStr(objPFInterview.PK_hr_pf_Interview.Value));
			SqlDb.Exec(strUpdate);
			return true; 
		}

		public bool Check(PFInterview objPFInterview)
		{
			return true; 
		}

		public PFInterview GetPFInterview(string strPK)
		{
 			return new PFInterview(new GuidEX(strPK));
		}


		/// <summary>
		/// A person table adds the visitor's hr_v_personInfo row. A department table adds the
		/// interviewed department and DptBeginDate, the begin date cut to yyyy-mm-dd by CONVERT
		/// style 20 into varchar(10).
		/// </summary>
		public static DataTable GetMyPFInterviewList(string strTablePK,string strTableType, string strUser)
		{
			string strSQL ;
			if(strTableType == CheckType.PersonCheck)
				strSQL = string.Format(@"select hr_v_personInfo.*, hr_pf_Interview.* from hr_pf_Interview left join hr_v_personInfo on hr_pf_Interview.rVisitor = hr_v_personInfo.cPsn_Num where fk_PK_hr_pf_PfTable={0} and rVisitor={1}",SqlDb.QuotedStr(strTablePK),SqlDb.QuotedStr(strUser)) ;
			else
				strSQL = string.Format(@"select Department.*, hr_pf_Interview.*, CONVERT(varchar(10), Department.dDepBeginDate, 20) AS DptBeginDate FROM hr_pf_Interview LEFT OUTER JOIN Department ON hr_pf_Interview.cDepCode = Department.cDepCode WHERE fk_PK_hr_pf_PfTable={0} AND rVisitor={1}",SqlDb.QuotedStr(strTablePK),SqlDb.QuotedStr(strUser)) ;

			return SqlDb.GetDataTable(strSQL);
		}

		public DataTable GetOtherPFInterviewList(string strTablePK,string strTableType, string strUser)
		{
			string strSQL ;
			if(strTableType == CheckType.PersonCheck)
				strSQL = string.Format(@"select hr_v_personInfo.*, hr_pf_Interview.* from hr_pf_Interview left join hr_v_personInfo on hr_pf_Interview.rVisitor = hr_v_personInfo.cPsn_Num where fk_PK_hr_pf_PfTable={0} and hr_pf_Interview.cPsn_Num={1}",SqlDb.QuotedStr(strTablePK),SqlDb.QuotedStr(strUser)) ;
			else
			{
				//用户负责的部门
				string strDpts = "''";
				foreach(CheckObject dpt in Checker.GetSelfDpt(strTablePK,strUser))
					strDpts += "," + SqlDb.QuotedStr(dpt.ObjectCode);
				strSQL = string.Format(@"select Department.*, hr_pf_Interview.*, CONVERT(varchar(10), Department.dDepBeginDate, 20) AS DptBeginDate FROM hr_pf_Interview LEFT OUTER JOIN Department ON hr_pf_Interview.cDepCode = Department.cDepCode WHERE fk_PK_hr_pf_PfTable={0} AND hr_pf_Interview.cDepCode IN ({1})",SqlDb.QuotedStr(strTablePK),strDpts) ;
			}

			return SqlDb.GetDataTable(strSQL);
		}

		public bool Submit(PFInterview objPFInterwiew)
		{
			SqlDb.Exec("update " + DBTableCode + " set bSubmitState=1 where PK_hr_pf_Interview=" + SqlDb.QuotedStr(objPFInterwiew.PK_hr_pf_Interview.Value));
			return true;
		}

	}
}
