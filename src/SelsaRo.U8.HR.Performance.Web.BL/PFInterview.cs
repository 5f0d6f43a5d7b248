/*
 * Represents one performance interview record and loads it by key. The key constructor stores the
 * GuidEX and at once reads the hr_pf_Interview row. It turns the visitor, interviewee and
 * department codes into Person and Department objects built with this object's UserSession, and
 * wraps the other columns in StringEX, GuidEX and BoolEx values. The parameterless constructor
 * only creates a new key and leaves every other field null until a caller sets it.
 * PFInterviewManger writes these fields back to the table.
 */
using System;

using UFIDA.U8.HR.Framework.Biz;
using UFIDA.U8.HR.Framework.DbAccess;
using SelsaRo.U8.HR.Common.DataType;
using UFIDA.U8.HR.Framework;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	/// <summary>
	/// PFInterview 的摘要说明。
	/// </summary>
	public class PFInterview : BizBase
	{
		#region 私有成员变量

		private GuidEX _PK_hr_pf_Interview;
		private GuidEX _fk_PK_hr_pf_PfTable;
		private StringEX _hrts;
		private Person _VisitorPerson;
		private Person _VisitedPerson;
		private StringEX _TableTypeCode;
		private StringEX _TableTypeDesc;
		private Department _VisitedObject;
		private StringEX _Date;
		private StringEX _Address;
		private StringEX _Opinion;
		private StringEX _Advantage;
		private StringEX _Disadvantage;
		private StringEX _Suggestion;
		private StringEX _NeedingTutorContent;
		private BoolEx _SubmitState;
		#endregion 私有成员变量

		public PFInterview (){
			this._PK_hr_pf_Interview = new GuidEX ();
		}
		/// <summary>
		/// If no row has this key, every field except the key stays null.
		/// </summary>
		public PFInterview(GuidEX PK_PFInterview){
			this._PK_hr_pf_Interview = PK_PFInterview;
			this.getPFInterviewByPK(this._PK_hr_pf_Interview);
		}

		public GuidEX PK_hr_pf_Interview
		{
			get { return _PK_hr_pf_Interview; }
			set { _PK_hr_pf_Interview = value; }
		}

		public GuidEX fk_PK_hr_pf_PfTable
		{
			get { return _fk_PK_hr_pf_PfTable; }
			set { _fk_PK_hr_pf_PfTable = value; }
		}

		public StringEX TableTypeCode
		{
			get { return _TableTypeCode; }
			set { _TableTypeCode = value; }
		}

		/// <summary>
		/// Backed by _VisitorPerson, which is stored in the rVisitor column.
		/// </summary>
		public Person VisiterPerson
		{
			get { return _VisitorPerson; }
			set { _VisitorPerson = value; }
		}

		/// <summary>
		/// VisitedPerson maps to cPsn_Num and VisitedObject to cDepCode; PFInterviewManger.Update
		/// writes only the one that matches TableTypeCode.
		/// </summary>
		public Person VisitedPerson
		{
			get { return _VisitedPerson; }
			set { _VisitedPerson = value; }
		}
		

		public Department VisitedObject
		{
			get { return _VisitedObject; }
			set { _VisitedObject = value; }
		}

		/// <summary>
		/// The date is kept as text, taken from the column value's ToString and so formatted by the
		/// current culture.
		/// </summary>
		public StringEX Date
		{
			get { return _Date; }
			set { _Date = value; }
		}

		public StringEX Address
		{
			get { return _Address; }
			set { _Address = value; }
		}

		public StringEX Opinion
		{
			get { return _Opinion; }
			set { _Opinion = value; }
		}

		public StringEX Advantage
		{
			get { return _Advantage; }
			set { _Advantage = value; }
		}

		public StringEX Disadvantage
		{
			get { return _Disadvantage; }
			set { _Disadvantage = value; }
		}

		public StringEX Suggestion
		{
			get { return _Suggestion; }
			set { _Suggestion = value; }
		}

		/// <summary>
		/// Maps to the vMainContent column.
		/// </summary>
		public StringEX NeedingTutorContent
		{
			get { return _NeedingTutorContent; }
			set { _NeedingTutorContent = value; }
		}

		public BoolEx SubmitState
		{
			get { return _SubmitState; }
			set { _SubmitState = value; }
		}

		/// <summary>
		/// Always reports valid and checks no field.
		/// </summary>
		public BoolEx Vilidate()
		{
			return new BoolEx(true);
		}

		private void getPFInterviewByPK(GuidEX PK_PFInterview)
		{

			IDbSession objSession =null;
			try
			{
				objSession = this.GetDbSession();
				objSession.Open();
				string strSQL = "select * from hr_pf_Interview where PK_hr_pf_Interview="+DataChecker.QuotedStr(PK_PFInterview.Value);
				System.Data.SqlClient.SqlDataReader dr = objSession.GetDataReader(strSQL) as System.Data.SqlClient.SqlDataReader;
				if(dr.Read())
				{
					// All three objects are built from whatever codes the row holds, so a person
					// interview also gets a Department from its cDepCode value, and the reverse.
					this._VisitorPerson = new Person(dr["rVisitor"].ToString(),this.UserSession);
					this._VisitedPerson = new Person(dr["cPsn_Num"].ToString(),this.UserSession) ;
					this._VisitedObject = new Department(dr["cDepCode"].ToString(),this.UserSession) ;
					this._fk_PK_hr_pf_PfTable = new GuidEX(dr["fk_PK_hr_pf_PfTable"].ToString());
					this._TableTypeCode = new StringEX(dr["rTableType"].ToString());
					this._Date = new StringEX(dr["dDate"].ToString());
					this._Address =new StringEX(dr["vAddress"].ToString());
					this._Opinion =new StringEX( dr["vOpinion"].ToString());
					this._Advantage = new StringEX(dr["vAdvantage"].ToString());
					this._Disadvantage =new StringEX( dr["vDisadvantage"].ToString());
					this._Suggestion =new StringEX (dr["vSuggestion"].ToString());
					this._NeedingTutorContent =new StringEX( dr["vMainContent"].ToString());
					// BoolEx receives the column's text form, for example "True" or "False" for a
					// bit column.
					this._SubmitState =new BoolEx( dr["bSubmitState"].ToString()); 

				}
				dr.Close(); 
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				objSession.Close ();
			}
		}

	}
}
