/*
 * Reads a plan's read-permission settings from hr_pf_ReadPower and turns the bit mask stored for
 * one check relation into a list of codes. The constructor resolves the table id to its plan id
 * once, and GetPermission then queries by that plan.
 */
using System;
using System.Data.SqlClient;
using SelsaRo.U8.HR.Performance.BL;

namespace SelsaRo.U8.HR.Performance.Web.BL 
{
    public class PlanPermission
    {
        private string _TableId;
        private string _PlanId;

        public PlanPermission(string tableId)
        {
            _TableId = tableId;
            PfTable tb = new PfTable(tableId);
            _PlanId = tb.fk_PK_hr_pf_Plan;
        }
        

        public DataList GetPermission(string relation)
        {
            DataList strNum = new DataList();
            int power = 0;
            // Only the first hr_pf_ReadPower row for the plan is read. With no row, or with a
            // value that IsNum rejects, power stays 0 and an empty list comes back.
            string sql = string.Format("SELECT * FROM hr_pf_ReadPower WHERE fk_PK_hr_pf_Plan={0}", SqlDb.QuotedStr(_PlanId));
            SqlDataReader reader = SqlDb.GetDataReader(sql);
            if (reader.Read())
            {
                string columnName="";
                if (relation == RelationType.IndirectSuperior)
                {
                    columnName = "iIndirectSuperiorPwoer";
                }
                if (relation == RelationType.Superior)
                {
                    columnName = "iSuperiorPower";
                }
                if (relation == RelationType.Homopolarity)
                {
                    columnName = "iHomopolarityPower";
                }
                if (relation == RelationType.Self)
                {
                    columnName = "iSelfPower";
                }
                if (relation == RelationType.Junior)
                {
                    columnName = "iJuniorPower";
                }
                if (SqlDb.IsNum(reader[columnName]))
                {
                    power = Convert.ToInt32(reader[columnName]);
                }
            }
            reader.Close();

            // Each set bit adds one code: bit 1 gives "1", 2 gives "2", 4 gives "3", 8 gives "4",
            // 16 gives "5" and 32 gives "0". Example: power 13 (8 + 4 + 1) yields "1", "3" and
            // "4", and bits above 32 are ignored.
            if ((power & 1) > 0)
            {
                strNum.AddUnique("1");
            }
            if ((power & 2) > 0)
            {
                strNum.AddUnique("2");
            }
            if ((power & 4) > 0)
            {
                strNum.AddUnique("3");
            }
            if ((power & 8) > 0)
            {
                strNum.AddUnique("4");
            }
            if ((power & 16) > 0)
            {
                strNum.AddUnique("5");
            }
            if ((power & 32) > 0)
            {
                strNum.AddUnique("0");
            }
            return strNum;
        }

    }
}
