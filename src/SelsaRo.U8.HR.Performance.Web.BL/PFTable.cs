/*
 * Holds one scale table record from hr_pf_PfTable and offers static lookups that go from a table
 * id to its plan. The id constructor fills only the id, code, name, check type, plan id and
 * rTableType. Every other field keeps its default until a setter is called, and TableDetailWebShow
 * stays false until GetWebShow reads hr_pf_PfTableInfo. IsPlanSealed, GetPlanState and
 * IsPlanGoFlow each load the table by id, take its plan id and build a PfPlan from it, so each
 * call reads the table row again. Nothing here writes to the database.
 */
using System;
namespace SelsaRo.U8.HR.Performance.Web.BL
{
    using System.Collections;
    using System.Data;
    using System.Data.SqlClient;
    /// <summary>
    /// 绩效考核量表表类
    /// </summary>
    public class PfTable
    {
        /// <summary>
        /// 绩效考核量表Id
        /// </summary>
        private string _PK_hr_pf_PfTable;
        /// <summary>
        /// 绩效考核计划Id
        /// </summary>
        private string _fk_PK_hr_pf_Plan;

        /// <summary>
        /// 绩效考核量表编码
        /// </summary>
        private string _vMeasureTableCode;
        /// <summary>
        /// 绩效考核量表名称
        /// </summary>
        private string _vMeasureTableName;
        /// <summary>
        /// 绩效考核量表应用模板
        /// </summary>
        private string _rApplyTemplet;
        /// <summary>
        /// 绩效考核量表考评对象
        /// </summary>
        private string _vCheckObject;
        /// <summary>
        /// 绩效考核量表量表类型
        /// </summary>
        private string _rCheckType;
        /// <summary>
        /// 绩效考核量表考核部门
        /// </summary>
        private string _vDepartment;
        /// <summary>
        /// 绩效考核量表现状
        /// </summary>
        private float _nStatus2;
        /// <summary>
        /// 绩效考核量表考核状态
        /// </summary>
        private string _vStatus1;
        /// <summary>
        /// 绩效考核量表样本
        /// </summary>
        private byte[] _hrts;
        /// <summary>
        /// 绩效考核量表是否启动
        /// </summary>
        private bool _bStartup = false;
        /// <summary>
        /// 绩效考核量表备注
        /// </summary>
        private string _vRemark;
        /// <summary>
        /// 绩效考核量表记录编号
        /// </summary>
        private int _iRecordID;
        /// <summary>
        /// 绩效考核量表保存方案
        /// </summary>
        private bool _blastflag;
        /// <summary>
        /// 绩效考核量表类型（rTableType）
        /// </summary>
        private string _TableType;
        /// <summary>
        /// 考评设置是否在网页上显示
        /// </summary>
        private bool _TableDetailWebShow;
        /// <summary>
        /// 登录会话
        /// </summary>
        private UFIDA.U8.HR.Framework.UserSession _UserSession;

        /// <summary>
        /// 初始化 PfTable 的新实例
        /// </summary>
        public PfTable()
        {
        }

        /// <summary>
        /// 初始化 PfTable 的新实例
        /// </summary>
        /// <param name="id">绩效考核量表编码</param>
        public PfTable(string id)
        {
            // Reads the table by primary key. When no row matches, every field stays null and the
            // instance is still returned, so callers see a null fk_PK_hr_pf_Plan instead of an
            // exception.
            string sql = string.Format("SELECT * FROM hr_pf_PfTable WHERE PK_hr_pf_PfTable=" + SqlDb.QuotedStr( id));
            SqlDataReader reader = SqlDb.GetDataReader( sql);
            if ( reader.Read())
            {
                _PK_hr_pf_PfTable = Convert.ToString( reader["PK_hr_pf_PfTable"]);
                _vMeasureTableName = Convert.ToString( reader["vMeasureTableName"]);
                _vMeasureTableCode = Convert.ToString( reader["vMeasureTableCode"]);
                // rCheckType fills the rCheckType property, while rTableType goes to the read-only
                // TableType; the two come from different columns.
                _rCheckType = Convert.ToString( reader["rCheckType"]);
                _fk_PK_hr_pf_Plan = Convert.ToString( reader["fk_PK_hr_pf_Plan"]);                
                _TableType = Convert.ToString( reader["rTableType"]);
            }
            reader.Close();
        }

        /// <summary>
        /// 初始化 PfTable 的新实例
        /// </summary>
        /// <param name="id">绩效考核量表编码</param>
        /// <param name="us">登录会话</param>
        public PfTable(string id, UFIDA.U8.HR.Framework.UserSession us) : this(id)
        {
            // Chains to the id constructor first, so the table row is loaded before the session is
            // stored.
            _UserSession = us;
        }

        /// <summary>
        /// 读取量表的网页显示设置
        /// </summary>
        /// <param name="tableId">绩效考核量表Id</param>
        public void GetWebShow(string tableId)
        {
            // The scalar is the bTableDetailWebShow found for this table id in hr_pf_PfTableInfo;
            // it is read separately because the id constructor does not touch that table.
            object show = SqlDb.GetScalar("SELECT bTableDetailWebShow FROM hr_pf_PfTableInfo WHERE fk_PK_hr_pf_PfTable=" + SqlDb.QuotedStr( tableId));
            // Short-circuits so Convert.ToBoolean runs only when IsBool accepts the value; any
            // value it rejects leaves the flag false.
            _TableDetailWebShow = SqlDb.IsBool( show) && Convert.ToBoolean( show);
        }

        /// <summary>
        /// 获取绩效考核量表列表
        /// </summary>
        /// <param name="planId">绩效考核计划编码</param>
        /// <returns>绩效考核量表集合</returns>
        public static ArrayList GetTableList(string planId)
        {
            // Returns an ArrayList of PfTable objects, which is empty when the plan has no tables.
            ArrayList alist = new ArrayList();
            string sql = "select * from hr_pf_PfTable where fk_PK_hr_pf_Plan=" + SqlDb.QuotedStr( planId);
            DataTable dtble = SqlDb.GetDataTable( sql);
            foreach ( DataRow dr in dtble.Rows)
            {
                // Each entry is built through the id constructor, so every table costs one more
                // query and each entry carries only the fields that constructor loads.
                PfTable tb = new PfTable( dr["PK_hr_pf_PfTable"].ToString());
                alist.Add( tb);
            }
            return alist;
        }
 
        /// <summary>
        /// 获取计划是否封存
        /// </summary>
        /// <param name="tableId">绩效考核量表编码</param>
        /// <returns>计划是否封存</returns>
        public static bool IsPlanSealed(string tableId)
        {
            // If tableId matches no table, fk_PK_hr_pf_Plan is null and that null is what reaches
            // PfPlan.
            PfTable tb = new PfTable( tableId);
            PfPlan plan = new PfPlan( tb.fk_PK_hr_pf_Plan);
            return plan.bSeal;
        }
 
        /// <summary>
        /// 获取量表所属的计划的状态
        /// </summary>
        /// <param name="tableId">绩效考核量表Id</param>
        /// <returns>计划状态</returns>
        public static int GetPlanState(string tableId)
        {
            PfTable tb = new PfTable(tableId);
            PfPlan plan = new PfPlan(tb.fk_PK_hr_pf_Plan);
            // rPlanState is a string. A value that IsNum rejects makes the result 0, so callers
            // cannot tell a stored 0 from an unreadable state.
            if (SqlDb.IsNum(plan.rPlanState))
            {
                return int.Parse(plan.rPlanState);
            }
            return 0;
        }
 
 
        /// <summary>
        /// 获取计划是否已发布审批流
        /// </summary>
        /// <param name="tableId">绩效考核量表Id</param>
        /// <returns>计划是否已发布审批流</returns>
        public static bool IsPlanGoFlow(string tableId)
        {
            // Uses the same table-then-plan lookup as IsPlanSealed and returns the plan's bGoFlow
            // flag.
            PfTable tb = new PfTable(tableId);
            PfPlan plan = new PfPlan(tb.fk_PK_hr_pf_Plan);
            return plan.bGoFlow;
        }

        /// <summary>
        /// 获取或设置绩效考核量表的Id，类型：string
        /// </summary>
        public string PK_hr_pf_PfTable
        {
            get
            {
                return this._PK_hr_pf_PfTable;
            }
            set
            {
                // Changing the id changes only this field; the other fields still describe the row
                // loaded earlier.
                this._PK_hr_pf_PfTable = value;
            }
        }

        /// <summary>
        /// 获取或设置绩效考核所属的计划，类型：string
        /// </summary>
        public string fk_PK_hr_pf_Plan
        {
            get
            {
                return this._fk_PK_hr_pf_Plan;
            }
            set
            {
                // Plan builds its PfPlan from this value, so setting it changes which plan Plan
                // returns.
                this._fk_PK_hr_pf_Plan = value;
            }
        }

        /// <summary>
        /// 绩效考核量表编码，类型：string
        /// </summary>
        public string vMeasureTableCode
        {
            get
            {
                return this._vMeasureTableCode;
            }
            set
            {
                this._vMeasureTableCode = value;
            }
        }

        /// <summary>
        /// 绩效考核量表名称，类型：string
        /// </summary>
        public string vMeasureTableName
        {
            get
            {
                return this._vMeasureTableName;
            }
            set
            {
                this._vMeasureTableName = value;
            }
        }

        /// <summary>
        /// 绩效考核量表应用模板，类型：string
        /// </summary>
        public string rApplyTemplet
        {
            get
            {
                return this._rApplyTemplet;
            }
            set
            {
                this._rApplyTemplet = value;
            }
        }

        /// <summary>
        /// 绩效考核量表考评对象，类型：string
        /// </summary>
        public string vCheckObject
        {
            get
            {
                return this._vCheckObject;
            }
            set
            {
                this._vCheckObject = value;
            }
        }

        /// <summary>
        /// 绩效考核量表量表类型，类型：string
        /// </summary>
        public string rCheckType
        {
            get
            {
                return this._rCheckType;
            }
            set
            {
                this._rCheckType = value;
            }
        }

        /// <summary>
        /// 绩效考核量表考核部门，类型：string
        /// </summary>
        public string vDepartment
        {
            get
            {
                return this._vDepartment;
            }
            set
            {
                this._vDepartment = value;
            }
        }

        /// <summary>
        /// 绩效考核量表现状，类型：float
        /// </summary>
        public float nStatus2
        {
            get
            {
                return this._nStatus2;
            }
            set
            {
                this._nStatus2 = value;
            }
        }

        /// <summary>
        /// 绩效考核量表考核状态，类型：string
        /// </summary>
        public string vStatus1
        {
            get
            {
                return this._vStatus1;
            }
            set
            {
                this._vStatus1 = value;
            }
        }

        /// <summary>
        /// 绩效考核量表样本，类型：byte[]
        /// </summary>
        public byte[] hrts
        {
            get
            {
                // Returns the array itself, so changes a caller makes to its elements also change
                // this instance's field.
                return this._hrts;
            }
            set
            {
                this._hrts = value;
            }
        }

        /// <summary>
        /// 绩效考核量表是否启动，类型：bool
        /// </summary>
        public bool bStartup
        {
            get
            {
                // Stays false unless set, because the id constructor reads no startup column.
                return this._bStartup;
            }
            set
            {
                this._bStartup = value;
            }
        }

        /// <summary>
        /// 绩效考核量表备注，类型：string
        /// </summary>
        public string vRemark
        {
            get
            {
                return this._vRemark;
            }
            set
            {
                this._vRemark = value;
            }
        }

        /// <summary>
        /// 绩效考核量表记录编号，类型：int
        /// </summary>
        public int iRecordID
        {
            get
            {
                return this._iRecordID;
            }
            set
            {
                this._iRecordID = value;
            }
        }

        /// <summary>
        /// 绩效考核量表保存方案，类型：bool
        /// </summary>
        public bool blastflag
        {
            get
            {
                return this._blastflag;
            }
            set
            {
                this._blastflag = value;
            }
        }

        /// <summary>
        /// 绩效考核量表类型（rTableType），类型：string
        /// </summary>
        public string TableType
        {
            get
            {
                // Read-only; only the id constructor fills it from rTableType.
                return this._TableType;
            }
        }

        /// <summary>
        /// 考评设置是否在网页上显示（GetWebShow 读取），类型：bool
        /// </summary>
        public bool TableDetailWebShow
        {
            get
            {
                // False until GetWebShow has run on this instance.
                return this._TableDetailWebShow;
            }
        }

        /// <summary>
        /// 登录会话
        /// </summary>
        public UFIDA.U8.HR.Framework.UserSession UserSession
        {
            get
            {
                // Null unless the two-argument constructor or the setter supplied a session.
                return this._UserSession;
            }
            set
            {
                this._UserSession = value;
            }
        }

        /// <summary>
        /// 获取绩效考核量表所属的计划
        /// </summary>
        public PfPlan Plan
        {
            get
            {
                // A new PfPlan is built from the stored plan id on every access, so reading
                // several plan values is cheaper through one local copy.
                return new PfPlan( this._fk_PK_hr_pf_Plan);
            }
        }
    }
}
