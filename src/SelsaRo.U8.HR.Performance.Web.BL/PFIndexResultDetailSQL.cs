/*
 * Builds the query text for the evaluation detail rows of one table and indicator. The evaluated
 * side is filtered by person number for person checks and by department code for every other type.
 */
using UFIDA.U8.HR.Framework;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	/// <summary>
	/// PFIndexResultDetailSQL 的摘要说明。
	/// </summary>
	public class PFIndexResultDetailSQL
	{
		public PFIndexResultDetailSQL()
		{
		}

		#region 操作实体与Datatable表的方法(由程序生成)
		public static string GetEntity(string strTableId, string strTableType, string strIndexId, string checkee)
		{  	
			string strSuffix;
			// Both branches select the same columns; only the third filter differs,
			// td.rPersonChecked for a person check and td.cDepCode otherwise.
			if(strTableType == CheckType.PersonCheck)
			{
				// Weights are multiplied by 100, so a stored 0.3 shows as 30. A bSubmitState of
				// '1' becomes the submitted label, and any other value, null included, the
				// not-submitted label. The joins to hr_hi_person and hr_ct406 are inner, so a row
				// whose evaluator or relation code has no match is dropped.
				strSuffix = string.Format("select psn.cpsn_name as rCheckPersonName,nCheckPersonPower=td.nCheckPersonPower*100,nCheckRelationPower=td.nCheckRelationPower*100,td.vStandardValue,td.nStandardValue,ct.vDescription as vCheckRelation,case td.bSubmitState when '1' then '已提交' else '未提交' end as vSubmitState from hr_pf_TableDetail td,hr_hi_person psn,hr_ct406 ct where td.fk_PK_hr_pf_PfTable={0} and td.fk_PK_hr_pf_Indexes={1} and td.rPersonChecked={2} and td.rCheckPerson=psn.cpsn_num and td.rCheckRelation=ct.ccodeid", DataChecker.QuotedStr(strTableId), DataChecker.QuotedStr(strIndexId), DataChecker.QuotedStr(checkee));
			}
			else
			{
				strSuffix = string.Format("select psn.cpsn_name as rCheckPersonName,nCheckPersonPower=td.nCheckPersonPower*100,nCheckRelationPower=td.nCheckRelationPower*100,td.vStandardValue,td.nStandardValue,ct.vDescription as vCheckRelation,case td.bSubmitState when '1' then '已提交' else '未提交' end as vSubmitState from hr_pf_TableDetail td,hr_hi_person psn,hr_ct406 ct where td.fk_PK_hr_pf_PfTable={0} and td.fk_PK_hr_pf_Indexes={1} and td.cDepCode={2} and td.rCheckPerson=psn.cpsn_num and td.rCheckRelation=ct.ccodeid", DataChecker.QuotedStr(strTableId), DataChecker.QuotedStr(strIndexId), DataChecker.QuotedStr(checkee));
			}
			return  strSuffix;
		}

		#endregion 操作实体与Datatable表的方法
	}
}
