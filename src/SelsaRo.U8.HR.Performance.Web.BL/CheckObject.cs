/*
 * Represents one evaluatee of an evaluation (tableId), which is either a person or a department,
 * and holds the static queries and updates over hr_pf_CheckObject and hr_pf_EVGrade. The
 * constructor loads one object's state by evaluation id and by person or department code. Each
 * list method first collects codes from the object table, from grade rows or from permission
 * items, and then builds one CheckObject per code, so a list of n entries runs n more queries.
 * tableType chooses the columns: CheckType.PersonCheck uses the person columns and any other value
 * uses the department columns.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using SelsaRo.U8.HR.Performance.BL.Popedom;
using SelsaRo.U8.HR.Common.DataType;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	/// <summary>
	/// 考评对象
	/// </summary>
	[Serializable]
	public class CheckObject
	{
		private string _TableId;
		private string _TableType;
		/// <summary>
		/// Primary key of the hr_pf_CheckObject row; this is the key that the single-key
		/// SetReleaseState overload expects.
		/// </summary>
		private string _PK_hr_pf_CheckObject;
		/// <summary>
		/// Holds the person number (rPerson) for person checks or the department code (cDepCode)
		/// for department checks; ResetEvaluateState matches grade rows on it.
		/// </summary>
		private string _ObjectCode;
		private string _ObjectName;
		/// <summary>
		/// GetCheckeeListForTableDetail compares this value to the user by exact string match.
		/// </summary>
		private string _rPrincipal;
		/// <summary>
		/// Both flags come from nullable columns, and the constructor turns NULL into false.
		/// </summary>
		private bool _bReleaseState;
		private bool _bAuditState;
		private string _rDptCheckPsn;
		/// <summary>
		/// These four values are never loaded by this class's own queries; they change only through
		/// their setters.
		/// </summary>
		private float _nStatus2;
		private string _vStatus1;
		private int _iRecordID;
		private bool _blastflag;

		#region 属性读写器
		/// <summary>
		/// TableId
		/// </summary>
		public string TableId
		{
			get{ return _TableId; }
			set{ _TableId = value; }
		}

		/// <summary>
		/// TableType
		/// </summary>
		public string TableType
		{
			get{ return _TableType; }
			set{ _TableType = value; }
		}

		/// <summary>
		/// PK_hr_pf_CheckObject
		/// </summary>
		public string PK_hr_pf_CheckObject
		{
			get{ return _PK_hr_pf_CheckObject; }
			set{ _PK_hr_pf_CheckObject = value; }
		}

		/// <summary>
		/// ObjectCode
		/// </summary>
		public string ObjectCode
		{
			get{ return _ObjectCode; }
			set{ _ObjectCode = value; }
		}

		/// <summary>
		/// ObjectName
		/// </summary>
		public string ObjectName
		{
			get{ return _ObjectName; }
			set{ _ObjectName = value; }
		}

		/// <summary>
		/// rPrincipal
		/// </summary>
		public string rPrincipal
		{
			get{ return _rPrincipal; }
			set{ _rPrincipal = value; }
		}

		/// <summary>
		/// bReleaseState
		/// </summary>
		public bool bReleaseState
		{
			get{ return _bReleaseState; }
			set{ _bReleaseState = value; }
		}

		/// <summary>
		/// bAuditState
		/// </summary>
		public bool bAuditState
		{
			get{ return _bAuditState; }
			set{ _bAuditState = value; }
		}

		/// <summary>
		/// rDptCheckPsn
		/// </summary>
		public string rDptCheckPsn
		{
			get{ return _rDptCheckPsn; }
			set{ _rDptCheckPsn = value; }
		}

		/// <summary>
		/// nStatus2
		/// </summary>
		public float nStatus2
		{
			get{ return _nStatus2; }
			set{ _nStatus2 = value; }
		}

		/// <summary>
		/// vStatus1
		/// </summary>
		public string vStatus1
		{
			get{ return _vStatus1; }
			set{ _vStatus1 = value; }
		}

		/// <summary>
		/// iRecordID
		/// </summary>
		public int iRecordID
		{
			get{ return _iRecordID; }
			set{ _iRecordID = value; }
		}

		/// <summary>
		/// blastflag
		/// </summary>
		public bool blastflag
		{
			get{ return _blastflag; }
			set{ _blastflag = value; }
		}
		#endregion

		/// <summary>
		/// 根据tableId tableType objectId属性重建对象状态
		/// </summary>
		/// <param name="tableId"></param>
		/// <param name="tableType"></param>
		/// <param name="objectId"></param>
		public CheckObject(string tableId,string tableType,string objectId)
		{
			// TableId and TableType are set even when no row matches. In that case the codes and
			// names stay null and both flags stay false.
			_TableId = tableId;
			_TableType = tableType;
			string strSql;
			SqlDataReader dr;
			// The test is plain string equality with CheckType.PersonCheck, so every other value,
			// null included, takes the department branch.
			if (tableType == CheckType.PersonCheck)
			{
				// The inner join with hr_v_personInfo supplies cPsn_Name. A person missing from
				// that view gives no row, and the object stays unfilled.
				strSql = "SELECT A.*, B.* FROM hr_pf_CheckObject A INNER JOIN hr_v_personInfo B ON A.rPerson = B.cPsn_Num WHERE A.fk_PK_hr_pf_PfTable="+SqlDb.QuotedStr(tableId)+" AND A.rPerson="+SqlDb.QuotedStr(objectId);
				dr = SqlDb.GetDataReader(strSql);
				// Only the first row is read; any further rows for the same evaluation and person
				// are ignored.
				if (dr.Read())
				{
					_ObjectCode = dr["rPerson"].ToString();
					_ObjectName = dr["cPsn_Name"].ToString();
					_rPrincipal = dr["rPrincipal"].ToString();
					_PK_hr_pf_CheckObject = dr["PK_hr_pf_CheckObject"].ToString();
					_rDptCheckPsn = dr["rDptCheckPsn"].ToString();
					// A NULL audit flag reads as false, so an unset column and an explicit 0 look
					// the same to callers.
					if (dr["bAuditState"] == System.DBNull.Value)
					{
						_bAuditState = false;
					}
					else
					{
						_bAuditState = Convert.ToBoolean(dr["bAuditState"]);
					}

					if (dr["bReleaseState"] == System.DBNull.Value)
					{
						_bReleaseState = false;
					}
					else
					{
						_bReleaseState = Convert.ToBoolean(dr["bReleaseState"]);
					}
				}
				dr.Close();
			}
			else
			{
				// The department name comes from the department table through cDepCode; rPrincipal
				// and rDptCheckPsn come from the object row itself.
				strSql = "SELECT A.*, B.cDepName FROM hr_pf_CheckObject A INNER JOIN department B ON A.cDepCode = B.cDepCode WHERE A.fk_PK_hr_pf_PfTable="+SqlDb.QuotedStr(tableId)+" AND A.cDepCode="+SqlDb.QuotedStr(objectId);
				dr = SqlDb.GetDataReader(strSql);
				if (dr.Read())
				{
					_ObjectCode = dr["cDepCode"].ToString();
					_ObjectName = dr["cDepName"].ToString();
					_rPrincipal = dr["rPrincipal"].ToString();
					_rDptCheckPsn = dr["rDptCheckPsn"].ToString();
					_PK_hr_pf_CheckObject = dr["PK_hr_pf_CheckObject"].ToString();
					if (dr["bAuditState"] == System.DBNull.Value)
					{
						_bAuditState = false;
					}
					else
					{
						_bAuditState = Convert.ToBoolean(dr["bAuditState"]);
					}

					if (dr["bReleaseState"] == System.DBNull.Value)
					{
						_bReleaseState = false;
					}
					else
					{
						_bReleaseState = Convert.ToBoolean(dr["bReleaseState"]);
					}
				}
				dr.Close();
			}
		}
		#region GetCheckObjectList 返回某次考评(tableId)所有考评对象集合
		/// <summary>
		/// Both branches run the same select. The branch only decides whether rPerson or cDepCode
		/// is taken as the code and which fixed check type is passed on, and each row is then
		/// loaded again through the constructor.
		/// </summary>
		public static ArrayList GetCheckObjectList(string tableId,string tableType)
		{
			ArrayList alObject = new ArrayList();
			string strSql;
			if (tableType == CheckType.PersonCheck)
			{
				strSql = "select * from hr_pf_CheckObject where fk_PK_hr_pf_PfTable="+SqlDb.QuotedStr(tableId);
				DataTable dt = SqlDb.GetDataTable(strSql);
				foreach (DataRow row in dt.Rows)
				{
					// A NULL code becomes an empty string through ToString, and the constructor
					// then finds no row for it.
					CheckObject p = new CheckObject(tableId,CheckType.PersonCheck,row["rPerson"].ToString());
					alObject.Add(p);
				}
			}
			else
			{
				strSql = "select * from hr_pf_CheckObject where fk_PK_hr_pf_PfTable="+SqlDb.QuotedStr(tableId);
				DataTable dt = SqlDb.GetDataTable(strSql);
				foreach (DataRow row in dt.Rows)
				{					
					CheckObject dpt = new CheckObject(tableId,CheckType.DepartmentCheck,row["cDepCode"].ToString());
					alObject.Add(dpt);
				}
			}
			return alObject;
		}
		#endregion
		
		#region GetCheckeeListForEva 返回user代理的、有权评价的被考评人状态的集合
        /// <summary>
        /// Builds the list from permission data rather than from the grade table. The token for
        /// this user and evaluation is asked for its items in the Integrate module, called with the
        /// argument 4.
        /// </summary>
        public static ArrayList GetCheckeeListForEva(string tableId, string tableType, string user)
        {
            ArrayList alCheckee = new ArrayList();
            Hashtable hs = new Hashtable();
            PopedomManager manager = new PopedomManager();
            PopedomToken token = manager.GetToken(user, new GuidEX(tableId));
            UserDataAccessCollection coll = token.GetPopedomInfo(PopedomModules.Integrate, 4, new GuidEX(tableId));
            foreach (UserDataAccessPopedomItem popedom in coll)
            {
                // An item is kept only when all of these hold: its DataStatus is 4, its DataID
                // equals user after trimming and lower-casing (so " A01 " matches "a01"), its
                // PopedomSourceRole is not RoleType.被评价人, and its Extend code has not already been
                // taken.
                if (popedom.DataStatus == 4
                    && popedom.DataID.Trim().ToLower() == user.Trim().ToLower()
                    && popedom.PopedomSourceRole != RoleType.被评价人
                    && !hs.ContainsKey(popedom.Extend))
                {
                    CheckObject checkee = new CheckObject(tableId, tableType, popedom.Extend);
                    // The hashtable records the Extend codes already added, so the first item for
                    // each code wins and the list order follows the permission collection.
                    hs.Add(popedom.Extend, popedom.Extend);
                    alCheckee.Add(checkee);
                }
            }

            return alCheckee;
        }
		#endregion

		#region 获取当前登录人自评记录
		/// <summary>
		/// 获取当前登录人自评记录
		/// </summary>
		/// <param name="tableId"></param>
		/// <param name="tableType"></param>
		/// <param name="user"></param>
		/// <returns></returns>
        public static ArrayList GetSelfCheckeeListForEva(string tableId, string tableType, string user)
        {
            ArrayList alCheckee = new ArrayList();
            string strSql;
            // The evaluatee codes are the distinct values from grade rows where user is
            // rCheckPerson and rCheckRelation is '4'. GetOtherCheckeeListForEva runs the same
            // query for every other relation code, so an evaluatee that user grades under both
            // kinds appears in both lists.
            if (tableType == CheckType.PersonCheck)
            {
                strSql = string.Format("SELECT DISTINCT rPersonChecked FROM hr_pf_EVGrade WHERE fk_PK_hr_pf_PfTable={0} AND rCheckRelation='4' AND rCheckPerson={1}",
                    SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(user));

            }
            else //部门
            {
                strSql = string.Format("SELECT DISTINCT cDepCode FROM hr_pf_EVGrade WHERE fk_PK_hr_pf_PfTable={0} AND rCheckRelation='4' AND rCheckPerson={1}",
                  SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(user));
            }
            DataTable dt = SqlDb.GetDataTable(strSql);
            foreach (DataRow row in dt.Rows)
            {
                string psnOrDept;
                CheckObject checkObject;
                if (tableType == CheckType.PersonCheck) //被考评人
                {
                    psnOrDept = row["rPersonChecked"].ToString();
                    checkObject = new CheckObject(tableId, CheckType.PersonCheck, psnOrDept);
                }
                else //部门
                {
                    psnOrDept = row["cDepCode"].ToString();
                    checkObject = new CheckObject(tableId, CheckType.DepartmentCheck, psnOrDept);
                }
                // Only released objects are returned. A code with no hr_pf_CheckObject row builds
                // an object whose bReleaseState is false, so it is dropped here as well.
                if (checkObject.bReleaseState)
                {
                    alCheckee.Add(checkObject);
                }
            }
            return alCheckee;
        }
		#endregion

		#region 获取其他依次类推
		/// <summary>
		/// Has the same steps as GetSelfCheckeeListForEva, but reads grade rows whose
		/// rCheckRelation is not '4'.
		/// </summary>
		public static ArrayList GetOtherCheckeeListForEva(string tableId,string tableType,string user)
		{
			ArrayList alCheckee = new ArrayList();

			string strSql;
			if (tableType == CheckType.PersonCheck)
			{
				strSql = string.Format("SELECT DISTINCT rPersonChecked FROM hr_pf_EVGrade WHERE fk_PK_hr_pf_PfTable={0} AND rCheckRelation<>'4' AND rCheckPerson={1}",
					SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(user));

			}
			else //部门
			{
				strSql = string.Format("SELECT DISTINCT cDepCode FROM hr_pf_EVGrade WHERE fk_PK_hr_pf_PfTable={0} AND rCheckRelation<>'4' AND rCheckPerson={1}",
					SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(user));
			}
			DataTable dt = SqlDb.GetDataTable(strSql);
			foreach (DataRow row in dt.Rows)
			{
				string psnOrDept;
				CheckObject checkObject;
				if (tableType == CheckType.PersonCheck) //被考评人
				{
					psnOrDept = row["rPersonChecked"].ToString();
					checkObject = new CheckObject(tableId,CheckType.PersonCheck,psnOrDept);
				}
				else //部门
				{
					psnOrDept = row["cDepCode"].ToString();
					checkObject = new CheckObject(tableId,CheckType.DepartmentCheck,psnOrDept);
				}
				if (checkObject.bReleaseState)
				{
					alCheckee.Add(checkObject);
				}
			}
			return alCheckee;
		}
		#endregion

		#region	考评人能看到的被考评人(内容查看、计算结果查看)
		/// <summary>
		/// 考评人有权查看的被考评人
		/// </summary>
		/// <param name="tableId"></param>
		/// <param name="tableType"></param>
		/// <param name="user"></param>
		/// <returns></returns>
		public static ArrayList GetCheckeeListForTableDetail(string tableId,string tableType,string user)
		{
			// Loads every object of the evaluation, one query each, and then filters in memory.
			// The rPrincipal match is exact and case-sensitive, unlike the trimmed,
			// case-insensitive user match in GetCheckeeListForEva.
			ArrayList alCheckee = GetCheckObjectList(tableId,tableType);

			ArrayList alReturn = new ArrayList();
			foreach (CheckObject checkObject in alCheckee)
			{
				if (checkObject.rPrincipal == user)
				{
					alReturn.Add(checkObject);	
				}
			}
			return alReturn;
		}
		#endregion

		#region 更新 目标发布状态(下达、撤消下达)
		/// <summary>
		/// state is written as a bare number, so 1 gives "SET bReleaseState =1". This overload
		/// targets one row by its PK_hr_pf_CheckObject value.
		/// </summary>
		public static void SetReleaseState(string pkId,int state)
		{
			string strSql = string.Format("UPDATE hr_pf_CheckObject SET bReleaseState ={0} WHERE PK_hr_pf_CheckObject={1}",
				state,
				SqlDb.QuotedStr(pkId));
			SqlDb.Exec(strSql);
		}
		/// <summary>
		/// Keyed by evaluation and by person or department code rather than by primary key, and
		/// updates every row that matches.
		/// </summary>
		public static void SetReleaseState(string tableId,string tableType,string checkee,int state)
		{
			string strSql;
			if (tableType == CheckType.PersonCheck)
			{
				strSql = string.Format("UPDATE hr_pf_CheckObject SET bReleaseState ={0} WHERE fk_PK_hr_pf_PfTable={1} AND rPerson={2}",
					state,
					SqlDb.QuotedStr(tableId),
					SqlDb.QuotedStr(checkee));
			}
			else
			{
				strSql = string.Format("UPDATE hr_pf_CheckObject SET bReleaseState ={0} WHERE fk_PK_hr_pf_PfTable={1} AND cDepCode={2}",
					state,
					SqlDb.QuotedStr(tableId),
					SqlDb.QuotedStr(checkee));
			}
			SqlDb.Exec(strSql);
		}
		#endregion

		#region 更新 目标审核状态
		/// <summary>
		/// Uses the same keying as SetReleaseState but writes bAuditState. Since the constructor
		/// reads NULL as false, writing 0 and never writing look the same afterwards.
		/// </summary>
		public static void SetAuditState(string tableId,string tableType,string checkee,int state)
		{
			string strSql;
			if (tableType == CheckType.PersonCheck)
			{
				strSql = string.Format("UPDATE hr_pf_CheckObject SET bAuditState ={0} WHERE fk_PK_hr_pf_PfTable={1} AND rPerson={2}",
					state,
					SqlDb.QuotedStr(tableId),
					SqlDb.QuotedStr(checkee));
			}
			else
			{
				strSql = string.Format("UPDATE hr_pf_CheckObject SET bAuditState ={0} WHERE fk_PK_hr_pf_PfTable={1} AND cDepCode={2}",
					state,
					SqlDb.QuotedStr(tableId),
					SqlDb.QuotedStr(checkee));
			}
			SqlDb.Exec(strSql);
		}
		#endregion
		
		#region 目标状态
		/// <summary>
		/// Writes nObjectState, a column the constructor does not read, so the new value does not
		/// show on CheckObject instances.
		/// </summary>
		public static void SetState(string tableId,string tableType,string checkee,int state)
		{
			string strSql;

			if (tableType == CheckType.PersonCheck)
			{
				strSql = string.Format("UPDATE hr_pf_CheckObject SET nObjectState ={0} WHERE fk_PK_hr_pf_PfTable={1} AND rPerson={2}",
					state, SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(checkee));
			}
			else
			{
				strSql = string.Format("UPDATE hr_pf_CheckObject SET nObjectState ={0} WHERE fk_PK_hr_pf_PfTable={1} AND cDepCode={2}",
					state, SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(checkee));
			}

			SqlDb.Exec(strSql);
		}
		#endregion
		#region 取消提交的时候需要启用(最后一级)考评人的打分权限
		/// <summary>
		/// An instance method that uses the evaluation id, type and ObjectCode loaded by the
		/// constructor, so call it on an object built from an existing row. It sets bSubmitState to
		/// 0 on every grade row and every word-score row for this evaluatee, whoever the checker
		/// is.
		/// </summary>
		public void ResetEvaluateState()
		{
			int state = 0;
			string strSql, strSql2;
			if (_TableType == CheckType.PersonCheck)
			{
				strSql = string.Format("UPDATE hr_pf_EVGrade SET bSubmitState={0} WHERE fk_PK_hr_pf_PfTable={1} AND rPersonChecked={2}",
					state, SqlDb.QuotedStr(_TableId), SqlDb.QuotedStr(ObjectCode));
				strSql2 = string.Format("UPDATE hr_pf_WordScore SET bSubmitState={0} WHERE fk_PK_hr_pf_PfTable={1} AND cPsn_Num={2}",
					state, SqlDb.QuotedStr(_TableId), SqlDb.QuotedStr(ObjectCode));
			}
			else //部门
			{
				strSql = string.Format("UPDATE hr_pf_EVGrade SET bSubmitState={0} WHERE fk_PK_hr_pf_PfTable={1} AND cDepCode={2}",
					state, SqlDb.QuotedStr(_TableId), SqlDb.QuotedStr(ObjectCode));
				strSql2 = string.Format("UPDATE hr_pf_WordScore SET bSubmitState={0} WHERE fk_PK_hr_pf_PfTable={1} AND cDepCode={2}",
					state, SqlDb.QuotedStr(_TableId), SqlDb.QuotedStr(ObjectCode));
			}
			// The grade table is updated before the word-score table, as two separate calls.
			SqlDb.Exec(strSql);
			SqlDb.Exec(strSql2);
		}
		#endregion
	}
}
