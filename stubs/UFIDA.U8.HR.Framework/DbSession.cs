// 用友 U8 HR 框架（UFIDA.U8.HR.Framework）的替身：数据库会话，经 SqlClient 的替身访问与 SqlDb 相同的数据库。
using System.Data;
using System.Data.SqlClient;

namespace UFIDA.U8.HR.Framework.DbAccess
{
    public interface IDbSession
    {
        void Open();
        void Close();
        void Exec(string sql);
        SqlDataReader GetDataReader(string sql);
        DataTable GetDataTable(string sql);
        void BatchUpdate(DataTable dt, string tableName);
    }

    internal class DbSession : IDbSession
    {
        private readonly string _ConnectionString;
        private SqlConnection _Connection;

        internal DbSession(string connectionString)
        {
            _ConnectionString = connectionString;
        }

        public void Open()
        {
            _Connection = new SqlConnection(_ConnectionString);
            _Connection.Open();
        }

        public void Close()
        {
            if (_Connection != null)
            {
                _Connection.Close();
            }
        }

        public void Exec(string sql)
        {
            new SqlCommand(sql, _Connection).ExecuteNonQuery();
        }

        public SqlDataReader GetDataReader(string sql)
        {
            return new SqlCommand(sql, _Connection).ExecuteReader(CommandBehavior.Default);
        }

        public DataTable GetDataTable(string sql)
        {
            DataSet ds = new DataSet();
            new SqlDataAdapter(sql, _Connection).Fill(ds, "t");
            return ds.Tables[0];
        }

        // 与 SqlDb.BatchUpdate 相同：只提交有变化的行，成功后接受更改
        public void BatchUpdate(DataTable dt, string tableName)
        {
            DataTable changes = dt.GetChanges();
            if (changes == null) return;
            SqlDataAdapter adapter = new SqlDataAdapter("SELECT * FROM " + tableName, _Connection);
            new SqlCommandBuilder(adapter);
            adapter.Update(changes);
            dt.AcceptChanges();
        }
    }
}
