/*
 * Translates between a code and its display name for an item whose values refer to another table.
 * Both methods find the item in hr_sys_itemdict by table and item code, join hr_sys_setdict on the
 * referenced table to get its display and key column names, and then query that table in one
 * direction or the other. Blank input, a missing dictionary entry and no matching row all return
 * an empty string.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Data.SqlClient;

using UFIDA.U8.HR.Framework;
using UFIDA.U8.HR.Framework.DbAccess;
using UFIDA.U8.HR.Framework.Biz;
using SelsaRo.U8.HR.Performance.BL;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	/// <summary>
	/// 引用值的存取
	/// </summary>
	public class Reference :BizBase
	{
		public Reference()
		{
		}
		/// <summary>
		/// 根据代码返回引用名称
		/// </summary>
		/// <param name="strTableCode"></param>
		/// <param name="strItemCode"></param>
		/// <param name="strCode"></param>
		/// <returns></returns>
		public string GetNameByCode(string strTableCode,string strItemCode,string strCode)
		{
			IDbSession db=null;

			try
			{
				db = this.GetDbSession();
				db.Open();

				string strRes="";
                // Blank or whitespace codes return "" before any query; a null strCode throws on
                // Trim.
                if (strCode.Trim().Length == 0) return strRes;

				string strSQL="select vReferenceObj,vdisplayitem,vmainkey from hr_sys_itemdict i,hr_sys_setdict s where i.ctablecode="+DataChecker.QuotedStr(strTableCode)+" and i.citemcode="+DataChecker.QuotedStr(strItemCode)+" and s.ctablecode=i.vReferenceObj";
				System.Data.DataTable dt=db.GetDataTable(strSQL);
				System.Data.DataView dv=dt.DefaultView;
				if(dv.Count==0)return strRes;

				// Only the first dictionary row is used if several match.
				string strReferenceObj=dv[0]["vReferenceObj"].ToString();
				string strDisplayItem=dv[0]["vdisplayitem"].ToString();
				string strMainKey=dv[0]["vmainkey"].ToString();
				// The table and column names are taken from the dictionary row and placed in the
				// text unquoted; only the searched code goes through QuotedStr.
				strSQL="select "+strDisplayItem+" from "+strReferenceObj+" where "+strMainKey+"="+DataChecker.QuotedStr(strCode);

				SqlDataReader objSqlReader = db.GetDataReader(strSQL) as SqlDataReader;
				// Returns the display value of the first row found, or "" when no row matches.
				if(objSqlReader.Read())
				{
					strRes=objSqlReader[0].ToString();
				}
				objSqlReader.Close();

				return strRes;
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				db.Close();
			}
		}


		public string GetCodeByName(string strTableCode,string strItemCode,string strName)
		{
			IDbSession db=null;

			try
			{
				db=this.GetDbSession();
				db.Open();

				string strRes="";
                // Blank or whitespace names return "" before any query; a null strName throws on
                // Trim.
                if (strName.Trim().Length == 0) return strRes;

				string strSQL="select vReferenceObj,vdisplayitem,vmainkey from hr_sys_itemdict i,hr_sys_setdict s where i.ctablecode="+DataChecker.QuotedStr(strTableCode)+" and i.citemcode="+DataChecker.QuotedStr(strItemCode)+" and s.ctablecode=i.vReferenceObj";
				System.Data.DataTable dt=db.GetDataTable(strSQL);
				System.Data.DataView dv=dt.DefaultView;
				if(dv.Count==0)return strRes;

				string strReferenceObj=dv[0]["vReferenceObj"].ToString();
				string strDisplayItem=dv[0]["vdisplayitem"].ToString();
				string strMainKey=dv[0]["vmainkey"].ToString();
				// The reverse of GetNameByCode: it filters on the display column and returns the
				// key column, taking the first row when several rows share the name.
				strSQL="select "+strMainKey+" from "+strReferenceObj+" where "+strDisplayItem+"="+DataChecker.QuotedStr(strName);

				SqlDataReader objSqlReader = db.GetDataReader(strSQL) as SqlDataReader;
				if(objSqlReader.Read())
				{
					strRes=objSqlReader[0].ToString();
				}
				objSqlReader.Close();

				return strRes;
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				db.Close();
			}
		}


	}
}
