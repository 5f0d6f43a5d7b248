// 用友 U8 HR 框架（UFIDA.U8.HR.Framework）的替身：登录会话，携带账套数据库的连接串。
// 在 U8 中，未指定会话的业务对象取 Web 宿主里的登录会话；这里最近一次建立的会话即为登录会话。
namespace UFIDA.U8.HR.Framework
{
    public class UserSession
    {
        private static UserSession _SignedIn;
        private readonly string _ConnectionString;

        public UserSession(string connectionString)
        {
            _ConnectionString = connectionString;
            _SignedIn = this;
        }

        internal static UserSession SignedIn
        {
            get { return _SignedIn; }
        }

        internal string ConnectionString
        {
            get { return _ConnectionString; }
        }
    }
}
