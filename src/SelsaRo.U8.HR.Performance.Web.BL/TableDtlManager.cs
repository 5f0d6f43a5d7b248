/*
 * Passes a PFTableDetail to its own Save or Submit; AutoComplete asks COM+ to commit on normal
 * return and abort when the method throws.
 */
using System.Collections;
using System.Data.SqlClient;
using System.EnterpriseServices;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    public class TableDtlManager
    {
        [AutoComplete]
        public void Save(PFTableDetail tdEntity)
        {
            tdEntity.Save();
        }

        [AutoComplete]
        public void Submit(PFTableDetail tdEntity, ArrayList checkList, string accId, string year)
        {
            tdEntity.Submit(checkList, accId, year);
        }
    }
}
