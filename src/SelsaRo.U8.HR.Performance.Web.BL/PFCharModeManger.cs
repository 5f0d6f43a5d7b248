/*
 * Converts between numeric grades, percentages and named grade bands for a performance grading
 * scheme. PFCharModeManger.GetPFCharMode reads the rows of hr_pf_CharMode for one scheme into a
 * PFCharMode. That object holds a list of PFRank bands and the overall bounds of the scheme. The
 * static helpers then work only on that loaded object, with no further database access. They map a
 * score to its band name or a name to its standard score, and convert between scores and a 0–100
 * percentage by linear interpolation between the bounds. PFCharModeSQL holds the SQL text for the
 * load.
 */
using System;
using UFIDA.U8.HR.Framework.Biz;
using UFIDA.U8.HR.Framework.DbAccess;
using System.Data.SqlClient;
using System.Collections;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    /// <summary>
    /// 评分评语
    /// </summary>
    [Serializable]
    public class PFRank
    {
        private string _PK_hr_pf_CharMode;
        private string _fk_PK_hr_pf_grademode;
        private string _vRankCode;
        private string _vRankName;
        private string _vRankDesc;
        /// <summary>
        /// nLowerGrade and nUpperGrade bound the band inclusively at both ends, as tested in
        /// vGradeValue.
        /// </summary>
        private float _nUpperGrade;
        private float _nLowerGrade;
        /// <summary>
        /// Score that stands for the whole band when only the band name is known; nGradeValue
        /// returns it.
        /// </summary>
        private float _nStandardGrade;
        public string PK_hr_pf_CharMode
        {
            get { return _PK_hr_pf_CharMode; }
            set { _PK_hr_pf_CharMode = value; }
        }

        public string fk_PK_hr_pf_grademode
        {
            get { return _fk_PK_hr_pf_grademode; }
            set { _fk_PK_hr_pf_grademode = value; }
        }

        public string vRankCode
        {
            get { return _vRankCode; }
            set { _vRankCode = value; }
        }

        public string vRankName
        {
            get { return _vRankName; }
            set { _vRankName = value; }
        }

        public string vRankDesc
        {
            get { return _vRankDesc; }
            set { _vRankDesc = value; }
        }

        public float nUpperGrade
        {
            get { return _nUpperGrade; }
            set { _nUpperGrade = value; }
        }

        public float nLowerGrade
        {
            get { return _nLowerGrade; }
            set { _nLowerGrade = value; }
        }

        public float nStandardGrade
        {
            get { return _nStandardGrade; }
            set { _nStandardGrade = value; }
        }
        public PFRank()
        {
        }
    }

	/// <summary>
	/// 评分标准
	/// </summary>
    [Serializable]
    public class PFCharMode
    {
        /// <summary>
        /// Holds PFRank items in the order they were read, which is descending vRankCode from the
        /// load query; lookups that scan it let the last match win.
        /// </summary>
        private ArrayList _Rank;

       /// <summary>
       /// Largest nUpperGrade and smallest nLowerGrade across all bands, filled by GetPFCharMode
       /// and used as the ends of the percentage scale.
       /// </summary>
       private float _nMaxValue;

       private float _nMinValue;

        public ArrayList Rank
        {
            get { return _Rank; }
            set { _Rank = value; }
        }

        public float nMaxValue
        {
            get { return _nMaxValue; }
            set { _nMaxValue = value; }
        }

        public float nMinValue
        {
            get { return _nMinValue; }
            set { _nMinValue = value; }
        }

        public PFCharMode()
        {
            // Created up front so GetPFCharMode can add bands without a null check; a scheme with
            // no rows keeps an empty list.
            _Rank = new ArrayList();
        }

    }

    #region 评分标准相关的SQL语句
    public class PFCharModeSQL
    {
        /// <summary>
        /// 获得参数的SQL语句
        /// </summary>
        /// <returns></returns>
        public static string GetCharMode(string strGradeModePK)
        {
            // The descending order by vRankCode fixes the order of Rank, and that order decides
            // which band wins where bands overlap.
            string strSql = string.Format("select * from hr_pf_CharMode where fk_PK_hr_pf_GradeMode={0} order by vRankCode desc",
               SqlDb.QuotedStr(strGradeModePK));

           return strSql;

        }


    }
    #endregion

    public class PFCharModeManger:BizBase
    {
        /// <summary>
        /// 根据评分标准表的PK ，得到评分标准
        /// </summary>
        /// <param name="strGradeModePK">评分标准表的PK</param>
        /// <returns></returns>
        public PFCharMode GetPFCharMode(string strGradeModePK)
        {
            IDbSession  objSession=null;
            try
            {
                objSession = GetDbSession();
                objSession.Open();
                PFCharMode clsPFCharMode = new PFCharMode();

                SqlDataReader objReader = objSession.GetDataReader(PFCharModeSQL.GetCharMode(strGradeModePK)) as SqlDataReader;

                // The infinite starting values make the first row's bounds always win the
                // comparisons below.
                float nMinValue=float.PositiveInfinity;

                float nMaxValue=float.NegativeInfinity;

                while (objReader.Read())
                {
                    PFRank objPFRank = new PFRank();
                     objPFRank.PK_hr_pf_CharMode = objReader["PK_hr_pf_CharMode"].ToString();
                     objPFRank.fk_PK_hr_pf_grademode = objReader["fk_PK_hr_pf_grademode"].ToString();
                     objPFRank.vRankCode = objReader["vRankCode"].ToString();
                     objPFRank.vRankName = objReader["vRankName"].ToString();
                     objPFRank.vRankDesc  = objReader["vRankDesc"].ToString();
                     objPFRank.nUpperGrade  = Convert.ToSingle(objReader["nUpperGrade"]);
                     objPFRank.nLowerGrade = Convert.ToSingle(objReader["nLowerGrade"]);
                     objPFRank.nStandardGrade  = Convert.ToSingle(objReader["nStandardGrade"]);

                     float minItem=Convert.ToSingle(objReader["nLowerGrade"]);
                     float maxItem=Convert.ToSingle(objReader["nUpperGrade"]);

                     if (nMinValue>minItem)
                     {
                         nMinValue = minItem;

                         // The bounds are written to the result only when a row improves them.
                         // With no rows, nMinValue and nMaxValue stay 0.
                         clsPFCharMode.nMinValue = minItem;
                     }

                     if (nMaxValue<maxItem)
                     {
                         nMaxValue = maxItem;

                         clsPFCharMode.nMaxValue = maxItem;

                     }
                     clsPFCharMode.Rank.Add(objPFRank);


                }
                objReader.Close();


                return clsPFCharMode;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                objSession.Close();
            }

        }


        /// <summary>
        /// 根据评分标准和成绩指，得到评语指
        /// </summary>
        /// <param name="clsCharMode"></param>
        /// <param name="nGradeValue"></param>
        /// <returns></returns>
        public static string vGradeValue(PFCharMode clsCharMode, float nGradeValue)
        {
            string vGrade = "";

            // The loop does not stop at the first match, so when bands share a boundary the one
            // later in Rank wins. For example, a score of 80 with bands [60,80] and [80,100] gets
            // the name of whichever comes last. No match returns an empty string.
            foreach (PFRank objItem in clsCharMode.Rank)
            {
                if (nGradeValue >= objItem.nLowerGrade && nGradeValue <= objItem.nUpperGrade)
                {
                    vGrade = objItem.vRankName;
                }
            }

            return vGrade;
        }
        /// <summary>
        /// 根据评分标准和成绩，得到标准成绩
        /// </summary>
        /// <param name="clsCharMode"></param>
        /// <param name="vGradeValue"></param>
        /// <returns></returns>
        public static float nGradeValue(PFCharMode clsCharMode, string vGradeValue)
        {
            float fGradevalue = 0;

            foreach (PFRank objItem in clsCharMode.Rank)
            {
                // The name comparison is exact and case-sensitive. The last band with that name
                // wins, no match returns 0, and a null vGradeValue throws a
                // NullReferenceException.
                if (vGradeValue.Equals(objItem.vRankName) == true)
                {
                    fGradevalue = objItem.nStandardGrade;
                }
            }

            return fGradevalue;

        }

        /// <summary>
        /// 根据评分标准和成绩指，得到百分值
        /// </summary>
        /// <param name="clsCharMode"></param>
        /// <param name="nGradeValue"></param>
        /// <returns></returns>
        public static float percentValue(PFCharMode clsCharMode, float nGradeValue)
        {
            float fGrade = 0;

            // Scores outside the bounds are capped to 0 or 100 instead of giving negative or
            // above-100 results.
            if (nGradeValue< clsCharMode.nMinValue)
            {
                return 0;
            }
            if (nGradeValue>clsCharMode.nMaxValue)
            {
                return 100;
            }

            // Maps the bounds linearly to 0–100 and rounds to two decimals. For example, with min
            // 60 and max 100, a score of 90 gives 100*30/40 = 75. When max equals min and the
            // score equals both, the float division is 0/0 and the result is NaN.
            fGrade = (float)Math.Round(100 * (nGradeValue - clsCharMode.nMinValue) / (clsCharMode.nMaxValue - clsCharMode.nMinValue), 2, MidpointRounding.AwayFromZero);


            return fGrade;
        }

        /// <summary>
        /// 根据评分标准和成绩，得到百分值
        /// </summary>
        /// <param name="clsCharMode"></param>
        /// <param name="nGradeValue"></param>
        /// <returns></returns>
        public static float percentValue(PFCharMode clsCharMode,string vGradeValue)
        {
            // An unknown name gives a score of 0, which the numeric overload turns into 0 whenever
            // the scheme's minimum is above 0.
            float nGrade= nGradeValue(clsCharMode,vGradeValue);

            return percentValue(clsCharMode,nGrade);
        }

       
       
        

        /// <summary>
        /// 根据评分标准和百分值，得到成绩
        /// </summary>
        /// <param name="clsCharMode"></param>
        /// <param name="percentValue"></param>
        /// <returns></returns>
        public static float nPercent2GradeValue(PFCharMode clsCharMode ,float percentValue)
        {
            float nGradeValue = 0;


            // Inverse of percentValue: min + p*(max-min)/100. For example, with p 75, min 60 and
            // max 100 it gives (75*40 + 100*60)/100 = 90.
            nGradeValue = 
                (
                    percentValue * (clsCharMode.nMaxValue - clsCharMode.nMinValue) 
                    + 100 * clsCharMode.nMinValue
                )/100;

            // Percentages outside 0–100 are clamped to the scheme's bounds, so the result is
            // always a score in [nMinValue, nMaxValue].
            if (nGradeValue< clsCharMode.nMinValue)
            {
                nGradeValue = clsCharMode.nMinValue;
            }
            else if (nGradeValue > clsCharMode.nMaxValue)
            {
                nGradeValue = clsCharMode.nMaxValue;
            }


            return nGradeValue;
        }

        /// <summary>
        /// 根据评分标准和百分值，得到评语
        /// </summary>
        /// <param name="clsCharMode"></param>
        /// <param name="percentValue"></param>
        /// <returns></returns>
        public static string vPercent2GradeValue(PFCharMode clsCharMode ,float percentValue)
        {
            string vGrade = "";

            float nGrade = nPercent2GradeValue(clsCharMode, percentValue);

            vGrade = vGradeValue(clsCharMode,nGrade);

            return vGrade;
        }
    }
}
