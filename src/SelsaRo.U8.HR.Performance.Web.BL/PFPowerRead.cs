/*
 * Decides which opinion-reading powers a rater relation grants under one reading schema. The
 * constructor loads the first hr_pf_ReadPower row for the schema into five integer bit masks, one
 * per power column, and leaves them all 0 when no row exists. GetPower maps the relation to a rate
 * bit and an anonymous bit. It then tests that pair against each mask and collects the matching
 * PowerType values.
 */
using System;
using System.Data.SqlClient;

using UFIDA.U8.HR.Framework;
using UFIDA.U8.HR.Framework.Biz;
using UFIDA.U8.HR.Framework.DbAccess;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	/// <summary>
	/// PFPowerRead 的摘要说明。
	/// </summary>
	public class PFPowerRead:BizBase 
	{
		public PFPowerRead(string readSchemaId, UserSession us)
		{
			this.UserSession = us;
			IDbSession objSession = null;
			try
			{
				objSession = this.GetDbSession();
				objSession.Open();
	
				string sqlOpinionPower = string.Format("select * from hr_pf_ReadPower where fk_PK_hr_pf_ReadSchema={0}", DataChecker.QuotedStr(readSchemaId));
				SqlDataReader objDr = objSession.GetDataReader(sqlOpinionPower) as SqlDataReader;
				if(objDr.Read())
				{
					_iIndirectSuperiorPwoer = Convert.ToInt32(objDr["iIndirectSuperiorPwoer"]);
					_iSuperiorPower = Convert.ToInt32(objDr["iSuperiorPower"]);
					_iHomopolarityPower = Convert.ToInt32(objDr["iHomopolarityPower"]);
					_iSelfPower = Convert.ToInt32(objDr["iSelfPower"]);
					_iJuniorPower = Convert.ToInt32(objDr["iJuniorPower"]);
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

		#region -- 结果方法 --

		public DataList GetPower(string relation)
		{
			// Rate bits are 1, 2, 4, 8, 16 and anonymous bits 64, 128, 256, 512, 1024, for
			// IndirectSuperior, Superior, Homopolarity, Self and Junior in that order. Any other
			// relation gets 0 for both, so the list comes back empty.
			int ratePower, anonyPower;

			if(relation == RelationType.IndirectSuperior)
			{
				ratePower = 1;
				anonyPower = 64;
			}
			else if(relation == RelationType.Superior)
			{
				ratePower = 2;
				anonyPower = 128;
			}
			else if(relation == RelationType.Homopolarity)
			{
				ratePower = 4;
				anonyPower = 256;
			}
			else if(relation == RelationType.Self)
			{
				ratePower = 8;
				anonyPower = 512;
			}
			else if(relation == RelationType.Junior)
			{
				ratePower = 16;
				anonyPower = 1024;
			}
			else
			{
				ratePower = 0;
				anonyPower = 0;
			}

			// With _iSuperiorPower at 130 (128 + 2) and relation Superior, both SuperiorPower and
			// AnonySuperiorPower are added. Relation Self tests bits 8 and 512 instead, which 130
			// lacks, so that mask adds nothing.
			DataList powerList = new DataList();
			if((_iIndirectSuperiorPwoer & ratePower) > 0)
			{
				powerList.AddUnique(PowerType.IndirectSupPower);
			}
			if((_iIndirectSuperiorPwoer & anonyPower) > 0)
			{
				powerList.AddUnique(PowerType.AnonyIndirectSupPower);
			}
			
			if((_iSuperiorPower & ratePower) > 0)
			{
				powerList.AddUnique(PowerType.SuperiorPower);
			}
			if((_iSuperiorPower & anonyPower) > 0)
			{
				powerList.AddUnique(PowerType.AnonySuperiorPower);
			}

			if((_iHomopolarityPower & ratePower) > 0)
			{
				powerList.AddUnique(PowerType.HomopolarityPower);
			}
			if((_iHomopolarityPower & anonyPower) > 0)
			{
				powerList.AddUnique(PowerType.AnonyHomopolarityPower);
			}
			
			if((_iSelfPower & ratePower) > 0)
			{
				powerList.AddUnique(PowerType.SelfPower);
			}
			if((_iSelfPower & anonyPower) > 0)
			{
				powerList.AddUnique(PowerType.AnonySelfPower);
			}
			
			if((_iJuniorPower & ratePower) > 0)
			{
				powerList.AddUnique(PowerType.JuniorPower);
			}
			if((_iJuniorPower & anonyPower) > 0)
			{
				powerList.AddUnique(PowerType.AnonyJuniorPower);
			}
			return powerList;
		}
		#endregion

		#region -- 变量 --

		/// <summary>
		/// Each mask holds the rate and anonymous flags of every relation for one column of the
		/// read-power row.
		/// </summary>
		private int _iIndirectSuperiorPwoer;

		private int _iSuperiorPower;

		private int _iHomopolarityPower;

		private int _iSelfPower;

		private int _iJuniorPower;
		#endregion
	}
}
