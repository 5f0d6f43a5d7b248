/*
 * Carries one performance work goal. Its scalar fields are filled one record at a time by
 * PFWorkGoalManger.GetWorkGoalByPK, while UIGridSet holds a whole table of goal rows that the
 * manager loads, checks and writes back. The class is serializable so an instance can be stored or
 * passed as a unit, and it does no checking of its own.
 */
using System;
using System.Data;


namespace SelsaRo.U8.HR.Performance.Web.BL
{
	[Serializable()]
	public class PFWorkGoal
	{
		private DataTable _dtPFWorkGoal;
		/// <summary>
		/// Table name passed to the batch update in PFWorkGoalManger.Update, so the rows of
		/// UIGridSet are written to this table.
		/// </summary>
		public string TableCode
		{
			get{return "hr_pf_workgoal";}
		}

		public System.Data.DataTable UIGridSet
		{
			get{return _dtPFWorkGoal;}
			set{_dtPFWorkGoal = value;}
		}

		private string _PK_hr_pf_WorkGoal;
		public string PK_hr_pf_WorkGoal
		{
			get{return _PK_hr_pf_WorkGoal;}
			set{_PK_hr_pf_WorkGoal = value;}
		}

		private string _vGoalCode;
		public string vGoalCode
		{
			get{return _vGoalCode;}
			set{_vGoalCode = value;}
		}
		private string _vGoalName;
		public string vGoalName
		{
			get{return _vGoalName;}
			set{_vGoalName = value;}
		}
		private string _vPolicy;
		public string vPolicy
		{
			get{return _vPolicy;}
			set{_vPolicy = value;}
		}
		private string _vStandard;
		public string vStandard
		{
			get{return _vStandard;}
			set{_vStandard = value;}
		}
		/// <summary>
		/// Goal weight as a fraction. In grid rows the manager accepts only values from 0 to 1, so
		/// 0.5 means 50%.
		/// </summary>
		private float _nPower;
		public float nPower
		{
			get{return _nPower;}
			set{_nPower = value;}
		}
		private string _vManHour;
		public string vManHour
		{
			get{return _vManHour;}
			set{_vManHour = value;}
		}
		/// <summary>
		/// Kept as text: GetWorkGoalByPK stores an empty string for a null date, and otherwise the
		/// current culture's short date form.
		/// </summary>
		private string _dPlanBeginDate;
		public string dPlanBeginDate
		{
			get{return _dPlanBeginDate;}
			set{_dPlanBeginDate = value;}
		}
		private string _dPlanEndDate;
		public string dPlanEndDate
		{
			get{return _dPlanEndDate;}
			set{_dPlanEndDate = value;}
		}
		private string _vResource;
		public string vResource
		{
			get{return _vResource;}
			set{_vResource = value;}
		}
		private string _vRemark;
		public string vRemark
		{
			get{return _vRemark;}
			set{_vRemark = value;}
		}
		private bool _bAudit;
		public bool bAudit
		{
			get{return _bAudit;}
			set{_bAudit = value;}
		}
		
		
		public PFWorkGoal(){}

		public PFWorkGoal(string workGoalPK)
		{
			PK_hr_pf_WorkGoal = workGoalPK;
		}
	}
}
