using System.Data.SqlClient;
using System.Data;

using UFIDA.U8.HR.Framework.DbAccess;
using UFIDA.U8.HR.Framework;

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
			string strInsert = "insert into " + DBTableCode +"";

			return true; 
		}

		public bool Delete(string strPK)
		{
			return true; 
		}

		public bool Update(PFInterview objPFInterview)
		{
 
			return true; 
		}

		public bool Check(PFInterview objPFInterview)
		{
			return true; 
		}

		public PFInterview GetPFInterview(string strPK)
		{
 			return null;
		}


		public static DataTable GetMyPFInterviewList(string strTablePK,string strTableType, string strUser)
		{
			string strSQL ;
			if(strTableType == "1")
				strSQL = string.Format(@"select hr_v_personInfo.*, hr_pf_Interview.* from hr_pf_Interview left join hr_v_personInfo on hr_pf_Interview.rVisitor = hr_v_personInfo.cPsn_Num where fk_PK_hr_pf_PfTable={0} and rVisitor={1}",SqlDb.QuotedStr(strTablePK),SqlDb.QuotedStr(strUser)) ;
			else
				strSQL = string.Format(@"select Department.*, hr_pf_Interview.*, CONVERT(varchar(10), Department.dDepBeginDate, 20) AS DptBeginDate FROM hr_pf_Interview LEFT OUTER JOIN Department ON hr_pf_Interview.cDepCode = Department.cDepCode WHERE fk_PK_hr_pf_PfTable={0} AND rVisitor={1}",SqlDb.QuotedStr(strTablePK),SqlDb.QuotedStr(strUser)) ;

			return SqlDb.GetDataTable(strSQL);
		}

		public DataTable GetOtherPFInterviewList(string strTablePK,string strTableType, string strUser)
		{
			return null;
		}

		public bool Submit(PFInterview objPFInterwiew)
		{
			return true;
		}

	}
}
