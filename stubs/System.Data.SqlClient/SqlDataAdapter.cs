// SQL Server 及其客户端 System.Data.SqlClient 的替身：填充与批量更新交给 SQLite 的 DataAdapter 与 CommandBuilder。
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlDataAdapter
    {
        private readonly SqliteDataAdapter _Inner = new SqliteDataAdapter();
        private SqlCommand _SelectCommand;

        public SqlDataAdapter()
        {
        }

        public SqlDataAdapter(SqlCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        public SqlDataAdapter(string selectCommandText, SqlConnection selectConnection)
        {
            SelectCommand = new SqlCommand(selectCommandText, selectConnection);
        }

        internal SqliteDataAdapter Inner
        {
            get { return _Inner; }
        }

        public SqlCommand SelectCommand
        {
            get { return _SelectCommand; }
            set
            {
                _SelectCommand = value;
                // Assigning null throws here, unlike SqlClient, which accepts a null
                // SelectCommand. The text is also translated once at assignment, so a later change
                // to the command's CommandText does not reach the inner adapter.
                _Inner.SelectCommand = value.Build(TSql.Adapt(value.CommandText));
            }
        }

        public int Fill(DataSet dataSet, string srcTable)
        {
            try
            {
                return _Inner.Fill(dataSet, srcTable);
            }
            catch (SqliteException err)
            {
                throw new SqlException(err.Message, err);
            }
        }

        public int Update(DataTable dataTable)
        {
            try
            {
                return _Inner.Update(dataTable);
            }
            catch (SqliteException err)
            {
                throw new SqlException(err.Message, err);
            }
        }
    }

    public sealed class SqlCommandBuilder
    {
        private readonly SqliteCommandBuilder _Inner;

        // 与 SqlCommandBuilder 一样，由适配器的查询语句自动生成 Insert、Update、Delete 语句
        public SqlCommandBuilder(SqlDataAdapter adapter)
        {
            _Inner = new SqliteCommandBuilder(adapter.Inner);
        }
    }
}
