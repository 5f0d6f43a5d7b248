/*
 * Loads one grade-mode record and attaches its scoring detail. GetPFGradeMode reads the mode row
 * in its own database session and copies its columns onto a new PFGradeMode. It then uses
 * rGradeModeType to pick the detail loader: "1" goes to PFNumModeManger for the numeric min/max
 * scale, and any other value, empty included, goes to PFCharModeManger. Each nested manager gets
 * this manager's UserSession before it is called, and the outer session is closed in the finally
 * block.
 */
using System;
using System.Data.SqlClient;

using UFIDA.U8.HR.Framework;
using UFIDA.U8.HR.Framework.Biz;
using UFIDA.U8.HR.Framework.DbAccess;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	/// <summary>
	/// PFGradeModeManger 的摘要说明。
	/// </summary>
	public class PFGradeModeManger : BizBase
	{
		public PFGradeModeManger()
		{
		}

		public PFGradeMode GetPFGradeMode(string strGradeModePK)
		{
			IDbSession objSession = null;
			try
			{
				objSession = this.GetDbSession();
				objSession.Open();
				PFGradeMode objGradeMode =  new PFGradeMode();
				SqlDataReader objDr = objSession.GetDataReader(PFGradeModeSQL.GetPFGradeMode(strGradeModePK)) as SqlDataReader;
				// When no row matches the key, an empty PFGradeMode comes back with no Mode
				// assigned.
				if(objDr.Read())
				{
					objGradeMode.PK_hr_pf_grademode = objDr["PK_hr_pf_grademode"].ToString();
					objGradeMode.vGradeModeCode = objDr["vGradeModeCode"].ToString();
					objGradeMode.vGradeModeName = objDr["vGradeModeName"].ToString();
					objGradeMode.vRemark = objDr["vRemark"].ToString();
					objGradeMode.rGradeModeType = objDr["rGradeModeType"].ToString();
					if(objGradeMode.rGradeModeType == "1")
					{
						PFNumModeManger objNumManger = new PFNumModeManger();
						objNumManger.UserSession = this.UserSession;

						objGradeMode.Mode = objNumManger.GetPFNumMode(strGradeModePK);
					}
					else
					{
						PFCharModeManger objCharManger = new PFCharModeManger();
						objCharManger.UserSession = this.UserSession;

						objGradeMode.Mode = objCharManger.GetPFCharMode(strGradeModePK);
					}
				}
				objDr.Close();
				return objGradeMode;
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				objSession.Close();
			}
		}
	}
}
