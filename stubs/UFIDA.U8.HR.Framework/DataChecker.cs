// 用友 U8 HR 框架（UFIDA.U8.HR.Framework）的替身：拼写 SQL 时用到的取值检查，与 SqlDb 的同名方法一致。
namespace UFIDA.U8.HR.Framework
{
    public class DataChecker
    {
        public static string QuotedStr(object str)
        {
            return str == null ? "''" : "'" + str.ToString().Replace("'", "''") + "'";
        }

        public static bool IsNum(object val)
        {
            try
            {
                System.Convert.ToSingle(val);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool IsBool(object val)
        {
            try
            {
                System.Convert.ToBoolean(val);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
