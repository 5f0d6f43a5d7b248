// 用友 U8 HR 框架（UFIDA.U8.HR.Framework）的替身：业务类的基类，按会话的连接串给出数据库会话。
using UFIDA.U8.HR.Framework.DbAccess;

namespace UFIDA.U8.HR.Framework.Biz
{
    public class BizBase
    {
        private UserSession _UserSession = UserSession.SignedIn;

        public UserSession UserSession
        {
            get { return _UserSession; }
            set { _UserSession = value; }
        }

        public IDbSession GetDbSession()
        {
            return new DbSession(_UserSession.ConnectionString);
        }
    }
}
