// SQL Server 及其客户端 System.Data.SqlClient 的替身：SQL Server 在此无法运行，
// 连接改由 Mono.Data.Sqlite 打开 SQLite 数据库文件（连接串：Data Source=<文件>）。
using System.Collections;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection
    {
        private readonly SqliteConnection _Inner;
        private readonly ArrayList _Readers = new ArrayList();

        static SqlConnection()
        {
            SqliteFunction.RegisterFunction(typeof(NewIdFunction));
            // getdate here yields local time as 'yyyy-MM-dd HH:mm:ss' text cut to whole seconds,
            // whereas SQL Server's GETDATE returns a datetime with fractional seconds.
            SqliteFunction.RegisterFunction(typeof(GetDateFunction));
        }

        public SqlConnection(string connectionString)
        {
            // GUID 以文本存放，才能与代码拼写的带引号字符串比较；WAL 日志使打开的读取器不阻塞其他连接的写入
            _Inner = new SqliteConnection(connectionString + ";BinaryGUID=False;Journal Mode=Wal");
        }

        internal SqliteConnection Inner
        {
            get { return _Inner; }
        }

        public void Open()
        {
            _Inner.Open();
        }

        // 与 SQL Server 一样，关闭连接时一并关闭其上未关闭的读取器
        public void Close()
        {
            foreach (SqlDataReader reader in (ArrayList)_Readers.Clone())
            {
                reader.Close();
            }
            _Inner.Close();
        }

        internal void Attach(SqlDataReader reader)
        {
            _Readers.Add(reader);
        }

        internal void Detach(SqlDataReader reader)
        {
            _Readers.Remove(reader);
        }
    }

    [SqliteFunction(Name = "newid", Arguments = 0, FuncType = FunctionType.Scalar)]
    internal class NewIdFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            return Guid.NewGuid().ToString();
        }
    }

    [SqliteFunction(Name = "getdate", Arguments = 0, FuncType = FunctionType.Scalar)]
    internal class GetDateFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
