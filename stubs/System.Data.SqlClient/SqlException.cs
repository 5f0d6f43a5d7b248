// SQL Server 及其客户端 System.Data.SqlClient 的替身：SQLite 报告的错误以 SqlException 抛出。
namespace System.Data.SqlClient
{
    public sealed class SqlException : Exception
    {
        internal SqlException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
