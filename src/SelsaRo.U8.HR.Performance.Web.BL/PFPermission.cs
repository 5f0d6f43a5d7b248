/*
 * Holds static permission checks and AllocateAuth. The four Can* methods return fixed values
 * whatever the arguments: true for summing, checking and modifying, false for self-evaluation.
 * AllocateAuth collects the checker codes for a checkee and passes them to
 * PerformancePlanManager.AllocateAuth.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Web;
using SelsaRo.U8.HR.Performance.BL;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	public class Permission
	{
        public Permission()
        {
        }

        // 判断是否可以进行分数汇总
        public static bool CanSumPFResult(string tableId, string tableType, string checkee, string user)
        {
            return true;
        }

        // 判断是否可以评价
        public static bool CanCheckPFResult(string tableId, string tableType, string checkee, string user)
        {
            return true;
        }

        // 判断是否可以修改评分结果
        public static bool CanModifyPFResult(string tableId, string tableType, string checkee, string user)
        {
            return true;
        }

        // 判断员工是否可以对自己进行评价
        public static bool CanEvaluateSelf(string tableId, string user)
        {
            return false;
        }

        // 分配权限
        public static void AllocateAuth(string accId, string year, string tableId, string tableType, string checkee)
        {
            
                PerformancePlanManager man = new PerformancePlanManager();

                // 指标评价者
                string checkerIdList = "";
                // The codes are joined with commas and the trailing comma is removed. For example,
                // checkers 001 and 002 give "001,002", and no checkers give an empty string.
                ArrayList checkers = Checker.GetCheckerList(tableId, tableType, checkee);
                foreach (Person checker in checkers)
                {
                    checkerIdList += checker.Code + ",";
                }
                if (checkerIdList.Length > 0)
                {
                    checkerIdList = checkerIdList.Substring(0, checkerIdList.Length - 1);
                }

                string message = "";
                // The third argument is null and the flag is false. Any non-empty message returned
                // by ref is treated as failure and thrown as an Exception.
                man.AllocateAuth(accId, year, null, checkerIdList, false, ref message);
                if (message != "")
                {
                    throw new Exception(message);
                }
        }
    }
}
