/*
 * Decides which result powers a rater relation has under one reading schema. The constructor reads
 * the first hr_pf_RstPower row into three bit masks, for gathered grades, details and interviews,
 * all 0 when no row exists. GetPower maps the relation to a single bit and returns the PowerType
 * values whose masks have that bit set.
 */
using System;
using System.Data.SqlClient;

using UFIDA.U8.HR.Framework;
using UFIDA.U8.HR.Framework.Biz;
using UFIDA.U8.HR.Framework.DbAccess;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	/// <summary>
	/// PFPowerResult 的摘要说明。
	/// </summary>
	public class PFPowerResult:BizBase 
	{
		public PFPowerResult(string readSchemaId, UserSession us)
		{
			this.UserSession = us;
			IDbSession objSession = null;
			try
			{
				objSession = this.GetDbSession();
				objSession.Open();
	
				string sqlOpinionPower = string.Format("select * from hr_pf_RstPower where fk_PK_hr_pf_ReadSchema={0}", DataChecker.QuotedStr(readSchemaId));
				SqlDataReader objDr = objSession.GetDataReader(sqlOpinionPower) as SqlDataReader;
				if(objDr.Read())
				{
					_iGatherGradePower = Convert.ToInt32(objDr["iGatherGradePower"]);
					_iDetailPower = Convert.ToInt32(objDr["iDetailPower"]);
					// A null interview mask is read as 0, which grants interview power to no
					// relation.
					_iInterViewPower = ( objDr["iInterViewPower"]== System.DBNull.Value ?0:Convert.ToInt32(objDr["iInterViewPower"]));
				}
				objDr.Close();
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

		
		public DataList GetPower(string relation)
		{
			int ratePower;

			// Bits run 1, 2, 4, 8, 16 and 32 for IndirectSuperior, Superior, Homopolarity, Self,
			// Junior and Principal; any other relation gets 0 and an empty list. For example,
			// _iDetailPower 40 (32 + 8) grants DetailPower to Self and Principal only.
			if(relation == RelationType.IndirectSuperior)
			{
				ratePower = 1;
			}
			else if(relation == RelationType.Superior)
			{
				ratePower = 2;
			}
			else if(relation == RelationType.Homopolarity)
			{
				ratePower = 4;
			}
			else if(relation == RelationType.Self)
			{
				ratePower = 8;
			}
			else if(relation == RelationType.Junior)
			{
				ratePower = 16;
			}
			else if(relation == RelationType.Principal)
			{
				ratePower = 32;
			}
			else
			{
				ratePower = 0;
			}

			DataList powerList = new DataList();
			if((_iGatherGradePower & ratePower) > 0)
			{
				powerList.AddUnique(PowerType.GatherGradePower);
			}
			if((_iDetailPower & ratePower) > 0)
			{
				powerList.AddUnique(PowerType.DetailPower);
			}
			if((_iInterViewPower & ratePower) > 0)
			{
				powerList.AddUnique(PowerType.InterViewPower);
			}

			return powerList;
		}

		#region -- 变量 --

		private int _iGatherGradePower;

		private int _iDetailPower;

		private int _iInterViewPower;
		#endregion
	}
}
