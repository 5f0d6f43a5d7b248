/*
 * Exercises the notification layer against a seeded database. Mail templates are looked up by key
 * and checked for title, body and the people each recipient rule selects. Notices are then sent
 * through a local SMTP sink and a log file named by an environment variable, and the
 * missing-address rules are checked last. Each test starts from Sample.Seed. The first test also
 * calls Sample.AssignAndRelease before reading word-score rows, because the seed inserts none.
 */
using System;
using System.Collections;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace SelsaRo.U8.HR.Performance.Web.BL.Tests
{
    public class MailTests
    {
        /// <summary>
        /// Appends each name followed by a semicolon, so two people give "A;B;" and an empty list
        /// gives an empty string; assertions compare against that exact form and order.
        /// </summary>
        private static string Names(ArrayList persons)
        {
            string names = "";
            foreach (Person person in persons) names += person.Name + ";";
            return names;
        }

        [Fact]
        public void MailTextsAndRecipients()
        {
            Sample.Seed();
            Sample.AssignAndRelease();
            PFBizMail evaluate = PFMailManager.GetBizMail("EvaluateNotice");
            Assert.Equal("绩效考评通知－－2026年度考核/员工考核表", evaluate.GetMailTitle(Sample.Table, "1", ""));
            Assert.StartsWith("你好！", evaluate.GetMailContent(Sample.Table, "1", "", ""));
            // The seed inserts no word-score rows, so this M01 row comes from AssignAndRelease;
            // its key becomes the one-item data list handed to GetPersons.
            string wordScore = Db.Scalar("select PK_hr_pf_WordScore from hr_pf_WordScore where rCheckPerson='M01'").ToString();
            Assert.Equal("王经理;", Names(evaluate.GetPersons(Sample.Table, "1", Db.List(wordScore), "", "")));

            PFBizMail proc = PFMailManager.GetBizMail("PFProNotice");
            // An unknown template key yields null instead of throwing.
            Assert.Null(PFMailManager.GetBizMail("其他"));
            Assert.Equal("绩效管理系统通知", proc.GetMailTitle(Sample.Table, "1", ""));
            Assert.StartsWith("计划名称：2026年度考核\n量表名称：员工考核表", proc.GetMailContent(Sample.Table, "1", "", ""));
            // Makes M01 a level-1 principal and E02 a level-2 principal of E01's check object,
            // with differing trailing flags, so each recipient rule below selects a different
            // person.
            Db.Exec("insert into hr_pf_Principal values ('" + Sample.CheckObject + "', '" + Sample.Table + "', 'M01', 1, 0, 1, 1)",
                "insert into hr_pf_Principal values ('" + Sample.CheckObject + "', '" + Sample.Table + "', 'E02', 2, 1, 0, 1)",
                "insert into hr_pf_Principal values ('" + Sample.DeptCheckObject + "', '" + Sample.DeptTable + "', 'M01', 1, 1, 1, 1)");
            DataList checkees = Db.List(Sample.CheckObject);
            // The CheckObject rule addresses the checkee itself, so for the person table the
            // result notice goes to E01.
            Assert.Equal("张三;", Names(proc.GetPersons(Sample.Table, "1", checkees, "CheckObject", "result")));
            Assert.Equal("王经理;", Names(proc.GetPersons(Sample.DeptTable, "2", Db.List(Sample.DeptCheckObject), "CheckObject", "result")));
            // Table-detail notices to the checkee select nobody until the table-info row inserted
            // next turns detail display on.
            Assert.Empty(proc.GetPersons(Sample.Table, "1", checkees, "CheckObject", "tabledetail"));
            Db.Exec("insert into hr_pf_PfTableInfo (fk_PK_hr_pf_PfTable, bTableDetailWebShow) values ('" + Sample.Table + "', 1)");
            Assert.Equal("张三;", Names(proc.GetPersons(Sample.Table, "1", checkees, "CheckObject", "tabledetail")));
            Assert.Equal("王经理;", Names(proc.GetPersons(Sample.Table, "1", checkees, "IndirectPrincipal", "result")));
            Assert.Equal("李四;", Names(proc.GetPersons(Sample.Table, "1", checkees, "IndirectPrincipal", "interview")));
            Assert.Equal("李四;", Names(proc.GetPersons(Sample.Table, "1", checkees, "IndirectPrincipal", "tabledetail")));
            // Both principals come back with the level-2 one first, the same higher-level-first
            // order GetAllPrincipal shows in PeopleAndObjectsTests.
            Assert.Equal("李四;王经理;", Names(proc.GetPersons(Sample.Table, "1", checkees, "AllPrincipal", "result")));
        }

        [Fact]
        public void SendingNotices()
        {
            Sample.Seed();
            // Gives M01 an email address and E02 a phone number; E01 already has both from the
            // seed, so both the mail path and the SMS path find recipients.
            Db.Exec("update hr_hi_person set cPsnEmail='m01@example.com' where cPsn_Num='M01'", "update hr_hi_person set cPsnMobilePhone='13900000002' where cPsn_Num='E02'");
            string log = Path.GetTempFileName();
            // Native send calls append lines to this temp file, which the last assertion reads
            // back in order.
            Environment.SetEnvironmentVariable("U8_NATIVE_LOG", log);
            Environment.SetEnvironmentVariable("U8MAIL_SMTP", null);
            // With no SMTP host configured, sending fails with the server-missing message before
            // anything is logged.
            Assert.Equal("请设置邮件服务器!", Assert.Throws<Exception>(() => Mail.SendEmail("e01@example.com", "t", "b")).Message);

            Environment.SetEnvironmentVariable("U8MAIL_SMTP", "127.0.0.1");
            Environment.SetEnvironmentVariable("U8MAIL_USER", "hr@example.com");
            // The SMS host is read from this local-machine registry key, which the test deletes at
            // the end; writing it needs rights to that hive.
            RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\SelsaRo\U8HRPerformance");
            key.SetValue("SMSServer", "sms-host");
            key.Close();
            SmtpSink sink = new SmtpSink(2);
            ArrayList psns = new ArrayList(new string[] { "E01", "E02" });
            // The last argument selects the channel: the log shows "1" sending one SMS to both
            // phones joined by semicolons and "2" sending one SMS per person, while mail reaches
            // the sink in the order M01, then E01.
            new SendMailManager().SendEvaluateNotify(Sample.Table, "1", "E01", new ArrayList(new string[] { "M01" }), "0");
            new SendMailManager().SendEvaluateNotify(Sample.Table, "1", "E01", psns, "1");
            new SendMailManager().SendEvaluateNotifyOnebyOne(Sample.Table, "1", "E01", psns, "2");
            sink.Stop();
            Assert.Equal(new object[] { "m01@example.com", "e01@example.com" }, sink.Recipients.ToArray());
            Assert.Contains("Subject:", (string)sink.Bodies[0]);

            string err;
            // Sent after the sink is stopped; this call leaves its trace as the final "mail|" line
            // in the native log.
            Mail.Send("e01@example.com", "通知", "请评价", out err);
            // An empty server argument returns the configuration error text and writes nothing to
            // the log.
            Assert.Equal("请正确配置短信服务器！", U8MSMClientAdapter.SendMessage("", "13900000000,hello"));
            string notice = "【2026年度考核——员工考核表】评价 \n 请登录绩效评价系统对【张三】进行绩效评价。\n";
            Assert.Equal("sms|sms-host|13900000001;13900000002;," + notice + "sms|sms-host|13900000001," + notice + "sms|sms-host|13900000002," + notice
                + "mail|e01@example.com|通知|请评价\n", File.ReadAllText(log));

            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\SelsaRo\U8HRPerformance");
            // Once the key is gone, GetServer returns an empty string rather than throwing.
            Assert.Equal("", U8MSMClientAdapter.GetServer(@"SOFTWARE\SelsaRo\U8HRPerformance", "SMSServer"));
        }

        [Fact]
        public void NoticeRules()
        {
            Sample.Seed();
            ArrayList manager = new ArrayList(new string[] { "M01" });
            // M01 has neither phone nor email in the seed, so SMS mode "1" and mail mode "0" each
            // throw their own all-empty message.
            Assert.Equal("考评人的电话号码都为空，发送短信不成功！",
                Assert.Throws<Exception>(() => new SendMailManager().SendEvaluateNotify(Sample.Table, "1", "E01", manager, "1")).Message);
            Assert.Equal("考评人的Email地址都为空，发送Email不成功！",
                Assert.Throws<Exception>(() => new SendMailManager().SendEvaluateNotify(Sample.Table, "1", "E01", manager, "0")).Message);
        }
    }
}
