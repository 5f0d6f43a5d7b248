/*
 * Offers two mail paths. Send goes through the native UfMail8 library: initialise, send, close.
 * SendEmail builds a System.Web.Mail message with the SMTP server and account read from the
 * UFMail8 configuration component, and sends it with SMTP authentication. Both report failure by
 * throwing an Exception whose text is the library error or a fixed message.
 */
using System;
using System.Web.Mail;
using UFMail8Config.Net;
using System.Runtime.InteropServices;


namespace SelsaRo.U8.HR.Performance.Web.BL
{
    public class Mail
    {
        [DllImport("UfMail8.dll", CharSet = CharSet.Unicode)]
        public static extern int GetSetupInfo(ref PSETUPINFO pInfo);
        [DllImport("UfMail8.dll")]
        public static extern int IniSend();
        [DllImport("UfMail8.dll", CharSet = CharSet.Ansi)]
        public static extern int Warn_NoFile(int sendType, string sAddress, string sContend_type, string sContendValue, string STopic, out string sError);
        [DllImport("UfMail8.dll")]
        public static extern int Warn_NoFileW(int sendType, int sAddress, int sContend_type, int sContendValue, int STopic, int sError);
        [DllImport("UfMail8.dll")]
        public static extern int CloseSend();

        public static PSETUPINFO GetMailInfo()
        {
            PSETUPINFO info = new PSETUPINFO();
            // The status returned by GetSetupInfo is ignored, so a failed read still returns the
            // structure as initialised.
            GetSetupInfo(ref info);
            return info;
        }


        public static void Send(string to, string subject, string body, out string err)
        {
            // IniSend must come before the send and CloseSend runs before the result is checked,
            // so the session is closed even on failure. Only a return of 1 counts as success, and
            // anything else throws with the library's error text.
            IniSend();
            int result = Warn_NoFile(3, to, "text/html", body, subject, out err);
            CloseSend();
            if (result != 1)
            {
                throw new Exception(err);
            }
        }


        public static void SendEmail(string to, string subject, string body)
        {
            MailMessage msg = new MailMessage();
            msg.To = to;
            msg.Subject = subject;
            msg.Body = body;

            // The recipient is checked only after the message is built, so an empty or null
            // address throws before any configuration is read or anything is sent.
            if (to == "" || to == null)
            {
                throw new Exception("请填写收信人地址!");
            }

            CUFMailCfgClass config = new CUFMailCfgClass();
            config.ReadConfig();
            if (!config.bSetup)
            {
                throw new Exception("请设置邮件服务器!");
            }
            string mailUser = config.sMailUser;
            string mailPasswd = config.sMailPassword;
            string smtp = config.sSmtp;

            msg.From = config.sMailUser;

            // Simple authentication
            msg.Fields.Add(
              "http://schemas.microsoft.com/cdo/configuration/smtpauthenticate",
              "1");
            msg.Fields.Add(
              "http://schemas.microsoft.com/cdo/configuration/sendusername",
              mailUser);
            msg.Fields.Add(
              "http://schemas.microsoft.com/cdo/configuration/sendpassword",
              mailPasswd);

            // SmtpMail.SmtpServer is static, so this setting applies to every SmtpMail send in the
            // process.
            SmtpMail.SmtpServer = smtp;
            SmtpMail.Send(msg);
        }
    }
}
