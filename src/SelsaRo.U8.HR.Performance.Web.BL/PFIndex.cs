/*
 * Index holds one evaluation index of a scale as read from hr_v_pf_TIndex2: code, name, weight,
 * grade mode and its parent (top) index with that index's weight. GetIndexList reads the index
 * codes listed in hr_pf_TableIndex for a table and builds an Index for each one through the
 * two-argument constructor. That means one extra query per index while the outer reader is still
 * open. EntityBuilder uses these values to fill default detail rows.
 */
using System;
using System.Data.SqlClient;
using System.Collections;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	public class Index
	{
        public Index()
        {
        }

        /// <summary>
        /// Looks up the pair of scale and index code. When no row matches, every string stays null
        /// and both weights stay 0. A DBNull in either weight column makes Convert.ToSingle throw
        /// InvalidCastException.
        /// </summary>
        public Index(string tableId, string index)
        {
            string cmdText = string.Format("SELECT * from hr_v_pf_TIndex2 WHERE fk_PK_hr_pf_PfTable={0} AND rStandard={1}", SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(index));
            SqlDataReader dreader = SqlDb.GetDataReader(cmdText);
            if (dreader.Read())
            {
                _Code = dreader["rStandard"].ToString();
                _Name = dreader["vStandardName"].ToString();
                _Power = Convert.ToSingle(dreader["nStandardPower"]);
                _GradeMode = dreader["rGradeMode"].ToString();
                _GradeModeName = dreader["vGradeModeName"].ToString();
                _GradeStd = dreader["vGradeStd"].ToString();
                _TopIndexName = dreader["TopIndexName"].ToString();
                _TopIndexCode = dreader["rTopStandard"].ToString();
                _TopIndexPower = Convert.ToSingle(dreader["nTopStardardPower"]);
            }

            // The reader is closed whether or not a row was found.
            dreader.Close();
        }

        // 取得指标集合
        public static ArrayList GetIndexList(string tableId)
        {
            ArrayList arrayList = new ArrayList();

            String cmdText = String.Format("select * from hr_pf_TableIndex where fk_PK_hr_pf_PfTable={0}", SqlDb.QuotedStr(tableId));
            SqlDataReader dreader = SqlDb.GetDataReader(cmdText);
            // There is no ORDER BY, so list order is whatever the database returns. Duplicate
            // codes in hr_pf_TableIndex give duplicate entries.
            while (dreader.Read())
            {
                string indexId = dreader["rStandard"].ToString();
                Index index =new Index (tableId, indexId);
                arrayList.Add(index);
            }

            dreader.Close();

            return arrayList;
        }

        private string _Code;

        public string Code
        {	
            get{return _Code;}
            set{_Code=value;}
        }

        private string _Name;

        public string Name
        {	
            get{return _Name;}
            set{_Name=value;}
        }

        private float _Power;

        public float Power
        {	
            get{return _Power;}
            set{_Power=value;}
        }

        private string _GradeMode;

        public string GradeMode
        {	
            get{return _GradeMode;}
            set{_GradeMode=value;}
        }

        private string _GradeModeName;	

        public string GradeModeName
        {
            get{return _GradeModeName;}
            set{_GradeModeName=value;}
        }

        private string _TopIndexCode;

        public string TopIndexCode
        {
            get{return _TopIndexCode;}
            set{_TopIndexCode=value;}
        }

        private string _TopIndexName;

        public string TopIndexName
        {
            get{return _TopIndexName;}
            set{_TopIndexName=value;}
        }

        /// <summary>
        /// Copied from nTopStardardPower, the weight of the parent index rather than of this index.
        /// </summary>
        private float _TopIndexPower;

        public float TopIndexPower
        {
            get{return _TopIndexPower;}
            set{_TopIndexPower=value;}
        }

        private string _GradeStd;

        public string GradeStd
        {
            get{return _GradeStd;}
            set{_GradeStd=value;}
        }
	}
}
