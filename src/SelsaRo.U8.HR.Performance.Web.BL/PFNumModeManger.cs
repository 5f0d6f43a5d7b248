/*
 * Loads the numeric scale of a grade mode and converts between raw scores and percentages on it.
 * GetPFNumMode reads the first hr_pf_NumMode row for the grade mode key in its own session; if no
 * row exists, both limits stay 0. The static helpers use only nMinValue and nMaxValue and round to
 * two decimals, away from zero.
 */
using System;
using System.Data.SqlClient;

using UFIDA.U8.HR.Framework;
using UFIDA.U8.HR.Framework.Biz;
using UFIDA.U8.HR.Framework.DbAccess;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	/// <summary>
	/// PFNumModeManger 的摘要说明。
	/// </summary>
	public class PFNumModeManger: BizBase
	{
		public PFNumModeManger()
		{
		}

		public PFNumMode GetPFNumMode(string strGradeModePK)
		{
			IDbSession objSession = null;
			try
			{
				objSession = this.GetDbSession();
				objSession.Open();
				PFNumMode objPFNumMode = new PFNumMode();
				SqlDataReader objDr = objSession.GetDataReader(PFNumModeSQL.GetPFNumMode(strGradeModePK)) as SqlDataReader;
				if(objDr.Read())
				{
					objPFNumMode.fk_PK_hr_pf_grademode = Convert.ToString(objDr["fk_PK_hr_pf_grademode"]);
					objPFNumMode.nMaxValue = Convert.ToSingle(objDr["nMaxValue"]);
					objPFNumMode.nMinValue = Convert.ToSingle(objDr["nMinValue"]);
				}
				objDr.Close();
				return objPFNumMode;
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

		/// <summary>
		/// 根据得分和数值分制信息，获取百分制的分值
		/// </summary>
		/// <param name="clsNumMode"></param>
		/// <param name="nGradeValue"></param>
		/// <returns></returns>
		public static float percentValue(PFNumMode clsNumMode,float nGradeValue)
		{
			float fNum = 0;
			// Scores outside the scale saturate: below the minimum gives 0 and above the maximum
			// gives 100. On a 60 to 100 scale a score of 90 gives 100*30/40 = 75.
			if(nGradeValue < clsNumMode.nMinValue)
			{
				return 0;
			}
			else if(nGradeValue > clsNumMode.nMaxValue)
			{
				return 100;
			}
			else
			{
				fNum = (float)Math.Round(100*(nGradeValue - clsNumMode.nMinValue)/(clsNumMode.nMaxValue - clsNumMode.nMinValue),2,MidpointRounding.AwayFromZero);
			}
			return fNum;
		}

		/// <summary>
		/// 将百分制百分比转换为数值分制
		/// </summary>
		/// <param name="clsNumMode"></param>
		/// <param name="percentValue"></param>
		/// <returns></returns>
		public static float nPercent2GradeValue(PFNumMode clsNumMode,float percentValue)
		{
			float fNum = 0;
			// Inverse of percentValue: 75 percent on a 60 to 100 scale gives 75*40/100+60 = 90. A
			// result past either end, for example from 120 percent, is clamped to that end before
			// rounding.
			fNum = percentValue*(clsNumMode.nMaxValue - clsNumMode.nMinValue)/100 + clsNumMode.nMinValue;
			if(fNum < clsNumMode.nMinValue)
			{
				fNum = clsNumMode.nMinValue;
			}
			else if(fNum > clsNumMode.nMaxValue)
			{
				fNum = clsNumMode.nMaxValue;
			}
			
			return (float)Math.Round(fNum,2,MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// 将百分制百分比转换为数值分制字符串。
		/// </summary>
		/// <param name="clsNumMode"></param>
		/// <param name="percentValue"></param>
		/// <returns></returns>
		public static string vPercent2GradeValue(PFNumMode clsNumMode,float percentValue)
		{
			// The n2 format also adds group separators for the current culture, so 1234.5 shows as
			// 1,234.50 under en-US.
			return string.Format("{0:n2}",nPercent2GradeValue(clsNumMode,percentValue));
		}		
	}
}
