/*
 * Reads evaluation relations and their weights from the database. The constructor loads one
 * relation's name by code from hr_ct406. GetRelationsUsered and GetPower both read the first
 * hr_pf_TableIndex row for a table and index, which carries five relation weight columns.
 * GetRelationsUsered builds a Relation for each column that holds a number. GetPower returns the
 * weight for one relation code, or throws when the row, the relation or a numeric weight is
 * missing.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

namespace SelsaRo.U8.HR.Performance.Web.BL{
	/// <summary>
	/// 考评关系
	/// </summary>
	public class Relation{
		private string _Code, _Name;  //编码、名称

		/// <summary>
		/// 编码
		/// </summary>
		public string Code{
			get {return this._Code;}
			set {this._Code=value;}
		}

		/// <summary>
		/// 名称
		/// </summary>
		public string Name{
			get {return this._Name;}
			set {this._Name=value;}
		}

		/// <summary>
		/// Leaves Code and Name null; the caller fills them through the properties.
		/// </summary>
		public Relation(){}

		/// <summary>
		/// 构造
		/// </summary>
		/// <param name="code">编码</param>
		public Relation(string code){
			// Code is stored only when a row is found, so an unknown code leaves both Code and
			// Name null instead of throwing.
			string cmdText = string.Format("SELECT * FROM hr_ct406 WHERE ccodeid={0}",SqlDb.QuotedStr(code));	
			SqlDataReader reader = SqlDb.GetDataReader(cmdText);
			if(reader.Read()){
				this._Code = code;
				this._Name = reader["vsimplename"].ToString();
			}
			reader.Close();
		}

		/// <summary>
		/// 获得被设置为权重的关系
		/// </summary>
		public static ArrayList GetRelationsUsered(string tableId,string index){
			ArrayList relationList = new ArrayList();
			
			string cmdText = string.Format("SELECT * FROM hr_pf_TableIndex WHERE fk_PK_hr_pf_PfTable={0} AND rStandard={1}",SqlDb.QuotedStr(tableId),SqlDb.QuotedStr(index));
			SqlDataReader reader = SqlDb.GetDataReader(cmdText);
			// Only the first matching row is read; with no row the returned list is empty.
			if(reader.Read()){
				// The order of these checks fixes the list order: indirect superior, superior,
				// homopolarity, self, junior. Each new Relation runs its own query against
				// hr_ct406.
				if(SqlDb.IsNum(reader["nIndirectSupPower"])) relationList.Add(new Relation(RelationType.IndirectSuperior));
				if(SqlDb.IsNum(reader["nSuperiorPower"])) 	 relationList.Add(new Relation(RelationType.Superior));
				if(SqlDb.IsNum(reader["nHomopolarityPower"]))relationList.Add(new Relation(RelationType.Homopolarity));
				if(SqlDb.IsNum(reader["nSelfPower"]))		 relationList.Add(new Relation(RelationType.Self));
				if(SqlDb.IsNum(reader["nJuniorPower"])) 	 relationList.Add(new Relation(RelationType.Junior));
			}
			reader.Close();
			return relationList;
		}
		/// <summary>
		/// 获得对应权重
		/// </summary>
		/// <param name="tableId">量表编号</param>
		/// <param name="index">指标编号</param>
		/// <param name="relation">考评关系编码</param>
		public static float GetPower(string tableId, string index, string relation){
			// Declared outside the try so the finally block can close it when a query, lookup or
			// conversion throws.
			SqlDataReader reader = null;
			string cmdText;
			float power;
			try{
				cmdText = string.Format("SELECT * FROM hr_pf_TableIndex WHERE fk_PK_hr_pf_PfTable={0} AND rStandard={1}",SqlDb.QuotedStr(tableId),SqlDb.QuotedStr(index));
				reader = SqlDb.GetDataReader(cmdText);
				if(reader.Read()){
					// The relation code is compared by string equality against the RelationType
					// constants; a code matching none of them throws.
					if(relation==RelationType.IndirectSuperior){
						if(SqlDb.IsNum(reader["nIndirectSupPower"]))	power= Convert.ToSingle(reader["nIndirectSupPower"]);
						else throw new Exception("考评关系【"+relation+"】没有权重");
					}else if(relation==RelationType.Superior){
						if(SqlDb.IsNum(reader["nSuperiorPower"]))		power= Convert.ToSingle(reader["nSuperiorPower"]);
						else throw new Exception("考评关系【"+relation+"】没有权重");
					}else if(relation==RelationType.Homopolarity){
						if(SqlDb.IsNum(reader["nHomopolarityPower"]))	power= Convert.ToSingle(reader["nHomopolarityPower"]);
						else throw new Exception("考评关系【"+relation+"】没有权重");
					}else if(relation==RelationType.Self){
						if(SqlDb.IsNum(reader["nSelfPower"]))			power= Convert.ToSingle(reader["nSelfPower"]);
						else throw new Exception("考评关系【"+relation+"】没有权重");
					}else if(relation==RelationType.Junior){
						if(SqlDb.IsNum(reader["nJuniorPower"]))			power= Convert.ToSingle(reader["nJuniorPower"]);
						else throw new Exception("考评关系【"+relation+"】没有权重");
					}else{
						throw new Exception("考评关系【"+relation+"】不存在");
					}
				}else{
					throw new Exception("量表【"+tableId+"】不存在指标【"+index+"】");
				}
			}finally{
				if(reader!=null) reader.Close();
			}
			// Every path that does not throw assigns power, which is what lets this return
			// compile.
			return power;
		}
	}
}
