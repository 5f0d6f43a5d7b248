/*
 * Describes one reviewer's place in the chain of reviewers for a single check object: its level,
 * whether it holds the top level (direct superior), and whether it may audit and hold interviews.
 * The four-argument constructor gets the check object key through CheckObject, reads the user's
 * hr_pf_Principal row together with the highest level among all reviewers of that object, and
 * fills the flags from it. If the user has no row, every flag stays false and Level stays 0. The
 * static helpers count and list all reviewers of the same check object, and IsLeaf compares this
 * reviewer's level with that count each time it is read.
 */
using SelsaRo.U8.HR.Performance.BL;

using UFIDA.U8.HR.Framework;
using UFIDA.U8.HR.Framework.DbAccess;
using UFIDA.U8.HR.Framework.Biz;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    /// <summary>
    /// 层级(由于层级需要用到量表类型和被考评人的信息，故放到BL层中)
    /// </summary>
    [System.Serializable]
    public class Principal
    {
        private string _tableId;
        private string _tableType;
        private string _checkee;

        /// <summary>
        /// These defaults remain when the user has no reviewer row for the check object.
        /// </summary>
        private bool _isDirect=false;
        private bool _canCheck=false;
        private bool _canInterView=false;
        private int _level=0 ;

        public Principal()
        {

        }

        public Principal(string tableId, string tableType, string checkee,string user)
        {
            this._tableId = tableId;
            this._tableType = tableType;
            this._checkee = checkee;
            //层级最高者为直接上级
            string strSql = string.Format("SELECT A.*, (SELECT MAX(iLevel) FROM hr_pf_Principal B WHERE B.fk_PK_hr_pf_CheckObject=A.fk_PK_hr_pf_CheckObject) AS iTopLevel FROM hr_pf_Principal A WHERE A.fk_PK_hr_pf_CheckObject={0} AND A.cPsn_Num={1}",
                SqlDb.QuotedStr(GetCheckObjectId(tableId, tableType, checkee)), SqlDb.QuotedStr(user));
            // The subquery gives every returned row the object's MAX(iLevel) as iTopLevel; only
            // the first row is read, so with levels 1, 2 and 3 on the object a user at level 3
            // gets IsDirect true and one at level 1 gets false.
            System.Data.SqlClient.SqlDataReader dr = SqlDb.GetDataReader(strSql);
            if (dr.Read())
            {
                this._level = System.Convert.ToInt32(dr["iLevel"]);
                this._isDirect = this._level == System.Convert.ToInt32(dr["iTopLevel"]);
                // The && stops before Convert.ToBoolean when SqlDb.IsBool rejects the value, so a
                // value it does not accept leaves the flag false instead of being converted.
                this._canCheck = SqlDb.IsBool(dr["bCanAudit"]) && System.Convert.ToBoolean(dr["bCanAudit"]);
                this._canInterView = SqlDb.IsBool(dr["bCanInterview"]) && System.Convert.ToBoolean(dr["bCanInterview"]);
            }
            dr.Close();
        }

        /// <summary>
        /// 被考评人在量表中的考评对象Id
        /// </summary>
        private static string GetCheckObjectId(string tableId, string tableType, string checkee)
        {
            // A new CheckObject is built on each call and its PK_hr_pf_CheckObject becomes the
            // hr_pf_Principal filter value for the helpers below.
            return new CheckObject(tableId, tableType, checkee).PK_hr_pf_CheckObject;
        }

        /// <summary>
        /// 获取指定量表类型和被考评人对应的考评人数量
        /// </summary>
        /// <param name="tableId">量表ID</param>
        /// <param name="tableType">量表类型</param>
        /// <param name="checkee">被考核人</param>
        /// <returns>量表类型和被考评人对应的考评人数量</returns>
        public static int GetPrincipalCount(string tableId, string tableType, string checkee)
        {
            // Counts every reviewer row of the check object; IsLeaf depends on this number.
            return System.Convert.ToInt32(SqlDb.GetScalar("SELECT COUNT(*) FROM hr_pf_Principal WHERE fk_PK_hr_pf_CheckObject=" + SqlDb.QuotedStr(GetCheckObjectId(tableId, tableType, checkee))));
        }


        /// <summary>
        /// 获取指定量表类型和被考评人的考评人列表
        /// </summary>
        /// <param name="tableId">量表ID</param>
        /// <param name="tableType">量表类型</param>
        /// <param name="checkee">被考核人</param>
        /// <returns>考评人数量列表</returns>
        public static System.Data.DataTable GetAllPrincipal(string tableId, string tableType, string checkee)
        {
            // The LEFT OUTER JOIN keeps reviewers with no hr_hi_person row (their cPsn_Name is
            // NULL), and ORDER BY iLevel DESC puts the top-level reviewer first.
            return SqlDb.GetDataTable("SELECT A.*, B.cPsn_Name FROM hr_pf_Principal A LEFT OUTER JOIN hr_hi_person B ON A.cPsn_Num = B.cPsn_Num WHERE A.fk_PK_hr_pf_CheckObject=" + SqlDb.QuotedStr(GetCheckObjectId(tableId, tableType, checkee)) + " ORDER BY A.iLevel DESC");
        }
        /// <summary>
        /// 是否是叶节点
        /// </summary>
        public bool IsLeaf
        {
            get
            {
                // The count is queried on every read. With three reviewer rows only Level 3 gives
                // true, and a Level of 0 from a user without a row gives true only when the object
                // has no reviewers.
                int count=GetPrincipalCount(_tableId,_tableType,_checkee);
                if(_level==count)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// 量表Id
        /// </summary>
        public string TableId
        {
            get
            {
                return this._tableId;
            }
            set
            {
                this._tableId = value;
            }
        }

        /// <summary>
        /// 量表类型
        /// </summary>
        public string TableType
        {
            get
            {
                return this._tableType;
            }
            set
            {
                this._tableType = value;
            }
        }

        /// <summary>
        /// 被考核人
        /// </summary>
        public string Checkee
        {
            get
            {
                return this._checkee;
            }
            set
            {
                this._checkee = value;
            }
        }

        /// <summary>
        /// 是否是被直接上级
        /// </summary>
        public bool IsDirect
        {
            get
            {
                return this._isDirect;
            }
            set
            {
                this._isDirect = value;
            }
        }

        /// <summary>
        /// 是否可以考评
        /// </summary>
        public bool CanCheck
        {
            get
            {
                return this._canCheck;
            }
            set
            {
                this._canCheck = value;
            }
        }

        /// <summary>
        /// 是否可以面谈
        /// </summary>
        public bool CanInterView
        {
            get
            {
                return this._canInterView;
            }
            set
            {
                this._canInterView = value;
            }
        }

        ///<summary>
        ///层级
        ///</summary>
        public int Level
        {
            get
            {
                return this._level;
            }
            set
            {
                this._level = value;
            }
        }

    }
}
