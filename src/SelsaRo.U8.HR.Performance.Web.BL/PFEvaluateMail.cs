/*
 * Supplies the performance evaluation notice for the PFBizMail mail flow by overriding its title,
 * body and recipient hooks. Title and body are built from the PfTable loaded by table id. The
 * recipients are the assessors found through the word-score records passed in as checkees.
 */
using System;
using System.Collections;
using UFIDA.U8.HR.Framework.DbAccess;
using System.Data;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    /// <summary>
    /// 绩效考评的功能类
    /// </summary>
    public class PFEvaluateMail : PFBizMail
    {
        public override string GetMailTitle(string tableId, string tableType, string param1)
        {
            // Loading PfTable with the current UserSession gives the plan name and measure table
            // name used in the title.
            PfTable objPfTable = new PfTable(tableId, UserSession);

            string strMailTitle = string.Format("绩效考评通知－－{0}/{1}", objPfTable.Plan.vPlanName, objPfTable.vMeasureTableName);

            return strMailTitle;
        }

        public override string GetMailContent(string tableId, string tableType, string param1, string param2)
        {
             PfTable objPfTable = new PfTable(tableId, UserSession);

            string strMailTitle = string.Format("绩效考评通知－－{0}/{1}", objPfTable.Plan.vPlanName, objPfTable.vMeasureTableName);

            // The body is fixed text asking the reader to log in and rate their assessees,
            // followed by today's date in the server's short date format.
            string strMailContent = "你好！" + "\n\n    请及时登陆绩效管理系统，对考评对象进行评价，谢谢！\n\n" +
              "                                     " + DateTime.Now.ToShortDateString() + "\n";

            return strMailContent;
             
        }

        public override ArrayList GetPersons(string tableId, string tableType, DataList checkees, string param1, string param2) 
        {
            IDbSession objSession = null;
            try
            {
                objSession = this.GetDbSession();
                objSession.Open();

                ArrayList arrayPerson = new ArrayList();

                // checkees holds word-score primary keys, not person numbers. DISTINCT means each
                // assessor appears once, ordered by name, however many of the given records they
                // own.
                string strSql = string.Format("SELECT DISTINCT rCheckPerson,b.cPsn_Name from hr_pf_wordscore as a,hr_hi_person as b " +
                    "where  a.PK_hr_pf_wordscore in ({0}) and a.rCheckPerson=b.cPsn_num order by b.cPsn_name", checkees.ToStringForSql());

                DataTable dt = objSession.GetDataTable(strSql);

                foreach (DataRow dr in dt.Rows)
                {
                    string psnCode = dr["rCheckPerson"].ToString();

                    // One Person object is built per assessor number, which can make a further
                    // load for each recipient.
                    Person objPerson = new Person(psnCode, UserSession);

                    arrayPerson.Add(objPerson);
                }

                return arrayPerson;
            }
            catch(Exception  ex)
            {

                throw ex;
            }
            finally
            {
                objSession.Close();
            }

        }
    }

}
