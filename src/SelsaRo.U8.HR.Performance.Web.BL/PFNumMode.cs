/*
 * Holds a numeric grading scale: the minimum and maximum score of a grade mode, its own key and
 * the key of the grade mode it belongs to. PFNumModeManger loads it and uses nMinValue and
 * nMaxValue to convert scores to and from percentages. TableCode always returns hr_pf_NumMode.
 */
using System;
using UFIDA.U8.HR.Framework;
using UFIDA.U8.HR.Framework.Biz;
using UFIDA.U8.HR.Framework.DbAccess;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	/// <summary>
	/// PFNumMode 的摘要说明。
	/// </summary>
	[Serializable ]
	public class PFNumMode
	{
		public PFNumMode()
		{
		}

		public string TableCode
		{
			get{return _strTableCode;}
		}

		public string PK_hr_pf_NumMode
		{
			get{return this._PK_hr_pf_NumMode;}
			set{this._PK_hr_pf_NumMode = value;}
		}

		public string fk_PK_hr_pf_grademode
		{
			get{return this._fk_PK_hr_pf_grademode;}
			set{this._fk_PK_hr_pf_grademode = value;}
		}

		/// <summary>
		/// 数值分制的最大值
		/// </summary>
		private float _nMaxValue;
		public float nMaxValue
		{
			get{return this._nMaxValue;}
			set{this._nMaxValue = value;}
		}

		/// <summary>
		/// 数值分制的最小值
		/// </summary>
		private float _nMinValue;
		public float nMinValue
		{
			get{return this._nMinValue;}
			set{this._nMinValue = value;}
		}

		private string _PK_hr_pf_NumMode;
		private string _fk_PK_hr_pf_grademode;

		private string _strTableCode = "hr_pf_NumMode";
	}
}
