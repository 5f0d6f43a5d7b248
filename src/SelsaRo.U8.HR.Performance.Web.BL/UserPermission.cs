/*
 * Works out what one user may score in one assessment table. GetRelationList reads the user's own
 * detail rows for a checkee to find the relations the user holds. For each of those,
 * PlanPermission supplies the relations whose rows the user may see, and GetCheckerIndexCollection
 * collects the checker and index of every such row. GetTotalScoreCheckeeList applies the same
 * relation lookup to every check object to pick the checkees open for the total score.
 */
using System;
using System.Data.SqlClient;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    /// <summary>
    /// 当前用户的权限
    /// </summary>
    public class UserPermission
    {
        private string _TableId;
        private string _TableType;
        private string _User;

        public UserPermission(string tableId, string tableType, string user)
        {
            _TableId = tableId;
            _TableType = tableType;
            _User = user;
        }

        private DataList GetRelationList(string checkee)
        {
            string sqlStr;
            DataList sl = new DataList();

            // The checkee key is matched against rPersonChecked for person checks and against
            // cDepCode otherwise, so it must be a person id or a department code to fit the table
            // type.
            if (_TableType == CheckType.PersonCheck)
            {
                sqlStr = "SELECT * FROM hr_pf_TableDetail WHERE fk_PK_hr_pf_PfTable=@tableId AND rPersonChecked=@checkee AND rCheckPerson=@user";
            }
            else
            {
                sqlStr = "SELECT * FROM hr_pf_TableDetail WHERE fk_PK_hr_pf_PfTable=@tableId AND cDepCode=@checkee AND rCheckPerson=@user";
            }

            SqlCommand cmd = new SqlCommand(sqlStr);
            cmd.Parameters.AddWithValue("@tableId", SqlDb.ToStr(_TableId));
            cmd.Parameters.AddWithValue("@checkee", SqlDb.ToStr(checkee));
            cmd.Parameters.AddWithValue("@user", SqlDb.ToStr(_User));
            
            SqlDataReader dr = SqlDb.GetDataReader(cmd);
            while (dr.Read())
            {
                string relation = dr["rCheckRelation"].ToString();
                // AddUnique keeps each relation once even when the user has several rows carrying
                // it.
                sl.AddUnique(relation);
            }
            dr.Close();

            return sl;
        }

        //取得考核者考核的考核对象及对应的指标代码
        public CheckerIndexCollection GetCheckerIndexCollection(string checkee)
        {
            string sqlStr;

            CheckerIndexCollection cic = new CheckerIndexCollection();
            CheckObject co = new CheckObject(_TableId, _TableType, checkee);

            DataList rList = GetRelationList(checkee);

            foreach (string relation in rList)
            {
                PlanPermission tp = new PlanPermission(_TableId);
                // Each permitted relation runs its own query. For example, if the user holds A and
                // A permits A and B, two queries run; a relation permitted by two held relations
                // is queried twice, and its pairs reach cic.Add again.
                foreach (string permit in tp.GetPermission(relation))
                {
                    if (_TableType == CheckType.PersonCheck)
                    {
                        sqlStr = "SELECT * FROM hr_pf_TableDetail WHERE fk_PK_hr_pf_PfTable=@tableId AND rPersonChecked=@checkee AND rCheckRelation=@relation";
                    }
                    else
                    {
                        sqlStr = "SELECT * FROM hr_pf_TableDetail WHERE fk_PK_hr_pf_PfTable=@tableId AND cDepCode=@checkee AND rCheckRelation=@relation";
                    }

                    SqlCommand cmd = new SqlCommand(sqlStr);
                    cmd.Parameters.AddWithValue("@tableId", SqlDb.ToStr(_TableId));
                    cmd.Parameters.AddWithValue("@checkee", SqlDb.ToStr(checkee));
                    // @relation takes the permitted relation, not the held one, so the rows of
                    // other checkers in that relation are returned.
                    cmd.Parameters.AddWithValue("@relation", SqlDb.ToStr(permit));

                    SqlDataReader dr = SqlDb.GetDataReader(cmd);

                    while (dr.Read())
                    {
                        string c = dr["rCheckPerson"].ToString();
                        string i = dr["fk_PK_hr_pf_Indexes"].ToString();

                        //只取出下属人员的考核指标，自己的考核指标在填写综合考核分时已完成。
                        if (c != _User)
                        {
                            cic.Add(c, i);
                        }
                    }
                    dr.Close();
                }
            }
            return cic;
        }

        //取得具有综合考核分权限的考核对象列表
        public DataList GetTotalScoreCheckeeList()
        {
            DataList l = new DataList();

            foreach (CheckObject co in CheckObject.GetCheckObjectList(_TableId, _TableType))
            {
                DataList rList = GetRelationList(co.ObjectCode);

                foreach (string relation in rList)
                {
                    PlanPermission tp = new PlanPermission(_TableId);
                    DataList pl = tp.GetPermission(relation);
                    // A checkee qualifies when any held relation's permission list contains "0",
                    // or when the user is the object's principal; AddUnique keeps each code once
                    // even when both apply.
                    if (pl.Contains("0"))
                    {
                        l.AddUnique(co.ObjectCode);
                    }
                }

                if (co.rPrincipal == _User)
                {
                    l.AddUnique(co.ObjectCode);
                }
            }

            return l;
        }
    }
}
