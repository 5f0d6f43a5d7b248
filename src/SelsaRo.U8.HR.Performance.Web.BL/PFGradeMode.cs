/*
 * Holds one grade mode record as plain properties and builds the query text that loads such a
 * record by its primary key. The type code corresponds to the rgrademodetype column, which GetSql
 * compares with 1 to choose between numeric ranges and rank names.
 */
using System;
using System.Web;
using UFIDA.U8.HR.Framework.Biz;
using UFIDA.U8.HR.Framework;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    /// <summary>打分模型对象</summary>
    [Serializable]
    public class PFGradeMode
    {
        private string _PK_hr_pf_grademode;
        public string PK_hr_pf_grademode
        {
            get { return _PK_hr_pf_grademode; }
            set { _PK_hr_pf_grademode = value; }
        }

        private string _vGradeModeCode;
        public string vGradeModeCode
        {
            get { return _vGradeModeCode; }
            set { _vGradeModeCode = value; }
        }

        private string _vGradeModeName;
        public string vGradeModeName
        {
            get { return _vGradeModeName; }
            set { _vGradeModeName = value; }
        }

        private string _vRemark;
        public string vRemark
        {
            get { return _vRemark; }
            set { _vRemark = value; }
        }

        private string _rGradeModeType;
        public string rGradeModeType
        {
            get { return _rGradeModeType; }
            set { _rGradeModeType = value; }
        }

        private object _Mode;
        public object Mode
        {
            get { return _Mode; }
            set { _Mode = value; }
        }
    }

    public class PFGradeModeSQL
    {
        public static string GetPFGradeMode(string strGradeModePK)
        {
            // Returns SQL text only; the caller runs it. The key passes through
            // DataChecker.QuotedStr before it is placed in the filter.
            return string.Format("select * from hr_pf_GradeMode where PK_hr_pf_grademode={0}"
                , DataChecker.QuotedStr(strGradeModePK));
        }
    }
}
