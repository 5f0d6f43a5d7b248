// SQL Server 及其客户端 System.Data.SqlClient 的替身：命令的 T-SQL 先经 TSql 改写，再交给 SQLite 执行。
using System.Collections;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlCommand
    {
        private string _CommandText;
        private SqlConnection _Connection;
        private readonly SqlParameterCollection _Parameters = new SqlParameterCollection();

        public SqlCommand()
        {
        }

        public SqlCommand(string cmdText)
        {
            _CommandText = cmdText;
        }

        public SqlCommand(string cmdText, SqlConnection connection)
        {
            _CommandText = cmdText;
            _Connection = connection;
        }

        public string CommandText
        {
            get { return _CommandText; }
            set { _CommandText = value; }
        }

        public SqlConnection Connection
        {
            get { return _Connection; }
            set { _Connection = value; }
        }

        public SqlParameterCollection Parameters
        {
            get { return _Parameters; }
        }

        public int ExecuteNonQuery()
        {
            try
            {
                // Real SqlClient sends any cursor batch to SQL Server. This stub runs itself only
                // the text that matches TSql's single cursor pattern, and any other cursor batch
                // goes to SQLite, which has no cursors.
                TSql.CursorBatch batch = TSql.ParseCursorBatch(_CommandText);
                if (batch != null)
                {
                    return RunCursorBatch(batch);
                }
                using (SqliteCommand cmd = Build(TSql.Adapt(_CommandText)))
                {
                    return cmd.ExecuteNonQuery();
                }
            }
            catch (SqliteException err)
            {
                throw new SqlException(err.Message, err);
            }
        }

        public object ExecuteScalar()
        {
            try
            {
                using (SqliteCommand cmd = Build(TSql.Adapt(_CommandText)))
                {
                    return SqlDataReader.AsSqlServerType(cmd.ExecuteScalar());
                }
            }
            catch (SqliteException err)
            {
                throw new SqlException(err.Message, err);
            }
        }

        public SqlDataReader ExecuteReader(CommandBehavior behavior)
        {
            try
            {
                SqliteCommand cmd = Build(TSql.Adapt(_CommandText));
                return new SqlDataReader(cmd.ExecuteReader(behavior & ~CommandBehavior.CloseConnection), _Connection,
                    (behavior & CommandBehavior.CloseConnection) != 0);
            }
            catch (SqliteException err)
            {
                throw new SqlException(err.Message, err);
            }
        }

        internal SqliteCommand Build(string text)
        {
            // With Connection unset, this stub fails here with NullReferenceException, whereas
            // SqlClient throws InvalidOperationException saying the connection has not been
            // initialized.
            SqliteCommand cmd = new SqliteCommand(text, _Connection.Inner);
            foreach (SqlParameter p in _Parameters)
            {
                cmd.Parameters.Add(new SqliteParameter(p.ParameterName, p.Value));
            }
            return cmd;
        }

        // 游标批：逐个取游标查询的值，以之绑定变量，先查 if not exists 的条件，不存在时再插入
        private int RunCursorBatch(TSql.CursorBatch batch)
        {
            ArrayList values = new ArrayList();
            using (SqliteCommand cursor = Build(TSql.Adapt(batch.Select)))
            using (SqliteDataReader reader = cursor.ExecuteReader())
            {
                while (reader.Read())
                {
                    values.Add(reader.GetValue(0));
                }
            }
            string checkText = "SELECT EXISTS(" + TSql.Adapt(batch.Check) + ")";
            string insertText = TSql.Adapt(batch.Insert);
            int count = 0;
            foreach (object value in values)
            {
                using (SqliteCommand check = Build(checkText))
                {
                    check.Parameters.Add(new SqliteParameter(batch.Variable, value));
                    if (Convert.ToInt64(check.ExecuteScalar()) != 0)
                    {
                        continue;
                    }
                }
                using (SqliteCommand insert = Build(insertText))
                {
                    insert.Parameters.Add(new SqliteParameter(batch.Variable, value));
                    count += insert.ExecuteNonQuery();
                }
            }
            return count;
        }
    }
}
