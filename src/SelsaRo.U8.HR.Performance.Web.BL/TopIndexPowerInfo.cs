/*
 * Combines the scores of the child indexes under one top index, dividing each index weight by
 * TotalIndexPower before weighting its score.
 */
using System;
using System.Collections;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	public class TopIndexPowerInfo
	{
		public string TopIndexPK;
		public float TopIndexPower;
		public float TotalIndexPower;
		public  ArrayList ChildIndexList = new ArrayList();
		public TopIndexPowerInfo()
		{
		}
		public float TopIndexScore
		{
			get
			{
				float fRetValue = 0;
				if(ChildIndexList.Count > 0)
				{
					foreach (IndexPowerInfo oIndex in ChildIndexList)
					{
						// Example: with TotalIndexPower 0.5, an index of weight 0.25 and score 80
						// adds (0.25 + 0.25 × 0.5 / 0.5) × 80 = 40. An empty list returns negative
						// infinity.
						fRetValue += (oIndex.IndexPower + oIndex.IndexPower*(1-TotalIndexPower) / TotalIndexPower) * oIndex.IndexScore;
					}				
				}
				else
				{
					fRetValue = float.NegativeInfinity;
				}
				fRetValue = (float)System.Math.Round(fRetValue, 2, System.MidpointRounding.AwayFromZero);
				return fRetValue;
			}
		}
	}
}
