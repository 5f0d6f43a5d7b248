/*
 * Builds the data objects behind the evaluation pages by running SQL against the scale-detail,
 * evaluation-grade and result views and wrapping the returned DataTables. Each builder fills the
 * identifiers on a new entity and picks one of two queries. The person-check type filters on the
 * person column, and every other type filters on cDepCode. It then loads the table through SqlDb,
 * puts a one-column primary key on it and sets IsEmpty from the row count. GetPFTableDetail also
 * pads the detail with default rows for indexes that have none. GetPFEvaluate and GetPFResult
 * narrow the rows through UserPermission.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.SqlClient;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    // 实体工厂类
    public class EntityBuilder
    {
        // 获得考评量表
        public static PFTableDetail GetPFTableDetail(string tableId, string tableType, string checkee)
        {
            // The entity keeps the raw arguments, so CheckeeId can be null or empty here, and the
            // padding step below then does not run.
            PFTableDetail entity = new PFTableDetail();
            
            entity.TableId = tableId;
            entity.TableType = tableType;
            entity.CheckeeId = checkee;

            // 得到考评量表的明细表

            String sql;
            // The two queries differ only in the WHERE column: rPersonChecked for a person and
            // cDepCode otherwise. Any value other than CheckType.PersonCheck takes the department
            // branch. The ORDER BY groups rows by top standard, then index, then relation.
            if (tableType == CheckType.PersonCheck) // 对个人进行考评
            {
                sql = String.Format("SELECT C.cPsn_Name, D.vsimplename, B.nStandardPower, B.nTopStardardPower, B.TopIndexName,B.vStandardName, B.rTopStandard, A.*, B.vGradeStd, B.vGradeModeName, B.vStandardDef, B.TopIndexDef " +
                    "FROM dbo.hr_pf_TableDetail A " +
                    "LEFT OUTER JOIN dbo.hr_v_pf_TIndex2 B ON A.fk_PK_hr_pf_PfTable = B.fk_PK_hr_pf_PfTable AND B.rStandard = A.fk_PK_hr_pf_Indexes " +
                    "LEFT OUTER JOIN dbo.hr_hi_person C ON A.rCheckPerson = C.cPsn_Num " +
                    "LEFT OUTER JOIN dbo.hr_ct406 D ON A.rCheckRelation = D.ccodeid " +
                    "WHERE A.fk_PK_hr_pf_PfTable={0} AND rPersonChecked={1} " +
                    "ORDER BY rTopStandard, fk_PK_hr_pf_Indexes, rCheckRelation", SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(checkee));
            }
            else // 对部门进行考评
            {
                sql = String.Format("SELECT C.cPsn_Name, D.vsimplename, B.nStandardPower, B.nTopStardardPower, B.TopIndexName,B.vStandardName, B.rTopStandard, A.*, B.vGradeStd, B.vGradeModeName, B.vStandardDef, B.TopIndexDef " +
                    "FROM dbo.hr_pf_TableDetail A " +
                    "LEFT OUTER JOIN dbo.hr_v_pf_TIndex2 B ON A.fk_PK_hr_pf_PfTable = B.fk_PK_hr_pf_PfTable AND B.rStandard = A.fk_PK_hr_pf_Indexes " +
                    "LEFT OUTER JOIN dbo.hr_hi_person C ON A.rCheckPerson = C.cPsn_Num " +
                    "LEFT OUTER JOIN dbo.hr_ct406 D ON A.rCheckRelation = D.ccodeid " +
                    "WHERE A.fk_PK_hr_pf_PfTable={0} AND cDepCode={1} " +
                    "ORDER BY rTopStandard, fk_PK_hr_pf_Indexes, rCheckRelation", SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(checkee));
            }
            
            // Because every join is LEFT OUTER, a detail row is kept even when the person,
            // relation or index lookup finds nothing, and the joined columns then hold DBNull.
            DataTable table = SqlDb.GetDataTable(sql);
            
            if (checkee != "" && checkee != null) // 如果考评对象不为空
            {
                // 自动补充全部指标，对于未添加的指标，使用默认的关系、权重及打分模式
                ArrayList indexList = Index.GetIndexList(tableId);

                // A default row is added only for an index code with no row at all, so an index
                // that already has rows keeps them unchanged. For example, if the table defines
                // indexes A, B and C and the detail holds rows only for A, one row each is added
                // for B and C.
                foreach (Index index in indexList)
                {
                    string filter = "fk_PK_hr_pf_Indexes=" + SqlDb.QuotedStr(index.Code);
                    DataRow[] exists = table.Select(filter);
                    if (exists.Length == 0) // 新指标
                    {
                        // Added rows exist only in this in-memory table, and nothing is written to
                        // the database here. The fresh GUID key keeps them distinct when the
                        // primary key is set further down.
                        DataRow row = table.NewRow();
                        row["PK_hr_pf_TableDetail"] = System.Guid.NewGuid().ToString();
                        if (tableType == CheckType.PersonCheck) // 对个人进行考评
                        {
                            row["rPersonChecked"] = checkee;
                        }
                        else // 对部门进行考评
                        {
                            row["cDepCode"] = checkee;
                        }
                        row["fk_PK_hr_pf_PfTable"] = tableId;
                        row["fk_PK_hr_pf_Indexes"] = index.Code;
                        row["vStandardName"] = index.Name; // 指标名称
                        row["nStandardPower"] = index.Power;
                        row["rTopStandard"] = index.TopIndexCode;
                        row["TopIndexName"] = index.TopIndexName;
                        row["nTopStardardPower"] = index.TopIndexPower;
                        // Missing indexes get relation and person weights of 1.
                        row["nCheckRelationPower"] = 1;
                        row["nCheckPersonPower"] = 1;
                        // Only the first relation returned is used, so each index handled here
                        // needs at least one relation from GetRelationsUsered; indexing an empty
                        // list throws.
                        ArrayList relations = Relation.GetRelationsUsered(tableId, index.Code);
                        Relation relation = (Relation)relations[0];
                        row["rCheckRelation"] = relation.Code;
                        row["fk_PK_hr_pf_GradeMode"] = index.GradeMode;
                        row["vGradeModeName"] = index.GradeModeName;
                        table.Rows.Add(row);
                    }
                }
            }
                        
            entity.IndexSet = table;
            
            // 构建主键
		    DataColumn[] keys =new DataColumn[1];
            // The key is set after padding, so the GUID keys of the added rows take part in the
            // uniqueness check that DataTable.PrimaryKey enforces. The column comes from A.* in
            // the query.
            keys[0] = table.Columns["PK_hr_pf_TableDetail"];
            entity.IndexSet.PrimaryKey = keys;
            
            // 构建考评对象信息
            entity.CheckeeInfo = new CheckObject(tableId, tableType, checkee);

            // The count includes padded rows, so a scale that has indexes but no saved detail
            // still counts as non-empty when a checkee is given.
            if (table.Rows.Count > 0)
            {
                entity.IsEmpty = false;
            }
            else
            {
                entity.IsEmpty = true;
            }
            return entity;
        }

        // 获得考评量表评价
        public static PFEvaluate GetPFEvaluate(string tableId, string tableType, string checkee, string checker, string user, int flag)
        {
            PFEvaluate entity = new PFEvaluate();

            entity.TableId = tableId;
            entity.TableType = tableType; 
            entity.CheckeeId = checkee;
            entity.CheckerId = checker;

            String sql;
            // Self-evaluation (the checker is the current user) or flag 1 loads all of the
            // checker's grade rows. In every other case, only the indexes that the user's
            // permission assigns to that checker are loaded.
            if (checker == user || flag == 1) // 如果是自评 或者是进行评价的管理员工
            {
                if (tableType == CheckType.PersonCheck) // 对个人进行考评
                {
                    sql = String.Format("SELECT * FROM hr_v_pf_EvGrade WHERE fk_PK_hr_pf_PfTable={0} AND rPersonChecked={1} AND rCheckPerson={2}",
                        SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(checkee), SqlDb.QuotedStr(checker));
                }
                else // 对部门进行考评
                {
                    sql = String.Format("SELECT * FROM hr_v_pf_EvGrade WHERE fk_PK_hr_pf_PfTable={0} AND cDepCode={1} AND rCheckPerson={2}",
                        SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(checkee), SqlDb.QuotedStr(checker));
                }
            }
            else // 否则，只取该考评员应该判定的指标
            {
                UserPermission permission = new UserPermission(tableId, tableType, user);
                CheckerIndexCollection set = permission.GetCheckerIndexCollection(checkee);
                Guid guid = Guid.NewGuid();
                // SQL Server rejects an empty IN (), so a single random GUID that matches no index
                // code stands in, and the query then returns an empty table.
                String idList = SqlDb.QuotedStr(guid.ToString()); // 设置默认为一个无效的Guid,以便可为空的集合也能得到结果

                // The collection is indexed by checker id. A null entry means the user has no
                // index rights for this checker, and the GUID placeholder then remains.
                if (set[checker] != null) // 如果该考评人拥有权限
                {
                    idList = set[checker].ToStringForSql(); 
                }

                if (tableType == CheckType.PersonCheck) // 对个人进行考评
                {
                    sql = String.Format("SELECT * FROM hr_v_pf_EvGrade WHERE fk_PK_hr_pf_PfTable={0} AND rPersonChecked={1} AND rCheckPerson={2} AND fk_PK_hr_pf_Indexes IN ({3})",
                        SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(checkee), SqlDb.QuotedStr(checker), idList);
                }
                else // 对部门进行考评
                {
                    sql = String.Format("SELECT * FROM hr_v_pf_EvGrade WHERE fk_PK_hr_pf_PfTable={0} AND cDepCode={1} AND rCheckPerson={2} AND fk_PK_hr_pf_Indexes IN ({3})",
                        SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(checkee), SqlDb.QuotedStr(checker), idList);
                }
            }
            // The ordering is appended to whichever of the four queries was built.
            sql += " Order by fk_PK_hr_pf_Indexes";
            DataTable table = SqlDb.GetDataTable(sql);

            entity.IndexSet = table;

            // 构建主键
            DataColumn[] keys = new DataColumn[1];
            // The key lets later code find grade rows by PK_hr_pf_EVGrade.
            keys[0] = table.Columns["PK_hr_pf_EVGrade"];
            entity.IndexSet.PrimaryKey = keys;

            // 获得文字评价
            if (tableType == CheckType.PersonCheck) // 对个人进行考评
            {
                sql = String.Format("SELECT * FROM hr_pf_WordScore WHERE fk_PK_hr_pf_PfTable={0} AND cPsn_Num={1} AND rCheckPerson={2}", SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(checkee), SqlDb.QuotedStr(checker));
            }
            else // 对部门进行考评
            {
                sql = String.Format("SELECT * FROM hr_pf_WordScore WHERE fk_PK_hr_pf_PfTable={0} AND cDepCode={1} AND rCheckPerson={2}", SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(checkee), SqlDb.QuotedStr(checker));
            }
            // Text evaluations live in hr_pf_WordScore, where the person branch filters on
            // cPsn_Num rather than rPersonChecked. Only the first row read is used.
            SqlDataReader dreader = SqlDb.GetDataReader(sql);
            if (dreader.Read())
            {
                // A non-numeric score becomes 0 and a non-boolean submit flag counts as not
                // submitted. If there is no text row at all, Score, Text and IsSubmitted keep
                // their defaults and PK_hr_pf_WordScore stays null.
                if (SqlDb.IsNum(dreader["nCalScore"]))
                    entity.Score = Convert.ToSingle(dreader["nCalScore"]);
                else entity.Score = 0;

                entity.Text = Convert.ToString(dreader["vEvaluate"]);

                if (SqlDb.IsBool(dreader["bSubmitState"]))
                    entity.IsSubmitted = Convert.ToBoolean(dreader["bSubmitState"]);
                else entity.IsSubmitted = false;

                entity.PK_hr_pf_WordScore = Convert.ToString(dreader["PK_hr_pf_WordScore"]);
            }
            dreader.Close();

            // IsEmpty depends only on grade rows, not on whether a text row was found.
            if (table.Rows.Count > 0)
            {
                entity.IsEmpty = false;
            }
            else
            {
                entity.IsEmpty = true;
            }
            
            return entity;
        }

        // 获取绩效考评结果
        public static PFResult GetPFResult(string tableId, string tableType, string user)
        {
            PFResult entity = new PFResult();

            entity.TableId = tableId;
            entity.TableType = tableType;

            string cmdText = "";


            // 得到权限
            UserPermission permission = new UserPermission(tableId, tableType, user);
            // The checkee list holds only those whose totals this user may see, and ToStringForSql
            // turns it into the body of the IN list.
            DataList list = permission.GetTotalScoreCheckeeList();

            cmdText = list.ToStringForSql();

            string sql;
            if (tableType == CheckType.PersonCheck) // 对个人进行考评
            {
                sql = String.Format("SELECT * FROM hr_v_pf_PsnResult WHERE fk_PK_hr_pf_PfTable={0} AND cPsn_Num IN ({1})", SqlDb.QuotedStr(tableId), cmdText);
            }
            else // 对部门进行考评
            {
                // Style 20 gives yyyy-mm-dd hh:mi:ss, and varchar(10) cuts it to the date part,
                // exposed as DptBeginDate.
                sql = String.Format("SELECT *, CONVERT(varchar(10), dDepBeginDate, 20) AS DptBeginDate FROM hr_v_pf_DptResult WHERE fk_PK_hr_pf_PfTable={0} AND cDepCode IN ({1})", SqlDb.QuotedStr(tableId), cmdText);
             
            }

            DataTable table = SqlDb.GetDataTable(sql);

            entity.ScoreSet = table;

            // 构建主键
            DataColumn[] keys = new DataColumn[1];
            // Result rows are keyed by PK_hr_pf_GradeResult for lookups on ScoreSet.
            keys[0] = table.Columns["PK_hr_pf_GradeResult"];
            entity.ScoreSet.PrimaryKey = keys;

            if (table.Rows.Count > 0)
            {
                entity.IsEmpty = false;
            }
            else
            {
                entity.IsEmpty = true;
            }

            return entity;
        }
    }
}
