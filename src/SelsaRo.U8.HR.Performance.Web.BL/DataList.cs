/*
 * A StringCollection that adds a no-duplicate add and a formatter that writes the strings as a
 * comma-separated list of SQL string literals.
 */
using System;
using System.Collections.Specialized;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	/// <summary>
	/// DataList 的摘要说明。
	/// </summary>
	public class DataList :StringCollection
	{
		public void AddUnique(string value)
		{
			if(!base.Contains(value))
			{
				base.Add(value);
			}
		}
		/// <summary>
		/// ["a","O'Neil"] gives 'a','O''Neil'. The trailing comma is cut off, and an empty list
		/// gives '' so the result always has content.
		/// </summary>
		public string ToStringForSql()
		{
			string result = "";
			foreach (string s in this)
			{
				result = result + "'" + s.Replace("'", "''") + "',";
			}
			if (result.Length > 0)
			{
				result = result.Substring(0, result.Length - 1);
			}
			if (result == "")
			{
				result = "''";
			}
			return result;			
		}
	}
}
