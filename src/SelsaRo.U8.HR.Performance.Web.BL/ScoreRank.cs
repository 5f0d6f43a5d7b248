/*
 * Holds one score together with its grading mode, plus the factories that choose the mode and the
 * score type. A ScoreRank keeps the raw ActualScore text and a StandardScore on the mode's scale.
 * LevelRank looks a level up by name to get its bounds and standard grade, and NumRank parses the
 * number directly. Both factories read rGradeModeType from hr_pf_GradeMode and build the numeric
 * variant for "1" and the level variant for any other value. A table's mode is found through its
 * plan, while an index's mode is found through its detail row and then its table index row.
 */
using System;
using System.Data.SqlClient;

namespace SelsaRo.U8.HR.Performance.Web.BL{
	#region ScoreRank
	/// <summary>
	/// 评分(其值、评分方式)
	/// </summary>
	public abstract class  ScoreRank{
		protected string _ScoreModeCode;//评分方式编码
		protected ScoreMode _ScoreMode;	//评分方式
		/// <summary>
		/// For LevelRank this is the level's nStandardGrade; for NumRank it is the parsed score.
		/// </summary>
		protected float _StandardScore;	//标准分(根据评分方式统一计算成标准分)
		protected string _ActualScore;	//实际分(根据评分方式实际得到的分数)
		/// <summary>
		/// 实际分
		/// </summary>
		public string ActualScore{
			get{return _ActualScore;}
			set{_ActualScore=value;}
		}
		/// <summary>
		/// 标准分
		/// </summary>
		public float StandardScore{
			get{return _StandardScore;}
			set{_StandardScore=value;}
		}
		/// <summary>
		/// 评分方式
		/// </summary>
		public ScoreMode ScoreMode{
			get{return _ScoreMode;}
			set{_ScoreMode=value;}
		}
		/// <summary>
		/// 评分方式编码
		/// </summary>
		public string ScoreModeCode{
			get{return _ScoreModeCode;}
			set{_ScoreModeCode=value;}
		}
		/// <summary>
		/// 根据评分方式上下限计算得到相应的百分制分
		/// </summary>
		public float ToPercentScore(){
			// Inverse of ToActualScore's linear map. Example: Min 0, Max 5 and StandardScore 4
			// give 80. When Max equals Min the float division yields infinity or NaN rather than
			// an exception.
			float percentScore = 100.0F*(StandardScore-this.ScoreMode.Min)/(this.ScoreMode.Max-this.ScoreMode.Min);
			return percentScore;
		}
	}
	#endregion
	#region LevelRank
	/// <summary>
	/// 等级
	/// </summary>
	public class LevelRank:ScoreRank{ 
		private float _Min;		//下限
		private float _Max;		//上限
		private string _Code;	//编码
		private string _Name;	//名称
		/// <summary>
		/// 下限
		/// </summary>
		public float Min{
			get{return _Min;}
		}
		/// <summary>
		/// 上限
		/// </summary>
		public float Max{
			get{return _Max;}
		}
		/// <summary>
		/// 编码
		/// </summary>
		public string Code{
			get{return _Code;}
		}
		/// <summary>
		/// 名称
		/// </summary>
		public string Name{
			get{return _Name;}
		}
		/// <summary>
		/// 构造
		/// </summary>
		/// <param name="mode">方式编码</param>
		/// <param name="score">分 为名称</param>
		public LevelRank(string mode,string score){
			// Sets the protected fields directly. Building the LevelMode first runs its own
			// grade-mode and level queries.
			_ScoreModeCode = mode;
			_ScoreMode = new LevelMode(mode);
			_ActualScore = score;
			// The level is looked up by name rather than code; only the first matching row is
			// used.
			string cmdText = string.Format("SELECT * FROM hr_pf_CharMode WHERE fk_PK_hr_pf_grademode={0} AND vRankName={1}",SqlDb.QuotedStr(mode),SqlDb.QuotedStr(score));
			
			SqlDataReader reader = SqlDb.GetDataReader(cmdText);
			if(reader.Read()){
				_Code = reader["vRankCode"].ToString();
				_Name = reader["vRankName"].ToString();
				_Min = Convert.ToSingle(reader["nLowerGrade"]);
				_Max = Convert.ToSingle(reader["nUpperGrade"]);
				// The standard grade, not the name, is what ToPercentScore works from.
				StandardScore = Convert.ToSingle(reader["nStandardGrade"]);
				reader.Close();
				return;
			}
			reader.Close();
			throw new Exception("评分方式中没有找到对应的等级");
		}
	}
	#endregion
	#region NumRank
	/// <summary>
	/// 数字
	/// </summary>
	public class NumRank:ScoreRank{
		/// <summary>
		/// 构造
		/// </summary>
		/// <param name="mode">方式</param>
		/// <param name="score">分 为数字</param>
		public NumRank(string mode,string score){
			ScoreModeCode = mode;
			// The NumMode constructor throws when the mode has no hr_pf_NumMode row, before the
			// score itself is checked.
			ScoreMode = new NumMode(mode);
			ActualScore = score;
			// ActualScore is already stored when a non-numeric score throws here.
			if(SqlDb.IsNum(score)){
				StandardScore = Convert.ToSingle(score);
				return;
			}
			throw new Exception(score+"不是有效数值!");
		}

	}
	#endregion

	#region ScoreModeFactory
	/// <summary>
	/// 评分方式工厂
	/// </summary>
	public class ScoreModeFactory{
		/// <summary>
		/// 获得对应量表的评分方式对像
		/// </summary>
		/// <returns>ScoreMode</returns>
		public static ScoreMode GetScoreModeByMode(string mode){
			string cmdText = string.Format("SELECT * FROM hr_pf_GradeMode WHERE PK_hr_pf_grademode={0}",SqlDb.QuotedStr(mode));	
			SqlDataReader reader = SqlDb.GetDataReader(cmdText);
			if(reader.Read()){
				string rGradeModeType = reader["rGradeModeType"].ToString();
				reader.Close();
				// The reader is closed before the chosen constructor runs its own queries. A type
				// of "1" gives NumMode; any other value, including empty, gives LevelMode.
				if(rGradeModeType=="1") return new NumMode(mode);
				else					return new LevelMode(mode);
			}
			reader.Close();
			throw new Exception("没有找到评分方式["+mode+"]!");
		}
		/// <summary>
		/// 获得对于量表的评分方式
		/// </summary>
		/// <param name="tableId">量表编码</param>
		public static ScoreMode GetScoreMode(string tableId){
			// Resolves the mode through table, then plan, then the plan's rGradeMode. A null or
			// empty link at either step throws.
			PfTable table = new PfTable(tableId);
			string	fk_PK_hr_pf_Plan = table.fk_PK_hr_pf_Plan;
			if(fk_PK_hr_pf_Plan==null||fk_PK_hr_pf_Plan=="")
				throw new Exception("没有找到量表所属的计划!");
			PfPlan plan = new PfPlan(fk_PK_hr_pf_Plan);
			if(plan.rGradeMode==null||plan.rGradeMode=="")
				throw new Exception("计划["+plan.vPlanName+"]没有设置评分方式!");
			ScoreMode scoreMode = GetScoreModeByMode(plan.rGradeMode);
			return scoreMode;
		}
		/// <summary>
		/// 获得对于量表的评分方式,根据 量表 类型 指标和被考评人员来找评分方式
		/// </summary>
		/// <param name="tableId">量表编码</param>
		/// <param name="tableType">量表类型</param>
		/// <param name="index">指标编码</param>
		/// <param name="checkee">被考人评</param>
		public static ScoreMode GetScoreMode(string tableId,string tableType, string index, string checkee){
			string cmdText="";
			// Person tables match on rPersonChecked; other table types match on cDepCode.
			if(tableType==CheckType.PersonCheck){
				cmdText = string.Format("SELECT * FROM hr_pf_TableDetail WHERE fk_PK_hr_pf_PfTable={0} AND fk_PK_hr_pf_Indexes={1} AND rPersonChecked={2}",SqlDb.QuotedStr(tableId),SqlDb.QuotedStr(index),SqlDb.QuotedStr(checkee));
			}else{
				cmdText = string.Format("SELECT * FROM hr_pf_TableDetail WHERE fk_PK_hr_pf_PfTable={0} AND fk_PK_hr_pf_Indexes={1} AND cDepCode={2}",SqlDb.QuotedStr(tableId),SqlDb.QuotedStr(index),SqlDb.QuotedStr(checkee));			
			}
			string mode = "";
			SqlDataReader reader = SqlDb.GetDataReader(cmdText);
			if(reader.Read()){
				// Only the first detail row's mode is taken. An empty value falls through to the
				// table-index lookup below.
				mode = reader["fk_PK_hr_pf_GradeMode"].ToString();
			}
			reader.Close();
			// Falls back to the index's rGradeMode in hr_pf_TableIndex when no detail row gives a
			// mode.
			if(mode==""){
				cmdText = string.Format("SELECT * FROM hr_pf_TableIndex WHERE fk_PK_hr_pf_PfTable={0} AND rStandard={1}",SqlDb.QuotedStr(tableId),SqlDb.QuotedStr(index));
				reader = SqlDb.GetDataReader(cmdText);
				if(reader.Read()){
					mode = reader["rGradeMode"].ToString();
				}
				reader.Close();			
			}
			// Throws only when both lookups leave the mode empty.
			if(mode=="")
				throw new Exception("量表"+tableId+"指标"+index+"的评分方式不存在!");
			ScoreMode scoreMode = GetScoreModeByMode(mode);
			return scoreMode;
		}
	}
	#endregion

	#region ScoreRankFactory
	/// <summary>
	/// 评分(其值、评分方式)工厂
	/// </summary>
	public class ScoreRankFactory{
		/// <summary>
		/// 量表指标评分处理类工厂
		/// </summary>
		/// <param name="mode">评分方式编码</param>
		/// <param name="score">指标得分</param>
		public static ScoreRank GetScoreRankByMode(string mode,string score){
			string cmdText = string.Format("SELECT * FROM hr_pf_GradeMode WHERE PK_hr_pf_grademode={0}",SqlDb.QuotedStr(mode));	
			SqlDataReader reader = SqlDb.GetDataReader(cmdText);
			if(reader.Read()){
				string rGradeModeType = reader["rGradeModeType"].ToString();
				reader.Close();
				if(rGradeModeType=="1") return new NumRank(mode,score);
				else					return new LevelRank(mode,score);
			}
			reader.Close();
			throw new Exception("没有找到评分方式["+mode+"]!");
		}
		/// <summary>
		/// 与量表评分方式无有关 得到量表指标评分标准编号
		/// </summary>
		/// <param name="tableId">量表编码</param>
		public static ScoreRank GetScoreRank(string tableId,string score){
			// Uses the plan-level grading mode regardless of which index the score belongs to.
			PfTable table = new PfTable(tableId);
			string	fk_PK_hr_pf_Plan = table.fk_PK_hr_pf_Plan;
			if(fk_PK_hr_pf_Plan==null||fk_PK_hr_pf_Plan=="")
				throw new Exception("没有找到量表所属的计划!");
			PfPlan plan = new PfPlan(fk_PK_hr_pf_Plan);
			if(plan.rGradeMode==null||plan.rGradeMode=="")
				throw new Exception("计划["+plan.vPlanName+"]没有设置评分方式!");
			ScoreRank scoreRank = GetScoreRankByMode(plan.rGradeMode,score);
			return scoreRank;			
		}
		/// <summary>
		/// 与量表评分方式有关 得到量表指标评分标准等级 或 数字得分
		/// </summary>
		/// <param name="tableId">量表编码</param>
		/// <param name="tableType">量表类型</param>
		/// <param name="index">指标编码</param>
		/// <param name="checkee">被考评人员</param>
		/// <param name="score">得分</param>
		public static ScoreRank GetScoreRank(string tableId,string tableType, string index, string checkee,string score){
			// Resolves the index-specific mode first. GetScoreRankByMode then reads the same
			// hr_pf_GradeMode row again to pick the score type.
			ScoreMode scoreMode = ScoreModeFactory.GetScoreMode(tableId,tableType,index,checkee);
			ScoreRank scoreRank = GetScoreRankByMode(scoreMode.Code,score);
			return scoreRank;
		}
	}
	#endregion
}
