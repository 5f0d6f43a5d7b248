/*
 * Describes one indicator of an assessment table and loads it. PFIndexInfo is a serializable
 * holder for the indicator's name and weight, its parent indicator and that parent's weight, the
 * grade mode name, the type id and name, the detail and browse flags, and the grading, dependency
 * and scoring formula texts. PFIndexInfoManger.GetPFIndexInfo fills one from a join of the
 * hr_v_pf_TIndex2 view with hr_pf_TableIndex, matching both on the same table id and indicator id.
 */
using System;
using System.Data.SqlClient;
using UFIDA.U8.HR.Framework;
using UFIDA.U8.HR.Framework.Biz;
using UFIDA.U8.HR.Framework.DbAccess;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	/// <summary>
	/// PFIndexInfo 的摘要说明。
	/// </summary>
	[Serializable ]
	public class PFIndexInfo
	{
		public PFIndexInfo()
		{
		}

		/// <summary>
		/// The indicator id is kept as rStandard, the same key GetPFIndexInfo filters on.
		/// </summary>
		public PFIndexInfo(string indexId)
		{
			this._rStandard = indexId;
		}

		private string _rStandard;
		public string rStandard
		{
			get{return this._rStandard;}
			set{this._rStandard = value;}
		}

		private string _vStandardName;
		public string vStandardName
		{
			get{return this._vStandardName;}
			set{this._vStandardName = value;}
		}

		private float _nStandardPower;
		public float nStandardPower
		{
			get{return this._nStandardPower;}
			set{this._nStandardPower = value;}
		}

		private string _rTopStandard;
		public string rTopStandard
		{
			get{return this._rTopStandard;}
			set{this._rTopStandard = value;}
		}

		private string _TopIndexName;
		public string TopIndexName
		{
			get{return this._TopIndexName;}
			set{this._TopIndexName = value;}
		}

		private float _nTopStardardPower;
		public float nTopStardardPower
		{
			get{return this._nTopStardardPower;}
			set{this._nTopStardardPower = value;}
		}

		private string _vGradeModeName;
		public string vGradeModeName
		{
			get{return this._vGradeModeName;}
			set{this._vGradeModeName = value;}
		}

		/// <summary>
		/// rIndexTypeId receives the rIndexType column, while the rIndexType property receives the
		/// rIndexTypeName column.
		/// </summary>
		private string _rIndexTypeId;
		public string rIndexTypeId
		{
			get{return this._rIndexTypeId;}
			set{this._rIndexTypeId = value;}
		}

		private string _rIndexType;
		public string rIndexType
		{
			get{return this._rIndexType;}
			set{this._rIndexType = value;}
		}

		private bool _bDetail;
		public bool bDetail
		{
			get{return this._bDetail;}
			set{this._bDetail = value;}
		}

		private bool _bBrowse;
		public bool bBrowse
		{
			get{return this._bBrowse;}
			set{this._bBrowse = value;}
		}

		private string _vGradeStd;
		public string vGradeStd
		{
			get{return this._vGradeStd;}
			set{this._vGradeStd = value;}
		}

		private string _vDependName;
		public string vDependName
		{
			get{return this._vDependName;}
			set{this._vDependName = value;}
		}

		private string _vDependFormula;
		public string vDependFormula
		{
			get{return this._vDependFormula;}
			set{this._vDependFormula = value;}
		}

		private string _vScoreFormula;
		public string vScoreFormula
		{
			get{return this._vScoreFormula;}
			set{this._vScoreFormula = value;}
		}

		/// <summary>
		/// Filled from the column vStandardDef.
		/// </summary>
		private string _vStandardDefine;
		public string vStandardDefine
		{
			get{return this._vStandardDefine;}
			set{this._vStandardDefine = value;}
		}
	}

	public class PFIndexInfoManger : BizBase
	{
		public PFIndexInfoManger()
		{
		}

		/// <summary>
		/// Opens its own session, reads at most the first matching row and closes the session in
		/// finally; with no match it returns an object with only rStandard set.
		/// </summary>
		public PFIndexInfo GetPFIndexInfo(string tableId, string indexId)
		{
			IDbSession objSession = null;
			try
			{
				objSession = this.GetDbSession();
				objSession.Open();

				PFIndexInfo objPFIndexInfo = new PFIndexInfo(indexId);

				// Columns not listed by name, such as vStandardName, nStandardPower, TopIndexName,
				// vGradeModeName, rIndexTypeName and vStandardDef, come from vti.*; isnull already
				// turns a missing bDetail or bBrowse into 0 inside the query.
				string strSQL = string.Format("select vti.*,ti.rIndexType,isnull(ti.bDetail,0) as bDetail,isnull(ti.bBrowse,0) as bBrowse,ti.vGradeStd,ti.vDependName,ti.vDependFormula,ti.vScoreFormula from hr_v_pf_TIndex2 vti,hr_pf_TableIndex ti where vti.fk_PK_hr_pf_PfTable={0} and ti.fk_PK_hr_pf_PfTable={0} and vti.rstandard={1} and ti.rStandard={1}", DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(indexId));
				SqlDataReader objDr = objSession.GetDataReader(strSQL) as SqlDataReader;
				if(objDr.Read())
				{
					objPFIndexInfo.vStandardName = objDr["vStandardName"].ToString();
					// Both weights go through Convert.ToSingle, so the columns must hold numeric
					// values.
					objPFIndexInfo.nStandardPower = Convert.ToSingle(objDr["nStandardPower"]);
					if(objDr["rTopStandard"] == null)
					{
						objPFIndexInfo.rTopStandard = "";
					}
					else
					{
						objPFIndexInfo.rTopStandard = objDr["rTopStandard"].ToString();
					}

					objPFIndexInfo.TopIndexName = objDr["TopIndexName"].ToString();
					objPFIndexInfo.nTopStardardPower = Convert.ToSingle(objDr["nTopStardardPower"]);
					objPFIndexInfo.vGradeModeName = objDr["vGradeModeName"].ToString();
					objPFIndexInfo.rIndexTypeId = objDr["rIndexType"].ToString();
					objPFIndexInfo.rIndexType = objDr["rIndexTypeName"].ToString();
					// These DBNull checks repeat the isnull defaults of the query, so a missing
					// flag ends up false through either layer.
					if(objDr["bDetail"] != System.DBNull.Value)
					{
						objPFIndexInfo.bDetail = Convert.ToBoolean(objDr["bDetail"]);
					}
					else
					{
						objPFIndexInfo.bDetail = false;
					}

					if(objDr["bBrowse"] != System.DBNull.Value)
					{
						objPFIndexInfo.bBrowse = Convert.ToBoolean(objDr["bBrowse"]);						
					}
					else
					{
						objPFIndexInfo.bBrowse = false;
					}

					objPFIndexInfo.vStandardDefine = objDr["vStandardDef"].ToString();
					objPFIndexInfo.vGradeStd = objDr["vGradeStd"].ToString();
					objPFIndexInfo.vDependName =  objDr["vDependName"].ToString();
					objPFIndexInfo.vDependFormula =  objDr["vDependFormula"].ToString();
					objPFIndexInfo.vScoreFormula  =  objDr["vScoreFormula"].ToString();
				}
				objDr.Close();
				return objPFIndexInfo;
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
