/*
 * Maps a notice mode name to its mail object: "EvaluateNotice" gives a PFEvaluateMail,
 * "PFProNotice" gives a PFProcEmail, and any other text, including a different letter case, gives
 * null.
 */
using UFIDA.U8.HR.Framework.DbAccess;
using UFIDA.U8.HR.Framework;

using SelsaRo.U8.HR.Performance.BL; 
using UFIDA.U8.HR.Framework.Biz;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	/// <summary>
	/// PFMailManager 的摘要说明。
	/// </summary>
	public class PFMailManager
	{
		public PFMailManager()
		{
		}

		public static PFBizMail GetBizMail(string mode)
		{
			switch (mode)
			{
				case "EvaluateNotice": //测评通知
					return new PFEvaluateMail();
				case "PFProNotice": // 流程通知
					return new PFProcEmail(); 
			}
			return null;

		}
	}
}
