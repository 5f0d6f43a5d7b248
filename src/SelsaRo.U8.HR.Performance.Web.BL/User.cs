/*
 * Represents a logged-in user within one assessment table and answers role questions about that
 * user. It checks whether the user is a checkee in the table's detail rows, whether the user is
 * the department checker of any department-check object, and which check objects the user is
 * principal of. The static checks take the table and user as arguments, and the instance members
 * use the stored ids.
 */
using System.Data.SqlClient;
using System.Collections;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    /// <summary>
    /// 登录的用户。
    /// </summary>
    public class User
    {
        private string _UserId;
        private string _TableId;
        private string _TableType;

        public Person UserInfo
        {
            get
            {
                // A new Person is built from the stored id on every read, so nothing is cached and
                // a changed UserId shows at once.
                return new Person(_UserId);
            }
        }

        public string UserId
        {
            get
            {
                return _UserId;
            }

            set
            {
                _UserId = value;
            }
        }

        public string TableId
        {
            get
            {
                return _TableId;
            }

            set
            {
                _TableId = value;
            }
        }

        public string TableType
        {
            get
            {
                return _TableType;
            }

            set
            {
                _TableType = value;
            }
        }

        public User(string tableId, string tableType, string user)
    	{
            _TableId = tableId;
            _TableType = tableType;
            _UserId = user;
        }

        //判断是否为被考核人
        public static bool IsACheckee(string tableId, string user)
        {
            SqlCommand cmd = new SqlCommand("SELECT * FROM hr_pf_TableDetail WHERE fk_PK_hr_pf_PfTable=@tableId AND rPersonChecked=@user");
            cmd.Parameters.AddWithValue("@tableId", SqlDb.ToStr(tableId));
            cmd.Parameters.AddWithValue("@user", SqlDb.ToStr(user));
            SqlDataReader dr = SqlDb.GetDataReader(cmd);
            // One matching row is enough. The reader is closed on both branches because closing it
            // also closes its connection.
            if (dr.Read())
            {
                dr.Close();
                return true;
            }
            else
            {
                dr.Close();
                return false;
            }
        }

        //判断是否对应某个被考核人的部门经理
        public static bool IsDptCheckPsn(string tableId,string user)
        {
            // This always scans department-check objects, whatever the table's type, and stops at
            // the first match.
            foreach (CheckObject checkObj in CheckObject.GetCheckObjectList(tableId, CheckType.DepartmentCheck))
            {
                if (checkObj.rDptCheckPsn == user) return true;
            }

            return false;
        }

        public ArrayList GetCheckeesManaged()
        {
            ArrayList checkeeList = new ArrayList();

            // Keeps, in the order GetCheckObjectList gives them, only the objects whose rPrincipal
            // equals the user id, and returns an empty list when none match.
            ArrayList checkObjList = CheckObject.GetCheckObjectList(_TableId, TableType);
            foreach (CheckObject checkObj in checkObjList)
            {
                if (checkObj.rPrincipal == _UserId)
                {
                    checkeeList.Add(checkObj);
                }
            }

            return checkeeList;
        }
    }
}
