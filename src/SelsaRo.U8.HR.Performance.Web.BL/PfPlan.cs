/*
 * Represents one performance plan row from hr_pf_Plan. The key constructor reads the row once and
 * fills the scalar fields, turning the three flag columns into false whenever SqlDb.IsBool rejects
 * their value; the remaining fields are set only through their setters. GetPlanList builds a list
 * of such plans filtered by seal, startup and flow flags. ToNextState hands state advancement to
 * PerformancePlanManager, and Phase turns the stored state code into a display label. PFFeedBack
 * and PFResult reach plans through their scale tables and read bSeal and rPlanState from here.
 */
namespace SelsaRo.U8.HR.Performance.Web.BL
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Data.SqlClient;
    using SelsaRo.U8.HR.Performance.BL;

    public class PfPlan
    {
        private string _PK_hr_pf_Plan;
        private string _vPlanCode;
        private string _vPlanName;
        private string _dCheckBeginDate;
        private string _dCheckEndDate;
        private string _rCheckFrequence;
        private string _nCheckObject;
        private string _tCheckAim;
        private string _rGradeMode;
        private bool _bSeal;
        private bool _bStartup;
        private bool _bGoFlow;
        private float _nStatus2;
        private string _vStatus1;
        private byte[] _hrts;
        private string _dCheckPeriodBegin;
        private string _dCheckPeriodEnd;
        private string _rPlanState;
        private string _vDepartment;

        public PfPlan()
        {
        }

        /// <summary>
        /// When no row matches id, every string stays null and every flag false, so Phase reports
        /// the unknown label.
        /// </summary>
        public PfPlan(string id)
        {
            string sql = "SELECT * FROM hr_pf_Plan WHERE PK_hr_pf_Plan=" + SqlDb.QuotedStr(id);
            SqlDataReader dataReader = SqlDb.GetDataReader(sql);
            if (dataReader.Read())
            {
                this._PK_hr_pf_Plan = Convert.ToString(dataReader["PK_hr_pf_Plan"]);
                this._vPlanCode = Convert.ToString(dataReader["vPlanCode"]);
                this._vPlanName = Convert.ToString(dataReader["vPlanName"]);
                // Dates are kept as the text Convert.ToString produces from the column value, so
                // their format follows the current culture rather than a fixed pattern.
                this._dCheckBeginDate = Convert.ToString(dataReader["dCheckBeginDate"]);
                this._dCheckEndDate = Convert.ToString(dataReader["dCheckEndDate"]);
                this._dCheckPeriodBegin = Convert.ToString(dataReader["dCheckPeriodBegin"]);
                this._dCheckPeriodEnd = Convert.ToString(dataReader["dCheckPeriodEnd"]);
                // bSeal and bGoFlow use an explicit branch and bStartup the equivalent && form.
                // Either way, a value that IsBool rejects becomes false instead of reaching
                // Convert.ToBoolean.
                if (SqlDb.IsBool(dataReader["bSeal"]))
                {
                    this._bSeal = Convert.ToBoolean(dataReader["bSeal"]);
                }
                else
                {
                    this._bSeal = false;
                }
                this._bStartup = SqlDb.IsBool(dataReader["bStartup"]) && Convert.ToBoolean(dataReader["bStartup"]);
                this._rGradeMode = Convert.ToString(dataReader["rGradeMode"]);
                this._rPlanState = Convert.ToString(dataReader["rPlanState"]);
                if (SqlDb.IsBool(dataReader["bGoFlow"]))
                {
                    this._bGoFlow = Convert.ToBoolean(dataReader["bGoFlow"]);
                }
                else
                {
                    this._bGoFlow = false;
                }
            }
            dataReader.Close();
        }

        /// <summary>
        /// Accepts a session object but does not use it; loading is delegated unchanged to the key
        /// constructor.
        /// </summary>
        public PfPlan(string id, UFIDA.U8.HR.Framework.UserSession us) : this(id)
        {
        }

        /// <summary>
        /// Returns plans with bSeal equal to flag that are both started and in flow; for example,
        /// flag 0 gives unsealed plans and 1 gives sealed ones. Each row is reloaded through the
        /// key constructor, so n matching plans cost n further queries after the list query. The
        /// ArrayList holds PfPlan objects.
        /// </summary>
        public static ArrayList GetPlanList(int flag)
        {
            ArrayList list = new ArrayList();
            string sql = string.Format("SELECT * FROM hr_pf_Plan WHERE bSeal={0} AND bStartup=1 AND bGoFlow=1", flag.ToString());
            DataTable dataTable = SqlDb.GetDataTable(sql);
            foreach (DataRow row in dataTable.Rows)
            {
                PfPlan plan = new PfPlan(row["PK_hr_pf_Plan"].ToString());
                list.Add(plan);
            }
            return list;
        }

        /// <summary>
        /// Passes this plan's key and the caller's current phase to PerformancePlanManager, which
        /// decides and stores the next state. The in-memory rPlanState is not refreshed, so reload
        /// the plan to see the new Phase.
        /// </summary>
        public void ToNextState(PlanStatus currentPhase)
        {
            PerformancePlanManager manager = new PerformancePlanManager();
            manager.AutoUpdatePlanStatus(this._PK_hr_pf_Plan, currentPhase);
        }

        public string PK_hr_pf_Plan
        {
            get
            {
                return this._PK_hr_pf_Plan;
            }
            set
            {
                this._PK_hr_pf_Plan = value;
            }
        }

        public string vPlanCode
        {
            get
            {
                return this._vPlanCode;
            }
            set
            {
                this._vPlanCode = value;
            }
        }

        public string vPlanName
        {
            get
            {
                return this._vPlanName;
            }
            set
            {
                this._vPlanName = value;
            }
        }

        public string dCheckBeginDate
        {
            get
            {
                return this._dCheckBeginDate;
            }
            set
            {
                this._dCheckBeginDate = value;
            }
        }

        public string dCheckEndDate
        {
            get
            {
                return this._dCheckEndDate;
            }
            set
            {
                this._dCheckEndDate = value;
            }
        }

        public string rCheckFrequence
        {
            get
            {
                return this._rCheckFrequence;
            }
            set
            {
                this._rCheckFrequence = value;
            }
        }

        public string nCheckObject
        {
            get
            {
                return this._nCheckObject;
            }
            set
            {
                this._nCheckObject = value;
            }
        }

        public string tCheckAim
        {
            get
            {
                return this._tCheckAim;
            }
            set
            {
                this._tCheckAim = value;
            }
        }

        public string rGradeMode
        {
            get
            {
                return this._rGradeMode;
            }
            set
            {
                this._rGradeMode = value;
            }
        }

        public bool bSeal
        {
            get
            {
                return this._bSeal;
            }
            set
            {
                this._bSeal = value;
            }
        }

        public bool bStartup
        {
            get
            {
                return this._bStartup;
            }
            set
            {
                this._bStartup = value;
            }
        }

        public bool bGoFlow
        {
            get
            {
                return this._bGoFlow;
            }
            set
            {
                this._bGoFlow = value;
            }
        }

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

        public byte[] hrts
        {
            get
            {
                return this._hrts;
            }
            set
            {
                this._hrts = value;
            }
        }

        public string dCheckPeriodBegin
        {
            get
            {
                return this._dCheckPeriodBegin;
            }
            set
            {
                this._dCheckPeriodBegin = value;
            }
        }

        public string dCheckPeriodEnd
        {
            get
            {
                return this._dCheckPeriodEnd;
            }
            set
            {
                this._dCheckPeriodEnd = value;
            }
        }

        public string rPlanState
        {
            get
            {
                return this._rPlanState;
            }
            set
            {
                this._rPlanState = value;
            }
        }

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
        /// Maps rPlanState codes to labels: 1 drafting, 2 assignment, 3 evaluation, 4 awaiting
        /// audit, 5 feedback, 6 closed. Any other value, null included, gives the unknown label.
        /// Code 6 is the one PFFeedBack.Submit treats as closed.
        /// </summary>
        public string Phase
        {
            get
            {
                if (this._rPlanState == "1")
                {
                    return "制定";
                }
                if (this._rPlanState == "2")
                {
                    return "分配";
                }
                if (this._rPlanState == "3")
                {
                    return "评价";
                }
                if (this._rPlanState == "4")
                {
                    return "待审";
                }
                if (this._rPlanState == "5")
                {
                    return "反馈";
                }
                if (this._rPlanState == "6")
                {
                    return "关闭";
                }
                return "未知";
            }
        }
    }
}
