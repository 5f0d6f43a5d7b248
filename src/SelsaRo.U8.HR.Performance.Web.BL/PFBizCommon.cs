/*
 * Declares an abstract BizBase for mail. Each subclass supplies the title, the body and the list
 * of persons for a table, a table type and given checkees.
 */
using System.Collections;
using System.Data.SqlClient;
using UFIDA.U8.HR.Framework;
using UFIDA.U8.HR.Framework.Biz;
using UFIDA.U8.HR.Framework.DbAccess;


namespace SelsaRo.U8.HR.Performance.Web.BL
{
    /// <summary>
    /// 邮件业务基类
    /// </summary>
    public abstract class PFBizMail : BizBase
    {
        public abstract string GetMailTitle(string tableId, string tableType, string param1);
        public abstract string GetMailContent(string tableId, string tableType, string param1, string param2);
        public abstract ArrayList GetPersons(string tableId, string tableType, DataList checkees, string param1, string param2);
    }
}
