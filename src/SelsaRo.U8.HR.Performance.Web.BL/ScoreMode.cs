/*
 * Loads grading modes and converts a percent score into each mode's actual score. ScoreMode's
 * constructor reads the code, name and type from hr_pf_GradeMode and throws if the mode is absent.
 * LevelMode sets Min and Max to the lowest lower bound and highest upper bound among its
 * hr_pf_CharMode levels, while NumMode reads them from hr_pf_NumMode. Both subclasses map a
 * percent score linearly onto [Min, Max]. LevelMode then returns the name of the level whose range
 * holds the result, and NumMode returns the number formatted to two decimals.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.SqlClient;

namespace SelsaRo.U8.HR.Performance.Web.BL{
	#region ScoreMode
	/// <summary>
	/// 评分方式
	/// </summary>
	public class  ScoreMode {
		/// <summary>
		/// The base constructor never sets Min or Max; only subclass constructors fill them.
		/// </summary>
		protected float		_Min;		//最小值
		protected float		_Max;		//最大值
		protected string	_Code;		//编码
		protected string	_Name;		//名称
		protected string	_Mode;		//类型

		/// <summary>
		/// 最小值
		/// </summary>
		public float Min{
			get{return _Min;}
		}
		/// <summary>
		/// 最大值
		/// </summary>
		public float Max{
			get{return _Max;}
		}
		/// <summary>
		/// 编码
		/// </summary>
		public string Code{
			get{return this._Code;}
		}
		/// <summary>
		/// 名称
		/// </summary>
		public string Name{
			get{return this._Name;}
		}
		/// <summary>
		/// 类型(等级评分,数字评分)
		/// </summary>
		public string Mode{
			get{return this._Mode;}
		}
		
		/// <summary>
		/// 构造
		/// </summary>
		/// <param name="mode">方式</param>
		public ScoreMode(string mode){
			string cmdText = string.Format("SELECT * FROM hr_pf_GradeMode WHERE PK_hr_pf_grademode={0}",SqlDb.QuotedStr(mode));	
			
			SqlDataReader reader = SqlDb.GetDataReader(cmdText);
			if(reader.Read()){
				// Mode keeps the raw rGradeModeType text. The factories treat "1" as numeric and
				// anything else as level-based.
				_Mode = reader["rGradeModeType"].ToString();
				_Code = reader["PK_hr_pf_grademode"].ToString();
				_Name = reader["vGradeModeName"].ToString();
			    reader.Close();
				return;
			}
			reader.Close();
			throw new Exception("没有找到评分方式【"+mode+"】!");
			
		}

		/// <summary>
		/// 考核绩效得分换算成实际得分
		/// </summary>
		/// <param name="percentScore">考核绩效得分(百分制)</param>
		/// <returns>实际分数</returns>
		public virtual string ToActualScore(float percentScore){
			// The base mapping returns an empty string; LevelMode and NumMode override it.
			return "";
		}

		/// <summary>
		/// 获得所有评分方式
		/// </summary>
		public static DataTable GetAllGradeMode(){
			// Returns every grading mode row unfiltered.
			string cmdText = "SELECT * FROM hr_pf_GradeMode";
			DataTable table = SqlDb.GetDataTable(cmdText);
			
			return table;
		}
	}
	#endregion

	#region LevelMode
	/// <summary>
	/// 等级评分方式
	/// </summary>
	public class LevelMode:ScoreMode{
		/// <summary>
		/// 构造
		/// </summary>
		/// <param name="mode">方式编码</param>
		public LevelMode(string mode): base(mode){
			DataTable levelTable = GetLevelDataTable(mode);
			// Seeds the bounds from the first level, then the loop widens them. Example: levels
			// [0,60], [60,80] and [80,100] give Min 0 and Max 100. With no levels, Min and Max
			// stay 0.
			if(levelTable.Rows.Count>0){
				_Min = Convert.ToSingle(levelTable.Rows[0]["nLowerGrade"]);
				_Max = Convert.ToSingle(levelTable.Rows[0]["nUpperGrade"]);
			}
			float min,max;
			foreach(DataRow row in levelTable.Rows){
				min = Convert.ToSingle(row["nLowerGrade"]);
				max = Convert.ToSingle(row["nUpperGrade"]);
				if(_Min>min) _Min = min;
				if(_Max<max) _Max = max;
			}
		}
		/// <summary>
		/// 获得评分等级的数据视图
		/// </summary>
		/// <param name="mode">方式编码</param>
		/// <returns>DataTable</returns>
		public static DataTable GetLevelDataTable(string mode){
			// Orders by vRankCode, the same order GetLevelList uses.
			string cmdText = string.Format("SELECT * FROM hr_pf_CharMode WHERE fk_PK_hr_pf_grademode={0} ORDER BY vRankCode ASC",SqlDb.QuotedStr(mode));
			DataTable table = SqlDb.GetDataTable(cmdText);
			return table;
		}
		/// <summary>
		/// 获得评分等级的ArrayList
		/// </summary>
		/// <param name="mode">方式编码</param>
		public static ArrayList GetLevelList(string mode){
			ArrayList levelList = new ArrayList();
			string cmdText = string.Format("SELECT * FROM hr_pf_CharMode WHERE fk_PK_hr_pf_grademode={0} ORDER BY vRankCode ASC",SqlDb.QuotedStr(mode));
			DataTable table= SqlDb.GetDataTable(cmdText);
			string name;
			LevelRank levelRank;
			foreach(DataRow row in table.Rows){
				name = row["vRankName"].ToString();
				// Each LevelRank re-reads its level and builds a new LevelMode, which runs further
				// queries for every row.
				levelRank = new LevelRank(mode,name);
				levelList.Add(levelRank);
			}
			return levelList;
		}
		/// <summary>
		/// 获得评分等级的ArrayList
		/// </summary>
		public ArrayList GetLevelRankList(){
			ArrayList levelList = new ArrayList();
			// Orders by nStandardGrade descending, unlike GetLevelList. This order decides which
			// level ToActualScore returns when ranges share a boundary.
			string cmdText = string.Format("SELECT * FROM hr_pf_CharMode WHERE fk_PK_hr_pf_grademode={0} ORDER BY nStandardGrade DESC",SqlDb.QuotedStr(_Code));
			DataTable table= SqlDb.GetDataTable(cmdText);
			string name;
			LevelRank levelRank;
			foreach(DataRow row in table.Rows){
				name = row["vRankName"].ToString();
				levelRank = new LevelRank(_Code,name);
				levelList.Add(levelRank);
			}
			return levelList;
		}
		/// <summary>
		/// 百分制的评分 转换成 评分方式对应的等级
		/// </summary>
		public override string ToActualScore(float percentScore){
			string actualName = "";
			// Example: Min 0, Max 5 and a percent score of 80 give (80*5 + 0)/100 = 4.
			float actualScore = (percentScore*(Max-Min)+100.0F*Min)/100.0F;
			// No break, so the last matching level in descending standard-grade order wins; 4
			// lying in both [3,4] and [4,5] returns the latter's name. With no match the result is
			// "".
			foreach(LevelRank levelRank in GetLevelRankList()){
				if((actualScore>=levelRank.Min)&&(actualScore<=levelRank.Max))
					actualName = levelRank.Name;
			}
			return actualName;
		}
	}
	#endregion
	
	#region NumMode
	/// <summary>
	/// 数字评分方式
	/// </summary>
	public class NumMode:ScoreMode
	{
		/// <summary>
		/// 构造
		/// </summary>
		/// <param name="mode">方式编码</param>
		public NumMode(string mode):base(mode){
			string cmdText = string.Format("SELECT * FROM hr_pf_NumMode WHERE fk_PK_hr_pf_grademode={0}",SqlDb.QuotedStr(mode));
			SqlDataReader reader = SqlDb.GetDataReader(cmdText);
			if(reader.Read()){
				// Only the first hr_pf_NumMode row for the mode is used.
				_Max = Convert.ToSingle(reader["nMaxValue"]);
				_Min = Convert.ToSingle(reader["nMinValue"]);
				reader.Close();
				return;
			}
			reader.Close();
			throw new Exception("没有找到评分方式["+mode+"]的上限值和下限值");
		}
		/// <summary>
		/// 实际的分数
		/// </summary>
		/// <param name="percentScore">根据数字评分方式的上下限计算得到的分数(2位小数)</param>
		public override string ToActualScore(float percentScore){
			// Example: Min 60, Max 100 and a percent score of 50 give (5000 + 6000)/100 = 80,
			// returned as "80.00". The n2 format also inserts the current culture's group
			// separators.
			float actualScore = (percentScore*(Max-Min)+100.0F*Min)/100.0F;
			actualScore = (float)(Math.Round(actualScore,2));
			return String.Format("{0:n2}",actualScore);
		}
	}
	#endregion
}
