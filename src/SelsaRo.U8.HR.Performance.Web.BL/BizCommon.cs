/*
 * Builds SQL text for performance-check lookups, then runs it to fill plain serializable records.
 * The *SQL classes only compose query strings from ids. The *Manger classes, derived from BizBase,
 * open a session from GetDbSession, run one of those strings, read just the first row of each
 * result, copy its columns onto a record or a yes/no text, and close the session in finally. Each
 * record is built with the requested id already set, so a lookup that matches no row still returns
 * an object that carries that id. The CheckType, IndexType, RelationType and PowerType structs
 * hold the string codes that callers compare against, and CheckType.PersonCheck selects person
 * rather than department queries.
 */
using System;
using System.Data.SqlClient;
using UFIDA.U8.HR.Framework;
using UFIDA.U8.HR.Framework.Biz;
using UFIDA.U8.HR.Framework.DbAccess;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    #region SQL语句
    public class CheckObjectSQL
    {
        public static string strGetCheckObject = 
            "select hr_pf_CheckObject.* from hr_pf_CheckObject";
        /// <summary>
        /// Picks the filter column from tableType. Only a value equal to CheckType.PersonCheck
        /// matches on rperson; every other value, including null, matches on cDepCode. isnull turns
        /// a NULL bAuditState into 0, so the reader in CheckObjectManger.GetAuditState never sees
        /// DBNull for this column.
        /// </summary>
        public static string GetAuditState(string tableId, string tableType, string checkeeId)
        {
            string strSQL = "";
            if (tableType == CheckType.PersonCheck)
            {
                strSQL = string.Format("select isnull(bAuditState,0) as bAuditState from hr_pf_CheckObject where fk_PK_hr_pf_PfTable={0} and rperson={1}",
                    DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(checkeeId));
            }
            else
            {
                strSQL = string.Format("select isnull(bAuditState,0) as bAuditState from hr_pf_CheckObject where fk_PK_hr_pf_PfTable={0} and cDepCode={1}",
                    DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(checkeeId));
            }
            return strSQL;
        }
    }
    public class PFIndexSQL
    {
        public static string strIndex =
            "select * from hr_pf_TableIndex";
        /// <summary>
        /// Selects rStandard for every index row of the table. A null id becomes an empty string
        /// and each single quote is doubled, so an id of a'b yields fk_PK_hr_pf_PfTable='a''b'.
        /// </summary>
        public static string GetTableIndex(string strTableId)
        {
            return "select rStandard from hr_pf_TableIndex where fk_PK_hr_pf_PfTable='" + (strTableId ?? "").Replace("'", "''") + "'"; 
        }
    }
    public class IndexAttributeSQL
    {
        /// <summary>
        /// LIKE with a trailing % is a prefix match, so only source rows whose ctablecode begins
        /// with hr_pf_TotalResult are kept. GetIndexAttribute reads just the first of these rows.
        /// </summary>
        public static string GetIndexSource(string indexId)
        {
            return string.Format("select * from hr_pf_IndexSource where fk_PK_hr_pf_Indexes={0} and ctablecode like 'hr_pf_TotalResult%'",DataChecker.QuotedStr(indexId));
        }
        /// <summary>
        /// Reads the name and grade-mode code of one index within one table from the
        /// hr_v_pf_TIndex2 view, matching the index id against its rstandard column.
        /// GetIndexAttribute passes rGradeMode on to PFGradeModeManger.
        /// </summary>
        public static string GetNameMode(string tableId, string indexId)
        {
            string strSql = string.Format(@"select vti.vStandardName,vti.rGradeMode from hr_v_pf_TIndex2 vti where vti.fk_pk_hr_pf_pftable={0} and vti.rstandard={1}"
                , DataChecker.QuotedStr(tableId), DataChecker.QuotedStr(indexId));
            return strSql;
        }
    }
    public class DepartmentInfoSQL
    {
        /// <summary>
        /// Looks up a department by cDepCode, with the same null-to-empty and quote-doubling
        /// handling as GetTableIndex.
        /// </summary>
        public static string GetDepartmentInfo(string strDeptId)
        {
            return "select * from department where cDepCode='"
                + (strDeptId ?? "").Replace("'", "''") + "'";
        }
    }
    public class JobInfoSQL
    {
        /// <summary>
        /// Same literal handling as GetDepartmentInfo, keyed on cJobcode of hr_om_job.
        /// </summary>
        public static string GetJobInfo(string strJobId)
        {
            return "select * from hr_om_job where cJobcode='"
                + (strJobId ?? "").Replace("'", "''") + "'";
        }
    }
    public class PersonInfoSQL
    {
        /// <summary>
        /// Reads the hr_v_personInfo view rather than a table, matching cpsn_num with the same
        /// literal handling as the other lookups.
        /// </summary>
        public static string GetPersonInfo(string strPersonId)
        {
            return "select * from hr_v_personInfo where cpsn_num='"
                + (strPersonId ?? "").Replace("'", "''") + "'";
        }
    }
    #endregion
    #region 业务类
    public class CheckObjectManger:BizBase
    {
        public CheckObjectManger()
        {
        }
        /// <summary>
        /// Turns the first row's bAuditState into display text: "是" when it converts to true, "否"
        /// when it converts to false, and an empty string when no row matches. Any further rows for
        /// the same table and checkee are ignored.
        /// </summary>
        public string GetAuditState(string tableId, string tableType, string checkeeId)
        {
            IDbSession conn = null;
            try
            {
                conn = GetDbSession();
                conn.Open();
                SqlDataReader dr = conn.GetDataReader(CheckObjectSQL.GetAuditState(tableId, tableType, checkeeId))
                    as SqlDataReader;
                string strState = "";
                if (dr.Read())
                {
                    if (Convert.ToBoolean(dr[0]))
                    {
                        strState = "是";
                    }
                    else
                    {
                        strState = "否";
                    }
                }
                dr.Close();
                return strState;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                conn.Close();
            }
        }
    }
    public class DepartmentInfoManger : BizBase
    {
        /// <summary>
        /// Returns a DepartmentInfo whose cDepCode is preset to strDeptId. When a row matches,
        /// every listed field is overwritten from the first row; otherwise the other fields stay
        /// null. Values go through ToString or Convert.ToString, and both give an empty string for
        /// a database NULL.
        /// </summary>
        public DepartmentInfo GetDepartmentInfo(string strDeptId)
        {
            IDbSession conn = null;
            try
            {
                conn = GetDbSession();
                conn.Open();
                DepartmentInfo dep = new DepartmentInfo(strDeptId);
                SqlDataReader dr = conn.GetDataReader(DepartmentInfoSQL.GetDepartmentInfo(strDeptId))
                    as SqlDataReader;
                if (dr.Read())
                {
                    dep.cDepCode = dr["cDepCode"].ToString();
                    dep.cDepName = dr["cdepname"].ToString();
                    dep.iDepGrade = Convert.ToString(dr["iDepGrade"]);
                    dep.bDepEnd = Convert.ToString(dr["bDepEnd"]);
                    dep.cDepPerson = dr["cDepPerson"].ToString();
                    dep.cDepProp = dr["cDepProp"].ToString();
                    dep.vAuthorizeDoc = dr["vAuthorizeDoc"].ToString();
                    dep.vAuthorizeUnit = dr["vAuthorizeUnit"].ToString();
                    // The begin date is the only column checked for NULL explicitly, because
                    // Convert.ToDateTime cannot convert DBNull. A present value is cut to its date
                    // part and formatted with ToShortDateString, so the text follows the current
                    // culture's short-date pattern.
                    dep.dDepBeginDate = dr["dDepBeginDate"] == DBNull.Value ? "" : Convert.ToDateTime(dr["dDepBeginDate"]).Date.ToShortDateString();
                    dep.cDepAddress = dr["cDepAddress"].ToString();
                    dep.cDepPhone = dr["cDepPhone"].ToString();
                    dep.cDepFax = dr["cDepFax"].ToString();
                    dep.cDepPostCode = dr["cDepPostCode"].ToString();
                    dep.cDepEmail = dr["cDepEmail"].ToString();
                }
                dr.Close();
                return dep;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                conn.Close();
            }
        }
        public static bool CheckPermission(string strDeptId, string user)
        {
            return true;
        }
    }
    public class JobInfoManger : BizBase
    {
        /// <summary>
        /// Mirrors GetDepartmentInfo for hr_om_job. The returned JobInfo always carries a code in
        /// cJobcode, and the other fields are filled only from a matching first row.
        /// </summary>
        public JobInfo GetJobInfo(string strJobId)
        {
            IDbSession conn = null;
            try
            {
                conn = GetDbSession();
                conn.Open();
                JobInfo job = new JobInfo(strJobId);
                SqlDataReader dr = conn.GetDataReader(JobInfoSQL.GetJobInfo(strJobId))
                    as SqlDataReader;
                if (dr.Read())
                {
                    job.cJobcode = dr["cJobcode"].ToString();
                    job.vjobname = dr["vjobname"].ToString();
                    job.cDepCode = dr["cDepCode"].ToString();
                    job.vsuporior = dr["vsuporior"].ToString();
                    // dbuilddate is copied with plain ToString, so its text is whatever the column
                    // value's own ToString gives, not the short-date form used for dDepBeginDate.
                    job.dbuilddate = dr["dbuilddate"].ToString();
                    job.vJobAim = dr["vJobAim"].ToString();
                    job.rjobseries = dr["rjobseries"].ToString();
                    job.rjobrank = dr["rjobrank"].ToString();
                    job.vJobRequire = dr["vJobRequire"].ToString();
                    job.vworksumm = dr["vworksumm"].ToString();
                    job.vJobPlace = dr["vJobPlace"].ToString();
                    job.vJobCondition = dr["vJobCondition"].ToString();
                }
                dr.Close();
                return job;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                conn.Close();
            }
        }
        public static bool CheckPermission(string strJobId, string user)
        {
            return true;
        }
    }
    public class PersonInfoManger : BizBase
    {
        /// <summary>
        /// Same pattern as GetJobInfo, but reading the view row, which also supplies cdepname and
        /// vjobname, so the names arrive together with the department and job codes.
        /// </summary>
        public PersonInfo GetPersonInfo(string strPersonId)
        {
            IDbSession conn = null;
            try
            {
                conn = GetDbSession();
                conn.Open();
                PersonInfo psn = new PersonInfo(strPersonId);
                SqlDataReader dr = conn.GetDataReader(PersonInfoSQL.GetPersonInfo(strPersonId))
                    as SqlDataReader;
                if (dr.Read())
                {
                    psn.cPsn_Num = dr["cPsn_Num"].ToString();
                    psn.cPsn_Name = dr["cPsn_Name"].ToString();
                    psn.cDept_Num = dr["cdept_num"].ToString();
                    psn.cDepName = dr["cdepname"].ToString();
                    psn.cJobCode = dr["cjobcode"].ToString();
                    psn.vJobName = dr["vjobname"].ToString();
                    psn.rSex = dr["rsex"].ToString();
                    psn.rPersonType = dr["rPersonType"].ToString();
                    psn.dJoinworkDate = dr["djoinworkdate"].ToString();
                    psn.dEnterDate = dr["denterdate"].ToString();
                    psn.bProbation = dr["bprobation"].ToString();
                    psn.dRegularDate = dr["dregulardate"].ToString();
                    psn.cPsnOPhone = dr["cpsnophone"].ToString();
                    psn.cPsnInPhone = dr["cpsninphone"].ToString();
                    psn.cPsnOSeat = dr["cpsnoseat"].ToString();
                    psn.cPsnEmail = dr["cpsnemail"].ToString();
                }
                dr.Close();
                return psn;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                conn.Close();
            }
        }
        public static bool CheckPermission(string strPersonId, string user)
        {
            return true;
        }
    }
    public class IndexAttributeManger : BizBase
    {
        /// <summary>
        /// Fills an IndexAttribute with two queries over one open session. The first source row
        /// gives TableCode and ItemCode, then the table-specific row gives vStandardName and
        /// GradeMode. rStandard always holds indexId from the constructor, and any part whose query
        /// returns no row stays null.
        /// </summary>
        public IndexAttribute GetIndexAttribute(string tableId, string indexId)
        {
            IDbSession conn = null;
            try
            {
                conn = GetDbSession();
                conn.Open();
                IndexAttribute attribute = new IndexAttribute(indexId);
                SqlDataReader dr = conn.GetDataReader(IndexAttributeSQL.GetIndexSource(indexId))
                    as SqlDataReader;
                if (dr.Read())
                {
                    attribute.TableCode = dr["cTableCode"].ToString();
                    attribute.ItemCode = dr["cItemCode"].ToString();
                }
                // The first reader is closed before the second GetDataReader on the same session,
                // because a SqlConnection without multiple active result sets refuses a second
                // reader while one is still open.
                dr.Close();
                dr = conn.GetDataReader(IndexAttributeSQL.GetNameMode(tableId,indexId))
                    as SqlDataReader;
                if (dr.Read())
                {
                    attribute.vStandardName = dr["vStandardName"].ToString();
                    // A separate PFGradeModeManger resolves the grade-mode code. It is handed this
                    // manager's UserSession so it runs under the same user context, and its result
                    // is stored unchanged in the object-typed GradeMode.
                    PFGradeModeManger gradeMode = new PFGradeModeManger();
                    gradeMode.UserSession = this.UserSession;
                    attribute.GradeMode = gradeMode.GetPFGradeMode(dr["rGradeMode"].ToString());
                }
                dr.Close();
                return attribute;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                conn.Close();
            }

        }
    }
    #endregion
    #region 业务对象类
    // Business object for department
    
    [Serializable]
    public class DepartmentInfo 
    {
        #region Internal Variables

        /// <summary>
        /// Every backing field is a string, including iDepGrade, bDepEnd and dDepBeginDate, so the
        /// record holds the text produced by DepartmentInfoManger.GetDepartmentInfo rather than
        /// typed values.
        /// </summary>
        private string  _cDepCode;
		private string  _cDepName;
		private string  _iDepGrade;
		private string  _bDepEnd;
		private string  _cDepPerson;
		private string  _cDepProp;
		private string  _vAuthorizeDoc;
		private string  _vAuthorizeUnit;
		private string  _dDepBeginDate;
		private string  _cDepAddress;
		private string  _cDepPhone;
		private string  _cDepFax;
		private string  _cDepPostCode;
		private string  _cDepEmail;
		#endregion

		#region Constructors
		/// <summary>
		/// The parameterless constructor leaves every field null; the string overload sets only
		/// cDepCode.
		/// </summary>
		public DepartmentInfo() {}
        public DepartmentInfo(string strDeptId)
        {
            cDepCode = strDeptId;
        }
		#endregion
        #region Properties
        /// <summary>
        /// Read-only and fixed to department, the table that DepartmentInfoSQL queries.
        /// </summary>
        public string TableCode
        {
            get { return "department";}
        }
        
        public string cDepCode
        {
            get {return _cDepCode; }
            set { _cDepCode = value; }
        }
        
        public string cDepName
        {
			get {return _cDepName; }
			set { _cDepName = value; }
		}
      
        public string iDepGrade
        {
			get {return _iDepGrade; }
			set { _iDepGrade = value; }
		}
        
        public string bDepEnd
        {
			get {return _bDepEnd; }
			set { _bDepEnd = value; }
		}
        
        public string cDepPerson
        {
			get {return _cDepPerson; }
			set { _cDepPerson = value; }
		}
        
        public string cDepProp
        {
			get {return _cDepProp; }
			set { _cDepProp = value; }
		}
        
        public string vAuthorizeDoc
        {
			get {return _vAuthorizeDoc; }
			set { _vAuthorizeDoc = value; }
		}
        
        public string vAuthorizeUnit
        {
			get {return _vAuthorizeUnit; }
			set { _vAuthorizeUnit = value; }
		}
        
        /// <summary>
        /// Holds either the culture-formatted short date or an empty string, as set by
        /// GetDepartmentInfo, never a DateTime.
        /// </summary>
        public string dDepBeginDate
        {
			get {return _dDepBeginDate; }
			set { _dDepBeginDate = value; }
		}
        
        public string cDepAddress
        {
			get {return _cDepAddress; }
			set { _cDepAddress = value; }
		}
        
        public string cDepPhone
        {
			get {return _cDepPhone; }
			set { _cDepPhone = value; }
		}
        
        public string cDepFax
        {
			get {return _cDepFax; }
			set { _cDepFax = value; }
		}
        
        public string cDepPostCode
        {
			get {return _cDepPostCode; }
			set { _cDepPostCode = value; }
		}
        
        public string cDepEmail
        {
			get {return _cDepEmail; }
			set { _cDepEmail = value; }
		}
        #endregion
    }
    /// <summary>
    /// Carries what GetIndexAttribute gathers about one index: its source table and item codes, its
    /// id and name, and its grade mode.
    /// </summary>
    [Serializable]
    public class IndexAttribute
    {
        #region Internal Variables

        private string _strTableCode;
        private string _strItemCode;
        private string _strPKIndex;
        private string _strIndexName;
        /// <summary>
        /// Typed as object because it stores whatever PFGradeModeManger.GetPFGradeMode returns, so
        /// readers must cast it themselves.
        /// </summary>
        private object _GradeMode;

        #endregion
        #region Constructors
        public IndexAttribute() { }
        /// <summary>
        /// Stores the id in the field behind rStandard, which is the property that exposes the
        /// index id.
        /// </summary>
        public IndexAttribute(string indexId)
        {
            _strPKIndex = indexId;
        }
        #endregion
        #region Properties
        public string TableCode
        {
            get { return _strTableCode; }
            set { _strTableCode = value; }
        }
        public string ItemCode
        {
            get { return _strItemCode; }
            set { _strItemCode = value; }
        }
        /// <summary>
        /// Exposes _strPKIndex, the same id that GetNameMode matches against the view's rstandard
        /// column.
        /// </summary>
        public string rStandard
        {
            get { return _strPKIndex; }
            set { _strPKIndex = value; }
        }
        /// <summary>
        /// Backed by _strIndexName and filled from vStandardName by the second query in
        /// GetIndexAttribute.
        /// </summary>
        public string vStandardName
        {
            get { return _strIndexName; }
            set { _strIndexName = value; }
        }
        public object GradeMode
        {
            get { return _GradeMode; }
            set { _GradeMode = value; }
        }

        #endregion
    }


    // Business object for hr_om_job
    
    [Serializable]
    public class JobInfo 
    {
        #region Internal Variables

        /// <summary>
        /// As in DepartmentInfo, every column is held as text, including dbuilddate.
        /// </summary>
        private string  _cJobcode;
		private string  _vjobname;
		private string  _cDepCode;
		private string  _vsuporior;
		private string  _dbuilddate;
		private string  _vJobAim;
		private string  _rjobseries;
		private string  _rjobrank;
		private string  _vJobRequire;
		private string  _vworksumm;
		private string  _vJobPlace;
        private string _vJobCondition;
        #endregion

        #region Constructors
        public JobInfo() { }
        /// <summary>
        /// Presets only cJobcode, so an unmatched lookup yields a JobInfo holding just the
        /// requested code.
        /// </summary>
        public JobInfo(string strJobId)
        {
            _cJobcode = strJobId;
        }
        #endregion
		#region Properties
        /// <summary>
        /// Fixed to hr_om_job, the table JobInfoSQL reads.
        /// </summary>
        public string TableCode
        {
            get { return "hr_om_job"; }
        }
        
        public string cJobcode
        {
            get {return _cJobcode; }
            set { _cJobcode = value; }
        }
        
        public string vjobname
        {
			get {return _vjobname; }
			set { _vjobname = value; }
		}
        
        public string cDepCode
        {
			get {return _cDepCode; }
			set { _cDepCode = value; }
		}
        
        public string vsuporior
        {
			get {return _vsuporior; }
			set { _vsuporior = value; }
		}
        
        public string dbuilddate
        {
			get {return _dbuilddate; }
			set { _dbuilddate = value; }
		}
        
        public string vJobAim
        {
			get {return _vJobAim; }
			set { _vJobAim = value; }
		}
        
        public string rjobseries
        {
			get {return _rjobseries; }
			set { _rjobseries = value; }
		}
        
        public string rjobrank
        {
			get {return _rjobrank; }
			set { _rjobrank = value; }
		}
        
        public string vJobRequire
        {
			get {return _vJobRequire; }
			set { _vJobRequire = value; }
		}
        
        public string vworksumm
        {
			get {return _vworksumm; }
			set { _vworksumm = value; }
		}
        
        public string vJobPlace
        {
			get {return _vJobPlace; }
			set { _vJobPlace = value; }
		}
        
        public string vJobCondition
        {
			get {return _vJobCondition; }
			set { _vJobCondition = value; }
		}
        #endregion
    }


    // Business object for hr_hi_person
    
    [Serializable]
    public class PersonInfo 
    {
        #region Internal Variables

        /// <summary>
        /// cDepName and vJobName hold names from the view row, kept beside the codes cDept_Num and
        /// cJobCode.
        /// </summary>
        private string  _cPsn_Num;
        private string _cPsn_Name;
		private string  _cDept_Num;
        private string _cDepName;
		private string  _cJobCode;
        private string _vJobName;
		private string  _rSex;
		private string  _rPersonType;
		private string  _dJoinworkDate;
		private string  _dEnterDate;
		private string  _bProbation;
		private string  _dRegularDate;
		private string  _cPsnOPhone;
		private string  _cPsnInPhone;
		private string  _cPsnOSeat;
		private string  _cPsnEmail;
		#endregion

		#region Constructors
        public PersonInfo() { }
        /// <summary>
        /// Presets only cPsn_Num, the key that GetPersonInfo matches on.
        /// </summary>
        public PersonInfo(string personId)
        {
            _cPsn_Num = personId;
        }
		#endregion
		#region Properties
        /// <summary>
        /// Fixed to hr_hi_person, a different name from the hr_v_personInfo view that GetPersonInfo
        /// reads.
        /// </summary>
        public string TableCode
        {
            get { return "hr_hi_person";}
        }
        
        public string cPsn_Num
        {
            get {return _cPsn_Num; }
            set { _cPsn_Num = value; }
        }
        public string cPsn_Name
        {
            get { return _cPsn_Name; }
            set { _cPsn_Name = value; }
        }
        public string cDept_Num
        {
			get {return _cDept_Num; }
			set { _cDept_Num = value; }
		}
        public string cDepName
        {
            get { return _cDepName; }
            set { _cDepName = value; }
        }
        public string cJobCode
        {
			get {return _cJobCode; }
			set { _cJobCode = value; }
		}
        public string vJobName
        {
            get { return _vJobName; }
            set { _vJobName = value; }
        }
        public string rSex
        {
			get {return _rSex; }
			set { _rSex = value; }
		}
        
        public string rPersonType
        {
			get {return _rPersonType; }
			set { _rPersonType = value; }
		}
        
        public string dJoinworkDate
        {
			get {return _dJoinworkDate; }
			set { _dJoinworkDate = value; }
		}
        
        public string dEnterDate
        {
			get {return _dEnterDate; }
			set { _dEnterDate = value; }
		}
        
        /// <summary>
        /// Holds the ToString of the column value, not a bool.
        /// </summary>
        public string bProbation
        {
			get {return _bProbation; }
			set { _bProbation = value; }
		}
        
        public string dRegularDate
        {
			get {return _dRegularDate; }
			set { _dRegularDate = value; }
		}
        
        public string cPsnOPhone
        {
			get {return _cPsnOPhone; }
			set { _cPsnOPhone = value; }
		}
        
        public string cPsnInPhone
        {
			get {return _cPsnInPhone; }
			set { _cPsnInPhone = value; }
		}
        
        public string cPsnOSeat
        {
			get {return _cPsnOSeat; }
			set { _cPsnOSeat = value; }
		}
        
        public string cPsnEmail
        {
			get {return _cPsnEmail; }
			set { _cPsnEmail = value; }
		}
        #endregion
    }


    /// <summary>
    /// Table-type codes. The queries here compare a tableType argument only with PersonCheck, so
    /// any other value, DepartmentCheck included, takes the department branch.
    /// </summary>
    public struct CheckType
    {
        /// <summary>
        /// 人员考核
        /// </summary>
        public static string PersonCheck = "1";
        /// <summary>
        /// 部门考核
        /// </summary>
        public static string DepartmentCheck = "2";
    }
    /// <summary>
    /// Index-kind codes kept as static string fields rather than const, so they compare by value
    /// with == but cannot serve as switch case labels.
    /// </summary>
    public struct IndexType
    {
        /// <summary>
        /// 考核指标
        /// </summary>
        public static string AppraiseIndex = "1";
        /// <summary>
        /// 计算指标
        /// </summary>
        public static string CaculateIndex = "2";
    }
    /// <summary>
    /// Relation codes run from 0 to 5, with Principal at 0 and the other relations at 1 to 5.
    /// </summary>
    public struct RelationType
    {
        /// <summary>
        /// 间接上级
        /// </summary>
        public static string IndirectSuperior="1";
        /// <summary>
        /// 直接上级
        /// </summary>
        public static string Superior="2";
        /// <summary>
        /// 平级
        /// </summary>
        public static string Homopolarity="3";
        /// <summary>
        /// 本人
        /// </summary>
        public static string Self="4";
        /// <summary>
        /// 下级、部属
        /// </summary>
        public static string Junior="5";
        /// <summary>
        /// 主管部门
        /// </summary>
        public static string Principal = "0";
    }
    /// <summary>
    /// Each anonymous permission code is its plain code written twice; for example, SuperiorPower
    /// is 2 and AnonySuperiorPower is 22. Codes 6, 7 and 8 have no anonymous form.
    /// </summary>
    public struct PowerType
    {
        /// <summary>
        /// 间接上级考核权限
        /// </summary>
        public static string IndirectSupPower="1";
        /// <summary>
        /// 间接上级匿名考核权限
        /// </summary>
        public static string AnonyIndirectSupPower = "11";
        /// <summary>
        /// 直接上级考核权限
        /// </summary>
        public static string SuperiorPower = "2";
        /// <summary>
        /// 直接上级匿名考核权限
        /// </summary>
        public static string AnonySuperiorPower = "22";
        /// <summary>
        /// 平级考核权限
        /// </summary>
        public static string HomopolarityPower = "3";
        /// <summary>
        /// 平级匿名考核权限
        /// </summary>
        public static string AnonyHomopolarityPower = "33";
        /// <summary>
        /// 本人考核权限
        /// </summary>
        public static string SelfPower = "4";
        /// <summary>
        /// 本人匿名考核权限
        /// </summary>
        public static string AnonySelfPower = "44";
        /// <summary>
        /// 下级考核权限
        /// </summary>
        public static string JuniorPower = "5";
        /// <summary>
        /// 下级匿名考核权限
        /// </summary>
        public static string AnonyJuniorPower = "55";
        /// <summary>
        /// 汇总考核权限
        /// </summary>
        public static string GatherGradePower = "6";
        /// <summary>
        /// 明细考核权限
        /// </summary>
        public static string DetailPower = "7";
        /// <summary>
        /// 访谈结果权限
        /// </summary>
        public static string InterViewPower = "8";
    }
    
    #endregion
   
}
