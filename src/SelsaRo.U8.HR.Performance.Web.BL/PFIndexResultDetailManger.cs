/*
 * Fetches the scores each evaluator gave one checkee on one indicator and wraps them for the UI.
 * GetPFIndexResultSet calls the private GetSet, which takes its SQL from
 * PFIndexResultDetailSQL.GetEntity, loads it as a DataTable in its own session and closes that
 * session in finally. GetCheckee builds the matching checkee object: a Person when the table type
 * is CheckType.PersonCheck, otherwise a Department.
 */
using System;
using System.Data;
using UFIDA.U8.HR.Framework.Biz;
using UFIDA.U8.HR.Framework.DbAccess;
using UFIDA.U8.HR.Framework;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	/// <summary>
	/// PFIndexResultDetailManger 的摘要说明。
	/// </summary>
	/// 
	public class PFIndexResultDetailManger: BizBase
	{
		public PFIndexResultDetailManger()
		{
		}
	
		/// <summary>
		/// Any table type other than PersonCheck, null included, is treated as a department check.
		/// </summary>
		public object GetCheckee(string tableType, string user)
		{
			if(tableType == CheckType.PersonCheck)
				return new Person(user, UserSession);
			else
				return new Department(user, UserSession);
		}

		public PFIndexResultDetail GetPFIndexResultSet(string strTableId, string strTableType, string strIndexId, string checkee)
		{
			PFIndexResultDetail objIndexResultSet= new PFIndexResultDetail();
			objIndexResultSet.UIGridSet = GetSet(strTableId, strTableType, strIndexId, checkee);
			return objIndexResultSet;
		}

		/// <summary>
		/// 获取指标考评结果
		/// </summary>
		/// <param name="strTableId">考核表ID</param>
		/// <param name="strTableType">考核表类型</param>
		/// <param name="strIndexId">指标ID</param>
		/// <param name="checkee">被考人</param>
		/// <returns></returns>
		private DataTable GetSet(string strTableId, string strTableType, string strIndexId, string checkee)
		{
			IDbSession objSession = null;
			try
			{
				objSession = this.GetDbSession();
				objSession.Open();
				string psnSQL = PFIndexResultDetailSQL.GetEntity(strTableId , strTableType, strIndexId, checkee);
				DataTable objIndexDt = objSession.GetDataTable(psnSQL);
				DataColumn[] key = new DataColumn[1];
				key[0] = objIndexDt.Columns["PK_hr_pf_TableDetail"];
				objIndexDt.PrimaryKey = key;				
				return objIndexDt;
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				objSession.Close();
			}
		}
	}
}
