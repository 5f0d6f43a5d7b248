// SQL Server 及其客户端 System.Data.SqlClient 的替身：包装 SQLite 的读取器，整数结果按 SQL Server 的 int 返回。
using System.Data;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlDataReader
    {
        private readonly SqliteDataReader _Inner;
        private readonly SqlConnection _Connection;
        private readonly bool _CloseConnection;

        internal SqlDataReader(SqliteDataReader inner, SqlConnection connection, bool closeConnection)
        {
            _Inner = inner;
            _Connection = connection;
            _CloseConnection = closeConnection;
            _Connection.Attach(this);
        }

        // COUNT(*) 等无声明类型的整数在 SQLite 中是 Int64，SQL Server 给出的是 int
        internal static object AsSqlServerType(object value)
        {
            if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
            {
                return (int)(long)value;
            }
            return value;
        }

        public object this[int i]
        {
            // A 64-bit value that fits in int is returned as int even from a bigint column, where
            // SqlClient would return long.
            get { return AsSqlServerType(_Inner.GetValue(i)); }
        }

        public object this[string name]
        {
            get
            {
                int i = _Inner.GetOrdinal(name);
                if (i < 0)
                {
                    throw new IndexOutOfRangeException(name);
                }
                return this[i];
            }
        }

        public bool HasRows
        {
            get { return _Inner.HasRows; }
        }

        public bool Read()
        {
            return _Inner.Read();
        }

        public DataTable GetSchemaTable()
        {
            return _Inner.GetSchemaTable();
        }

        public void Close()
        {
            _Connection.Detach(this);
            _Inner.Close();
            if (_CloseConnection)
            {
                _Connection.Close();
            }
        }
    }
}
