/*
 * Carries the grid of evaluation detail rows for one indicator: UIGridSet is the DataTable that
 * PFIndexResultDetailManger fills, and TableCode always names hr_pf_TableDetail.
 */
using System;
using System.Data;
using SelsaRo.U8.HR.Performance.BL;
using UFIDA.U8.HR.Framework.Biz;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	/// <summary>
	/// PFIndexResultDetail 的摘要说明。
	/// </summary>
	/// 
	[Serializable ]
	public class PFIndexResultDetail
	{
		private DataTable _dtPFIndexResult ;

		public string TableCode
		{
			get{return "hr_pf_TableDetail";}
		}

		public DataTable UIGridSet
		{
			get{return this._dtPFIndexResult;}
			set{this._dtPFIndexResult = value;}
		}

	}
}
