// U8 邮件设置组件 UFMail8Config 的替身：邮件服务器设置从环境变量读取
// （U8MAIL_SMTP 服务器，U8MAIL_USER 发件人，U8MAIL_PASSWORD 口令）；未设服务器即为未设置。
using System;

namespace UFMail8Config.Net
{
    public class CUFMailCfgClass
    {
        public bool bSetup;
        public string sSmtp;
        public string sMailUser;
        public string sMailPassword;

        public void ReadConfig()
        {
            // 与 U8 的设置一样，未填的项是空串
            sSmtp = Environment.GetEnvironmentVariable("U8MAIL_SMTP") ?? "";
            sMailUser = Environment.GetEnvironmentVariable("U8MAIL_USER") ?? "";
            sMailPassword = Environment.GetEnvironmentVariable("U8MAIL_PASSWORD") ?? "";
            bSetup = sSmtp != "";
        }
    }
}
