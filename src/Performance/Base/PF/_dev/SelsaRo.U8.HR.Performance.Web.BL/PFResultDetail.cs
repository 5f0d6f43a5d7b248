namespace SelsaRo.U8.HR.Performance.Web.BL
{
    using System.Data;
    using System.Data.SqlClient;

    public class PFResultDetail
    {
        public static DataTable GetResultDetail(string tableId, string tableType, string checkee)
        {
            string sql;
            if (tableType == "1")
            {
                sql = string.Format("SELECT * FROM hr_v_pf_EvGrade WHERE fk_PK_hr_pf_PfTable={0} AND rPersonChecked={1} ORDER BY fk_PK_hr_pf_Indexes", SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(checkee));
            }
            else
            {
                sql = string.Format("SELECT * FROM hr_v_pf_EvGrade WHERE fk_PK_hr_pf_PfTable={0} AND rDptChecked={1} ORDER BY fk_PK_hr_pf_Indexes", SqlDb.QuotedStr(tableId), SqlDb.QuotedStr(checkee));
            }
            DataTable dataTable = SqlDb.GetDataTable(sql);
            return dataTable;
        }
    }
}
