/*
 * Combines the scores of one relation's checkers, dividing each checker's weight by
 * TotalCheckerPower before weighting that checker's score.
 */
using System;
using System.Collections;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	public class RelationPowerInfo
	{
		public string Relation;
		public float RelationPower;
		public float TotalCheckerPower;
		public  ArrayList CheckpersonInfoList = new ArrayList();
		public RelationPowerInfo()
		{
		}
		public float RelationScore
		{
			get
			{
				float fRetValue = 0;
				if(CheckpersonInfoList.Count > 0)
				{
					foreach (CheckPersonInfo oCheckperson in CheckpersonInfoList)
					{
						// p + p(1-T)/T equals p/T. With T = 0.8, a checker of weight 0.4 and score
						// 90 adds 0.5 × 90 = 45. An empty list gives negative infinity, which
						// rounding leaves unchanged.
						fRetValue += (oCheckperson.CheckPersonPower + oCheckperson.CheckPersonPower*(1-TotalCheckerPower) / TotalCheckerPower) * oCheckperson.CheckScore;
					}
				}
				else
				{
					fRetValue =  float.NegativeInfinity;
				}
				fRetValue = (float)System.Math.Round(fRetValue, 2, System.MidpointRounding.AwayFromZero);
				return fRetValue;
			}
		}
	}
}
