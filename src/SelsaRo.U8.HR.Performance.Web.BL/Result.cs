/*
 * Computes weighted performance scores and checks whether a checkee is ready to be summed.
 * ResultManager is a serviced component that requires a transaction; its AutoComplete methods pass
 * Save and Sum on to a PFResult, so the transaction commits when they return normally and aborts
 * when they throw. GetCheckeeScore walks each index of a table and weights GetIndexScore's result
 * by the index-category and index weights from GetPower. GetIndexScore in turn sums each checker's
 * grade times that checker's relation and checker weights, also taken from GetPower. CanSum throws
 * on the first unmet condition and returns nothing otherwise.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.EnterpriseServices;

namespace SelsaRo.U8.HR.Performance.Web.BL{
	#region ResultManager
	/// <summary>
	/// 考评分管理（保证原子性）
	/// </summary>
	[Transaction(TransactionOption.Required)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ResultManager : ServicedComponent{

		/// <summary>
		/// 提交考评结果
		/// </summary>
		[AutoComplete()] 
		public void Save(PFResult reEntity, string checkee,string score){
			reEntity.Save(checkee, score);
		}
		/// <summary>
		/// 统计考评结果
		/// </summary>
		[AutoComplete()] 
		public void Sum(PFResult reEntity, string checkee){
			reEntity.Sum(checkee);
		}
	}
	#endregion
	
	#region Score
	/// <summary>
	/// 分数计算
	/// </summary>
	public class Score{
		public Score(){}

		#region 计算方法一
		/// <summary>
		/// 指标被考评对象的绩效得分
		/// </summary>
		public static float GetIndexScore(string tableId, string tableType, string index, string checkee){
			// indexScore starts at 0, so an index with no grade rows scores 0.
			float indexScore = 0, obtainScore;
			string checker, relation;
			string cmdText;
			// A person table filters grades by rPersonChecked; every other table type filters by
			// cDepCode.
			if(tableType==CheckType.PersonCheck){
				cmdText = string.Format("SELECT * FROM hr_pf_EVGrade WHERE fk_PK_hr_pf_PfTable={0} AND fk_PK_hr_pf_Indexes={1} AND rPersonChecked={2}",SqlDb.QuotedStr(tableId),SqlDb.QuotedStr(index),SqlDb.QuotedStr(checkee));
			}else{
				cmdText = string.Format("SELECT * FROM hr_pf_EVGrade WHERE fk_PK_hr_pf_PfTable={0} AND fk_PK_hr_pf_Indexes={1} AND cDepCode={2}",SqlDb.QuotedStr(tableId),SqlDb.QuotedStr(index),SqlDb.QuotedStr(checkee));				
			}

			SqlDataReader reader = SqlDb.GetDataReader(cmdText);
			while(reader.Read()){
				checker = reader["rCheckPerson"].ToString();
				relation= reader["rCheckRelation"].ToString();
				obtainScore = Convert.ToSingle(reader["nStandardValue"]);

				// GetPower runs two queries for every grade row. Only its relation and checker
				// weights are used here.
				Power power = GetPower(tableId,tableType,index,checkee,relation,checker);		
				// Example: rows (relation 0.6, checker 0.5, grade 80) and (0.4, 1, 90) give 24 +
				// 36 = 60.
				indexScore += power.relationPower * power.checkerPower * obtainScore;
			}
			reader.Close();
			// Rounds to two decimals per index. GetCheckeeScore then sums these rounded values and
			// rounds again.
			indexScore = (float)(Math.Round(indexScore,2));
			return indexScore;
		}
		/// <summary>
		/// 被考评对象绩效得分
		/// </summary>
		public static float GetCheckeeScore(string tableId, string tableType, string checkee){
			float totalScore=0,indexScore;
			string cmdText;
			string index;
			cmdText = string.Format("SELECT * FROM hr_pf_TableIndex WHERE fk_PK_hr_pf_PfTable={0}",SqlDb.QuotedStr(tableId));
			
			SqlDataReader reader = SqlDb.GetDataReader(cmdText);
			while(reader.Read()){
				index = reader["rStandard"].ToString();
				// Empty checkee, relation and checker are passed because only TopIndexPower and
				// indexPower, which come from the first query, are used from the result.
				Power power	= GetPower(tableId,tableType,index,"","","");
				indexScore = GetIndexScore(tableId,tableType,index,checkee);
				// Example: category weight 0.3, index weight 0.5 and index score 60 add 9 to the
				// total.
				totalScore+= power.TopIndexPower*power.indexPower*indexScore;
			}
			reader.Close();
			totalScore = (float)(Math.Round(totalScore,2));
			return totalScore;
		}
		/// <summary>
		/// GetCheckeeScore Excel 适用
		/// </summary>
		public float GetCheckeeScoreForVB(string tableId, string tableType, string checkee){
			// Exposes the static GetCheckeeScore as an instance member and adds no logic of its
			// own.
			return GetCheckeeScore(tableId,tableType,checkee);
		}
		#endregion
		/// <summary>
		/// 根据量表编号，指标编号，被考评人员，考评人员，评考关系 获得权重
		/// </summary>
		public static Power GetPower(string tableId,string tableType,string index,string checkee,string relation,string checker){
			// If no hr_pf_TableDetail row matches, relationPower and checkerPower keep whatever
			// values a new Power holds.
			Power power = new Power();
			string cmdText;
			cmdText = string.Format("SELECT * FROM hr_v_pf_TIndex2 WHERE fk_PK_hr_pf_PfTable={0} AND rStandard={1}",SqlDb.QuotedStr(tableId),SqlDb.QuotedStr(index));
			SqlDataReader reader = SqlDb.GetDataReader(cmdText);
			if(reader.Read()){
				// Only the first view row is used, and both weights must be numeric before either
				// is converted.
				if(!SqlDb.IsNum(reader["nTopStardardPower"]))
					throw new Exception("在量表["+tableId+"]中指标类["+reader["rTopStandard"]+"]的权重定义不合法!");
				if(!SqlDb.IsNum(reader["nStandardPower"]))
					throw new Exception("在量表["+tableId+"]中指标["+index+"]的权重定义不合法!");
				power.TopIndexPower = Convert.ToSingle(reader["nTopStardardPower"]);
				power.indexPower	= Convert.ToSingle(reader["nStandardPower"]);
				// Closed on both branches, including before the throw, because the second query
				// follows.
				reader.Close();
			}else{
				reader.Close();
				throw new Exception("在量表["+tableId+"]中未找到指标["+index+"]");
			}
			SqlDataReader reader2;
			if(tableType==CheckType.PersonCheck){
				cmdText = string.Format("SELECT * FROM hr_pf_TableDetail WHERE fk_PK_hr_pf_PfTable={0} AND fk_PK_hr_pf_Indexes={1} AND rPersonChecked={2} AND rCheckRelation={3} AND rCheckPerson={4}",SqlDb.QuotedStr(tableId),SqlDb.QuotedStr(index),SqlDb.QuotedStr(checkee),SqlDb.QuotedStr(relation),SqlDb.QuotedStr(checker));
			}else{
				cmdText = string.Format("SELECT * FROM hr_pf_TableDetail WHERE fk_PK_hr_pf_PfTable={0} AND fk_PK_hr_pf_Indexes={1} AND cDepCode={2} AND rCheckRelation={3} AND rCheckPerson={4}",SqlDb.QuotedStr(tableId),SqlDb.QuotedStr(index),SqlDb.QuotedStr(checkee),SqlDb.QuotedStr(relation),SqlDb.QuotedStr(checker));				
			}
			reader2 = SqlDb.GetDataReader(cmdText);
			// Only the first detail row is read for the relation and checker weights.
			if(reader2.Read()){
				power.relationPower = Convert.ToSingle(reader2["nCheckRelationPower"]);
				power.checkerPower	= Convert.ToSingle(reader2["nCheckPersonPower"]);
			}
			reader2.Close();
			return power;
		}

		/// <summary>
		/// 被考评对象判断是否符合统计条件
		/// </summary>
		public static void CanSum(string tableId, string tableType, string checkee){
			string  cmdText;
			string  checkers="";
			SelsaRo.U8.HR.Common.DataType.BoolEx submitState = new SelsaRo.U8.HR.Common.DataType.BoolEx();

			// CheckObject supplies the object name and the release and audit flags. A false
			// release state stops the method before any submissions are read.
			CheckObject checkObject = new CheckObject(tableId,tableType,checkee);
			if(!checkObject.bReleaseState)	throw new Exception("还没有为考评对象【"+checkObject.ObjectName+"】指定考评人");	
			if(tableType==CheckType.PersonCheck){
				cmdText = string.Format("SELECT rCheckPerson,bSubmitState FROM hr_pf_WordScore WHERE fk_PK_hr_pf_PfTable={0} AND cPsn_Num={1}",SqlDb.QuotedStr(tableId),SqlDb.QuotedStr(checkee));
			}else{
				cmdText = string.Format("SELECT rCheckPerson,bSubmitState FROM hr_pf_WordScore WHERE fk_PK_hr_pf_PfTable={0} AND cDepCode={1}",SqlDb.QuotedStr(tableId),SqlDb.QuotedStr(checkee));
			}
			SqlDataReader reader = SqlDb.GetDataReader(cmdText);
			while(reader.Read()){
				// A Person is loaded for every row, but its Name is only used for checkers who
				// have not submitted.
				Person person = new Person(reader["rCheckPerson"].ToString());
				submitState.Value = reader["bSubmitState"].ToString();
				// A row counts as unsubmitted when BoolEx reports null or its text equals False
				// ignoring case; any other text counts as submitted.
				if(submitState.IsNull || submitState.Value.ToUpper()==false.ToString().ToUpper()){
					checkers+=person.Name+",";
				}
			}
			// Drops the trailing comma, e.g. "A,B," becomes "A,B".
			if(checkers.Length>0)	checkers = checkers.Substring(0,checkers.Length-1);
			if(checkers!=""){
				reader.Close();
				throw new Exception("考评对象【"+checkObject.ObjectName+"】的考评人【"+checkers+"】还没有提交考评结果");
			}
			reader.Close();

			// Audit state is checked last, so missing submissions are reported ahead of an
			// already-audited result.
			if(checkObject.bAuditState)
				throw new Exception("考评对象【"+checkObject.ObjectName+"】的考评结果已审核!");
		}
	}
	#endregion
}
