/*
 * Maps each checker name to a list of scoring-item indexes. A list is created on a checker's first
 * add, and later adds extend it instead of replacing it.
 */
using System.Collections;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	/// <summary>
	/// CheckerIndexCollection 的摘要说明。
	/// </summary>
	/// <remarks>
	/// 评分状态哈希表的值是指示打分项索引的DataList类实例
	/// 设计思路：Hashtable.Add(key,value),当key存在的时候,覆盖，容易丢失数据
	/// hash.Add(checker,index)value是DataList，当checker存在的时候添加元素index而不是覆盖
	/// </remarks>
	public class CheckerIndexCollection
	{
		#region Add
		/// <summary>
		/// Duplicate indexes for one checker are dropped: Add("c","1"), Add("c","1"), Add("c","2")
		/// leaves c with ["1","2"]. The first index goes into the new list without a check because
		/// the list is empty.
		/// </summary>
		public void Add(string checker,string index)
		{
			if (!hash.ContainsKey(checker))
			{
				DataList indexList = new DataList();
				indexList.Add(index);
				hash.Add(checker,indexList);
			}
			else
			{
				DataList indexList = (DataList)hash[checker];
				indexList.AddUnique(index);
			}	
		}
		#endregion

		#region CheckerList 所有评分人列表属性
		/// <summary>
		/// Returns a fresh copy on each get, in Hashtable key order rather than insertion order;
		/// changing the copy leaves the collection as it is.
		/// </summary>
		public DataList CheckerList
		{
			get
			{
				DataList alChecker = new DataList();
				foreach(string checker in hash.Keys)
				{
					alChecker.Add(checker);
				}
				return alChecker;
			}
		}
		#endregion
	
		#region 打分项索引
		/// <summary>
		/// 打分项索引器，根据评分人获取打分项索引
		/// </summary>
		public DataList this[string checker]
		{
			// An unknown checker gives null, because Hashtable returns null for a missing key.
			get{return (DataList)hash[checker];}
		}
		#endregion

		#region 私有域hash
		/// <summary>
		/// 私有域hash
		/// </summary>
		private Hashtable hash =
			new Hashtable();
		#endregion
	}
}
