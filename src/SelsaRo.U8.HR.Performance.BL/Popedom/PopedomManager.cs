/*
 * Computes which check objects a user may evaluate in one scale. PopedomManager.GetToken wraps
 * only the user name in a PopedomToken; the table is passed again to GetPopedomInfo. That method
 * joins table details to released check objects and returns one read-only
 * UserDataAccessPopedomItem per distinct row, collected in a CollectionBase-backed list.
 */
using System;
using System.Collections;
using System.Data;
using SelsaRo.U8.HR.Common.DataType;
using SelsaRo.U8.HR.Performance.Web.BL;

namespace SelsaRo.U8.HR.Performance.BL.Popedom
{
	/// <summary>
	/// 权限所属模块
	/// </summary>
	public enum PopedomModules
	{
		/// <summary>
		/// 绩效综合
		/// </summary>
		Integrate
	}

	/// <summary>
	/// 权限来源角色
	/// </summary>
	public enum RoleType
	{
		评价人,
		被评价人
	}

	/// <summary>
	/// 一条数据权限：考评人(DataID)对考评对象(Extend)的评价权
	/// </summary>
	public class UserDataAccessPopedomItem
	{
		private int _DataStatus;
		private string _DataID;
		private RoleType _PopedomSourceRole;
		private string _Extend;

		public UserDataAccessPopedomItem(int dataStatus, string dataID, RoleType role, string extend)
		{
			_DataStatus = dataStatus;
			_DataID = dataID;
			_PopedomSourceRole = role;
			_Extend = extend;
		}

		public int DataStatus
		{
			get { return _DataStatus; }
		}

		public string DataID
		{
			get { return _DataID; }
		}

		public RoleType PopedomSourceRole
		{
			get { return _PopedomSourceRole; }
		}

		public string Extend
		{
			get { return _Extend; }
		}
	}

	/// <summary>
	/// 数据权限集合
	/// </summary>
	public class UserDataAccessCollection : CollectionBase
	{
		public void Add(UserDataAccessPopedomItem item)
		{
			List.Add(item);
		}
	}

	/// <summary>
	/// 权限管理：取得用户在某量表上的权限令牌
	/// </summary>
	public class PopedomManager
	{
		public PopedomToken GetToken(string user, GuidEX tableId)
		{
			return new PopedomToken(user);
		}
	}

	/// <summary>
	/// 用户的权限令牌
	/// </summary>
	public class PopedomToken
	{
		private string _User;

		public PopedomToken(string user)
		{
			_User = user;
		}

		#region GetPopedomInfo 用户在量表中作为考评人的评价权限
		/// <summary>
		/// 量表明细(hr_pf_TableDetail)中该用户为考评人、考评对象已发布的记录；
		/// 本人关系('4')的来源角色为被评价人，其余为评价人。
		/// </summary>
		/// <param name="dataStatus">权限数据状态，4 为已发布可评价</param>
		public UserDataAccessCollection GetPopedomInfo(PopedomModules module, int dataStatus, GuidEX tableId)
		{
			UserDataAccessCollection coll = new UserDataAccessCollection();
			// A detail row matches a check object of the same table by person or by department
			// code. DISTINCT over the four selected columns removes the repeats this OR join can
			// produce. Objects whose bReleaseState is not 1 are excluded.
			string strSql = string.Format("SELECT DISTINCT A.rCheckPerson, A.rCheckRelation, B.rPerson, B.cDepCode FROM hr_pf_TableDetail A INNER JOIN hr_pf_CheckObject B ON A.fk_PK_hr_pf_PfTable=B.fk_PK_hr_pf_PfTable AND (A.rPersonChecked=B.rPerson OR A.cDepCode=B.cDepCode) WHERE A.fk_PK_hr_pf_PfTable={0} AND A.rCheckPerson={1} AND B.bReleaseState=1",
				SqlDb.QuotedStr(tableId.Value), SqlDb.QuotedStr(_User));
			foreach (DataRow row in SqlDb.GetDataTable(strSql).Rows)
			{
				// For department objects, whose person is null or empty, the department code
				// becomes the checkee in Extend.
				string checkee = row["rPerson"] == DBNull.Value || row["rPerson"].ToString() == "" ? row["cDepCode"].ToString() : row["rPerson"].ToString();
				// Only the self relation maps to 被评价人; every other relation code maps to 评价人.
				RoleType role = row["rCheckRelation"].ToString() == RelationType.Self ? RoleType.被评价人 : RoleType.评价人;
				coll.Add(new UserDataAccessPopedomItem(dataStatus, row["rCheckPerson"].ToString(), role, checkee));
			}
			return coll;
		}
		#endregion
	}
}
