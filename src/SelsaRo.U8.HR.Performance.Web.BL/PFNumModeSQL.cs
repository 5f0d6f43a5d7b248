/*
 * Builds the query that selects the numeric-scale rows of one grade mode by its key, quoted
 * through DataChecker.QuotedStr.
 */
using UFIDA.U8.HR.Framework;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	/// <summary>
	/// PFNumModeSQL 的摘要说明。
	/// </summary>
	public class PFNumModeSQL
	{
		public PFNumModeSQL()
		{
		}

		public static string GetPFNumMode(string strGradeModePK)
		{
			return string.Format("select * from hr_pf_NumMode where fk_PK_hr_pf_GradeMode={0}", DataChecker.QuotedStr(strGradeModePK));
		}
	}
}
