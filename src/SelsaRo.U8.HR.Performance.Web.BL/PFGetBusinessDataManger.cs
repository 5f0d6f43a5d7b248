/*
 * Loads, recomputes and saves the performance grade results of one checkee, either a person or a
 * department, on one appraisal table. The constructor or Reset loads the two result sets for the
 * checkee. Caculate and Save first store the client's login and ADODB connection, which
 * GetHRQueryItem later passes to the query translator. For each index with a formula, GetIndexAL
 * lists it, GetObjQueryItem reads its query definition, GetHRQueryItem translates that into
 * select, from and where parts, and GetSqlRef or GetSql builds an UPDATE of hr_pf_graderesult. All
 * updates of one pass run in a single Exec, and translated parts are cached per index and table
 * across calls.
 */
using System;
using System.Web;
using System.Collections;
using UFIDA.U8.HR.Framework.Biz;
using UFIDA.U8.HR.Framework;
using UFIDA.U8.HR.Framework.DbAccess;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    /// <summary>
    /// 对外接口：获取绩效考核结果
    /// </summary>
    [Serializable]
    public class PFGetBusinessDataManger : BizBase
    {
        /// <summary>
        /// Holds the rows of index type 2 that getDataTable(2) loads. _InitalSetC keeps the changed
        /// rows taken from it during the last Save.
        /// </summary>
        private System.Data.DataTable _GetBusinessDataSetC;
        private System.Data.DataTable _InitalSetC;
        /// <summary>
        /// Exposed so callers can edit rows in memory; Save writes those edits back through a batch
        /// update.
        /// </summary>
        public System.Data.DataTable GetBusinessDataSetC
        {
            get { return _GetBusinessDataSetC; }
            set { _GetBusinessDataSetC = value; }
        }

        /// <summary>
        /// Holds the rows of index type 1 that getDataTable(1) loads. _InitalSetP keeps the changed
        /// rows taken from it during the last Save.
        /// </summary>
        private System.Data.DataTable _GetBusinessDataSetP;
        private System.Data.DataTable _InitalSetP;
        public System.Data.DataTable GetBusinessDataSetP
        {
            get { return _GetBusinessDataSetP; }
            set { _GetBusinessDataSetP = value; }
        }
        /// <summary>
        /// Only Caculate and Save assign this and _conn. GetHRQueryItem reads both fields instead
        /// of taking parameters, so it must run after one of those two calls.
        /// </summary>
        private U8Login.clsLogin _login;//由客户端传递该对象过来
        private Person _CheckeePerson;
        public Person CheckeePerson
        {
            get { return _CheckeePerson; }
            set { _CheckeePerson = value; }
        }
        private Department _CheckeeDepartment;
        public Department CheckeeDepartment
        {
            get { return _CheckeeDepartment; }
            set { _CheckeeDepartment = value; }
        }
        /// <summary>
        /// _tableType "1" selects person checkees, matched on cpsn_num, and "2" selects department
        /// checkees, matched on cdepcode. _Checkee is the code compared against that column in
        /// every query.
        /// </summary>
        private string _tableId, _tableType, _Checkee;
        private ADODB.Connection _conn;

        //缓存
        System.Collections.Hashtable CaIndexFormulas;
        /// <summary>
        /// Caches of translated sql parts keyed as index + "_" + tableId: CaIndexFormulas holds
        /// score formulas and EvIndexFormulas holds dependence formulas. The key leaves out the
        /// checkee, so after Reset the parts translated for an earlier checkee are reused. A null
        /// part is stored as well, so an index that cannot be translated stays skipped and is not
        /// retried.
        /// </summary>
        System.Collections.Hashtable EvIndexFormulas;

        /// <summary>
        /// Leaves every field unset, including the hashtables; Caculate needs the caches that only
        /// the four-argument constructor creates.
        /// </summary>
        public PFGetBusinessDataManger()
        {
        }

        /// <summary>
        /// The session is assigned before the two loads and before the Person or Department is
        /// built with it. Index-type 1 rows go into the P set and type 2 rows into the C set. Any
        /// tableType other than "1" builds a Department, although getDataTable filters by
        /// department only for "2".
        /// </summary>
        public PFGetBusinessDataManger(string tableId, string tableType, string user, UserSession us)
        {
            base.UserSession = us;
            _tableId = tableId;
            _tableType = tableType;
            _Checkee = user;
            _GetBusinessDataSetP = getDataTable(1);
            _GetBusinessDataSetC = getDataTable(2);

            CaIndexFormulas = new Hashtable();
            EvIndexFormulas = new Hashtable();

            if (_tableType == "1")
            {
                _CheckeePerson = new Person(user, base.UserSession);
            }
            else
            {
                _CheckeeDepartment = new Department(user, base.UserSession);
            }
        }

        /// <summary>
        /// Moves to another checkee on the same table and type. Both sets and the Person or
        /// Department are reloaded, so unsaved row edits are dropped, while the formula caches stay
        /// as they are.
        /// </summary>
        public void Reset(string checkee)
        {
            _Checkee = checkee;
            _GetBusinessDataSetP = getDataTable(1);
            _GetBusinessDataSetC = getDataTable(2);
            if (_tableType == "1")
            {
                _CheckeePerson = new Person(_Checkee, base.UserSession);
            }
            else
            {
                _CheckeeDepartment = new Department(_Checkee, base.UserSession);
            }
        }

        /// <summary>
        /// Reads the grade-result view rows of one index type for this table and checkee, ordered
        /// by top standard, level and index. The two power columns come back multiplied by 100, so
        /// a stored 0.25 reads as 25. A tableType other than "1" or "2" adds no checkee filter.
        /// PK_hr_pf_GradeResult becomes the primary key, so the table rejects duplicate keys and
        /// changed rows can be matched back to the database by that key.
        /// </summary>
        private System.Data.DataTable getDataTable(int rIndexType)
        {
            IDbSession dbSession = null;
            try
            {
                dbSession = GetDbSession();
                dbSession.Open();

                System.Data.DataColumn[] prikey = new System.Data.DataColumn[1];

                string sqlEmp = String.Format("select rTopStandard,iStandardLevel,fk_PK_hr_pf_Indexes,rGradeMode,cjobcode,cDept_Num,cDepCode,vStandardDef,rIndexType," +
                    "vGradeStd,vGradeResult,vDependName,PK_hr_pf_GradeResult," +
                    "nTopStardardPower=nTopStardardPower*100,nStandardPower=nStandardPower*100,fk_pk_hr_pf_pftable,nGradeResult,cpsn_num,nDependence,iRecordID,hrts " +
                    "from hr_v_pf_WorkDataWeb where rindextype={0} and fk_pk_hr_pf_pftable={1} ", DataChecker.QuotedStr(rIndexType), DataChecker.QuotedStr(_tableId));
                if (_tableType == "1")
                {
                    sqlEmp = sqlEmp + " and cpsn_num=" + DataChecker.QuotedStr(_Checkee);
                }
                else if (_tableType == "2")
                {
                    sqlEmp = sqlEmp + " and cdepcode=" + DataChecker.QuotedStr(_Checkee);
                }
                sqlEmp = sqlEmp + " order by rtopstandard,iStandardLevel,fk_pk_hr_pf_indexes";

                System.Data.DataTable rsEmp = dbSession.GetDataTable(sqlEmp);

                prikey[0] = rsEmp.Columns["PK_hr_pf_GradeResult"];
                rsEmp.PrimaryKey = prikey;

                return rsEmp;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally 
            {
                dbSession.Close();
            }
        }

        /// <summary>
        /// Has no body; loading happens in the constructor and in Reset.
        /// </summary>
        public void GetData()
        {
        }

        /// <summary>
        /// Recomputes values inside the database for the current checkee. The in-memory sets are
        /// not reloaded, so Reset is needed to see the new values. Dependence formulas run first
        /// and write ndependence through GetSqlRef; score formulas run next and write vGraderesult
        /// through GetSql.
        /// </summary>
        public void Caculate(U8Login.clsLogin login, ADODB.Connection conn)
        {
            IDbSession dbSession = null;
            try
            {
                dbSession = GetDbSession();
                dbSession.Open();

                bool bDept = false;
                string strQueryClass = "";
                string sql = "";
                HRQueryDefine.clsSqlPart oSqlPart = new HRQueryDefine.clsSqlPartClass();
                HRQueryDefine.HRQueryTrans oTran = new HRQueryDefine.HRQueryTransClass();

                // Kept in fields because GetHRQueryItem, called further down, reads them from
                // there.
                _login = login;
                _conn = conn;

                object wcLogin = login;
                oTran.InitForWeb(ref wcLogin, ref conn);
                
                //人员绩效，部门绩效的区分
                if (_tableType == "1")
                {
                    // The class code goes to GetObjQueryItem and to the translator. For a
                    // tableType other than "1" or "2" it stays empty and bDept stays false, so the
                    // person columns are used.
                    strQueryClass = "10016";
                    bDept = false;
                }
                else if (_tableType == "2")
                {
                    strQueryClass = "10017";
                    bDept = true;
                }
                //先计算各个依据，然后计算各个考核指标

                //1直接录入结果不需要公式计算
                //2按照依据计算，依据中的指标采用取数公式
                //3按照考核指标考核，指标结果采用取数公式

                //先计算依据
                ArrayList alDependIndex = GetIndexAL(_Checkee, _tableId, bDept, false);

                // Each translatable index adds one UPDATE with an embedded select, separated by
                // ";", so the whole batch runs in one Exec. When no index translates, the Trim
                // check below skips the Exec.
                sql = "";
                if (alDependIndex.Count > 0)
                {
                    foreach (string strIndex in alDependIndex)
                    {
                        //查询或取得指标
                        HRQueryDefine.clsSqlPart oSql;
                        // The cache key for index "12" on table "3" is "12_3". A cached null
                        // counts as present and leads to the skip below.
                        if (EvIndexFormulas.ContainsKey(strIndex + "_" + _tableId))
                        {
                            oSql = EvIndexFormulas[strIndex + "_" + _tableId] as HRQueryDefine.clsSqlPart;
                        }
                        else
                        {
                            oSql = GetHRQueryItem(strIndex, strQueryClass, bDept, false);
                            EvIndexFormulas.Add(strIndex + "_" + _tableId, oSql);
                        }

                        if (oSql != null) //公式不能转换的指标不计算
                            sql = sql + GetSqlRef(oSql, _Checkee, _tableId, strIndex, bDept, "ndependence") + ";";

                    }
                    if (sql.Trim().Length > 0)
                    {
                        dbSession.Exec(sql);
                    }
                }

                //计算考核指标
                {
                    // GetSql runs each select at once and checks the value against the index's
                    // grade mode before it builds an UPDATE with a literal value.
                    ArrayList alIndex = GetIndexAL(_Checkee, _tableId, bDept,true);
                    sql = "";
                    if (alIndex.Count > 0)
                    {
                        foreach (string strIndex in alIndex)
                        {
                            //查询或取得指标
                            HRQueryDefine.clsSqlPart oSql;
                            if (CaIndexFormulas.ContainsKey(strIndex + "_" + _tableId))
                            {
                                oSql = CaIndexFormulas[strIndex + "_" + _tableId] as HRQueryDefine.clsSqlPart;
                            }
                            else
                            {
                                oSql = GetHRQueryItem(strIndex, strQueryClass, bDept, true);
                                CaIndexFormulas.Add(strIndex + "_" + _tableId, oSql);
                            }
                            if (oSql != null) //公式不能转换的指标不计算
                                sql = sql + GetSql(oSql, _Checkee, _tableId, strIndex, bDept, "vGraderesult") + ";";
                        }
                        if (sql.Trim().Length > 0)
                        {
                            dbSession.Exec(sql);
                        }
                    }
                }



            }
            catch (Exception e)
            {
                throw e;
            }
            finally 
            {
                dbSession.Close();
            }
        }

        /// <summary>
        /// Writes the user's edits first and then reruns only the score formulas. The update select
        /// names only PK_hr_pf_GradeResult and nDependence. Unlike Caculate, this method translates
        /// the formulas afresh on every call and does not read or fill the caches, and it does not
        /// rerun the dependence formulas.
        /// </summary>
        public void Save(U8Login.clsLogin login, ADODB.Connection conn)
        {
            IDbSession dbSession = null;
            try
            {
                dbSession = GetDbSession();
                dbSession.Open();


                bool bDept=false;
                string strQueryClass="";
                string sql = "";
                HRQueryDefine.clsSqlPart oSqlPart = new HRQueryDefine.clsSqlPartClass();
                HRQueryDefine.HRQueryTrans oTran = new HRQueryDefine.HRQueryTransClass();

                _login = login;
                _conn = conn;

                object wcLogin = login;
                oTran.InitForWeb(ref wcLogin, ref conn);
                
                //人员绩效，部门绩效的区分
                if (_tableType == "1")
                {
                    strQueryClass = "10016";
                    bDept = false;
                }
                else if (_tableType == "2")
                {
                    strQueryClass = "10017";
                    bDept = true;
                }
                //保存结果记录，并回写绩效得分
                if (HasChanged(_GetBusinessDataSetC))
                {
                    // The change snapshot is kept before AcceptChanges clears the row states, so a
                    // second Save with no new edits finds HasChanged false and skips the batch
                    // update.
                    _InitalSetC = _GetBusinessDataSetC.GetChanges();
                    if (_InitalSetC != null)
                    {
                        dbSession.BatchUpdateBySql(_GetBusinessDataSetC.GetChanges(), "select PK_hr_pf_GradeResult,[nDependence] from hr_pf_GradeResult ");
                        _GetBusinessDataSetC.AcceptChanges();
                    }
                }
                // The P set goes through the same batch update, after the C set.
                if (HasChanged(_GetBusinessDataSetP))
                {
                    _InitalSetP = _GetBusinessDataSetP.GetChanges();
                    if (_InitalSetP != null)
                    {
                        dbSession.BatchUpdateBySql(_GetBusinessDataSetP.GetChanges(), "select PK_hr_pf_GradeResult,[nDependence] from hr_pf_GradeResult ");
                        _GetBusinessDataSetP.AcceptChanges();
                    }
                }




                //计算考核指标
                ArrayList alIndex = GetIndexAL(_Checkee, _tableId, bDept, true);



                // This is the same pass as the score step of Caculate, run only after the edited
                // rows have been stored.
                sql = "";
                if (alIndex.Count > 0)
                {
                    foreach (string strIndex in alIndex)
                    {

                        //查询
                        HRQueryDefine.clsSqlPart oSql = GetHRQueryItem(strIndex, strQueryClass, bDept, true);

                        if (oSql != null) //公式不能转换的指标不计算
                            sql = sql  + GetSql(oSql, _Checkee, _tableId, strIndex, bDept, "vGraderesult") + ";";

                    }
                    if (sql.Trim().Length > 0)
                    {
                        dbSession.Exec(sql);
                    }
                }
                
            }
            catch (Exception e)
            {
                throw e;
            }
            finally 
            {
                dbSession.Close();
            }
        }


        /// <summary>
        /// 判断数据表中是否存在修改过的记录
        /// </summary>
        private bool HasChanged(System.Data.DataTable dataTable)
        {
            System.Data.DataTable dt = dataTable.GetChanges();
            if (dt == null)
            {
                return false;
            }
            else
            {
                if (dt.Rows.Count > 0) return true; else return false ;
            }
        }
        

        /// <summary>
        /// Builds the query definition of one index for the current checkee. bResult picks the
        /// score columns of hr_pf_tableindex; otherwise the dependence columns suffixed yj are
        /// used. Both sets are aliased to the same names so one loop reads either. bDept picks
        /// cdepcode or cpsn_num. If several rows match, the last one wins. If none match, the
        /// object is returned with only its class code set, never null.
        /// </summary>
        public HRRptDBWrap.clsNormalQuery GetObjQueryItem( string strQueryClass, string strIndex, bool bDept,bool bResult)
        {
            IDbSession dbSession = null;
            try
            {
                dbSession = GetDbSession();
                dbSession.Open();
                HRRptDBWrap.clsNormalQuery clsQuery = new HRRptDBWrap.clsNormalQueryClass();
                new HRRptDBWrap.clsDB_QueryXMLClass();
                HRRptDBWrap.HRQueryXmlOper oclsQueryXml = new HRRptDBWrap.HRQueryXmlOperClass();

                //先从索引中获取取数公式等需要使用的信息，然后取得查询定义
                string sql = "";
                if (bResult)
                {
                    if (bDept == false)
                    {
                        sql = string.Format("select isnull(hr_pf_tableindex.vscoreformula,'') vformula,isnull(hr_pf_tableindex.ixmlid,0) ixmlid," +
                            "isnull(hr_pf_tableindex.ianalysisway,0) ianalysisway,isnull(hr_pf_tableindex.iqueryjoinmethod,0) iqueryjoinmethod,isnull(hr_pf_tableindex.brepeat,0) brepeat " +
                            " from hr_pf_graderesult,hr_pf_tableindex " +
                            " where hr_pf_graderesult.fk_pk_hr_pf_pftable=hr_pf_tableindex.fk_pk_hr_pf_pftable and hr_pf_graderesult.fk_pk_hr_pf_indexes" +
                            "=hr_pf_tableindex.rstandard and hr_pf_graderesult.fk_pk_hr_pf_pftable ={0} " +
                            " and cpsn_num={1} and rstandard={2}"
                            , DataChecker.QuotedStr(_tableId)
                            , DataChecker.QuotedStr(_Checkee)
                            , DataChecker.QuotedStr(strIndex)
                            );

                    }
                    else if (bDept == true)
                    {
                        sql = string.Format("select isnull(hr_pf_tableindex.vscoreformula,'') vformula,isnull(hr_pf_tableindex.ixmlid,0) ixmlid," +
                            "isnull(hr_pf_tableindex.ianalysisway,0) ianalysisway,isnull(hr_pf_tableindex.iqueryjoinmethod,0) iqueryjoinmethod,isnull(hr_pf_tableindex.brepeat,0) brepeat " +
                            " from hr_pf_graderesult,hr_pf_tableindex " +
                            " where hr_pf_graderesult.fk_pk_hr_pf_pftable=hr_pf_tableindex.fk_pk_hr_pf_pftable and hr_pf_graderesult.fk_pk_hr_pf_indexes" +
                            "=hr_pf_tableindex.rstandard and hr_pf_graderesult.fk_pk_hr_pf_pftable ={0} " +
                            " and cdepcode={1} and rstandard={2}"
                            , DataChecker.QuotedStr(_tableId)
                            , DataChecker.QuotedStr(_Checkee)
                            , DataChecker.QuotedStr(strIndex)
                            );
                    }
                }
                else if (bResult == false)
                {
                    if (bDept == false)
                    {
                        sql = string.Format("select isnull(hr_pf_tableindex.vdependformula,'') vformula,isnull(hr_pf_tableindex.ixmlidyj,0) ixmlid," +
                            "isnull(hr_pf_tableindex.ianalysiswayyj,0) ianalysisway,isnull(hr_pf_tableindex.iqueryjoinmethodyj,0) iqueryjoinmethod,isnull(hr_pf_tableindex.brepeatyj,0) brepeat " +
                            " from hr_pf_graderesult,hr_pf_tableindex " +
                            " where hr_pf_graderesult.fk_pk_hr_pf_pftable=hr_pf_tableindex.fk_pk_hr_pf_pftable and hr_pf_graderesult.fk_pk_hr_pf_indexes" +
                            "=hr_pf_tableindex.rstandard and hr_pf_graderesult.fk_pk_hr_pf_pftable ={0} " +
                            " and cpsn_num={1} and rstandard={2}"
                            , DataChecker.QuotedStr(_tableId)
                            , DataChecker.QuotedStr(_Checkee)
                            , DataChecker.QuotedStr(strIndex)
                            );

                    }
                    else if (bDept == true)
                    {
                        sql = string.Format("select isnull(hr_pf_tableindex.vdependformula,'') vformula,isnull(hr_pf_tableindex.ixmlidyj,0) ixmlid," +
                            "isnull(hr_pf_tableindex.ianalysiswayyj,0) ianalysisway,isnull(hr_pf_tableindex.iqueryjoinmethodyj,0) iqueryjoinmethod,isnull(hr_pf_tableindex.brepeatyj,0) brepeat " +
                            " from hr_pf_graderesult,hr_pf_tableindex " +
                            " where hr_pf_graderesult.fk_pk_hr_pf_pftable=hr_pf_tableindex.fk_pk_hr_pf_pftable and hr_pf_graderesult.fk_pk_hr_pf_indexes" +
                            "=hr_pf_tableindex.rstandard and hr_pf_graderesult.fk_pk_hr_pf_pftable ={0} " +
                            " and cdepcode={1} and rstandard={2}"
                            , DataChecker.QuotedStr(_tableId)
                            , DataChecker.QuotedStr(_Checkee)
                            , DataChecker.QuotedStr(strIndex)
                            );
                    }
                }
                System.Data.DataTable oTable = dbSession.GetDataTable(sql);
                clsQuery.vClsCode = strQueryClass;
                foreach (System.Data.DataRow varRow in oTable.Rows)
                {
                    clsQuery.vStatContent = varRow["vformula"].ToString();
                    // The values are unboxed directly, so ianalysisway and iqueryjoinmethod must
                    // come back as int and brepeat as bit, or the cast throws
                    // InvalidCastException; isnull in the query keeps them from being null.
                    clsQuery.iStatWay = (HRRptDBWrap.eumRptGatherDataType) varRow["ianalysisway"];
                    clsQuery.iJoinMethod = (HRRptDBWrap.eumQueryJoinMethod) varRow["iqueryjoinmethod"];
                    clsQuery.bRepeat = (bool)varRow["brepeat"];

                    // ixmlid falls back to 0 through isnull. The vxml stored under that id becomes
                    // the query's XML, which is then converted into condition items.
                    int iXmlID=(int)varRow["ixmlid"];
                    string sqlXML = Convert.ToString(dbSession.GetScalar(
                        "select vxml from hr_bd_queryxml where iId=" + (int)varRow["ixmlid"]
                        ));

                    clsQuery.vXml = sqlXML;

                    // Copied into a local because Xml2CondItems takes its argument by ref, and a
                    // property cannot be passed that way.
                    string s = clsQuery.vXml;
                    clsQuery.CondItems = oclsQueryXml.Xml2CondItems(ref s);
                }

                return clsQuery;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally 
            {
                dbSession.Close();
            }
        }

        /// <summary>
        /// Returns null when TranslateSqlWeb reports failure or throws; Caculate and Save treat
        /// null as skipping the index. It relies on _login and _conn set by Caculate or Save. The
        /// returned part supplies the strSelect, strFrom and strWhere that GetSqlRef and GetSql
        /// use.
        /// </summary>
        private HRQueryDefine.clsSqlPart GetHRQueryItem( string strIndex, string strQueryClass,bool bDept,bool bResult)
        {
            HRRptDBWrap.clsNormalQuery clsQuery=GetObjQueryItem(strQueryClass,strIndex,bDept,bResult);
            if (clsQuery == null)
            {
                return null;
            }
            HRQueryDefine.HRQueryTrans oHRTrans = new HRQueryDefine.HRQueryTransClass();
            HRQueryDefine.clsSqlPart oSqlPart = new HRQueryDefine.clsSqlPartClass();
            string strMsg = "";
            object wcLogin = (object)_login;
            oHRTrans.InitForWeb(ref wcLogin, ref _conn);
            new HRRptDBWrap.clsAddTablesClass();
            try
            {
                if (oHRTrans.TranslateSqlWeb(ref clsQuery, ref oSqlPart
                    , strQueryClass, ref strMsg) == false)
                {
                    return null;
                }
                return oSqlPart;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Lists the index ids, as strings, of the checkee's grade results on the table whose score
        /// formula (when bResult is true) or dependence formula is not null. A formula that is an
        /// empty string still counts. The query has no order by, so the order is whatever the
        /// database returns.
        /// </summary>
        private ArrayList GetIndexAL(string checkee, string pkTable, bool bDept, bool bResult)
        {
            IDbSession dbSession = null;
            try
            {
                dbSession = GetDbSession();
                dbSession.Open();

                ArrayList al = new ArrayList();
                string sql = "";
                if (bResult)
                {
                    if (bDept == true)
                    {
                        sql = string.Format("select hr_pf_graderesult.fk_pk_hr_pf_indexes" +
                            "  fk_pk_hr_pf_indexes from hr_pf_graderesult,hr_pf_tableindex " +
                            "where hr_pf_graderesult.fk_pk_hr_pf_pftable=hr_pf_tableindex.fk_pk_hr_pf_pftable and hr_pf_graderesult.fk_pk_hr_pf_indexes =hr_pf_tableindex.rstandard and hr_pf_tableindex.vscoreformula is not null and hr_pf_graderesult.cdepcode={0} and hr_pf_graderesult.fk_pk_hr_pf_pftable={1}"
                        , DataChecker.QuotedStr(checkee), DataChecker.QuotedStr(pkTable));
                    }
                    else
                    {
                        sql = string.Format("select hr_pf_graderesult.fk_pk_hr_pf_indexes" +
                            "  fk_pk_hr_pf_indexes from hr_pf_graderesult,hr_pf_tableindex where hr_pf_graderesult.fk_pk_hr_pf_pftable=hr_pf_tableindex.fk_pk_hr_pf_pftable and hr_pf_graderesult.fk_pk_hr_pf_indexes =hr_pf_tableindex.rstandard and hr_pf_tableindex.vscoreformula is not null and hr_pf_graderesult.cpsn_num={0} and hr_pf_graderesult.fk_pk_hr_pf_pftable={1}", DataChecker.QuotedStr(checkee), DataChecker.QuotedStr(pkTable));
                    }
                }
                else if (bResult == false)
                {
                    if (bDept == true)
                    {
                        sql = string.Format("select hr_pf_graderesult.fk_pk_hr_pf_indexes" +
                            "  fk_pk_hr_pf_indexes from hr_pf_graderesult,hr_pf_tableindex where hr_pf_graderesult.fk_pk_hr_pf_pftable=hr_pf_tableindex.fk_pk_hr_pf_pftable and hr_pf_graderesult.fk_pk_hr_pf_indexes =hr_pf_tableindex.rstandard and hr_pf_tableindex.vdependformula is not null and hr_pf_graderesult.cdepcode={0} and hr_pf_graderesult.fk_pk_hr_pf_pftable={1}", DataChecker.QuotedStr(checkee), DataChecker.QuotedStr(pkTable));
                    }
                    else
                    {
                        sql = string.Format("select hr_pf_graderesult.fk_pk_hr_pf_indexes" +
                            "  fk_pk_hr_pf_indexes from hr_pf_graderesult,hr_pf_tableindex where hr_pf_graderesult.fk_pk_hr_pf_pftable=hr_pf_tableindex.fk_pk_hr_pf_pftable and hr_pf_graderesult.fk_pk_hr_pf_indexes =hr_pf_tableindex.rstandard and hr_pf_tableindex.vdependformula is not null and hr_pf_graderesult.cpsn_num={0} and hr_pf_graderesult.fk_pk_hr_pf_pftable={1}", DataChecker.QuotedStr(checkee), DataChecker.QuotedStr(pkTable));
                    }
                }



                // Only the first column is read, and each value is converted with ToString.
                System.Data.SqlClient.SqlDataReader rs = dbSession.GetDataReader(sql) as System.Data.SqlClient.SqlDataReader;

                while ( rs.Read() )
                {
                    al.Add(rs.GetValue(0).ToString());
                }
                rs.Close();
                return al;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally 
            {
                dbSession.Close();
            }
        }

        /// <summary>
        /// Builds one UPDATE whose new value is the first row of the translated select, evaluated
        /// inside the database, so no grade-mode check applies. The select is filtered on
        /// department.cdepcode or hr_hi_person.cpsn_num, so the translated from clause must contain
        /// that table. The translated where part is appended with "and" when it is not blank. The
        /// outer UPDATE targets the one grade result with this checkee, index and table.
        /// </summary>
        private string GetSqlRef(HRQueryDefine.clsSqlPart oSqlPart, string checkee, string tableid, string strIndex, bool bDept, string tablefield)
        {
            string sql = "";
            string sqlWhere = "";
            if (oSqlPart.strWhere.Trim() != "")
            {
                sqlWhere = " and " + oSqlPart.strWhere.Trim();
            }
            if (bDept == true)
            {
                sql = "SELECT top 1 " + oSqlPart.strSelect + " from " + oSqlPart.strFrom + " where department.cdepcode =" + DataChecker.QuotedStr(checkee) + " " + sqlWhere;
                sql = "update hr_pf_graderesult set " + tablefield + "=(" + sql + ") where hr_pf_graderesult.cdepcode=" + DataChecker.QuotedStr(checkee) + " and fk_pk_hr_pf_indexes=" + DataChecker.QuotedStr(strIndex) + " and fk_pk_hr_pf_pftable=" + DataChecker.QuotedStr(tableid);
            }
            else
            {
                sql = "SELECT top 1 " + oSqlPart.strSelect + " from " + oSqlPart.strFrom + " where hr_hi_person.cpsn_num =" + DataChecker.QuotedStr(checkee) + " " + sqlWhere;
                sql = "update hr_pf_graderesult set " + tablefield + "=(" + sql + ") where hr_pf_graderesult.cpsn_num=" + DataChecker.QuotedStr(checkee) + " and fk_pk_hr_pf_indexes=" + DataChecker.QuotedStr(strIndex) + " and fk_pk_hr_pf_pftable=" + DataChecker.QuotedStr(tableid);
            }
            return sql;
        }

        /// <summary>
        /// Runs the translated select at once and keeps its value only if it fits the index's grade
        /// mode; otherwise the value is emptied. It then returns an UPDATE that stores the value as
        /// a quoted literal. The department and person branches differ only in their filter
        /// columns.
        /// </summary>
        private string GetSql(HRQueryDefine.clsSqlPart oSqlPart, string checkee, string tableid, string strIndex, bool bDept, string tablefield)
        {
            IDbSession dbSession = null;
            try
            {
                dbSession = GetDbSession();
                dbSession.Open();

                string sql = "";
                string sqlWhere="";
                int resultCount = 0;
                string sqlSingleIndex = "";
                int iGradeMode=0;
                string result = "";
                if (oSqlPart.strWhere.Trim() != "")
                {
                    sqlWhere = " and " + oSqlPart.strWhere.Trim();
                }
                // Restricts the grade-mode lookups below to this index on this table.
                sqlSingleIndex = " and hr_pf_tableindex.rstandard=" + DataChecker.QuotedStr(strIndex) + " and hr_pf_tableindex.fk_pk_hr_pf_pftable=" + DataChecker.QuotedStr(tableid);
                if (bDept == true)
                {
                    sql = "SELECT top 1 " + oSqlPart.strSelect + " from " + oSqlPart.strFrom + " where department.cdepcode =" + DataChecker.QuotedStr(checkee) + " " + sqlWhere;
                    result = Convert.ToString(dbSession.GetScalar(sql));

                    sql = "select rgrademodetype from hr_pf_grademode,hr_pf_tableindex,hr_pf_graderesult " +
                        " where hr_pf_tableindex.rgrademode=hr_pf_grademode.pk_hr_pf_grademode" + sqlSingleIndex;
                    // Mode type 1 requires the value to fall inside a numeric range of
                    // hr_pf_nummode. Any other value, including 0 from a null scalar, checks the
                    // rank names of hr_pf_charmode instead.
                    iGradeMode = Convert.ToInt16(dbSession.GetScalar(sql));
                    if (iGradeMode == 1)
                    {
                        // A numeric result goes unquoted into BETWEEN. For example, 85 against a
                        // range of 80 to 90 counts 1 and is kept, while 95 with no range covering
                        // it counts 0 and becomes empty. A non-numeric result is emptied.
                        if (IsNumeric(result))
                        {
                            sql = " select count(1) from hr_pf_nummode,hr_pf_grademode,hr_pf_tableindex " +
                                " where hr_pf_grademode.pk_hr_pf_grademode=hr_pf_nummode.fk_pk_hr_pf_grademode " +
                                " and hr_pf_tableindex.rgrademode=hr_pf_grademode.pk_hr_pf_grademode and (" + result +
                                " between nminvalue  and nmaxvalue) " +
                                sqlSingleIndex;
                            resultCount = Convert.ToInt16(dbSession.GetScalar(sql));
                            if (resultCount < 1)
                            {
                                result = "";
                            }
                        }
                        else
                        {
                            result = "";
                        }

                    }
                    else
                    {
                        // A text result is kept only when it equals one of the rank names of this
                        // index's grade mode.
                        sql = " select count(1) " +
                            " where  " + DataChecker.QuotedStr(result) + " in (" +
                            "  select vrankname from  hr_pf_charmode,hr_pf_grademode,hr_pf_tableindex " +
                            " where hr_pf_grademode.pk_hr_pf_grademode=hr_pf_charmode.fk_pk_hr_pf_grademode" +
                            " and hr_pf_tableindex.rgrademode=hr_pf_grademode.pk_hr_pf_grademode " +
                            sqlSingleIndex + ")";
                        resultCount = Convert.ToInt16(dbSession.GetScalar(sql));
                        if (resultCount < 1)
                        {
                            result = "";
                        }
                    }






                    // An emptied result is still written, so a value that fails the check
                    // overwrites the field with the quoted empty string.
                    sql = "update hr_pf_graderesult set " + tablefield + "=" + DataChecker.QuotedStr(result) + " where hr_pf_graderesult.cdepcode=" + DataChecker.QuotedStr(checkee) + " and fk_pk_hr_pf_indexes=" + DataChecker.QuotedStr(strIndex) + " and fk_pk_hr_pf_pftable=" + DataChecker.QuotedStr(tableid);
                }
                else
                {
                    // Same steps as the department branch, filtered on the person code instead.
                    sql = "SELECT top 1 " + oSqlPart.strSelect + " from " + oSqlPart.strFrom + " where hr_hi_person.cpsn_num =" + DataChecker.QuotedStr(checkee) + " " + sqlWhere;
                    result = Convert.ToString(dbSession.GetScalar(sql));
                    sql = "select rgrademodetype from hr_pf_grademode,hr_pf_tableindex,hr_pf_graderesult " +
                        " where hr_pf_tableindex.rgrademode=hr_pf_grademode.pk_hr_pf_grademode" + sqlSingleIndex;
                    iGradeMode = Convert.ToInt16(dbSession.GetScalar(sql));
                    if (iGradeMode == 1)
                    {
                        if (IsNumeric(result))
                        {
                            sql = " select count(1) from hr_pf_nummode,hr_pf_grademode,hr_pf_tableindex " +
                                " where hr_pf_grademode.pk_hr_pf_grademode=hr_pf_nummode.fk_pk_hr_pf_grademode " +
                                " and hr_pf_tableindex.rgrademode=hr_pf_grademode.pk_hr_pf_grademode and (" + result +
                                " between nminvalue  and nmaxvalue) " +
                                sqlSingleIndex;
                            resultCount = Convert.ToInt16(dbSession.GetScalar(sql));
                            if (resultCount < 1)
                            {
                                result = "";
                            }
                        }
                        else
                        {
                            result = "";
                        }

                    }
                    else
                    {
                        sql = " select count(1) " +
                            " where  " + DataChecker.QuotedStr(result) + " in (" +
                            "  select vrankname from  hr_pf_charmode,hr_pf_grademode,hr_pf_tableindex " +
                            " where hr_pf_grademode.pk_hr_pf_grademode=hr_pf_charmode.fk_pk_hr_pf_grademode" +
                            " and hr_pf_tableindex.rgrademode=hr_pf_grademode.pk_hr_pf_grademode " +
                            sqlSingleIndex + ")";
                            resultCount = Convert.ToInt16(dbSession.GetScalar(sql));
                            if (resultCount < 1)
                            {
                                result = "";
                            }
                    }



                    sql = "update hr_pf_graderesult set " + tablefield + "=" + DataChecker.QuotedStr(result) + " where hr_pf_graderesult.cpsn_num=" + DataChecker.QuotedStr(checkee) + " and fk_pk_hr_pf_indexes=" + DataChecker.QuotedStr(strIndex) + " and fk_pk_hr_pf_pftable=" + DataChecker.QuotedStr(tableid);
                }
                return sql;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally 
            {
                dbSession.Close();
            }
        }

        /// <summary>
        /// Blank or whitespace returns false. Otherwise the regex accepts an optional sign, digits
        /// and at most one dot, such as "85", "-3.5" or ".5", and rejects "1e3" and "1,000". The
        /// regex runs on the untrimmed value, so " 85" is rejected.
        /// </summary>
        private bool IsNumeric(string value)
        {
            if (value.Trim() == "")
            {
                return false;
            }
            return System.Text.RegularExpressions.Regex.IsMatch(value, @"^[+-]?\d*[.]?\d*$");
        }
    }
}
