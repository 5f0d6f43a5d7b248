// 用友 U8 HR 框架（UFIDA.U8.HR.Framework）的替身：拼写 SQL 时用到的取值检查，即 SqlDb 的同名方法。
using SelsaRo.U8.HR.Performance.Web.BL;

namespace UFIDA.U8.HR.Framework
{
    public class DataChecker
    {
        public static string QuotedStr(object str)
        {
            return SqlDb.QuotedStr(str);
        }

        public static bool IsNum(object val)
        {
            return SqlDb.IsNum(val);
        }

        public static bool IsBool(object val)
        {
            return SqlDb.IsBool(val);
        }
    }
}
