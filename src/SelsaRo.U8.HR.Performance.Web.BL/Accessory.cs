/*
 * Stores and reads file attachments in the hr_bd_affixman table, where each row belongs to a
 * record through three keys: a sub id, a module id (kept in vaffixfiletype) and a record id (kept
 * in vaffixfilerescode). Add inserts a row under a fresh GUID key. GetAttachedFiles lists one
 * record's attachments without their bytes, and GetAttachedFile then loads a single row in full by
 * that key. The two Delete overloads remove rows either by key or by the same three-key triple,
 * and every value is passed through SqlDb.QuotedStr before it is placed in the SQL text.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	/// <summary>
	/// 附件管理
	/// </summary>
	public class Accessory
	{
		#region Delete(保留)
		public static bool DeleteAttachedFile(string tableId, string tableType, System.Collections.Specialized.StringCollection checkees)
		{
			return true;
		}
		#endregion

		#region 删除附件
		public static void Delete(string key)
		{
			string strSql = string.Format("DELETE FROM hr_bd_affixman WHERE PK_hr_bd_affixman={0}",
				SqlDb.QuotedStr(key));
			SqlDb.Exec(strSql);
		}
		/// <summary>
		/// Removes every attachment of one record in a single statement, so the caller does not
		/// need the individual keys.
		/// </summary>
		public static void Delete(string subId, string moduleId, string recordId)
		{
			string strSql = string.Format("DELETE FROM hr_bd_affixman WHERE vsub_id={0} AND vaffixfiletype={1} AND vaffixfilerescode={2}",
				SqlDb.QuotedStr(subId),
				SqlDb.QuotedStr(moduleId),
				SqlDb.QuotedStr(recordId));
			SqlDb.Exec(strSql);
		}
		#endregion

		#region 添加附件
		public static void Add(AttachedFile attachedFile)
		{
			// A new GUID is made on each call, so adding the same file twice gives two rows. The
			// extension column takes Path.GetExtension of the name: "plan.docx" gives ".docx", and
			// a name without a dot gives an empty string.
			string strSql = "INSERT INTO hr_bd_affixman (PK_hr_bd_affixman, vsub_id, vaffixfiletype, vaffixfilerescode, vaffixfilename, maffixfilecontentqpb, vaffixfileDescrib, maffixfilecontent) VALUES (" +
				SqlDb.QuotedStr(Guid.NewGuid()) + "," +
				SqlDb.QuotedStr(attachedFile.SubId) + "," +
				SqlDb.QuotedStr(attachedFile.ModuleId) + "," +
				SqlDb.QuotedStr(attachedFile.RecordId) + "," +
				SqlDb.QuotedStr(attachedFile.FileName) + "," +
				SqlDb.QuotedStr(Path.GetExtension(attachedFile.FileName)) + "," +
				SqlDb.QuotedStr(attachedFile.Description) + ",@content )";

			SqlCommand cmd = new SqlCommand();
			cmd.CommandText = strSql;
			// The file bytes go in as a typed Image parameter rather than being spliced into the
			// statement text.
			SqlParameter p = new SqlParameter("@content", SqlDbType.Image);
			p.Value = attachedFile.Content;
			cmd.Parameters.Add(p);
			SqlDb.Exec(cmd);
		}
		#endregion

		#region 附件列表
		/// <summary>
		/// Returns only the key, file name and description; pass the PK_hr_bd_affixman value to
		/// GetAttachedFile to get the bytes.
		/// </summary>
		public static DataTable GetAttachedFiles(string subId, string moduleId, string recordId)
		{
			//从文件表里面检索附件
			string strSql = string.Format("SELECT PK_hr_bd_affixman, vaffixfilename, vaffixfileDescrib FROM hr_bd_affixman WHERE vsub_id={0} AND vaffixfiletype={1} AND vaffixfilerescode={2}",
				SqlDb.QuotedStr(subId),
				SqlDb.QuotedStr(moduleId),
				SqlDb.QuotedStr(recordId));
			DataTable table = SqlDb.GetDataTable(strSql);
            return table;
		}
		#endregion

		#region 附件
		public static AttachedFile GetAttachedFile(string key)
		{
			AttachedFile result = new AttachedFile();
			string strSql = string.Format("SELECT * FROM hr_bd_affixman where PK_hr_bd_affixman={0}",
				SqlDb.QuotedStr(key));
			SqlDataReader dr = SqlDb.GetDataReader(strSql);
			// If no row matches the key, the caller gets an AttachedFile with its default, unset
			// fields rather than null.
			if (dr.Read())
			{
				result.Content = (byte[])dr["maffixfilecontent"];
				result.FileName = dr["vaffixfilename"].ToString();
				result.Description = dr["vaffixfileDescrib"].ToString();
				result.RecordId = dr["vaffixfilerescode"].ToString();
				result.ModuleId = dr["vaffixfiletype"].ToString();
				result.SubId = dr["vsub_id"].ToString();
			}
			dr.Close();
			return result;
		}
		#endregion
	}
}
