/*
 * Holds a department's code, name and start date, either loaded by code from the Department table
 * in the constructor or set through the properties.
 */
using System.Data.SqlClient;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	/// <summary>
	/// Department 的摘要说明。
	/// </summary>
	public class Department
	{
		#region 私有域
		private string _Code;
		private string _Name;
		private string _BeginDate;
		#endregion

		public Department()
		{}

		public Department(string code)
		{
			// CONVERT style 20 cut to varchar(10) keeps only the date part, in yyyy-mm-dd form.
			string strSql =  "SELECT *, CONVERT(varchar(10), dDepBeginDate, 20) AS DptBeginDate FROM Department WHERE cDepCode=" +
				SqlDb.QuotedStr(code);

			SqlDataReader dr = SqlDb.GetDataReader(strSql);
			// If no department has that code, all three fields stay null.
			if (dr.Read())
			{
				_Code = dr["cDepCode"].ToString();
				_Name = dr["cDepName"].ToString();
				_BeginDate = dr["DptBeginDate"].ToString();
			}
			dr.Close();
		}
		public Department(string code, UFIDA.U8.HR.Framework.UserSession us) : this(code)
		{
		}

		#region 属性访问器
		public string Code
		{
			get{return _Code;}
			set{_Code = value;}
		}

		public string Name
		{
			get{return _Name;}
			set{_Name = value;}
		}

		public string BeginDate
		{
			get{return _BeginDate;}
			set{_BeginDate = value;}
		}
		#endregion
	}
}
