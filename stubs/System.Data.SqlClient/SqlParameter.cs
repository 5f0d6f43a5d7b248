// SQL Server 及其客户端 System.Data.SqlClient 的替身：命令参数，交给 SQLite 的同名参数。
using System.Collections;

namespace System.Data.SqlClient
{
    public sealed class SqlParameter
    {
        private readonly string _ParameterName;
        private object _Value;

        // SQLite 按值本身定类型（byte[] 即 Image），dbType 不必另存
        public SqlParameter(string parameterName, SqlDbType dbType)
        {
            _ParameterName = parameterName;
        }

        public string ParameterName
        {
            get { return _ParameterName; }
        }

        public object Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
    }

    public sealed class SqlParameterCollection : IEnumerable
    {
        private readonly ArrayList _Items = new ArrayList();

        public SqlParameter Add(SqlParameter value)
        {
            _Items.Add(value);
            return value;
        }

        public SqlParameter AddWithValue(string parameterName, object value)
        {
            // SqlClient's AddWithValue infers the SqlDbType from the value; here Variant is passed
            // and the constructor discards it.
            SqlParameter p = new SqlParameter(parameterName, SqlDbType.Variant);
            p.Value = value;
            return Add(p);
        }

        public IEnumerator GetEnumerator()
        {
            return _Items.GetEnumerator();
        }
    }
}
