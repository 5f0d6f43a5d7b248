/*
 * Sends evaluation notices about one checkee of a measure table to a list of reviewers by email,
 * SMS or both. Mode "0" uses only email addresses, "1" only mobile numbers, and any other value
 * both. SendEvaluateNotify joins all addresses with ';' and sends one email and one SMS, gathering
 * failures into a single thrown message. SendEvaluateNotifyOnebyOne sends to each reviewer
 * separately and ignores failures for individual recipients. Both build the title from the plan
 * and table names and the message from the checkee's person or department name, and pass the two
 * constants to U8MSMClientAdapter.GetServer to find the SMS server.
 */
using System;
using System.Collections;
using SelsaRo.U8.HR.Performance.BL;
using UFIDA.U8.HR.Framework;
using UFIDA.U8.HR.Framework.DbAccess;
using UFIDA.U8.HR.Framework.Biz;
namespace SelsaRo.U8.HR.Performance.Web.BL
{
    /// <summary>
    /// 发送消息管理
    /// </summary>
    public class SendMailManager : BizBase
    {
        /// <summary>
        /// 短信服务器在注册表 HKEY_LOCAL_MACHINE 中的键与项
        /// </summary>
        private const string SMSServerKey = @"SOFTWARE\SelsaRo\U8HRPerformance";
        /// <summary>
        /// Passed with SMSServerKey to U8MSMClientAdapter.GetServer to look up the SMS server.
        /// </summary>
        private const string SMSServerItem = "SMSServer";

        /// <summary>
        /// Default Constructor
        /// </summary>
        public SendMailManager()
        {
        }

        /// <summary>
        /// 发送评价通知
        /// </summary>
        /// <param name="tableId">量表ID</param>
        /// <param name="tableType">量表类型</param>
        /// <param name="checkee">考核人</param>
        /// <param name="psns">人员列表</param>
        /// <param name="mode">发送方式</param>
        public void SendEvaluateNotify(string tableId, string tableType,string checkee,ArrayList psns,string mode)
        {
            IDbSession db = null;
            try
            {
                db = this.GetDbSession();
                db.Open();

                // Declared outside the loop: in mode "0" strMobile is never assigned and stays
                // empty, and in mode "1" the same holds for strEmail.
                string strMobile="";
                string strEmail="";
                string strMobiles="";
                string strEmails="";
                string strTitle="";
                string strMsg="";
                string strErrInfo="";

                //取得考评人的电子邮件地址和电话号码
                foreach(string strPsn in psns)
                {
                    // Each psns entry is cast to string by the foreach, so a non-string entry
                    // throws InvalidCastException.
                    Person person = new Person(strPsn,this.UserSession);

                    if (mode == "0")
                    {
                        strEmail = person.Email;
                    }
                    else if (mode == "1")
                    {
                        strMobile = person.Mobile;
                    }
                    else
                    {
                        strEmail = person.Email;
                        strMobile = person.Mobile;
                    }
                    if (strMobile != null && strMobile != "")
                    {
                        // Every address is followed by ';', so two numbers m1 and m2 give
                        // "m1;m2;".
                        strMobiles = strMobiles + strMobile + ";";
                    }
                    if (strEmail != null && strEmail != "")
                    {
                        strEmails = strEmails + strEmail + ";";
                    }
                }

                //求标题和消息
                PfTable table = new PfTable(tableId,this.UserSession);

                // The title is built from the plan name and the measure table name.
                strTitle= string.Format("【{0}——{1}】评价通知！",table.Plan.vPlanName,table.vMeasureTableName);

                // Person tables name the checkee through Person, all other types through
                // Department.
                if (tableType == CheckType.PersonCheck)
                {
                    Person person=new Person(checkee,this.UserSession);
                    strMsg=string.Format("【{0}——{1}】评价 \n 请登录绩效评价系统对【{2}】进行绩效评价。",
                        table.Plan.vPlanName,
                        table.vMeasureTableName,
                        person.Name);
                }
                else
                {
                    Department dep=new Department(checkee,this.UserSession);
                    strMsg=string.Format("【{0}——{1}】评价 \n 请登录绩效评价系统对【{2}】进行绩效评价。",
                        table.Plan.vPlanName,
                        table.vMeasureTableName,
                        dep.Name);
                }

                //通过email方式发送
                if (strEmails != "")
                {
                    try
                    {
                        // One email goes to the whole ';'-separated list; a failure is recorded
                        // instead of thrown, so the SMS step still runs.
                        Mail.SendEmail(strEmails, strTitle, strMsg);
                    }
                    catch (Exception ex)
                    {
                        strErrInfo = ex.Message + "，发送Email不成功！";
                    }
                }
                else if (mode != "1")
                {
                    // An empty address list is an error unless mode is "1", where email is not
                    // expected.
                    strErrInfo = "考评人的Email地址都为空，发送Email不成功！";
                }

                //通过短信方式发送
                if (strMobiles != "")
                {
                    try
                    {
                        // The SMS payload is the number list, a comma, then the message text.
                        U8MSMClientAdapter.SendMessage(U8MSMClientAdapter.GetServer(SMSServerKey, SMSServerItem), strMobiles + "," + strMsg);
                    }
                    catch (Exception ex)
                    {
                        // += keeps any email error, so both failures are reported in one message.
                        strErrInfo += ex.Message + "，发送短信不成功！";
                    }
                }
                else if (mode != "0")
                {
                    // An empty number list is an error unless mode is "0", where SMS is not
                    // expected.
                    strErrInfo += "考评人的电话号码都为空，发送短信不成功！";
                }

                if(strErrInfo !="")
                {
                    // Thrown only after both channels have been tried, so a partial send such as
                    // email sent and SMS failed still raises an exception.
                    throw new Exception(strErrInfo);
                }
                
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                db.Close();
            }
        }

        /// <summary>
        /// 发送评价通知
        /// </summary>
        /// <param name="tableId">量表ID</param>
        /// <param name="tableType">量表类型</param>
        /// <param name="checkee">考核人</param>
        /// <param name="psns">人员列表</param>
        /// <param name="mode">发送方式</param>
        public void SendEvaluateNotifyOnebyOne(string tableId, string tableType, string checkee, ArrayList psns, string mode)
        {
            IDbSession db = null;
            try
            {
                db = this.GetDbSession();
                db.Open();

                string strMobile = "";
                string strEmail = "";
                string strTitle = "";
                string strMsg = "";
                // The server is looked up once, before the loop, and reused for every message.
                string strServer = U8MSMClientAdapter.GetServer(SMSServerKey, SMSServerItem);

                PfTable table = new PfTable(tableId, this.UserSession);

                strTitle = string.Format("【{0}——{1}】评价通知！", table.Plan.vPlanName, table.vMeasureTableName);

                if (tableType == CheckType.PersonCheck)
                {

                    Person person = new Person(checkee, this.UserSession);
                    strMsg = string.Format("【{0}——{1}】评价 \n 请登录绩效评价系统对【{2}】进行绩效评价。",
                        table.Plan.vPlanName,
                        table.vMeasureTableName,
                        person.Name);
                }
                else
                {
                    Department dep = new Department(checkee, this.UserSession);
                    strMsg = string.Format("【{0}——{1}】评价 \n 请登录绩效评价系统对【{2}】进行绩效评价。",
                        table.Plan.vPlanName,
                        table.vMeasureTableName,
                        dep.Name);
                }

                //取得考评人的电子邮件地址和电话号码
                foreach (string strPsn in psns)
                {
                    // In mode "2" both values are replaced for each person; in modes "0" and "1"
                    // the unused one stays empty throughout the loop.
                    Person person = new Person(strPsn, this.UserSession);

                    if (mode == "0")
                    {
                        strEmail = person.Email;
                    }
                    else if (mode == "1")
                    {
                        strMobile = person.Mobile;
                    }
                    else
                    {
                        strEmail = person.Email;
                        strMobile = person.Mobile;
                    }

                    //一个一个发，以免短信特殊字符影响短信发送
                    if (strMobile != null && strMobile != "")
                    {
                        // Each send is wrapped on its own, so one failed number does not stop the
                        // others, and the caller is not told of it.
                        try
                        {
                            U8MSMClientAdapter.SendMessage(strServer, strMobile + "," + strMsg);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    //一个一个发
                    if (strEmail != null && strEmail != "")
                    {
                        try
                        {
                            // As with SMS, a failed email is dropped silently and the loop goes on
                            // to the next reviewer.
                            Mail.SendEmail(strEmail, strTitle, strMsg);
                        }
                        catch (Exception)
                        {
                        }
                    }

                }


            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                db.Close();
            }
        }
    }
}
