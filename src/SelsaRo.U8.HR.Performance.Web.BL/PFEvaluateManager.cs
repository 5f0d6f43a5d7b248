/*
 * Passes save and submit requests straight through to the PFEvaluate entity, which does all the
 * checking and database work.
 */
using System.Data.SqlClient;
using System.EnterpriseServices;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    public class EvaluateManager
    {
        // 保存评价
        [AutoComplete]
        public void Save(PFEvaluate evEntity)
        {
            evEntity.Save();
        }

        // 提交评价
        [AutoComplete]
        public void Submit(PFEvaluate evEntity)
        {
            evEntity.Submit();
         
        }
    }
}
